// Part of the engine stand-in: what Unity's serializer does for scripts. A field is serialized when it is public or
// [SerializeField], not static, readonly or [NonSerialized]. New components get empty UnityEvents, Lists and arrays in
// such fields; Instantiate copies such fields into the clone, pointing references into the cloned hierarchy at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {

	internal static class Serialization {
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static IEnumerable<FieldInfo> SerializedFields(Type type) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						yield return f;
		}

		/// <summary>Fills null serialized UnityEvent, List and array fields with new empty ones.</summary>
		internal static void FillDefaults(object o) {
			foreach (FieldInfo f in SerializedFields(o.GetType())) {
				if (f.GetValue(o) != null) continue;
				Type ft = f.FieldType;
				if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if ((typeof(UnityEventBase).IsAssignableFrom(ft) || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					&& !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(o, Activator.CreateInstance(ft));
			}
		}

		/// <summary>Instantiate: a copy of a GameObject hierarchy (or of a plain object such as a texture).</summary>
		internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null) {
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original as Component)?.go;
			if (root == null) {
				Object copy = original.CloneSelf();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject clone = CloneTree(root, null, map, pairs);
			clone.name = root.name + "(Clone)";
			if (position.HasValue) clone.tr.position = position.Value;
			if (rotation.HasValue) clone.tr.rotation = rotation.Value;
			foreach ((Component src, Component dst) in pairs) {
				CopyFields(src, dst, map, 0);
				FillDefaults(dst);
			}
			if (clone.activeInHierarchy) Lifecycle.Activate(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs) {
			GameObject g = new GameObject(src.name, src.tr is RectTransform);
			g.active = src.active;
			g.tag = src.tag;
			g.tr.CopyPlacement(src.tr);
			g.tr.parentT = parent;
			if (parent != null) parent.children.Add(g.tr);
			map[src] = g;
			map[src.tr] = g.tr;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
				g.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.tr.children) CloneTree(child.go, g.tr, map, pairs);
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out object v)) f.SetValue(dst, v);
		}

		/// <summary>The value as the clone gets it; false when Unity would not serialize this kind of field.</summary>
		static bool TryCopy(object v, Type declared, Dictionary<object, object> map, int depth, out object result) {
			result = v;
			if (v == null) return !declared.IsInterface && declared != typeof(object);
			if (v is Object o) {
				if (map.TryGetValue(o, out object mapped)) result = mapped;
				return true;
			}
			Type t = v.GetType();
			// Every struct is copied as it is here, while Unity's serializer keeps only
			// primitives, enums, its own structs and [Serializable] structs, leaving other struct
			// fields at their defaults in a clone.
			if (t.IsValueType || v is string) return true;
			if (v is UnityEventBase e) {
				result = e.CloneRemapped(map);
				return true;
			}
			if (depth > 7) return false;
			if (v is Array a) {
				Type et = t.GetElementType();
				if (a.Rank != 1) return false;
				Array na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
					if (TryCopy(a.GetValue(i), et, map, depth + 1, out object ev)) na.SetValue(ev, i);
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = t.GetGenericArguments()[0];
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) nl.Add(TryCopy(item, et, map, depth + 1, out object iv) ? iv : null);
				result = nl;
				return true;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) {
				object n = Activator.CreateInstance(t);
				CopyFields(v, n, map, depth + 1);
				result = n;
				return true;
			}
			return false;
		}
	}
}
