// Stand-in for the engine's UnityEngine.Application: paths under a default folder that environment variables can move,
// the command line, and Quit, which sets Application.quitRequested for the host to read.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, GameCoreXboxSeries = 36,
		GameCoreXboxOne = 37, PS5 = 38, LinuxServer = 41, WindowsServer = 42, OSXServer = 43
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_DataPath, s_PersistentDataPath, s_StreamingAssetsPath, s_TemporaryCachePath;

		/// <summary>Set by Quit; the host ends its frame loop when it reads true.</summary>
		public static bool quitRequested { get; private set; }
		public static int quitExitCode { get; private set; }

		public static event Action quitting;
		public static event Func<bool> wantsToQuit;
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action<bool> focusChanged;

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
		public static string temporaryCachePath => Folder(ref s_TemporaryCachePath, "UNITY_TEMPORARY_CACHE_PATH", () => Path.Combine(Path.GetTempPath(), productName));

		public static bool isBatchMode => Array.Exists(Environment.GetCommandLineArgs(), a => a.Equals("-batchmode", StringComparison.OrdinalIgnoreCase));
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isFocused => true;
		public static bool isMobilePlatform => false;
		public static bool isConsolePlatform => false;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string identifier { get; set; } = "com.company.game";
		public static string version { get; set; } = "1.0";
		public static string unityVersion => "2022.3.0f1";
		public static string buildGUID => "";
		public static bool genuine => true;
		public static bool genuineCheckAvailable => false;
		public static RuntimePlatform platform =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static void Quit() => Quit(0);
		public static void Quit(int exitCode)
		{
			if (wantsToQuit != null)
				foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
					if (!handler()) return;
			quitExitCode = exitCode;
			quitRequested = true;
		}

		public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");

		internal static void RaiseQuitting() => quitting?.Invoke();

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
