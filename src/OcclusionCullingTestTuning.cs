/*
 * Editable asset with a grid size, grid spacing, a base offset and a prefab; the test culling
 * system reads its base offset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OcclusionCullingTestTuning", menuName = "FOUNDRY/Tuning/OcclusionCullingTestTuning")]
public class OcclusionCullingTestTuning : ScriptableObject {

	public Vector3Int gridDimensions;
	public Vector3 gridSpacing;
	public Vector3 baseOffset;

	public GameObject testPrefab;
}
