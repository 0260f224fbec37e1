// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour. MonoBehaviour declares none of the message
// methods (Awake, Start, Update, ...): the engine finds them by name on the subclass (see Lifecycle).
using System;
using System.Collections;

namespace UnityEngine {

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.tr;
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.tr.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.tr.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.tr.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;

		/// <summary>Turning a MonoBehaviour off or on calls OnDisable/OnEnable while its object is active.</summary>
		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				bool was = isActiveAndEnabled;
				enabledFlag = value;
				if (this is MonoBehaviour mb && was != isActiveAndEnabled) {
					if (value) Lifecycle.AwakeAndEnable(mb);
					else Lifecycle.Disable(mb);
				}
			}
		}

		public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, enabledCalled;

		/// <summary>Calls the named method (any access, no arguments) after the given seconds of game time.</summary>
		public void Invoke(string methodName, float time) {
			EngineHost.AddInvoke(this, methodName, time);
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return EngineHost.StartCoroutine(this, routine);
		}

		/// <summary>Starts the named IEnumerator method (any access, no arguments).</summary>
		public Coroutine StartCoroutine(string methodName) {
			System.Reflection.MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}
}
