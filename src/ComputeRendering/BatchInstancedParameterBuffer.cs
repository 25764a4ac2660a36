/*
 * Holds one instanced material property as a growable GPU array of Vector4 values, with one slot
 * per distinct parameter row. Values are appended with AllocParameter, uploaded by UpdateGpuBuffer
 * only when something was appended since the last upload, and bound to a material under the shader
 * property id given at construction.
 */
namespace ComputeRendering
{
    using RENMETIX;
    using UnityEngine;

    public sealed class BatchInstancedParameterBuffer
    {
        /// <summary>
        /// Starts with room for four values, and the underlying array doubles when it is full.
        /// </summary>
        private ComputeArray<Vector4> parameterBuffer = new ComputeArray<Vector4>(ComputeBufferType.Structured, ComputeBufferMode.Immutable, 4);
        public static int INVALID_PARAMETER_IDX = -1;

        public BatchInstancedParameterBuffer(HashId parameterId, int shaderParameterId)
        {
            this.ParameterId = parameterId;
            this.IsDirty = true;
            this.ShaderParameterId = shaderParameterId;
        }

        public int AllocParameter(Vector4 value)
        {
            int result = this.parameterBuffer.Allocate(value);
            this.IsDirty = true;
            return result;
        }

        public void UpdateGpuBuffer()
        {
            // Reading values through GetData does not set this flag, so only construction and
            // AllocParameter lead to an upload here.
            if (this.IsDirty)
            {
                this.parameterBuffer.UpdateGpuBuffer();
                this.IsDirty = false;
            }
        }

        public void ApplyBufferToMaterial(Material material)
        {
            material.SetBuffer(this.ShaderParameterId, this.parameterBuffer.GetBuffer());
        }

        public Vector4 GetData(int parameterIdx)
        {
            return this.parameterBuffer.GetData(parameterIdx);
        }

        public void Cleanup()
        {
            this.parameterBuffer.Cleanup();
        }

        public int Count
        {
            get
            {
                return this.parameterBuffer.GetAllocatedItemCount();
            }
        }

        public bool IsDirty { get; set; }

        public HashId ParameterId { get; private set; }

        public int ShaderParameterId { get; private set; }
    }
}
