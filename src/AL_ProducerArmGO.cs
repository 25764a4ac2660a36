/*
 * Inspector data for a producer arm: named transform locators, plus effect triggers that pair an
 * animation id and frame with a particle system. It holds no logic.
 */
using System;
using UnityEngine;

public class AL_ProducerArmGO : MonoBehaviour
{
    [Serializable]
    public sealed class Locator
    {
        public string id;
        public Transform locator;
    }

    [Serializable]
    public sealed class EffectTrigger
    {
        public string animId;
        public int frame;
        public ParticleSystem effect;
        [HideInInspector] public int effectId;
    }

    public Locator[] locators;
    public EffectTrigger[] effectTriggers;
}
