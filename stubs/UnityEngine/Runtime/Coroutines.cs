// Stand-in for the Unity engine (UnityEngine): yield instructions, Coroutine and AsyncOperation.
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

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal int steppedFrame = -1;
		internal bool done;
	}

	// Every AsyncOperation is polled once a frame (Poll) until isDone; a subclass (a web request) overrides Poll
	// to set isDone when its work has finished, so completion is seen on a frame, on the main thread.
	public class AsyncOperation : YieldInstruction
	{
		public AsyncOperation() { EngineLoop.operations.Add(this); }
		protected internal virtual void Poll() { }
		bool finished;
		public bool isDone
		{
			get => finished;
			protected internal set
			{
				if (finished || !value) return;
				finished = true;
				progress = 1f;
			}
		}
		public float progress { get; protected internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
