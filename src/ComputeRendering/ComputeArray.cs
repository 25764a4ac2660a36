/*
 * Keeps a CPU-side array of structs mirrored into a Unity ComputeBuffer. Allocate places each item
 * at the next index from freeItemIndices and doubles both arrays when full. UpdateGpuBuffer
 * recreates the GPU buffer when its length no longer matches, and uploads the used prefix when the
 * array is dirty. Clear resets every slot for reuse and keeps the capacity, while Cleanup disposes
 * the GPU buffer.
 */
namespace ComputeRendering
{
    using RENMETIX;
    using System;
    using UnityEngine;
    using Unity.Collections.LowLevel.Unsafe;

    public sealed class ComputeArray<T> where T: struct
    {
        /// <summary>
        /// Nothing in this class puts an index back, so slots come out in order as 0, 1, 2 and so
        /// on.
        /// </summary>
        private int[] freeItemIndices;
        private T[] items;
        private int allocatedItemCount;
        /// <summary>
        /// Highest count reached since the last Clear; each upload copies this many items.
        /// </summary>
        private int maxAllocatedItemCount;
        private bool isDirty;
        private ComputeBuffer computeBuffer;
        private ComputeBufferType computeBufferType;
        private ComputeBufferMode computeBufferMode;

        public ComputeArray(ComputeBufferType computeBufferType, ComputeBufferMode computeBufferMode, int initialCapacity)
        {
            this.computeBufferType = computeBufferType;
            this.computeBufferMode = computeBufferMode;
            this.freeItemIndices = new int[initialCapacity];
            this.items = new T[initialCapacity];
            this.isDirty = true;

            // initialCapacity must be above zero, since growth doubles the length.
            for (int i = 0; i < initialCapacity; i += 1)
            {
                this.freeItemIndices[i] = i;
            }

            this.computeBuffer = new ComputeBuffer(this.items.Length, UnsafeUtility.SizeOf<T>(), this.computeBufferType, this.computeBufferMode);
        }

        public int Allocate(T item)
        {
            // Example: with capacity 4 and 4 items, the arrays grow to 8, indices 4 to 7 become
            // free, and the next item lands at 4. Only the new part of freeItemIndices is filled,
            // because the lower entries are not read again before a Clear refills them.
            if (this.allocatedItemCount == this.items.Length)
            {
                int oldLength = this.items.Length;
                int newLength = this.items.Length * 2;

                this.freeItemIndices = new int[newLength];
                for (int i = oldLength; i < newLength; i += 1)
                {
                    this.freeItemIndices[i] = i;
                }

                T[] newItems = new T[newLength];
                Array.Copy(this.items, newItems, oldLength);
                this.items = newItems;
            }

            int idx = this.freeItemIndices[this.allocatedItemCount++];
            this.maxAllocatedItemCount = Math.Max(this.allocatedItemCount, this.maxAllocatedItemCount);
            this.items[idx] = item;
            this.isDirty = true;

            return idx;
        }

        public ref T GetData(int idx)
        {
            // Callers may write through the returned reference, so even a read marks the array for
            // upload.
            this.isDirty = true;
            return ref this.items[idx];
        }

        public void UpdateGpuBuffer()
        {
            // After growth the GPU buffer is replaced at the new length, and its old contents are
            // not carried over, so a full upload is forced.
            if (this.computeBuffer.count != this.items.Length)
            {
                ComputeBuffer newComputeBuffer = new ComputeBuffer(this.items.Length, this.computeBuffer.stride, this.computeBufferType, this.computeBufferMode);
                this.computeBuffer.Release();
                this.computeBuffer = newComputeBuffer;
                this.isDirty = true;
            }

            if (this.isDirty)
            {
                this.computeBuffer.SetData(this.items, 0, 0, this.maxAllocatedItemCount);
                this.isDirty = false;
            }
        }

        public ComputeBuffer GetBuffer()
        {
            return this.computeBuffer;
        }

        public void Clear()
        {
            this.allocatedItemCount = 0;
            this.maxAllocatedItemCount = 0;
            // The GPU buffer keeps its old contents, and nothing needs uploading until the next
            // Allocate.
            this.isDirty = false;

            for (int i = 0; i < this.items.Length; i += 1)
            {
                this.items[i] = new T();
            }

            for (int i = 0; i < this.items.Length; i += 1)
            {
                this.freeItemIndices[i] = i;
            }
        }

        public void Cleanup()
        {
            // The array has no GPU buffer afterwards, so this should be the last call on it.
            this.computeBuffer.Dispose();
            this.computeBuffer = null;
        }

        public int GetAllocatedItemCount()
        {
            return this.allocatedItemCount;
        }

        public void DrawEditor(EditorGUI gui)
        {
            gui.Text(typeof(T).Name + ": " + this.allocatedItemCount);
        }
    }
}
