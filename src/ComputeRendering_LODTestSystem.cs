/*
 * After compute culling completes, clears its command buffer and records a single draw of the
 * tuning prefab's shared mesh and material at the world origin, with no rotation and unit scale.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class ComputeRendering_LODTestSystem : RENMETIX.SystemManager.System
{
    [EventHandler]
    private void Handle(OnComputeCullingComplete evt)
    {
        commandBuffer.Clear();

        var computeRendering_LODSystem = World.Systems.Get<ComputeRendering_LODSystem>();

        Mesh mesh = tuning.prefab.GetComponent<MeshFilter>().sharedMesh;
        Material mat = tuning.prefab.GetComponent<MeshRenderer>().sharedMaterial;
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

        commandBuffer.DrawMesh(mesh, matrix, mat);
    }

    private CommandBuffer commandBuffer;
    private ComputeRenderingLODTestTuning tuning;
}
