/*
 * Editor asset with settings for an LOD rendering test: the prefab whose mesh and material get
 * drawn, a cullable count and a camera radius.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ComputeRenderingLODTestTuning",
    menuName = "FOUNDRY/Tuning/ComputeRendering/ComputeRenderingLODTestTuning")]
public sealed class ComputeRenderingLODTestTuning : ScriptableObject
{
    public GameObject prefab;

    public int numCullables = 10;
    public float cameraRadius = 1.0f;
}
