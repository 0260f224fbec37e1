// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with no, one or three arguments.
// Listeners are kept in order; Instantiate copies them, pointing listeners on objects of the cloned hierarchy at the clones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase {
		internal List<Delegate> listeners = new List<Delegate>();

		protected void Add(Delegate d) {
			if (d != null) listeners.AddRange(d.GetInvocationList());
		}

		protected Delegate[] Snapshot() => listeners.ToArray();

		/// <summary>
		/// This stub's clone keeps AddListener listeners and points those whose target was cloned
		/// at the clone; Unity's Instantiate does not copy runtime listeners, only ones set in the
		/// Inspector.
		/// </summary>
		internal UnityEventBase CloneRemapped(Dictionary<object, object> map) {
			UnityEventBase copy = (UnityEventBase)MemberwiseClone();
			copy.listeners = new List<Delegate>();
			foreach (Delegate d in listeners) {
				if (d.Target != null && map.TryGetValue(d.Target, out object target))
					copy.listeners.Add(Delegate.CreateDelegate(d.GetType(), target, d.Method));
				else copy.listeners.Add(d);
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() {
			foreach (Delegate d in Snapshot()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) {
			foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) {
			foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
		}
	}
}
