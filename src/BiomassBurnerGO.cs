/*
 * Animates a biomass burner from native generator polling data. A nonzero query result runs
 * machineUpdates. The burner counts as active only when it is enabled, has its foundation and
 * distributes more than zero power per tick. That one flag drives audio fading, particles and
 * material swaps; unlike the producers, it drives no animation.
 */
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

public class BiomassBurnerGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasAudioSourceFaderManager, IHasParticleSystemManager
{
	public ScreenPanelManager _screenPanelManager;

	public ParticleSystemManager _particleSystemManager;

	public AudioSourceFaderManager _audioSourceFaderManager;

	public MaterialSwapManager _materialSwapManager;

	private LvgGeneratorPollingUpdateData queryData;

	[DllImport("FoundryNative")]
	public static extern IOBool lvgGeneratorEntity_queryPollingData(ulong entityId, ref LvgGeneratorPollingUpdateData data);

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public ParticleSystemManager ParticleSystemManager => _particleSystemManager;

	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;

	public MaterialSwapManager MaterialSwapManager => _materialSwapManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		// The active clip is assigned only for renderMode 10 and only if the template has one.
		if (renderMode == 10 && buildableObjectTemplate.lvgGenerator_audioClip_active != null)
		{
			AudioSourceFaderManager.setAudioClipForAllAudioSources(buildableObjectTemplate.lvgGenerator_audioClip_active);
		}
	}

	public void nativePollingUpdate()
	{
		if (lvgGeneratorEntity_queryPollingData(relatedEntityId, ref queryData) != 0)
		{
			machineUpdates();
		}
	}

	private void machineUpdates()
	{
		// Zero distributed power turns the effects off even when the burner is enabled and placed.
		bool num = queryData.genericData.isEnabled_b() == 1 && queryData.genericData.isMissingFoundation == 0 && queryData.distributedPowerPerTick > 0;
		float masterLevel = (num ? 1f : 0f);
		AudioSourceFaderManager.machineUpdates(masterLevel);
		ParticleSystemManager.machineUpdates(num, -1);
		MaterialSwapManager.setMaterialStates(num ? MaterialSwapManager.SwapState.On : MaterialSwapManager.SwapState.Off);
	}
}
