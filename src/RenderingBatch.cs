using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Rendering;


public struct RenderingBatch
{
    public Mesh mesh;
    public Material originalMaterial;
    public Material material;
    public Material simpleBatchMaterial;
    public int instanceCount;
    public int subMeshIdx;
    public int lodIdx;
    public float boundsOffset;
    public ShadowCastingMode shadowCastingMode;
    public int shadowCasterPassIdx;
    public int batchDataOffset;
    public ComputeRendering.BatchInstancedParameterManager batchInstancedParameterManager;
    public CustomSampler baseProfilerSample;
    public CustomSampler shadowProfilerSample;

    public ComputeRendering.RenderQueue renderQueue;

    // materialId (CRC, 32 bit) + meshId (16 bit) + subMeshIdx (8 bit) + shadowMode (8 bit)
    public static ulong CreateBatchId(uint materialCRC, ushort meshIdx, byte subMeshIdx, byte shadowCastingMode)
    {
        // Only keep lower 16 bit of shadow casting mode + subMeshIdx
        ushort packedShadowCastingModeSubMeshIdx = (ushort)((subMeshIdx << 8) | shadowCastingMode);
        // Keep lower 16 bit of mesh idx (upper 16 bit are zero)
        uint packedMeshIdxShadowCastingModeSubMeshIdx = ((uint)meshIdx << 16) | packedShadowCastingModeSubMeshIdx;
        // Keep lower 32 bits (lower 32-bit of the material CRC alone should be enough uniqueness)
        ulong batchId = ((ulong)materialCRC << 32) | packedMeshIdxShadowCastingModeSubMeshIdx;
        return batchId;
    }

    public static ComputeShadowCastingMode UnityToComputeShadowCastingMode(ShadowCastingMode shadowCastingMode)
    {
        switch (shadowCastingMode)
        {
            case ShadowCastingMode.Off:
                return ComputeShadowCastingMode.Off;
            case ShadowCastingMode.On:
                return ComputeShadowCastingMode.On;
            case ShadowCastingMode.TwoSided:
                return ComputeShadowCastingMode.TwoSided;
            case ShadowCastingMode.ShadowsOnly:
                return ComputeShadowCastingMode.ShadowsOnly;
            default:
                // Any mode outside the four known ones throws.
                throw new System.Exception($"Unhandled shadow casting mode: {shadowCastingMode}");
        }
    }

    public void Cleanup()
    {
        batchInstancedParameterManager.Cleanup();
    }
}
