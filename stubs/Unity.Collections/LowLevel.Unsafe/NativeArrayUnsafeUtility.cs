// Stand-in for Unity.Collections.LowLevel.Unsafe's NativeArrayUnsafeUtility: the raw pointer of a NativeArray.
namespace Unity.Collections.LowLevel.Unsafe
{
	public static unsafe class NativeArrayUnsafeUtility
	{
		public static void* GetUnsafePtr<T>(this NativeArray<T> nativeArray) where T : struct
		{
			return nativeArray.m_Buffer;
		}

		public static void* GetUnsafeBufferPointerWithoutChecks<T>(NativeArray<T> nativeArray) where T : struct
		{
			return nativeArray.m_Buffer;
		}
	}
}
