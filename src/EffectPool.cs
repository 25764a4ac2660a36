/*
 * Recycles instances of one particle system prefab. Alloc hands out a pooled instance, or a new
 * one when the pool is empty, and records when it should have finished. Update, which the
 * animation systems call once per late update, sends finished and non-emitting instances back to
 * the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class EffectPool {
    private struct ActiveEffect {
        public ParticleSystem effect;
        public float deathTime;
    }

    private readonly List<int> completedEffects = new();
    private readonly PackedHandleArray<ActiveEffect> activeEffects = new(4);
    /// <summary>
    /// Inactive instances ready for reuse, taken from the end of the list.
    /// </summary>
    private readonly List<ParticleSystem> pooledEffects = new(0);
    private readonly bool enableDebugging;
    private readonly ParticleSystem effectPrefab;

    public EffectPool(ParticleSystem effectPrefab, bool enableDebugging = false) {
        this.effectPrefab = effectPrefab;
        this.enableDebugging = enableDebugging;
    }

    public ParticleSystem Alloc() {
        ParticleSystem particleSystem;
        if (pooledEffects.Count == 0) {
            particleSystem = GameObject.Instantiate(effectPrefab);
        } else {
            int lastIndex = pooledEffects.Count - 1;
            particleSystem = pooledEffects[lastIndex];
            pooledEffects.RemoveAt(lastIndex);
        }

        activeEffects.Allocate(new ActiveEffect {
            effect = particleSystem,
            deathTime = Time.time + particleSystem.main.duration + particleSystem.main.startLifetime.constant
        });

        return particleSystem;
    }

    public void Update() {
        var curTime = Time.time;
        
        completedEffects.Clear();
        for (int i = 0, n = activeEffects.Items.Length; i < n; ++i) {
            var activeEffect = activeEffects.Items[i];
            if (activeEffect.deathTime > curTime)
                continue;

            // An effect still emitting after its expected end, for example a looping one, stays
            // active until a later update finds it stopped.
            if (activeEffect.effect.isEmitting) {
                continue;
            }

            // Stopping and clearing removes any particles left over, so a reused instance starts
            // empty.
            activeEffect.effect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            activeEffect.effect.gameObject.SetActive(false);
            pooledEffects.Add(activeEffect.effect);

            // Freeing waits until the scan ends, so the item array does not change while it is
            // indexed; the handles are kept, since each free moves the last item into the gap.
            completedEffects.Add(activeEffects.ItemIdxToHandle[i]);
        }
        
        foreach (var effectIdx in completedEffects) {
            activeEffects.Free(effectIdx);
        }
    }
}
