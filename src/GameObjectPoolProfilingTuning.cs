/*
 * Sets how many copies of which template's prefab the pool profiling spawns.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameObjectPoolProfilingTuning", menuName = "FOUNDRY/Tuning/GameObjectPoolProfilingTuning")]
public class GameObjectPoolProfilingTuning : ScriptableObject
{
    public int numberToSpawn = 0;
    public BuildableObjectTemplate template;
}
