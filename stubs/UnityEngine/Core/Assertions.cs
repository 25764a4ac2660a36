// Stand-in for the engine's UnityEngine.Assertions: a failed check logs an assertion error, as in a player build.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition) { if (!condition) Debug.LogAssertion("Value was False"); }
		public static void IsTrue(bool condition, string message) { if (!condition) Debug.LogAssertion("Value was False\n" + message); }
	}
}
