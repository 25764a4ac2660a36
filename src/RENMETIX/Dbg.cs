using UnityEngine;

namespace RENMETIX
{
	/// <summary>
	/// The framework's log; it writes to the engine's log. ReleaseAssert checks in every build.
	/// </summary>
	public static class Dbg
	{
		public static void Log(object message)
		{
			Debug.Log(message);
		}

		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			Debug.LogError(message);
		}

		public static void ReleaseAssert(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed");
			}
		}
	}
}
