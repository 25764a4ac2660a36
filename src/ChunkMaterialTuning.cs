/*
 * Editor-created asset of float settings for chunk terrain shading, mostly in groups of three that
 * ChunkMaterialSettingsSystem packs into the x, y and z of one shader vector each, with w left at
 * zero; the two trim distances become the LOD vector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ChunkMaterialTuning", menuName = "FOUNDRY/Tuning/ChunkMaterialTuning")]
public sealed class ChunkMaterialTuning : ScriptableObject
{
    public float triplanarTiling;
    public float triplanarBlendOffset;
    public float triplanarBlendExponent;

    public float heightMinBlendRange;
    public float heightMaxBlendRange;
    public float heightScale;

    public float noiseTiling;
    public float noiseMin;
    public float noiseMax;

    public float microVerticalNoiseAmplitude;
    public float microVerticalNoiseFrequency;
    public float microVerticalNoiseOffset;

    public float macroVerticalNoiseAmplitude;
    public float macroVerticalNoiseFrequency;
    public float macroVerticalNoiseOffset;

    public float trimStartLodDistance;
    public float trimEndLodDistance;

    public Material material;
    public Material trimMaterial;
}
