// Stand-in for Unity.Collections.LowLevel.Unsafe's UnsafeUtility: real unmanaged memory and raw element access.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MemoryUnsafe = System.Runtime.CompilerServices.Unsafe;

namespace Unity.Collections.LowLevel.Unsafe
{
	public static unsafe class UnsafeUtility
	{
		public static int SizeOf<T>() where T : struct
		{
			return MemoryUnsafe.SizeOf<T>();
		}

		public static int SizeOf(Type type)
		{
			return RuntimeHelpers.SizeOf(type.TypeHandle);
		}

		public static T ReadArrayElement<T>(void* source, int index)
		{
			return MemoryUnsafe.Read<T>((byte*)source + (long)index * MemoryUnsafe.SizeOf<T>());
		}

		public static void WriteArrayElement<T>(void* destination, int index, T value)
		{
			MemoryUnsafe.Write((byte*)destination + (long)index * MemoryUnsafe.SizeOf<T>(), value);
		}

		public static void* Malloc(long size, int alignment, Allocator allocator)
		{
			// The allocator label is ignored, so every label takes the same heap memory, while
			// Unity serves Temp, TempJob and Persistent from separate allocators.
			return NativeMemory.AlignedAlloc((nuint)Math.Max(size, 1), (nuint)alignment);
		}

		public static void Free(void* memory, Allocator allocator)
		{
			NativeMemory.AlignedFree(memory);
		}

		public static void MemCpy(void* destination, void* source, long size)
		{
			Buffer.MemoryCopy(source, destination, size, size);
		}

		public static void MemClear(void* destination, long size)
		{
			NativeMemory.Clear(destination, (nuint)size);
		}
	}
}
