/*
 * Collects the particle systems used by assembly line producer arms while their prefabs are warmed
 * up, and keeps a hidden copy of each one to serve as a pool template. Each copy is keyed by the
 * instance id of the original effect. That same id is written back onto the trigger, which is how
 * the animation systems find the matching EffectPool.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class AL_ProducerProcessor : RENMETIX.AssetProcessor {
    public Dictionary<int, ParticleSystem> particlePrefabs = new();

    public override void OnWarmupPrefab(BuildableObjectTemplate bot, GameObject warmedUpPrefab) {
        if (!warmedUpPrefab.TryGetComponent(out AL_ProducerGO producerGo)) {
            return;
        }

        foreach (var producerArm in producerGo.producerArms) {
            foreach (var effectTrigger in producerArm.effectTriggers) {
                // The instance id of the original effect is the key. If the same effect object is
                // reached again, its later copy replaces the earlier entry.
                int effectId = effectTrigger.effect.GetInstanceID();

                var particleSystem = GameObject.Instantiate(effectTrigger.effect);
                // The copy has to outlive scene loads, because pools created later instantiate
                // from it. It is kept inactive so it never plays on its own.
                GameObject.DontDestroyOnLoad(particleSystem);
                particleSystem.gameObject.SetActive(false);
                particleSystem.transform.localPosition = effectTrigger.effect.transform.localPosition;
                particleSystem.transform.localRotation = effectTrigger.effect.transform.localRotation;
                particleSystem.transform.localScale = effectTrigger.effect.transform.localScale;
                particlePrefabs[effectId] = particleSystem;

                effectTrigger.effectId = effectId;
            }
        }
    }
}
