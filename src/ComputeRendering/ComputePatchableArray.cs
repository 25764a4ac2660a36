/*
 * Keeps a CPU array of struct values and a GPU buffer of the same length, and uploads only the
 * entries that changed. Allocate hands out indices from a free-index stack and doubles the CPU
 * arrays when full; SetData, GetDataWriteable and Free record the touched indices in a dirty set.
 * Update runs once per upload: it creates or resizes the GPU buffer to match the CPU capacity,
 * then packs the dirty indices and their values into ring-buffered staging buffers and dispatches
 * the patch kernel. Resizing copies the old GPU contents into the larger buffer with the copy
 * kernel before patches are applied.
 */
using RENMETIX;
using C3.Profiling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
	public sealed class ComputePatchableArray<T> where T : struct
	{
		private static int PATCH_OFFSETS_ID = Shader.PropertyToID("patchOffsets");
		private static int PATCH_DATA_ID = Shader.PropertyToID("patchData");
		private static int OUT_DATA_ID = Shader.PropertyToID("outData");
		private static int NUM_PATCHES_ID = Shader.PropertyToID("numPatches");
		/// <summary>
		/// Kernel indices into patchShader; the Dispatch calls below pass the literals 0 and 1, so
		/// these values and those literals must stay in step.
		/// </summary>
		private static int PATCH_KERNEL_ID = 0;
		private static int COPY_KERNEL_ID = 1;

		/// <summary>
		/// Stack of free indices: entries at positions from allocatedItemCount upward are handed
		/// out next, and entries below it are stale until Free writes a returned index there.
		/// </summary>
		private int[] freeItemIndices;
		private T[] items;
		private int allocatedItemCount;
		/// <summary>
		/// High-water mark of allocatedItemCount, reported through GetMaxAllocatedItemCount; only
		/// Clear lowers it.
		/// </summary>
		private int maxAllocatedItemCount;
		/// <summary>
		/// A set, so several writes to one index in a frame produce a single patch carrying the
		/// latest value.
		/// </summary>
		private HashSet<int> dirtyItemIndices;

		private ComputeMultiBufferedBuffer<PatchOffsetData> patchOffsetsBuffer = new ComputeMultiBufferedBuffer<PatchOffsetData>(RenderingSystem.NUM_RING_BUFFERS, 32);
		private ComputeMultiBufferedBuffer<T> patchDataBuffer = new ComputeMultiBufferedBuffer<T>(RenderingSystem.NUM_RING_BUFFERS, 32);
		private ComputeBuffer computeBuffer;
		private ComputeBufferType computeBufferType;
		private ComputeBufferMode computeBufferMode;
		private ComputeShader patchShader;
		private ProfilerMarker patchProfileMarker;
		private ProfilerMarker reallocateProfileMarker;

		/// <summary>
		/// initialCapacity must be at least 1, because growth doubles the length and a zero
		/// capacity stays zero, so the first Allocate would index past the end. The GPU buffer is
		/// not created here but on the first Update.
		/// </summary>
		public ComputePatchableArray(ComputeShader patchShader, ComputeBufferType computeBufferType, ComputeBufferMode computeBufferMode, int initialCapacity)
		{
			this.patchShader = patchShader;
			this.computeBufferType = computeBufferType;
			this.computeBufferMode = computeBufferMode;
			this.freeItemIndices = new int[initialCapacity];
			this.items = new T[initialCapacity];
			this.dirtyItemIndices = new HashSet<int>(capacity: initialCapacity);

			for (var i = 0; i < initialCapacity; i++)
				this.freeItemIndices[i] = i;

			this.patchProfileMarker = new ProfilerMarker($"Patch {typeof(T).Name}");
			this.reallocateProfileMarker = new ProfilerMarker($"Reallocate {typeof(T).Name}");
		}

		public int Allocate(T item)
		{
			// Growth happens only when every index is in use, so no old free entry is lost by
			// replacing the array; only the new indices need filling. Example: capacity 4 and full
			// gives capacity 8, and the next Allocate returns 4. The GPU buffer follows on the
			// next Update.
			if (this.allocatedItemCount == this.items.Length)
			{
				var oldItemCount = this.items.Length;
				var newItemCount = this.items.Length * 2;

				var newIndices = new int[newItemCount];
				this.freeItemIndices = newIndices;
				for (var i = oldItemCount; i < newItemCount; i++)
					this.freeItemIndices[i] = i;

				var newItems = new T[newItemCount];
				Array.Copy(this.items, newItems, oldItemCount);
				this.items = newItems;
			}

			// Freed indices are reused last-in first-out: after allocating 0, 1 and 2 and freeing
			// 1, position 2 holds 1, so the next Allocate returns 1.
			var idx = this.freeItemIndices[this.allocatedItemCount++];
			this.maxAllocatedItemCount = Math.Max(this.allocatedItemCount, this.maxAllocatedItemCount);
			this.items[idx] = item;
			this.dirtyItemIndices.Add(idx);
			return idx;
		}

		/// <summary>
		/// The index is marked dirty before the caller writes through the reference; a write made
		/// after the next Update is not uploaded unless the index is marked again.
		/// </summary>
		public ref T GetDataWriteable(int idx)
		{
			this.dirtyItemIndices.Add(idx);
			return ref this.items[idx];
		}

		public void SetData(int idx, T data)
		{
			this.dirtyItemIndices.Add(idx);
			this.items[idx] = data;
		}

		/// <summary>
		/// Overwriting with emptyItem and marking it dirty puts the empty value on the GPU too.
		/// Each index must be freed only once while allocated, since every call pops the allocated
		/// count.
		/// </summary>
		public void Free(int idx, T emptyItem)
		{
			this.freeItemIndices[--this.allocatedItemCount] = idx;
			this.items[idx] = emptyItem;
			this.dirtyItemIndices.Add(idx);
		}

		/// <summary>
		/// Only returns the index to the stack; the CPU value and GPU contents stay unchanged until
		/// the index is allocated again.
		/// </summary>
		public void Free(int idx)
		{
			this.freeItemIndices[--this.allocatedItemCount] = idx;
		}

		public void Update()
		{
			// The GPU buffer takes the CPU capacity. A mismatch means Allocate grew the arrays
			// since the last Update, so resizing comes before patching to keep dirty indices
			// inside the buffer.
			if (this.computeBuffer == null)
			{
				this.computeBuffer = new ComputeBuffer(this.items.Length, UnsafeUtility.SizeOf<T>(), this.computeBufferType, this.computeBufferMode);
			}
			else if (this.computeBuffer.count != this.items.Length)
			{
				using (this.reallocateProfileMarker.Auto())
					this.reallocateBuffer();
			}

			if (this.dirtyItemIndices.Count > 0)
			{
				using (this.patchProfileMarker.Auto())
				{
					// Fills two parallel staging arrays: slot i of patchOffsets holds the
					// destination index and slot i of patchData holds that index's current value.
					var count = this.dirtyItemIndices.Count;

					var patchOffsets = this.patchOffsetsBuffer.BeginWrite(count);
					var patchData = this.patchDataBuffer.BeginWrite(count);

					var i = 0;
					foreach (var dirtyItemIndex in this.dirtyItemIndices)
					{
						patchOffsets[i] = new PatchOffsetData
						{
							offset = dirtyItemIndex
						};

						patchData[i] = this.items[dirtyItemIndex];

						i++;
					}

					var patchOffsetsComputeBuffer = this.patchOffsetsBuffer.EndWrite(count);
					var patchDataComputeBuffer = this.patchDataBuffer.EndWrite(count);

					this.patchShader.SetInt(ComputePatchableArray<T>.NUM_PATCHES_ID, count);
					this.patchShader.SetBuffer(ComputePatchableArray<T>.PATCH_KERNEL_ID, ComputePatchableArray<T>.PATCH_OFFSETS_ID, patchOffsetsComputeBuffer);
					this.patchShader.SetBuffer(ComputePatchableArray<T>.PATCH_KERNEL_ID, ComputePatchableArray<T>.PATCH_DATA_ID, patchDataComputeBuffer);
					this.patchShader.SetBuffer(ComputePatchableArray<T>.PATCH_KERNEL_ID, ComputePatchableArray<T>.OUT_DATA_ID, this.computeBuffer);
					// One group per COMPUTE_SHADER_THREAD_COUNT patches, rounded up: with a thread
					// count of 64, 130 patches dispatch 3 groups.
					var workgroupCount = Mathf.CeilToInt((float)count / (float)RenderingSystem.COMPUTE_SHADER_THREAD_COUNT);
					this.patchShader.Dispatch(0, workgroupCount, 1, 1);
				}
			}

			// Runs whether or not anything was patched, so each Update starts the next frame with
			// an empty set.
			dirtyItemIndices.Clear();
		}

		/// <summary>
		/// Makes a buffer with the current CPU capacity and the old stride and runs the copy kernel
		/// over the old element count, reading the old buffer through patchData and writing the new
		/// one through outData. The old buffer is released after the dispatch is issued.
		/// computeBuffer must already exist.
		/// </summary>
		private void reallocateBuffer()
		{
			var numPatches = this.computeBuffer.count;

			var newBuffer = new ComputeBuffer(this.items.Length, this.computeBuffer.stride, this.computeBufferType, this.computeBufferMode);

			this.patchShader.SetInt(ComputePatchableArray<T>.NUM_PATCHES_ID, numPatches);
			this.patchShader.SetBuffer(ComputePatchableArray<T>.COPY_KERNEL_ID, ComputePatchableArray<T>.PATCH_OFFSETS_ID, this.patchOffsetsBuffer.GetBuffer());
			this.patchShader.SetBuffer(ComputePatchableArray<T>.COPY_KERNEL_ID, ComputePatchableArray<T>.PATCH_DATA_ID, this.computeBuffer);
			this.patchShader.SetBuffer(ComputePatchableArray<T>.COPY_KERNEL_ID, ComputePatchableArray<T>.OUT_DATA_ID, newBuffer);
			var workgroupCount = Mathf.CeilToInt((float)numPatches / (float)RenderingSystem.COMPUTE_SHADER_THREAD_COUNT);
			this.patchShader.Dispatch(1, workgroupCount, 1, 1);

			this.computeBuffer.Release();
			this.computeBuffer = newBuffer;
		}

		/// <summary>
		/// Runs the copy kernel even when the size is unchanged; Update must have run once so that
		/// computeBuffer exists.
		/// </summary>
		public void forceUpload()
		{
			this.reallocateBuffer();
		}

		public ComputeBuffer getBuffer()
		{
			return this.computeBuffer;
		}

		/// <summary>
		/// Resets only the CPU side and keeps the capacity; nothing is marked dirty, so the GPU
		/// buffer keeps its contents until indices are written again.
		/// </summary>
		public void Clear()
		{
			this.allocatedItemCount = 0;
			this.maxAllocatedItemCount = 0;

			this.dirtyItemIndices.Clear();

			for (var i = 0; i < this.items.Length; i++)
				this.items[i] = new T();

			for (var i = 0; i < this.freeItemIndices.Length; i++)
				this.freeItemIndices[i] = i;
		}

		/// <summary>
		/// Leaves both staging buffers null, so Update cannot be called after this.
		/// </summary>
		public void Cleanup()
		{
			this.patchOffsetsBuffer.Cleanup();
			this.patchOffsetsBuffer = null;

			this.patchDataBuffer.Cleanup();
			this.patchDataBuffer = null;

			if (this.computeBuffer != null)
			{
				this.computeBuffer.Release();
				this.computeBuffer = null;
			}
		}

		public int GetAllocatedItemCount()
		{
			return this.allocatedItemCount;
		}

		public int GetMaxAllocatedItemCount()
		{
			return this.maxAllocatedItemCount;
		}

		public int GetCapacity()
		{
			return this.items.Length;
		}

		public void DrawEditor(EditorGUI gui)
		{
			gui.Text($"{typeof(T).Name}: {this.allocatedItemCount}");
		}
	}
}
