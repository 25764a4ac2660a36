// Helpers of the engine stand-in: views of unmanaged bytes as spans and as NativeArrays that own no memory.
using System;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace UnityEngine
{
	internal static unsafe class NativeViews
	{
		public static NativeArray<byte> Allocate(int length) => new NativeArray<byte>(Math.Max(1, length), Allocator.Persistent);

		public static Span<byte> Bytes(NativeArray<byte> bytes) => bytes.IsCreated ? new Span<byte>(NativeArrayUnsafeUtility.GetUnsafePtr(bytes), bytes.Length) : Span<byte>.Empty;

		public static Span<T> Items<T>(NativeArray<T> array) where T : struct => array.IsCreated ? new Span<T>(NativeArrayUnsafeUtility.GetUnsafePtr(array), array.Length) : Span<T>.Empty;

		// A NativeArray over memory it does not own: it frees nothing when disposed.
		public static NativeArray<T> View<T>(void* memory, int count) where T : struct
		{
			var view = new NativeArray<T>();
			view.m_Buffer = memory;
			view.m_Length = count;
			view.m_AllocatorLabel = Allocator.None;
			return view;
		}

		public static NativeArray<T> View<T>(NativeArray<byte> bytes, int byteOffset, int count) where T : struct => View<T>((byte*)NativeArrayUnsafeUtility.GetUnsafePtr(bytes) + byteOffset, count);

		public static NativeArray<T> View<T>(NativeArray<byte> bytes) where T : struct => View<T>(bytes, 0, bytes.Length / UnsafeUtility.SizeOf<T>());

	}
}
