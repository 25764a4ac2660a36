/*
 * Asset holding two integers, averageScale and scaleRange, loaded from the Resources folder
 * SpawnableScaleRange/: getDefault loads its asset named Default, and getScaleRanges loads every
 * asset in it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpawnableScaleRange", menuName = "FOUNDRY/Spawnable/SpawnableScaleRange")]
public sealed class SpawnableScaleRange : ScriptableObject
{
    private const string Path = "SpawnableScaleRange/";
    public static SpawnableScaleRange getDefault()
    {
        return Resources.Load<SpawnableScaleRange>(Path + "Default");
    }
    public static SpawnableScaleRange[] getScaleRanges()
    {
        return Resources.LoadAll<SpawnableScaleRange>(Path);
    }

    public int averageScale = 100;
    public int scaleRange = 10;
}
