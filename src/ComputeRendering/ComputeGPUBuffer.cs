/*
 * Lazily creates a GPU buffer of T and grows it on demand. Reserve returns a buffer holding at
 * least the requested count, and replaces the old one, dropping its contents, only when it is too
 * small; Cleanup disposes it.
 */
namespace ComputeRendering
{
    using RENMETIX;
    using UnityEngine;
    using Unity.Collections.LowLevel.Unsafe;

    public sealed class ComputeGPUBuffer<T> where T: struct
    {
        private ComputeBuffer computeBuffer;
        private ComputeBufferType computeBufferType;
        private ComputeBufferMode computeBufferMode;

        public ComputeGPUBuffer(ComputeBufferType computeBufferType, ComputeBufferMode computeBufferMode = ComputeBufferMode.Immutable)
        {
            this.computeBufferType = computeBufferType;
            this.computeBufferMode = computeBufferMode;
        }

        public ComputeBuffer Reserve(int capacity)
        {
            // The buffer never shrinks: asking for 100 after 200 keeps the 200-element buffer.
            if ((this.computeBuffer == null) || (this.computeBuffer.count < capacity))
            {
                if (this.computeBuffer != null)
                {
                    this.computeBuffer.Release();
                }
                this.computeBuffer = new ComputeBuffer(capacity, UnsafeUtility.SizeOf<T>(), this.computeBufferType, this.computeBufferMode);
            }
            return this.computeBuffer;
        }

        public void Cleanup()
        {
            if (this.computeBuffer != null)
            {
                this.computeBuffer.Dispose();
                this.computeBuffer = null;
            }
        }
    }
}
