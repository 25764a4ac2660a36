/*
 * Drives an automatic producer's audio, particles, materials and animation from native polling
 * data. Each poll fills queryData along with caller-owned arrays for up to 9 item buffers and 8
 * fluid boxes. When the native call returns nonzero, machineUpdates reduces the data to one active
 * flag. The producer is active only if it is enabled, has its foundation, is currently producing
 * and has error state 0. The last polled recipe id stays readable between polls, and a static
 * helper turns a recipe time into a fixed-point craft time.
 */
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

public class AutoProducerGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasAudioSourceFaderManager, IHasParticleSystemManager, IHasAnimationManager
{
	public ScreenPanelManager _screenPanelManager;

	public ParticleSystemManager _particleSystemManager;

	public AudioSourceFaderManager _audioSourceFaderManager;

	public AnimationManager _animationManager;

	public MaterialSwapManager _materialSwapManager;

	/// <summary>
	/// The array lengths below are passed to native code as capacities, so resizing either array
	/// changes how many entries can be returned.
	/// </summary>
	protected IOFluidBoxPollingData[] iofbData = new IOFluidBoxPollingData[8];

	protected ItemBufferPollingUpdateData[] itemBufferData = new ItemBufferPollingUpdateData[9];

	protected AutoProducerPollingUpdateData queryData;

	[DllImport("FoundryNative")]
	public static extern IOBool autoProducerEntity_queryPollingData(ulong entityId, ref AutoProducerPollingUpdateData data, ItemBufferPollingUpdateData[] itemBufferPollingData, uint itemBufferPollingDataArraySize, IOFluidBoxPollingData[] iofbData, uint iofbDataArraySize);

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public ParticleSystemManager ParticleSystemManager => _particleSystemManager;

	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;

	public AnimationManager AnimationManager => _animationManager;

	public MaterialSwapManager MaterialSwapManager => _materialSwapManager;

	public ulong getLastPolledRecipeId()
	{
		return queryData.craftingRecipeId;
	}

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		// The active clip is set only for renderMode 10 and only when the template supplies one.
		if (renderMode == 10 && buildableObjectTemplate.autoProducer_audioClip_active != null)
		{
			AudioSourceFaderManager.setAudioClipForAllAudioSources(buildableObjectTemplate.autoProducer_audioClip_active);
		}
	}

	public void nativePollingUpdate()
	{
		if (autoProducerEntity_queryPollingData(relatedEntityId, ref queryData, itemBufferData, (uint)itemBufferData.Length, iofbData, (uint)iofbData.Length) != 0)
		{
			machineUpdates();
		}
	}

	protected virtual void machineUpdates()
	{
		bool num = queryData.genericData.isEnabled_b() == 1 && queryData.genericData.isMissingFoundation == 0 && queryData.isCurrentlyProducing == 1 && queryData.errorState == 0;
		// One fade target: full volume while active and silent otherwise.
		float masterLevel = (num ? 1f : 0f);
		AudioSourceFaderManager.machineUpdates(masterLevel);
		ParticleSystemManager.machineUpdates(num, -1);
		MaterialSwapManager.setMaterialStates(num ? MaterialSwapManager.SwapState.On : MaterialSwapManager.SwapState.Off);
		AnimationManager.machineUpdates(num);
	}

	public static long getProducerCraftTimeInMsFPM(BuildableObjectTemplate producerBOT, CraftingRecipe recipe)
	{
		// Scales the recipe time by 10000 into fixed-point form and divides it by the template's
		// fixed-point time modifier; a 2000 ms recipe enters the division as 20,000,000.
		return FixedPointMath.fpm_div_r(recipe.timeMs * 10000L, producerBOT.producer_recipeTimeModifier_fpm);
	}
}
