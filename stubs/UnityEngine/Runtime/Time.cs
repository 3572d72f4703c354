// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineLoop in fixed steps.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => time;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}
}
