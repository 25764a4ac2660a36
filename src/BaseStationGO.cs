/*
 * Animates a base station from native polling data. A nonzero query result runs machineUpdates,
 * which reads smelterActivityFlags. Any nonzero value turns audio, material swaps and animation
 * on. The flag checks with 1 and 2 each separately drive particle index 0 and index 1.
 */
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

public class BaseStationGO : BuildableObjectGO, IHasNativePollingUpdate, IHasScreenPanelManager, IHasInteractableObjectManager, IHasParticleSystemManager, IHasAudioSourceFaderManager, IHasAnimationManager
{
	public ScreenPanelManager _screenPanelManager;

	public InteractableObjectManager _InteractableObjectManager;

	public ParticleSystemManager _particleSystemManager;

	public MaterialSwapManager _materialSwapManager;

	public AudioSourceFaderManager _audioSourceFaderManager;

	public AnimationManager _animationManager;

	private BaseStationPollingUpdateData queryData;

	[DllImport("FoundryNative")]
	public static extern IOBool baseStationEntity_queryPollingData(ulong entityId, ref BaseStationPollingUpdateData data);

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public InteractableObjectManager InteractableObjectManager => _InteractableObjectManager;

	public ParticleSystemManager ParticleSystemManager => _particleSystemManager;

	public MaterialSwapManager MaterialSwapManager => _materialSwapManager;

	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;

	public AnimationManager AnimationManager => _animationManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	public void nativePollingUpdate()
	{
		if (baseStationEntity_queryPollingData(relatedEntityId, ref queryData) != 0)
		{
			machineUpdates();
		}
	}

	private void machineUpdates()
	{
		// For example, flags equal to 2 are nonzero, so audio, materials and animation all run
		// even though only one flag check is involved.
		bool num = queryData.smelterActivityFlags != 0;
		float masterLevel = (num ? 1f : 0f);
		AudioSourceFaderManager.machineUpdates(masterLevel);
		ParticleSystemManager.machineUpdates(ExtensionMethods.checkFlag(queryData.smelterActivityFlags, 1), 0);
		ParticleSystemManager.machineUpdates(ExtensionMethods.checkFlag(queryData.smelterActivityFlags, 2), 1);
		MaterialSwapManager.setMaterialStates(num ? MaterialSwapManager.SwapState.On : MaterialSwapManager.SwapState.Off);
		AnimationManager.machineUpdates(num);
	}
}
