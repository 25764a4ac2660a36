/*
 * Marks a world position where a waterfall top or bottom effect belongs.
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;

public struct LiquidEffectLocator
{
    public Vector3 pos;

    public LiquidEffectLocator.EffectType effectType;

    public enum EffectType
    {
        WaterfallTop,

        WaterfallBottom
    }
}
