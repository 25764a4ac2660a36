// Stand-in for the engine's fonts, immediate-mode GUI styles, frame timings and microphones: there is no font renderer, GPU or audio input (one silent microphone).
using System;

namespace UnityEngine
{
	public class Font : Object
	{
	}

	public sealed class GUIStyle
	{
	}

	public struct FrameTiming
	{
		public double cpuFrameTime;
		public double gpuFrameTime;
	}

	// Captures the time of the last frame as the CPU's; there is no GPU to time.
	public static class FrameTimingManager
	{
		static FrameTiming latest;
		static bool captured;

		public static void CaptureFrameTimings()
		{
			latest = new FrameTiming
			{
				cpuFrameTime = Time.unscaledDeltaTime * 1000.0,
				gpuFrameTime = 0.0,
			};
			captured = true;
		}

		public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings)
		{
			if (!captured || numFrames == 0 || timings.Length == 0)
				return 0;
			timings[0] = latest;
			return 1;
		}
	}

	// There is no audio input: one device, the system's default input, is listed; what it records is silence (see Whisper.Utils.MicrophoneRecord).
	public static class Microphone
	{
		public static string[] devices => new string[] { "Default microphone" };
	}
}
