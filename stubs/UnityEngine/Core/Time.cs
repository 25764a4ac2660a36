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
		static double s_Time, s_UnscaledTime, s_FixedTime, s_FixedUnscaledTime, s_LevelLoadTime;
		static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime;
		static bool s_InFixedStep;
		static float s_TimeScale = 1f;

		public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
		public static double timeAsDouble => s_InFixedStep ? s_FixedTime : s_Time;
		public static float unscaledTime => (float)s_UnscaledTime;
		public static double unscaledTimeAsDouble => s_UnscaledTime;
		public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float smoothDeltaTime => s_SmoothDeltaTime;
		public static float fixedTime => (float)s_FixedTime;
		public static double fixedTimeAsDouble => s_FixedTime;
		public static float fixedUnscaledTime => (float)s_FixedUnscaledTime;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float maximumParticleDeltaTime { get; set; } = 0.03f;
		public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
		public static int frameCount { get; private set; }
		public static int renderedFrameCount => frameCount;
		public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
		public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;
		public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
		public static double timeSinceLevelLoadAsDouble => s_Time - s_LevelLoadTime;
		public static bool inFixedTimeStep => s_InFixedStep;
		/// <summary>When above zero, each frame advances by this much instead of by the real clock.</summary>
		public static float captureDeltaTime { get; set; }
		public static int captureFramerate
		{
			get => captureDeltaTime > 0f ? (int)Math.Round(1f / captureDeltaTime) : 0;
			set => captureDeltaTime = value > 0 ? 1f / value : 0f;
		}

		internal static void BeginFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			float real = frameCount == 0 ? 0f : (float)(now - s_LastFrameRealtime);
			s_LastFrameRealtime = now;
			float dt = captureDeltaTime > 0f ? captureDeltaTime : Math.Min(real, maximumDeltaTime);
			if (frameCount == 0 && captureDeltaTime <= 0f) dt = 0f;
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
			s_FixedUnscaledTime += fixedDeltaTime;
			s_InFixedStep = true;
		}

		internal static void EndFixedStep() => s_InFixedStep = false;

		internal static void OnLevelLoaded() => s_LevelLoadTime = s_Time;
	}
}
