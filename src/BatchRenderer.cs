/*
 * Draws 100000 copies of one mesh and material through a BatchRendererGroup. Awake registers one
 * batch without shadows and writes each instance's matrix, OnDestroy disposes the group, and the
 * culling callback schedules no job.
 */
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Rendering;

public class BatchRenderer : MonoBehaviour
{
    private BatchRendererGroup brg;
    public Mesh _mesh;
    public Material _material;

    private int batchIdx = 0;

    private void Awake()
    {
        brg = new BatchRendererGroup(this.CullingCallback);
        // Creates 100000 instances inside bounds that cover their layout along X, without shadows.
        batchIdx = brg.AddBatch(_mesh, 0, _material, 0, ShadowCastingMode.Off, false, false, new Bounds( new Vector3(50000f, 1f, 0f), new Vector3(100100f, 100f, 100f) ),100000, null, gameObject, 1ul << 63, uint.MaxValue );
        NativeArray<Matrix4x4> matricies = brg.GetBatchMatrices(batchIdx);
        
        for (int i = 0; i < 100000; ++i)
        {
            // Instance i sits at (i, 1, 0), so x runs from 0 to 99999, inside batch bounds that
            // span x from -50 to 100050.
            matricies[i] = Matrix4x4.TRS(new Vector3(i, 1, 0), Quaternion.identity, Vector3.one);
        }
    }

    private void OnDestroy()
    {
        brg.Dispose();
    }
#pragma warning restore 0618

    private JobHandle CullingCallback(BatchRendererGroup rendererGroup, BatchCullingContext cullingContext)
    {
    		return new JobHandle();
    }
}
