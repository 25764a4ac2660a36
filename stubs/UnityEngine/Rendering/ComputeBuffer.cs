// Stand-in for the engine's ComputeBuffer, GraphicsBuffer and ComputeShader: no GPU; a buffer keeps the bytes set into it, a dispatch does nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
	// The bytes of a compute or graphics buffer.
	internal sealed class BufferStore
	{
		public NativeArray<byte> bytes;
		public readonly int count;
		public readonly int stride;

		public BufferStore(int count, int stride)
		{
			this.count = count;
			this.stride = stride;
			bytes = NativeViews.Allocate(count * stride);
		}

		public Span<byte> Bytes => NativeViews.Bytes(bytes);

		public void Write(ReadOnlySpan<byte> source, int byteOffset)
		{
			Span<byte> dst = Bytes.Slice(byteOffset);
			// Data past the buffer's end is dropped without error in this stub; Unity throws when
			// the range given to SetData does not fit the buffer.
			source.Slice(0, Math.Min(source.Length, dst.Length)).CopyTo(dst);
		}

		public void Write<T>(ReadOnlySpan<T> source, int bufferStartIndex) where T : struct => Write(MemoryMarshal.AsBytes(source), bufferStartIndex * Unsafe.SizeOf<T>());

		public void Read(Span<byte> destination, int byteOffset)
		{
			ReadOnlySpan<byte> src = Bytes.Slice(byteOffset);
			src.Slice(0, Math.Min(src.Length, destination.Length)).CopyTo(destination);
		}

		public void Release()
		{
			if (bytes.IsCreated)
				bytes.Dispose();
		}
	}

	public sealed class ComputeBuffer : IDisposable
	{
		internal BufferStore store;

		public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }

		public ComputeBuffer(int count, int stride, ComputeBufferType type, ComputeBufferMode usage = ComputeBufferMode.Immutable)
		{
			// The type and usage are ignored, so a buffer of any kind only stores bytes; Unity
			// uses them to create that kind of GPU buffer, such as an append or indirect-arguments
			// buffer.
			store = new BufferStore(count, stride);
		}

		public int count => store.count;
		public int stride => store.stride;

		public void SetData(Array data) => SetData(data, 0, 0, data.Length);



		public void SetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count) => SetArray(store, data, managedBufferStartIndex, computeBufferStartIndex, count);


		public void SetData<T>(NativeArray<T> data, int nativeBufferStartIndex, int computeBufferStartIndex, int count) where T : struct => store.Write<T>(NativeViews.Items(data).Slice(nativeBufferStartIndex, count), computeBufferStartIndex);

		public void GetData(Array data) => GetData(data, 0, 0, data.Length);

		public void GetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count) => GetArray(store, data, managedBufferStartIndex, computeBufferStartIndex, count);



		public void Release()
		{
			store?.Release();
			store = null;
		}

		public void Dispose() => Release();

		internal static void SetArray(BufferStore store, Array data, int managedStart, int bufferStart, int count)
		{
			int size = Marshal.SizeOf(data.GetType().GetElementType());
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				unsafe
				{
					store.Write(new ReadOnlySpan<byte>((byte*)handle.AddrOfPinnedObject() + managedStart * size, count * size), bufferStart * size);
				}
			}
			finally
			{
				handle.Free();
			}
		}

		internal static void GetArray(BufferStore store, Array data, int managedStart, int bufferStart, int count)
		{
			int size = Marshal.SizeOf(data.GetType().GetElementType());
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				unsafe
				{
					store.Read(new Span<byte>((byte*)handle.AddrOfPinnedObject() + managedStart * size, count * size), bufferStart * size);
				}
			}
			finally
			{
				handle.Free();
			}
		}
	}

	public sealed class GraphicsBuffer : IDisposable
	{
		public enum Target { Vertex = 1, Index = 2, CopySource = 4, CopyDestination = 8, Structured = 16, Raw = 32, Append = 64, Counter = 128, IndirectArguments = 256, Constant = 512 }

		[StructLayout(LayoutKind.Sequential)]
		public struct IndirectDrawIndexedArgs
		{
			public uint indexCountPerInstance;
			public uint instanceCount;
			public uint startIndex;
			public uint baseVertexIndex;
			public uint startInstance;
		}

		internal BufferStore store;

		public GraphicsBuffer(Target target, int count, int stride)
		{
			this.target = target;
			store = new BufferStore(count, stride);
		}

		public Target target { get; }
		public int count => store.count;
		public int stride => store.stride;

		public void SetData(Array data) => ComputeBuffer.SetArray(store, data, 0, 0, data.Length);
		public void SetData(Array data, int managedBufferStartIndex, int graphicsBufferStartIndex, int count) => ComputeBuffer.SetArray(store, data, managedBufferStartIndex, graphicsBufferStartIndex, count);

		public void Release()
		{
			store?.Release();
			store = null;
		}

		public void Dispose() => Release();
	}

	public sealed class ComputeShader : Object
	{
		[SerializeField] List<string> kernels = new List<string>();
		[SerializeField] internal PropertyValues values = new PropertyValues();
		[SerializeField] List<string> keywords = new List<string>();

		public int FindKernel(string name)
		{
			int index = kernels.IndexOf(name);
			if (index < 0)
			{
				kernels.Add(name);
				index = kernels.Count - 1;
			}
			return index;
		}


		/// <summary>
		/// The kernel index is ignored, so a buffer set for one kernel counts for all of them;
		/// Unity binds it to the given kernel only.
		/// </summary>
		public void SetBuffer(int kernelIndex, int nameID, ComputeBuffer buffer) => values.Set(nameID, buffer);
		public void SetBuffer(int kernelIndex, int nameID, GraphicsBuffer buffer) => values.Set(nameID, buffer);
		public void SetConstantBuffer(int nameID, ComputeBuffer buffer, int offset, int size) => values.Set(nameID, buffer);
		public void SetInt(int nameID, int val) => values.Set(nameID, val);
		public void EnableKeyword(string keyword)
		{
			if (!keywords.Contains(keyword))
				keywords.Add(keyword);
		}


		/// <summary>
		/// Does nothing in this stub, so buffers keep only what was set into them; Unity runs the
		/// kernel on the GPU.
		/// </summary>
		public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { }
	}
}
