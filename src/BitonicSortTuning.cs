/*
 * Settings for the bitonic sort system: compute shader, item count, and result readback.
 */
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "BitonicSortTuning", menuName = "FOUNDRY/Tuning/BitonicSortTuning")]
public class BitonicSortTuning : ScriptableObject
{
    public ComputeShader shader;

    public int itemCount;
    public bool showResults;
}
