/*
 * Asset created from the editor menu, holding the object and command-buffer toggles and the
 * position that ShadowCascadeTestSystem reads each late update.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShadowCascadeTestTuning", menuName = "FOUNDRY/ShadowCascadeTestTuning")]
public sealed class ShadowCascadeTestTuning : ScriptableObject {
	public GameObject prefab = default;

	public bool isObjectEnabled = false;
	public bool isCommandBufferEnabled = false;
	public Vector3 objectPos = default;
}
