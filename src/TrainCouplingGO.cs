/*
 * Sets up one coupling of a train vehicle. init stores its index and registers its interactable
 * object with the vehicle id, the Train interactable type and the coupling index; setCouplingState
 * records whether it is coupled and shows a green or red indicator.
 */
using UnityEngine;

public class TrainCouplingGO : MonoBehaviour
{
	public MeshRenderer meshRenderer_connectionIndicator;
	public MeshRenderer dbgRenderer_glowBox;
	public InteractableObject interactableObject;

	[HideInInspector]
	public int couplingIdx = -1;
	[HideInInspector]
	public bool isCoupled;

	public void init(ulong vehicleId, int couplingIdx) {
		this.couplingIdx = couplingIdx;
		interactableObject.init(vehicleId, (ulong)GameDataManager.InteractableTypeEnum.Train, (ulong)couplingIdx);
	}

	public void setCouplingState(bool isCoupled) {
		this.isCoupled = isCoupled;
		if (isCoupled) {
			meshRenderer_connectionIndicator.sharedMaterial = ResourceDB.material_glow_green;
		} else {
			meshRenderer_connectionIndicator.sharedMaterial = ResourceDB.material_glow_red;
		}
	}
}
