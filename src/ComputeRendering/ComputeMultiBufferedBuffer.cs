/*
 * Uploads data through a ring of GPU buffers. A caller fills the NativeArray returned by
 * BeginWrite, and EndWrite then moves to the next buffer in the ring, grows it if needed, copies
 * the first count items into it and returns it. GetBuffer returns the buffer at the current ring
 * position. The staging NativeArray is reused across writes while it is large enough.
 */
namespace ComputeRendering
{
    using RENMETIX;
    using Unity.Collections;
    using UnityEngine;
    using Unity.Collections.LowLevel.Unsafe;

    public sealed class ComputeMultiBufferedBuffer<T> where T: struct
    {
        /// <summary>
        /// Starts at 0, so with two or more buffers the first EndWrite writes buffer 1; with three
        /// buffers the order is 1, 2, 0, 1.
        /// </summary>
        private int computeBufferIdx;
        private ComputeBuffer[] computeBuffers;
        private NativeArray<T> data;

        public ComputeMultiBufferedBuffer(int numBuffers, int initialCapacity)
        {
            this.computeBuffers = new ComputeBuffer[numBuffers];
            for (int i = 0; i < numBuffers; i += 1)
            {
                this.computeBuffers[i] = new ComputeBuffer(initialCapacity, UnsafeUtility.SizeOf<T>(), ComputeBufferType.Structured, ComputeBufferMode.Immutable);
            }
        }

        public NativeArray<T> BeginWrite(int count)
        {
            // Replacing the array drops earlier contents, so data is written only after this call
            // returns.
            if ((!this.data.IsCreated) || (this.data.Length < count))
            {
                if (this.data.IsCreated)
                {
                    this.data.Dispose();
                }
                this.data = new NativeArray<T>(RenderingSystem.CeilPower2(count), Allocator.Persistent);
            }

            return this.data;
        }

        /// <summary>
        /// count must not exceed the length of the array from BeginWrite, since that array is the
        /// upload source.
        /// </summary>
        public ComputeBuffer EndWrite(int count)
        {
            this.computeBufferIdx = (this.computeBufferIdx + 1) % this.computeBuffers.Length;
            ComputeBuffer computeBuffer = this.computeBuffers[this.computeBufferIdx];
            if ((computeBuffer == null) || (computeBuffer.count < count))
            {
                if (computeBuffer != null)
                {
                    computeBuffer.Release();
                }
                // Sized from the staging array, which is at least count long after
                // BeginWrite(count).
                computeBuffer = new ComputeBuffer(RenderingSystem.CeilPower2(this.data.Length), UnsafeUtility.SizeOf<T>(), ComputeBufferType.Structured, ComputeBufferMode.Immutable);
                this.computeBuffers[this.computeBufferIdx] = computeBuffer;
            }
            computeBuffer.SetData(this.data, 0, 0, count);
            return computeBuffer;
        }

        public ComputeBuffer GetBuffer()
        {
            return this.computeBuffers[this.computeBufferIdx];
        }

        public void Cleanup()
        {
            for (int i = 0; i < this.computeBuffers.Length; i += 1)
            {
                if (this.computeBuffers[i] != null)
                {
                    this.computeBuffers[i].Release();
                }
            }
            this.computeBuffers = null;
            if (this.data.IsCreated)
            {
                this.data.Dispose();
            }
        }
    }
}
