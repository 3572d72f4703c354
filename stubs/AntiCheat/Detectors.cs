// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.Detectors): detectors that keep their callback; nothing here is ever tampered with, so it never fires.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		static Action detected;
		public static void StartDetection(Action callback) => detected = callback;
		public static void Dispose() => detected = null;
	}

	public static class InjectionDetector
	{
		public static void Dispose() { }
	}
}
