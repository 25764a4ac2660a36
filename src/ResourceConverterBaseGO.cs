/*
 * Scene object for a resource converter base. In render mode 10, init assigns the template's
 * active audio clip to all audio sources. Each successful native poll turns the conversion rate
 * into a strength from 0 to 1 and an active flag. It then passes these to the audio, particle and
 * spawned-object managers in that order.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class ResourceConverterBaseGO : BuildableObjectGO, IHasScreenPanelManager, IHasModularEntityBaseManager, IHasNativePollingUpdate, IHasParticleSystemManager, IHasAudioSourceFaderManager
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
	private ResourceConverterPollingUpdateData queryData;

	[DllImport ("FoundryNative", EntryPoint="resourceConverterEntity_queryPollingData")]
	public static extern IOBool resourceConverterEntity_queryPollingData(ulong entityId, ref ResourceConverterPollingUpdateData data);



	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

		// Only render mode 10 gets the clip; in any other mode the audio sources keep the clips
		// they already had.
		if (renderMode == 10)
		{
			AudioClip clip = buildableObjectTemplate.resourceConverter_audioClip_active;
			if (clip != null)
			{
				this.AudioSourceFaderManager.setAudioClipForAllAudioSources(clip);
			}
		}
	}

	public void nativePollingUpdate ()
	{
		if (resourceConverterEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
		{
			return;
		}

		// Update renderer
		machineUpdates();
	}

	protected virtual void machineUpdates()
	{
        float num = 0f;
		// A rate of zero gives silence; any nonzero rate starts at 0.1. Example: 5000 gives 0.1 +
		// 0.9 * 0.5 = 0.55, and 10000 gives 1.0.
		if (queryData.conversionRate == 0L)
		{
			num = 0f;
		} else 
		{
			num = 0.1f + 0.9f * (queryData.conversionRate / 10000f);
		}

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
