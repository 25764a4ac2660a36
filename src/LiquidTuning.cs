/*
 * Holds tuning values for liquid rendering as an editable Unity asset. It stores materials for the
 * surface and its prepasses, surface and foam shading factors, and screen-space reflection
 * sampling settings. It also holds waterfall noise, foam and corner-offset shape values, depth and
 * refraction factors, a sound emitter prefab, effect prefabs, a welding switch and a cell height
 * limit. How each value is applied is decided by the code that reads it.
 */
using UnityEngine;

/// <summary>
/// CreateAssetMenu lets an instance be made from the editor's Create menu; its serialized public
/// fields are then set in the inspector.
/// </summary>
[CreateAssetMenu(fileName = "LiquidTuning", menuName = "FOUNDRY/Tuning/LiquidTuning")]
public class LiquidTuning : ScriptableObject {
    public Material material;
    public Material prepassMaterial;
    public Material underwaterPrepassMaterial;
    public float uvScale;
    public float detailScale;
    public float glossiness;
    public float metallic;
    public float normalStrength;
    public float scrollSpeed;
    public float flowSpeed;
    public float foamWidth;
    public float foamNoise;
    public float ssrMaxSampleCount;
    public float ssrSampleStep;
    public float ssrIntensity;
    public float ssrNoise;
    public float waterfallNoiseScale;
    public float waterfallNoiseTiling;
    public float waterfallFlowSpeed;
    public float waterfallFoamTiling;
    public float waterfallFoamScale;
    public float waterfallFoamSpeed;
    public float depthScale;
    public float depthPower;
    public float depthFoam;
    public float refractStrength;
    public Vector2 waterfallFrontTopCornerOffset;
    public Vector2 waterfallFrontBottomCornerOffset;
    public Vector2 waterfallBackTopCornerOffset;
    public Vector2 waterfallBackBottomCornerOffset;
    public float waterfallEdgeSqueeze1;
    public float waterfallEdgeSqueeze2;
    public float waterfallFrontSqueezeMultiplier;
    public GameObject liquidSoundEmitterPrefab;
    public GameObject[] effectPrefabs;
    public float flowPhaseLength;
    public float solidExtrusionAmount;
    public float maxCellHeight;
    public float depthMask;
    public bool enableWelding;
}
