/*
 * Fires particle effects when an animation frame counter passes the frames at which they are
 * bound. Each update fires the entries whose frame lies after the current frame and at or before
 * the next one. A backwards step is treated as the end of one cycle and the start of the next.
 * Effects are taken from their EffectPool and placed once at the parent's world pose, without
 * staying attached to it.
 */
using UnityEngine;

public sealed class AnimEffectPlayer {
    private readonly bool enableDebugging;
    private readonly EffectEntry[] effectEntries;

    public AnimEffectPlayer(int currentFrame, EffectEntry[] effectEntries, bool enableDebugging = false) {
        this.currentFrame = currentFrame;
        this.effectEntries = effectEntries;
        this.enableDebugging = enableDebugging;
    }

    public int currentFrame { get; private set; }

    /// <summary>
    /// Example: entries at frames 5 and 40, current frame 30, next frame 10. The backwards branch
    /// fires 40, which ends the old cycle. The reset to -1 then lets the range from -1 to 10 fire
    /// 5. Entries at frame 0 therefore fire only after a wrap or when the player is created below
    /// 0.
    /// </summary>
    public void Update(int nextFrame) {
        if (nextFrame < currentFrame) {
            foreach (EffectEntry effectEntry in effectEntries) {
                if (effectEntry.frame > currentFrame) {
                    SpawnEffect(effectEntry.effectPool, effectEntry.parent);
                }
            }

            currentFrame = -1;
        }

        foreach (EffectEntry effectEntry in effectEntries) {
            if (effectEntry.frame <= nextFrame && effectEntry.frame > currentFrame) {
                SpawnEffect(effectEntry.effectPool, effectEntry.parent);
            }
        }

        currentFrame = nextFrame;
    }

    private void SpawnEffect(EffectPool effectPool, Transform effectParent) {
        ParticleSystem particleSystem = effectPool.Alloc();
        Transform particleSystemTransform = particleSystem.transform;
        // Parenting with a zero local pose and then unparenting leaves the effect at the parent's
        // world position, rotation and scale, without following the parent afterwards.
        particleSystemTransform.parent = effectParent;
        particleSystemTransform.localPosition = Vector3.zero;
        particleSystemTransform.localRotation = Quaternion.identity;
        particleSystemTransform.localScale = Vector3.one;
        particleSystemTransform.parent = null;
        // A reused system may still hold time from its last run; simulating zero time with restart
        // resets it before it is shown.
        if (particleSystem.time > 0) {
            particleSystem.Simulate(0f, true, true, false);
        }

        particleSystem.gameObject.SetActive(true);
        particleSystem.Play();
    }

    public struct EffectEntry {
        public int frame;
        public Transform parent;
        public EffectPool effectPool;
    }
}
