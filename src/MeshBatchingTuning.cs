/*
 * Inspector-editable settings for MeshBatchingTestSystem: which prefabs to show, which mesh sets
 * to draw, and how far apart.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MeshBatchingTuning", menuName = "FOUNDRY/Tuning/MeshBatchingTuning")]
public sealed class MeshBatchingTuning : ScriptableObject
{
    public GameObject[] prefabs;
    public bool drawOriginalMeshes;
    public bool drawBatchedMeshes;
    public float spacing;
}
