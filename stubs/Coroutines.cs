// Stand-in for Unity's coroutine types: yield instructions and the Coroutine handle, which also steps its iterator
// (Engine resumes it when what it yielded is satisfied).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done = true;
		public bool isDone { get { return done; } }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Poll, Other }

		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		internal Wait wait;
		internal int frame;
		internal double until;
		object poll;
		List<Coroutine> waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready()
		{
			switch (wait) {
				case Wait.Frame: return Time.frameCount >= frame;
				case Wait.Seconds: return Time.now >= until - 1e-5;
				case Wait.Poll: return poll is CustomYieldInstruction c ? !c.keepWaiting : ((AsyncOperation)poll).isDone;
			}
			return false;
		}

		// Runs the iterator up to its next yield that has to wait.
		internal void Run()
		{
			while (!done) {
				object y;
				try {
					if (!routine.MoveNext()) break;
					y = routine.Current;
				} catch (Exception e) {
					Debug.LogException(e);
					break;
				}
				if (done) return;
				switch (y) {
					case WaitForSeconds w:
						wait = Wait.Seconds;
						until = Time.now + w.seconds;
						return;
					case WaitForEndOfFrame _:
						wait = Wait.EndOfFrame;
						frame = Time.frameCount + (Engine.phase == 1 ? 0 : 1);
						return;
					case Coroutine c:
						if (c.done) continue;
						WaitFor(c);
						return;
					case CustomYieldInstruction _:
					case AsyncOperation _:
						poll = y;
						wait = Wait.Poll;
						if (Ready()) continue;
						return;
					case IEnumerator e:
						Coroutine child = new Coroutine(owner, e);
						Engine.coroutines.Add(child);
						child.Run();
						if (child.done) continue;
						WaitFor(child);
						return;
					default:
						wait = Wait.Frame;
						frame = Time.frameCount + 1;
						return;
				}
			}
			if (done) return;
			done = true;
			if (waiters != null) foreach (Coroutine w in waiters) if (!w.done) w.Run();
		}

		void WaitFor(Coroutine c)
		{
			wait = Wait.Other;
			(c.waiters ??= new List<Coroutine>()).Add(this);
		}
	}
}
