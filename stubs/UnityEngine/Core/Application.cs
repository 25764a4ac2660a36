// Stand-in for the engine's UnityEngine.Application: paths under a default folder that environment variables can move,
// the command line, and Quit, which sets Application.quitRequested for the host to read.
using System;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage { English = 10, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_DataPath, s_PersistentDataPath, s_StreamingAssetsPath;

		/// <summary>Set by Quit; the host ends its frame loop when it reads true.</summary>
		public static bool quitRequested { get; private set; }

		public static event LogCallback logMessageReceived;

		// the folder under which the data folders lie by default; UNITY_PLAYER_ROOT moves it
		static string Root => Environment.GetEnvironmentVariable("UNITY_PLAYER_ROOT") is string r && r.Length > 0 ? r : AppContext.BaseDirectory;

		static string Folder(ref string cache, string variable, Func<string> fallback)
		{
			if (cache != null) return cache;
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path)) path = fallback();
			path = Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/');
			Directory.CreateDirectory(path);
			return cache = path;
		}

		public static string dataPath => Folder(ref s_DataPath, "UNITY_DATA_PATH", () => Path.Combine(Root, "Data"));
		public static string persistentDataPath => Folder(ref s_PersistentDataPath, "UNITY_PERSISTENT_DATA_PATH", () => Path.Combine(Root, "PersistentData"));
		public static string streamingAssetsPath => Folder(ref s_StreamingAssetsPath, "UNITY_STREAMING_ASSETS_PATH", () => Path.Combine(dataPath, "StreamingAssets"));

		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string version { get; set; } = "1.0";
		public static SystemLanguage systemLanguage => SystemLanguage.English;

		public static void Quit() => quitRequested = true;

		public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			// as in the engine, an exception in a log handler is printed and does not reach the caller
			if (logMessageReceived == null) return;
			foreach (LogCallback handler in logMessageReceived.GetInvocationList())
			{
				try { handler(condition, stackTrace, type); }
				catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}
	}
}
