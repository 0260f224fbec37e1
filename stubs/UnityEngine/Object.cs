// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's "destroyed equals null"
// comparison, Instantiate (a deep clone of a GameObject hierarchy) and deferred Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().Name + ")";

		/// <summary>Clones a GameObject's whole hierarchy (or a component's GameObject, returning the matching component);
		/// other objects are copied member by member.</summary>
		public static T Instantiate<T>(T original) where T : Object => (T)Serialization.Clone(original);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Serialization.Clone(original, position, rotation);
		}

		public static Object Instantiate(Object original) => Serialization.Clone(original);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serialization.Clone(original, position, rotation);

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj) {
			if (!IsNull(obj)) EngineHost.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (!IsNull(obj)) EngineHost.DestroyNow(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> list = new List<T>();
			foreach (GameObject go in EngineHost.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		/// <summary>The copy Instantiate makes of a non-GameObject object.</summary>
		internal virtual Object CloneSelf() => (Object)MemberwiseClone();
	}
}
