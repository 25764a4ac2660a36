// Stand-in for the engine's UnityEngine.Debug: logs to the console (errors and exceptions to stderr); drawing is a no-op.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static bool developerConsoleVisible { get; set; }

		/// <summary>
		/// The context argument is ignored here; in Unity it ties the message to that object so the
		/// editor can highlight it.
		/// </summary>
		static void Write(LogType type, object message, Object context)
		{
			string text = message is null ? "Null" : message.ToString();
			lock (s_Lock)
			{
				if (type == LogType.Log) Console.Out.WriteLine(text);
				else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assertion failed: " : "Error: ") + text);
			}
			Application.RaiseLog(text, type == LogType.Exception ? (message as Exception)?.StackTrace ?? "" : "", type);
		}

		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void Log(object message, Object context) => Write(LogType.Log, message, context);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);

		public static void ClearDeveloperConsole() { }
	}
}
