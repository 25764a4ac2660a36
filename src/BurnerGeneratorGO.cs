/*
 * Updates a burner generator's visuals from native state. Each polling update fills queryData by
 * reference from the native library. When the query succeeds, one run flag is derived from it and
 * drives sound, particles, materials and animation together. A failed query skips the update, so
 * every effect keeps the state it was last given.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class BurnerGeneratorGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasFluidBoxManager, IHasParticleSystemManager, IHasAudioSourceFaderManager, IHasAnimationManager {
  public ScreenPanelManager _screenPanelManager;
  public ParticleSystemManager _particleSystemManager;
  public FluidBoxManager _fluidBoxManager;
  public MaterialSwapManager _materialSwapManager;
  public AudioSourceFaderManager _audioSourceFaderManager;
  public AnimationManager _animationManager;

  /// <summary>
  /// Reused buffer that the native query overwrites on every poll. It is read only after a query
  /// succeeds.
  /// </summary>
  private BurnerGeneratorPollingUpdateData queryData;

  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(burnerGeneratorEntity_queryPollingData))]
  public static extern IOBool burnerGeneratorEntity_queryPollingData(ulong entityId, ref BurnerGeneratorPollingUpdateData data);

  public ScreenPanelManager ScreenPanelManager => _screenPanelManager;
  public ParticleSystemManager ParticleSystemManager => _particleSystemManager;
  public FluidBoxManager FluidBoxManager => _fluidBoxManager;
  public MaterialSwapManager MaterialSwapManager => _materialSwapManager;
  public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;
  public AnimationManager AnimationManager => _animationManager;

  public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
    base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
  }

  public void nativePollingUpdate() {
    if (burnerGeneratorEntity_queryPollingData(relatedEntityId, ref queryData).IsFalse()) {
      return;
    }

    machineUpdates();
  }

  private void machineUpdates() {
    // Running needs all three conditions: the entity is enabled, its foundation is present, and
    // power was actually delivered. An enabled generator with distributedPowerPerTick of 0 shows
    // as idle.
    bool runBurnerGenerator = queryData.genericData.isEnabled_b().IsTrue() && queryData.genericData.isMissingFoundation.IsFalse() && queryData.distributedPowerPerTick > 0;

    float targetVol = runBurnerGenerator ? 1f : 0f;
    AudioSourceFaderManager.machineUpdates(targetVol);
    ParticleSystemManager.machineUpdates(runBurnerGenerator);
    // This machine only requests On or Off; it never passes Strained.
    MaterialSwapManager.setMaterialStates(runBurnerGenerator ? MaterialSwapManager.SwapState.On : MaterialSwapManager.SwapState.Off);
    AnimationManager.machineUpdates(runBurnerGenerator);
  }
}
