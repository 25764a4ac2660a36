/*
 * A serializable pairing of an effect prefab with its relative spawn weight.
 */
using System;

[Serializable]
public sealed class EnvironmentEffectSpawnInfo
{
    public EnvironmentEffect prefab;
    public int spawnRatio;
}
