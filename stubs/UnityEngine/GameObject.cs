// Stand-in for UnityEngine.GameObject: a named holder of components with an active flag and a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true;

		public GameObject() : this("New GameObject") { }

		public GameObject(string name) : this(name, false) { }

		/// <summary>Passing typeof(RectTransform) makes a UI object.</summary>
		public GameObject(string name, params Type[] components) : this(name, Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t))) {
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool rect) {
			this.name = name;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			this.components.Add(tr);
			EngineHost.Register(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tr.parent == null || tr.parent.go.activeInHierarchy);
		/// <summary>
		/// Accepts any string here; Unity throws when a tag that is not defined in the project is
		/// set.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Lifecycle.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (type == typeof(RectTransform)) MakeRect();
				return tr;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			if (IsUI(type)) MakeRect();
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Serialization.FillDefaults(c);
			components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy) Lifecycle.AwakeAndEnable(mb);
			return c;
		}

		static bool IsUI(Type t) {
			for (; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine.UI") return true;
			return false;
		}

		/// <summary>Swaps the plain Transform for a RectTransform, keeping place, parent and children.</summary>
		void MakeRect() {
			if (tr is RectTransform) return;
			RectTransform rt = new RectTransform();
			rt.CopyFrom(tr);
			rt.go = this;
			components[components.IndexOf(tr)] = rt;
			tr.destroyed = true;
			tr = rt;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() => tr.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => tr.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => tr.GetComponentsInChildren<T>(includeInactive);

		/// <summary>The first active GameObject with this name, or null.</summary>
		public static GameObject Find(string name) {
			// Compares whole names only; Unity's GameObject.Find also treats a name containing '/'
			// as a path through the hierarchy.
			foreach (GameObject go in EngineHost.Objects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
