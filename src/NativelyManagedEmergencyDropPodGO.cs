/*
 * Polls the parent emergency beacon each frame through native data. A change in the landed flag
 * from its cached value enables the animator. Each change in lastVoxelWithDestruction spawns an
 * explosion child and plays an explosion sound. init seeds that cache from the current data, so
 * destruction that happened before spawning does not explode.
 */
using UnityEngine;

public class NativelyManagedEmergencyDropPodGO : NativelyManagedGO
{
	public GameObject explosionPrefab;

	[SerializeField]
	private Animator bbAnimator;

	private ulong parentEntityId;

	private int _cache_lastVoxelWithDestruction = int.MaxValue;

	/// <summary>
	/// Starts at MaxValue, which the 0-or-1 flag can never equal, so the first renderUpdate enables
	/// the animator.
	/// </summary>
	private byte _cache_hasLanded = byte.MaxValue;

	public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId)
	{
		base.init(data, parentInstanceIdx, idx, runningId);
		ulong auxData = 0uL;
		if (!getAuxData(ref parentEntityId, ref auxData))
		{
			Debug.LogError("NativelyManagedEmergencyDropPodGO.init: getAuxData failed!");
		}
		EmergencyBeaconPollingUpdateData data2 = default(EmergencyBeaconPollingUpdateData);
		EmergencyBeaconGO.emergencyBeaconEntity_queryPollingData(parentEntityId, ref data2);
		_cache_lastVoxelWithDestruction = data2.lastVoxelWithDestruction;
	}

	public override void renderUpdate(BuildingManager.ManagedGameObjectData data)
	{
		EmergencyBeaconPollingUpdateData data2 = default(EmergencyBeaconPollingUpdateData);
		EmergencyBeaconGO.emergencyBeaconEntity_queryPollingData(parentEntityId, ref data2);
		byte b = (byte)((data2.dropPodHasLanded == IOBool.iotrue) ? 1 : 0);
		if (_cache_hasLanded != b)
		{
			bbAnimator.enabled = true;
			_cache_hasLanded = b;
		}
		if (_cache_lastVoxelWithDestruction != data2.lastVoxelWithDestruction)
		{
			// The explosion is parented with local placement kept, so it appears at the pod's
			// position.
			Object.Instantiate(explosionPrefab, base.transform, worldPositionStays: false).gameObject.SetActive(value: true);
			AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_dynamiteExplosion, base.transform.position, 1f, 50f);
			_cache_lastVoxelWithDestruction = data2.lastVoxelWithDestruction;
		}
		base.renderUpdate(data);
	}
}
