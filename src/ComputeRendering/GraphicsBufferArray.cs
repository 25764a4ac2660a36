/*
 * Keeps a CPU array of struct values mirrored in a GraphicsBuffer, using the same free-index stack
 * and doubling growth as the compute-buffer array, but with no Free. Any change sets one dirty
 * flag, and update uploads the whole range from index 0 up to the high-water mark rather than
 * single entries. update must run after allocations so that the GPU buffer follows the CPU
 * capacity.
 */
using RENMETIX;
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
	public sealed class GraphicsBufferArray<T> where T : struct
	{
		private int[] freeItemIndices;
		private T[] items;
		private int allocatedItemCount;
		private int maxAllocatedItemCount;
		private bool isDirty;

		private GraphicsBuffer graphicsBuffer;
		private GraphicsBuffer.Target target;

		public GraphicsBufferArray(GraphicsBuffer.Target target, int initialCapacity)
		{
			this.target = target;
			this.freeItemIndices = new int[initialCapacity];
			this.items = new T[initialCapacity];
			this.isDirty = true;

			for (var i = 0; i < initialCapacity; i++)
				this.freeItemIndices[i] = i;

			this.graphicsBuffer = new GraphicsBuffer(target, this.items.Length, UnsafeUtility.SizeOf<T>());
		}

		public int Allocate(T item)
		{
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

			var idx = this.freeItemIndices[this.allocatedItemCount++];
			this.maxAllocatedItemCount = Math.Max(this.allocatedItemCount, this.maxAllocatedItemCount);
			this.items[idx] = item;
			this.isDirty = true;
			return idx;
		}

		public void update()
		{
			// A larger buffer replaces the old one without copying, so the dirty flag forces a
			// full upload into it.
			if (this.graphicsBuffer.count != this.items.Length)
			{
				var newBuffer = new GraphicsBuffer(target, this.items.Length, this.graphicsBuffer.stride);
				this.graphicsBuffer.Release();
				this.graphicsBuffer = newBuffer;
				this.isDirty = true;
			}

			if (this.isDirty)
			{
				// Uploads elements 0 to maxAllocatedItemCount − 1; for example, after five
				// allocations the first five items are sent.
				this.graphicsBuffer.SetData(this.items, 0, 0, this.maxAllocatedItemCount);
				this.isDirty = false;
			}
		}

		public GraphicsBuffer getBuffer()
		{
			return this.graphicsBuffer;
		}

		/// <summary>
		/// Resets CPU state only and clears the dirty flag, so nothing is uploaded until the next
		/// Allocate.
		/// </summary>
		public void clear()
		{
			this.allocatedItemCount = 0;
			this.maxAllocatedItemCount = 0;
			this.isDirty = false;

			for (var i = 0; i < this.items.Length; i++)
				this.items[i] = new T();

			for (var i = 0; i < this.freeItemIndices.Length; i++)
				this.freeItemIndices[i] = i;
		}

		public void Cleanup()
		{
			graphicsBuffer.Dispose();
			graphicsBuffer = null;
		}

		public void drawEditor(EditorGUI gui)
		{
			gui.Text($"{typeof(T).Name}: {this.allocatedItemCount}");
		}
	}
}
