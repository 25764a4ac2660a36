/*
 * Hands an object's particle systems to the ParticleLodSystem singleton, keyed by entity id. That
 * system then carries out all later on/off updates and the cleanup.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleSystemManager {
  public ParticleSystem[] particleSystems;
  private ulong relatedEntityId;

  public bool HasAnyParticleSystemsEnabled() {
    return particleSystems != null && particleSystems.Length != 0;
  }

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
    // Stored in every render mode, so machineUpdates always addresses this entity even when init
    // skipped registration.
    this.relatedEntityId = relatedEntityId;
    if (renderMode == 10) { // RENDER_MODE_GAMEPLAY_MAIN
      ParticleLodSystem.getInstance().initParticleSystems(relatedEntityId, particleSystems);
    }
  }
  
  /// <summary>
  /// particleSystemIdx is passed through unchanged, with -1 as its default.
  /// </summary>
  public void machineUpdates(bool runParticleSystems, int particleSystemIdx = -1) {
    ParticleLodSystem.getInstance().updateParticleSystems(relatedEntityId, runParticleSystems, particleSystemIdx);
  }

  public void cleanUp(int renderMode) {
    if (renderMode == 10) { // RENDER_MODE_GAMEPLAY_MAIN
      ParticleLodSystem.getInstance().cleanup(relatedEntityId);
    }
  }
}
