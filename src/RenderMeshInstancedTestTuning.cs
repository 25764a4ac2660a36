/*
 * Holds the settings RenderMeshInstancedTestSystem reads each late update: the prefab, the
 * instance and pass counts, and flags for which of six draw paths run.
 */
using UnityEngine;

[CreateAssetMenu(fileName = nameof(RenderMeshInstancedTestTuning), menuName = "FOUNDRY/Tuning/" + nameof(RenderMeshInstancedTestTuning))]
public sealed class RenderMeshInstancedTestTuning : ScriptableObject
{
    public GameObject prefab;

    public int instanceCount;
    public int numPasses;

    public bool drawMesh;
    public bool drawMeshInstanced;
    public bool drawMeshInstancedIndirect;

    public bool renderMesh;
    public bool renderMeshInstanced;
    public bool renderMeshInstancedIndirect;
}
