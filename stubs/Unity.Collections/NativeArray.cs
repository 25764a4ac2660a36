// Stand-in for Unity.Collections' NativeArray<T>: a fixed-length array in real unmanaged memory.
using System;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Collections
{
	public unsafe struct NativeArray<T> : IDisposable where T : struct
	{
		internal void* m_Buffer;
		internal int m_Length;
		internal Allocator m_AllocatorLabel;

		public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
		{
			if (length < 0)
				throw new ArgumentOutOfRangeException(nameof(length));
			// Invalid and None are accepted here, while Unity's NativeArray throws for them;
			// Dispose below skips freeing a buffer with either label.
			long size = (long)UnsafeUtility.SizeOf<T>() * length;
			m_Buffer = UnsafeUtility.Malloc(size, 16, allocator);
			m_Length = length;
			m_AllocatorLabel = allocator;
			if (options == NativeArrayOptions.ClearMemory)
				UnsafeUtility.MemClear(m_Buffer, size);
		}

		public int Length => m_Length;

		public bool IsCreated => m_Buffer != null;

		public T this[int index]
		{
			get
			{
				CheckIndex(index);
				return UnsafeUtility.ReadArrayElement<T>(m_Buffer, index);
			}
			set
			{
				CheckIndex(index);
				UnsafeUtility.WriteArrayElement(m_Buffer, index, value);
			}
		}

		public void Dispose()
		{
			if (m_Buffer != null && m_AllocatorLabel > Allocator.None)
				UnsafeUtility.Free(m_Buffer, m_AllocatorLabel);
			m_Buffer = null;
			m_Length = 0;
		}

		public void CopyFrom(T[] array)
		{
			if (array.Length != m_Length)
				throw new ArgumentException("source and destination length must be the same");
			Copy(array, 0, this, 0, m_Length);
		}

		public T[] ToArray()
		{
			T[] array = new T[m_Length];
			for (int i = 0; i < m_Length; i++)
				array[i] = UnsafeUtility.ReadArrayElement<T>(m_Buffer, i);
			return array;
		}

		public static void Copy(T[] src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
		{
			if (length < 0 || srcIndex < 0 || srcIndex + length > src.Length || dstIndex < 0 || dstIndex + length > dst.m_Length)
				throw new ArgumentOutOfRangeException(nameof(length));
			for (int i = 0; i < length; i++)
				UnsafeUtility.WriteArrayElement(dst.m_Buffer, dstIndex + i, src[srcIndex + i]);
		}

		public static void Copy(NativeArray<T> src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
		{
			if (length < 0 || srcIndex < 0 || srcIndex + length > src.m_Length || dstIndex < 0 || dstIndex + length > dst.m_Length)
				throw new ArgumentOutOfRangeException(nameof(length));
			int size = UnsafeUtility.SizeOf<T>();
			UnsafeUtility.MemCpy((byte*)dst.m_Buffer + (long)dstIndex * size, (byte*)src.m_Buffer + (long)srcIndex * size, (long)length * size);
		}

		private void CheckIndex(int index)
		{
			if ((uint)index >= (uint)m_Length)
				throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
		}
	}
}
