// Stand-in for the Unity engine (UnityEngine): Application, QualitySettings and Screen.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string version => "1.0";
		public static string productName => "Game";
		// GAME_PLATFORM (a RuntimePlatform name), else Android.
		public static RuntimePlatform platform => Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath => AppContext.BaseDirectory;

		// GAME_DATA_PATH, else ~/.tapgame; created on first use.
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tapgame");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		// Set by Quit; the player loop watches it and ends.
		public static bool quitRequested;
		public static event Action quitting;
		public static void Quit() { quitRequested = true; quitting?.Invoke(); }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public enum SleepTimeout { NeverSleep = -1, SystemSetting = -2 }

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static int sleepTimeout { get; set; } = -2;
	}
}
