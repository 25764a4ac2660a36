// Stand-in for the engine's UnityEngine.Analytics switches: no analytics service is attached; the switches keep their state.
namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool enabled { get; set; }
		public static bool deviceStatsEnabled { get; set; }
		public static bool limitUserTracking { get; set; }
		public static bool initializeOnStartup { get; set; }
	}

	public static class PerformanceReporting
	{
		public static bool enabled { get; set; }
	}
}
