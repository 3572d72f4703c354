// Stand-in for the Unity engine (UnityEngine): Debug logging to stderr.
using System;

namespace UnityEngine
{
	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		public static Logger unityLogger { get; } = new Logger();
		static void Write(string kind, object message)
		{
			if (unityLogger.logEnabled) Console.Error.WriteLine(kind + message);
		}
		/// <summary>
		/// Null prints empty here; Unity logs "Null".
		/// </summary>
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogException(Exception e) => Write("Exception: ", e);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
	}
}
