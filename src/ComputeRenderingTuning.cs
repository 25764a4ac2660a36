/*
 * Editor asset that gathers the compute shaders for culling, batch updates, instance patching and
 * batch sorting, plus the native leak detection mode, a simple batch material and the LOD
 * cross-fade distance.
 */
using Unity.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "ComputeRenderingTuning",
    menuName = "FOUNDRY/ComputeRenderingTuning")]
public sealed class ComputeRenderingTuning : ScriptableObject
{
    public ComputeShader cullingShader;
    public ComputeShader updateBatchesShader;
    public ComputeShader patchPrototypeInstanceTransformShader;
    public ComputeShader patchDrawNodeInstanceShader;
    public ComputeShader batchSortShader;

    public NativeLeakDetectionMode leakDetectionMode;

    public Material simpleBatchMaterial;

    public float lodCrossFadeDistance = 2.0f;
}
