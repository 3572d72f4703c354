// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction with working listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// Runtime listeners only; they are not copied with the object (as in the engine).
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> listeners;
		List<Delegate> L => listeners ??= new List<Delegate>();
		protected void Add(Delegate d) => L.Add(d);
		protected Delegate[] Snapshot() => L.ToArray();
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 a) { foreach (UnityAction<T0> d in Snapshot()) d(a); }
	}
}
