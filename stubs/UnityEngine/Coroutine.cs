// Stand-in for Unity's coroutines (Coroutine, YieldInstruction, WaitForEndOfFrame): an IEnumerator stepped by the
// frame loop. Yielding null (or any other value) waits one frame, WaitForEndOfFrame waits for the end of the frame,
// a WWW waits until its reply has arrived, a Coroutine or IEnumerator waits until that one ends.
using System;
using System.Collections;

namespace UnityEngine {

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object wait;
		int stepFrame;
		internal bool stopped, done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		/// <summary>Whether the coroutine resumes now, in the main pass or the end-of-frame pass.</summary>
		internal bool Ready(bool endOfFrame) {
			if (stopped || done) return false;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || stepFrame >= Time.frameCount) return false;
			if (wait is WWW w) return w.isDone;
			if (wait is Coroutine c) return c.done || c.stopped;
			return true;
		}

		/// <summary>Runs the routine to its next yield.</summary>
		internal void Step() {
			stepFrame = Time.frameCount;
			bool more;
			try {
				more = routine.MoveNext();
			} catch (Exception e) {
				EngineHost.Report(e);
				more = false;
			}
			if (!more || stopped) {
				done = true;
				EngineHost.CoroutineEnded(this);
				return;
			}
			wait = routine.Current;
			if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
		}
	}
}
