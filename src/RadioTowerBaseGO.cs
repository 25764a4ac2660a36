/*
 * Scene object for a radio tower base. It polls its native entity and, on success, passes a
 * strength value and an active flag to its audio, particle and spawned-object managers. The
 * managers are reached through interface properties that return the serialized fields.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class RadioTowerBaseGO : BuildableObjectGO, IHasScreenPanelManager, IHasModularEntityBaseManager, IHasNativePollingUpdate, IHasParticleSystemManager, IHasAudioSourceFaderManager
{
	public ScreenPanelManager _screenPanelManager;
	public ModularEntityBaseManager _modularEntityBaseManager;
	public ParticleSystemManager _particleSystemManager;
	public AudioSourceFaderManager _audioSourceFaderManager;

	public ScreenPanelManager ScreenPanelManager  => _screenPanelManager;
	public ModularEntityBaseManager ModularEntityBaseManager => _modularEntityBaseManager;
	public ParticleSystemManager ParticleSystemManager  => _particleSystemManager;
	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;


	// Private vars
	private RadioTowerPollingUpdateData queryData;


	[DllImport ("FoundryNative", EntryPoint="radioTowerEntity_queryPollingData")]
	public static extern IOBool radioTowerEntity_queryPollingData(ulong entityId, ref RadioTowerPollingUpdateData data);



	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	public void nativePollingUpdate ()
	{
		// A failed query leaves every manager untouched for that poll.
		if (radioTowerEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
		{
			return;
		}

		// Update renderer
		machineUpdates();
	}

	/// <summary>
	/// This method is virtual so that subclasses can supply their own strength and flag.
	/// </summary>
	protected virtual void machineUpdates()
	{
        // With num fixed at 0, hasAmbientSounds is false, so every successful poll passes 0 and
        // false to all three receivers.
        float num = 0f;

		// Audio
		bool hasAmbientSounds = (num > 0f);

		// Apply to each audioSource
		this.AudioSourceFaderManager.machineUpdates(num);

		
		// Apply to each ParticleSystem
		this.ParticleSystemManager.machineUpdates(hasAmbientSounds);

		
		// Notify spawnedGOs
		this.ModularEntityBaseManager.container_spawnedGOs.machineUpdates(hasAmbientSounds, num);
	}
}
