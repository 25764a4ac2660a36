// Stand-in for the engine's UnityEngine.Screen and SystemInfo (and their UnityEngine.Device mirrors): a headless display
// of fixed size that keeps the mode it is set to, and a machine described from what .NET can tell.
using System;

namespace UnityEngine
{
	public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public static class Screen
	{
		static Resolution s_Current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		public static int width => s_Current.width;
		public static int height => s_Current.height;
		public static Resolution currentResolution => s_Current;
		/// <summary>
		/// Unity lists the modes the monitor reports. This stub returns the same three 60 Hz modes
		/// every time, in a new array on each read.
		/// </summary>
		public static Resolution[] resolutions => new[]
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		/// <summary>
		/// Unity exposes fullScreenMode as a public property. Here it is private, so the mode that
		/// SetResolution stores cannot be read back.
		/// </summary>
		static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
		{
			s_Current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : s_Current.refreshRate };
			fullScreenMode = fullscreenMode;
		}
	}

	[Flags]
	public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }

	public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

	public enum RenderingThreadingMode { Direct, SingleThreaded, MultiThreaded, LegacyJobified, NativeGraphicsJobs, NativeGraphicsJobsWithoutRenderThread }

	public static class SystemInfo
	{

		public static string deviceModel => Environment.MachineName;
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
		/// <summary>
		/// This gives the .NET process architecture name, not the processor model string that Unity
		/// reports.
		/// </summary>
		public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
		public static int processorCount => Environment.ProcessorCount;
		/// <summary>
		/// This is fixed at 0, where Unity reports the processor frequency in MHz.
		/// </summary>
		public static int processorFrequency => 0;
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static string graphicsDeviceName => "Null Device";
		public static int graphicsDeviceID => 0;
		public static string graphicsDeviceVendor => "None";
		public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
		public static int graphicsMemorySize => 0;
		public static bool graphicsMultiThreaded => false;
		public static int graphicsShaderLevel => 50;
		public static RenderingThreadingMode renderingThreadingMode => RenderingThreadingMode.Direct;
		public static bool supportsAsyncGPUReadback => false;
		public static bool supportsComputeShaders => true; // the stand-in graphics device takes compute shaders (dispatching does nothing)
		public static bool supportsGraphicsFence => false;
		public static bool supports3DTextures => false;
		public static int computeSubGroupSize => 0;
		public static int maxComputeWorkGroupSize => 0;
		public static int maxComputeWorkGroupSizeX => 0;
		public static int maxComputeWorkGroupSizeY => 0;
		public static int maxComputeWorkGroupSizeZ => 0;
		public static CopyTextureSupport copyTextureSupport => CopyTextureSupport.None;
	}
}

namespace UnityEngine.Device
{
	public static class Screen
	{
		public static Resolution currentResolution => UnityEngine.Screen.currentResolution;
	}

	/// <summary>
	/// Only these members are forwarded, while Unity's UnityEngine.Device.SystemInfo mirrors all of
	/// UnityEngine.SystemInfo.
	/// </summary>
	public static class SystemInfo
	{
		public static string operatingSystem => UnityEngine.SystemInfo.operatingSystem;
		public static string processorType => UnityEngine.SystemInfo.processorType;
		public static int processorCount => UnityEngine.SystemInfo.processorCount;
		public static int systemMemorySize => UnityEngine.SystemInfo.systemMemorySize;
		public static string graphicsDeviceName => UnityEngine.SystemInfo.graphicsDeviceName;
		public static string graphicsDeviceVendor => UnityEngine.SystemInfo.graphicsDeviceVendor;
	}
}
