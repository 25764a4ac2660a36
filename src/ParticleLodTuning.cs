/*
 * Distance band and far-end multipliers that ParticleLodSystem interpolates between as the camera
 * moves away.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ParticleLodTuning", menuName = "FOUNDRY/Tuning/ParticleLodTuning")]
public class ParticleLodTuning : ScriptableObject
{
    public float minLodDistance;
    public float maxLodDistance;
    public float maxLodStartSizeMultiplier;
    public float maxLodEmissionRateMultiplier;
}
