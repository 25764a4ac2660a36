/*
 * Materials for scan highlights: two prepass materials drawn in order before the scan material on
 * each mesh.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OrePatchScanningTuning", menuName = "FOUNDRY/Tuning/OrePatchScanningTuning")]
public class OrePatchScanningTuning : ScriptableObject {
	public Material scanPrepass0Material;
	public Material scanPrepass1Material;
	public Material scanMaterial;
}
