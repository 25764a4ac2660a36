/*
 * Turns error-level log messages, and errors raised by the native library, into one uploaded error
 * report per session. Unity log messages arrive through onLogMessageReceived, which drops logs and
 * warnings, drops messages that begin with a listed prefix, and shortens the stack trace. Native
 * errors arrive through a registered callback and skip that filtering. Both paths end in
 * ReportError, which raises onError, attaches the last known save file if it exists, and submits
 * the report. init and registerNativeExceptionHandler must be called to connect the two sources.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using AOT;
using UnityEngine;

public static class ErrorReporter
{
	public unsafe delegate void _nativeCB_unityExceptionHandler(char* errorMessage, int errorMessageLength);

	/// <summary>
	/// The match is by prefix through StartsWith. A message only needs to begin with one of these
	/// entries to be dropped.
	/// </summary>
	private static string[] ERRORS_THAT_SHOULD_NOT_BE_REPORTED = new string[9] { "<RI.Hid>", "<RI>", "FMOD failed to initialize the output device.: \"Error initializing output device. \" (60)", "FMOD failed to get driver capabilities ... : \"Error initializing output device. \" (60)", "Invalid raw input data size: 0 bytes", "Failed to confine the cursor", "[Steamworks.NET] SteamAPI_Init() failed.", "[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib.", "FMOD failed to initialize. This may be because your sound card is configured to give applications exclusive access" };

	/// <summary>
	/// These entries are checked only when running as a dedicated server, after the general list.
	/// </summary>
	private static string[] DEDICATED_SERVER_ERRORS_THAT_SHOULD_NOT_BE_REPORTED = new string[4] { "There is no texture data available to upload.", "This custom render path shader needs to have at least 1 passes.", "Could not find material Hidden", "Could not find video decode shader pass" };

	public static Action onError;

	private static bool hasSentAtLeastOneException = false;

	private static string lastKnownSaveFilePath;

	[DllImport("FoundryNative")]
	public unsafe static extern void exceptionHandler_triggerException();

	[DllImport("FoundryNative")]
	public static extern void registerNativeCB_unityExceptionHandler(_nativeCB_unityExceptionHandler unityExceptionHandlerCB);

	[MonoPInvokeCallback(typeof(_nativeCB_unityExceptionHandler))]
	public unsafe static void nativeHandler_unityExceptionHandler(char* errorMessage, int errorMessageLength)
	{
		// Checks the flag before converting the string, so conversion work is skipped once a
		// report has gone out. ReportError checks the flag again.
		if (!hasSentAtLeastOneException)
		{
			string errorMessage2 = ConverCharPointerToString(errorMessage, errorMessageLength);
			ReportError(errorMessage2, ReportUtility.ReportType.Error);
		}
	}

	public static void init()
	{
		Application.logMessageReceived += onLogMessageReceived;
	}

	public static void setLastKnownSaveFilePath(string path)
	{
		lastKnownSaveFilePath = path;
	}

	private static void onLogMessageReceived(string condition, string stackTrace, LogType type)
	{
		// Only Error, Assert and Exception messages continue past this point.
		if (type == LogType.Log || type == LogType.Warning)
		{
			return;
		}
		string[] eRRORS_THAT_SHOULD_NOT_BE_REPORTED = ERRORS_THAT_SHOULD_NOT_BE_REPORTED;
		foreach (string text in eRRORS_THAT_SHOULD_NOT_BE_REPORTED)
		{
			if (condition.StartsWith(text))
			{
				return;
			}
		}
		if (GlobalStateManager.isDedicatedServer)
		{
			string[] dEDICATED_SERVER_ERRORS_THAT_SHOULD_NOT_BE_REPORTED = DEDICATED_SERVER_ERRORS_THAT_SHOULD_NOT_BE_REPORTED;
			foreach (string text2 in dEDICATED_SERVER_ERRORS_THAT_SHOULD_NOT_BE_REPORTED)
			{
				if (condition.StartsWith(text2))
				{
					return;
				}
			}
		}
		// Removes an empty source-location suffix and a fixed absolute path prefix, given once
		// with forward slashes and once with backslashes. This leaves shorter, relative frames in
		// the report.
		stackTrace = stackTrace.Replace(" (at <�00000000000000000000000000000000>:0)", "");
		stackTrace = stackTrace.Replace("C:/Users/Jenkins/AppData/Local/Jenkins/.jenkins/workspace/FoundryBuildSVN/", "");
		stackTrace = stackTrace.Replace("C:\\Users\\Jenkins\\AppData\\Local\\Jenkins.jenkins\\workspace\\FoundryBuildSVN\\", "");
		string errorMessage = condition + "\n" + stackTrace;
		ReportError(errorMessage, ReportUtility.ReportType.Error);
	}

	public static void ReportError(string errorMessage, ReportUtility.ReportType reportType)
	{
		// Allows at most one submission per session. The flag is set before the save file is read
		// and before the upload. A report that fails after that point still blocks later ones,
		// while a failure in onError leaves the flag unset.
		if (hasSentAtLeastOneException)
		{
			return;
		}
		try
		{
			if (onError != null)
			{
				onError();
			}
			try
			{
				// The session time is truncated to whole minutes: 150 seconds since startup logs
				// as 2 minutes. This step has its own catch, so a failure here cannot stop the
				// report.
				Debug.Log($"Submitting error report:\n  Session Time = {(int)(Time.realtimeSinceStartupAsDouble / 60.0)} minutes");
			}
			catch
			{
			}
			Debug.Log("Submitting error report.");
			hasSentAtLeastOneException = true;
			byte[] saveFile = null;
			// The save file is attached only if a path was set through setLastKnownSaveFilePath
			// and the file still exists; otherwise null is passed.
			if (!string.IsNullOrEmpty(lastKnownSaveFilePath) && File.Exists(lastKnownSaveFilePath))
			{
				saveFile = File.ReadAllBytes(lastKnownSaveFilePath);
			}
			ReportUtility.submitReport(errorMessage, 0, reportType, null, saveFile);
			Debug.Log("Error report submitted successfully.");
		}
		catch (Exception ex)
		{
			// Failures are logged, not rethrown, so the log callback that called this method never
			// throws.
			ReportUploader.logReportSuccessOrFailure($"Failed to submit error report:\n {ex}");
			Debug.LogWarning($"Failed to submit error report:\n {ex}");
		}
	}

	public unsafe static void registerNativeExceptionHandler()
	{
		registerNativeCB_unityExceptionHandler(nativeHandler_unityExceptionHandler);
	}

	/// <summary>
	/// Reads charArrayLength bytes as ASCII. The char pointer is treated as a single-byte buffer,
	/// not as UTF-16.
	/// </summary>
	private unsafe static string ConverCharPointerToString(char* charArray, int charArrayLength)
	{
		return new string((sbyte*)charArray, 0, charArrayLength, Encoding.ASCII);
	}
}
