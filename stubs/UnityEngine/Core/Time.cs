// Stand-in for the engine's UnityEngine.Time: frame clock advanced by EngineLoop.RunFrame from the real clock
// (or by captureDeltaTime / captureFramerate when set).
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrameRealtime;
		static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
		static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime;
		static bool s_InFixedStep;
		static float s_TimeScale = 1f;

		public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
		public static float unscaledTime => (float)s_UnscaledTime;
		public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float smoothDeltaTime => s_SmoothDeltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
		public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;
		public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
		/// <summary>When above zero, each frame advances by this much instead of by the real clock.</summary>
		public static float captureDeltaTime { get; set; }

		internal static void BeginFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			float real = frameCount == 0 ? 0f : (float)(now - s_LastFrameRealtime);
			s_LastFrameRealtime = now;
			// the first frame has no previous one to measure from: it counts as one fixed step
			float dt = captureDeltaTime > 0f ? captureDeltaTime : frameCount == 0 ? fixedDeltaTime : Math.Min(real, maximumDeltaTime);
			frameCount++;
			s_UnscaledDeltaTime = dt;
			s_UnscaledTime += dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
			s_SmoothDeltaTime = s_SmoothDeltaTime == 0f ? s_DeltaTime : s_SmoothDeltaTime * 0.8f + s_DeltaTime * 0.2f;
		}

		internal static int FixedSteps()
		{
			if (fixedDeltaTime <= 0f) return 0;
			int steps = 0;
			double t = s_FixedTime;
			while (t + fixedDeltaTime <= s_Time + 1e-9 && steps < 100)
			{
				t += fixedDeltaTime;
				steps++;
			}
			return steps;
		}

		internal static void BeginFixedStep()
		{
			s_FixedTime += fixedDeltaTime;
			s_InFixedStep = true;
		}

		internal static void EndFixedStep() => s_InFixedStep = false;

		internal static void OnLevelLoaded() => s_LevelLoadTime = s_Time;
	}
}
