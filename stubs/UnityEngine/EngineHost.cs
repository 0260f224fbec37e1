// Part of the engine stand-in: the entry the host program drives instead of Unity's player loop. It keeps every live
// GameObject, pending Invokes, running coroutines and the end-of-frame Destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public static class EngineHost {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static double now;

		/// <summary>Raised by SceneManager.LoadScene with the scene name.</summary>
		public static event Action<string> sceneLoaded;
		public static string lastLoadedScene;

		/// <summary>Exceptions thrown by scripts during messages, Invokes and coroutines (Unity logs them and goes on).</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		class PendingInvoke {
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		/// <summary>Runs one frame: Start for new scripts, Update, animators, due Invokes and coroutines, LateUpdate,
		/// WaitForEndOfFrame resumes, then the queued Destroys.</summary>
		public static void Frame(float deltaTime = 1f / 30f) {
			Time.frameCount++;
			now += deltaTime;
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			List<Animator> animators = new List<Animator>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) scripts.Add(mb);
					else if (c is Animator a) animators.Add(a);

			foreach (MonoBehaviour mb in scripts)
				if (!mb.started && Live(mb)) {
					mb.started = true;
					Lifecycle.Send(mb, "Start");
				}
			foreach (MonoBehaviour mb in scripts)
				if (mb.started && Live(mb)) Lifecycle.Send(mb, "Update");
			foreach (Animator a in animators)
				if (!a.destroyed) a.Advance(deltaTime);

			foreach (PendingInvoke inv in invokes.ToArray())
				if (inv.due <= now + 1e-5 && invokes.Remove(inv) && !inv.target.destroyed) {
					if (Lifecycle.FindMethod(inv.target.GetType(), inv.method) == null)
						Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
					else Lifecycle.Send(inv.target, inv.method);
				}

			foreach (Coroutine c in coroutines.ToArray())
				if (c.Ready(false)) c.Step();

			foreach (MonoBehaviour mb in scripts)
				if (mb.started && Live(mb)) Lifecycle.Send(mb, "LateUpdate");

			foreach (Coroutine c in coroutines.ToArray())
				if (c.Ready(true)) c.Step();

			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.isActiveAndEnabled;

		/// <summary>Forgets every object, timer, coroutine and pending Destroy, and sets time and input back to zero.</summary>
		public static void Reset() {
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			coroutines.Clear();
			errors.Clear();
			now = 0;
			Time.frameCount = 0;
			lastLoadedScene = null;
			Input.Clear();
		}

		internal static IEnumerable<GameObject> Objects() => objects;

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Report(Exception e) {
			errors.Add(e);
			Debug.LogException(e);
		}

		internal static void LoadScene(string name) {
			lastLoadedScene = name;
			sceneLoaded?.Invoke(name);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay) {
			invokes.Add(new PendingInvoke { target = target, method = method, due = now + delay });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine c in coroutines)
				if (c.owner == owner) c.stopped = true;
			coroutines.RemoveAll(c => c.stopped);
		}

		internal static void CoroutineEnded(Coroutine c) { coroutines.Remove(c); }

		internal static void QueueDestroy(Object o) {
			if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		/// <summary>OnDisable and OnDestroy for the scripts concerned, then the object (with its hierarchy) becomes "null".</summary>
		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				List<GameObject> all = new List<GameObject>();
				go.tr.Walk(all);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb) EndScript(mb);
				if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
				foreach (GameObject g in all) {
					g.destroyed = true;
					foreach (Component c in g.components) c.destroyed = true;
					objects.Remove(g);
				}
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted.");
			} else if (o is Component comp) {
				if (comp is MonoBehaviour mb) EndScript(mb);
				comp.go.components.Remove(comp);
				comp.destroyed = true;
			} else {
				o.destroyed = true;
			}
		}

		static void EndScript(MonoBehaviour mb) {
			Lifecycle.Disable(mb);
			StopCoroutines(mb);
			if (mb.awoken) Lifecycle.Send(mb, "OnDestroy");
		}
	}
}
