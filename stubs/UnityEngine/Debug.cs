// Stand-in for UnityEngine.Debug: the log goes to the console (and to Debug.Logged for tests).
using System;

namespace UnityEngine
{
	public static partial class Debug
	{
		/// <summary>Called with each line logged (type, text).</summary>
		public static event Action<LogType, string> Logged;

		public static bool Quiet;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Logged?.Invoke(type, text);
			if (Quiet) return;
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		// Every exception logged counts (Engine.ExceptionCount), whoever caught it.
		public static void LogException(Exception exception)
		{
			Engine.ExceptionCount++;
			Write(LogType.Exception, exception);
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }
}
