/*
 * Drives a dissolver's sound and particles from native entity data. Each nativePollingUpdate asks
 * the native library to fill the reused queryData for relatedEntityId. Only when it reports new
 * data does machineUpdates set the audio fade and the particles.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class DissolverGO : BuildableObjectGO, IHasScreenPanelManager, IHasFluidBoxManager, IHasNativePollingUpdate, IHasAudioSourceFaderManager, IHasParticleSystemManager
{
	public ScreenPanelManager _screenPanelManager;

	public FluidBoxManager _fluidBoxManager;

	public ParticleSystemManager _particleSystemManager;

	public AudioSourceFaderManager _audioSourceFaderManager;

	private DissolverPollingUpdateData queryData;

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public FluidBoxManager FluidBoxManager => _fluidBoxManager;

	public ParticleSystemManager ParticleSystemManager => _particleSystemManager;

	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;

	[DllImport("FoundryNative", EntryPoint = "dissolverEntity_queryPollingData")]
	public static extern IOBool dissolverEntity_queryPollingData(ulong entityId, ref DissolverPollingUpdateData data);

	public void nativePollingUpdate()
	{
		// A non-zero IOBool means queryData was filled; otherwise nothing changes this poll.
		if (dissolverEntity_queryPollingData(relatedEntityId, ref queryData) != 0)
		{
			machineUpdates();
		}
	}

	private void machineUpdates()
	{
		// Audio and effects run only when the machine is enabled, has its foundation and reports
		// state 2; otherwise the volume target is 0.
		bool enableAudioAndVfx = queryData.genericData.isEnabled_b() == 1 && queryData.genericData.isMissingFoundation == 0 && queryData.state == 2;
		float audioVolDelta = (enableAudioAndVfx ? 1f : 0f);
		AudioSourceFaderManager.machineUpdates(audioVolDelta);
		ParticleSystemManager.machineUpdates(enableAudioAndVfx, -1);
	}
}
