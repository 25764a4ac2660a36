// Stand-in for Unity.Collections' Allocator, NativeArrayOptions, NativeLeakDetection and the [ReadOnly] job field attribute.
using System;

namespace Unity.Collections
{
	/// <summary>
	/// AudioKernel is not defined here, unlike Unity.
	/// </summary>
	public enum Allocator
	{
		Invalid = 0,
		None = 1,
		Temp = 2,
		TempJob = 3,
		Persistent = 4,
	}

	public enum NativeArrayOptions
	{
		UninitializedMemory = 0,
		ClearMemory = 1,
	}

	public enum NativeLeakDetectionMode
	{
		Disabled,
		Enabled,
		EnabledWithStackTrace,
	}

	public static class NativeLeakDetection
	{
		public static NativeLeakDetectionMode Mode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
	public sealed class ReadOnlyAttribute : Attribute
	{
	}
}
