/*
 * Runs a timed explosion effect. On the first Update it plays the light animation once. It then
 * starts each configured particle system when the elapsed time reaches that entry's timer,
 * handling at most one entry per frame in array order, and destroys the object once
 * destroyTimerSec has passed.
 */
using System;
using UnityEngine;

public class DynamiteExplosion : MonoBehaviour
{
    public float destroyTimerSec = 10f;

    [Serializable]
    public struct ParticleSystemTimer
    {
        public ParticleSystem ps;
        public bool playWithChildren;
        public float timer;
    }
    /// <summary>
    /// Entries must be ordered by ascending timer, because only the entry at psTimerArrayIdx is
    /// checked each frame.
    /// </summary>
    public ParticleSystemTimer[] particleSystemTimers = new ParticleSystemTimer[0];
    int psTimerArrayIdx;

    public Animation animation_lightSource;

    bool triggeredLight;

    float timer;

    void Awake()
    {
        // Set to Once so the light animation does not loop.
        animation_lightSource.wrapMode = WrapMode.Once;
    }

    private void Update()
    {
        if (!triggeredLight)
        {
            animation_lightSource.Play();
            triggeredLight = true;
        }

        // The timer is checked before particle playback, so any entries not yet started when time
        // runs out are never played.
        if (timer >= destroyTimerSec)
        {
            psTimerArrayIdx = 0;
            timer = 0;
            triggeredLight = false;
            Destroy(gameObject);
            return;
        }

        if (psTimerArrayIdx < particleSystemTimers.Length)
        {
            if (timer >= particleSystemTimers[psTimerArrayIdx].timer)
            {
                particleSystemTimers[psTimerArrayIdx].ps.Play(particleSystemTimers[psTimerArrayIdx].playWithChildren);
                psTimerArrayIdx++;
            }
        }
        

        // Advanced after the checks, so on the first frame the elapsed time is 0 and entries with
        // timer 0 fire immediately.
        timer += Time.deltaTime;
    }
}
