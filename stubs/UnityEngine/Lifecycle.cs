// Part of the engine stand-in: how Unity calls a MonoBehaviour's message methods (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, ...). They are found by name on the script's own class and its bases, whatever
// their access; MonoBehaviour itself declares none.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	internal static class Lifecycle {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The most derived parameterless instance method with this name, or null.</summary>
		internal static MethodInfo FindMethod(Type type, string name) {
			lock (cache) {
				if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
				MethodInfo m = null;
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == 0) { m = mi; break; }
				cache[(type, name)] = m;
				return m;
			}
		}

		/// <summary>Calls the message if the script declares it; an exception is logged (as Unity does) and the frame goes on.</summary>
		internal static void Send(MonoBehaviour mb, string message) {
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null) return;
			try {
				m.Invoke(mb, null);
			} catch (TargetInvocationException e) {
				EngineHost.Report(e.InnerException ?? e);
			}
		}

		internal static void AwakeAndEnable(MonoBehaviour mb) {
			if (mb.destroyed) return;
			if (!mb.awoken) {
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if (!mb.enabledCalled && !mb.destroyed && mb.isActiveAndEnabled) {
				mb.enabledCalled = true;
				Send(mb, "OnEnable");
			}
		}

		internal static void Disable(MonoBehaviour mb) {
			if (!mb.enabledCalled) return;
			mb.enabledCalled = false;
			Send(mb, "OnDisable");
		}

		/// <summary>After an object's activeSelf or parent changed: Awake/OnEnable or OnDisable (and stopping coroutines)
		/// for every script in its hierarchy whose active state changed.</summary>
		internal static void ActiveChanged(GameObject go, bool wasActive) {
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			List<GameObject> all = new List<GameObject>();
			go.tr.Walk(all);
			foreach (GameObject g in all) {
				foreach (Component c in g.components.ToArray()) {
					if (!(c is MonoBehaviour mb)) continue;
					if (now) {
						if (g.activeInHierarchy) AwakeAndEnable(mb);
					} else {
						Disable(mb);
						EngineHost.StopCoroutines(mb);
					}
				}
			}
		}

		/// <summary>Awake/OnEnable for every script of a new hierarchy (after Instantiate).</summary>
		internal static void Activate(GameObject root) {
			List<GameObject> all = new List<GameObject>();
			root.tr.Walk(all);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && g.activeInHierarchy) AwakeAndEnable(mb);
		}
	}
}
