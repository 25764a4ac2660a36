/*
 * Data assets for ore veins. OreVeinTemplate holds serialized identifiers and spawn settings.
 * onLoad resolves the three block identifiers to terrain block templates, and onLoadPostprocess
 * resolves the mining fluid. onSessionSettingsApply derives the spawn chance from the session
 * frequency and forwards both settings to the mineable block type, so it relies on onLoad having
 * run. OreVeinTuning is a bag of stamping, noise and scan-rendering parameters that the stamping
 * system loads from Resources.
 */
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "OreVeinTemplate", menuName = "FOUNDRY/OreVeinTemplate")]
public class OreVeinTemplate : FoundryTemplate
{
    /// <summary>
    /// Prepended to the identifier before hashing, so the same identifier hashes differently here
    /// than without the prefix.
    /// </summary>
    public const string idHash_prefix = "ovt_";
    public string outerLayerBlockType_identifier = "";
    public string mineableBlockType_identifier = "";
    public string coreBlockType_identifier = "";
    /// <summary>
    /// Base spawn chance. onSessionSettingsApply scales it by the frequency setting.
    /// </summary>
    public uint spawnChancePerOreChunk = 10;
   public string miningFluid_identifier = "";
    public float requiredMiningFluid_literPerMinutePerMiner = 5.0f;
    public bool hasFixedVein = false;
    public int fixedVein_startChunkX = 0;
    public int fixedVein_startChunkZ = 0;
    public int fixedVein_endChunkX = 0;
    public int fixedVein_endChunkZ = 0;
   public Color mapColor = Color.white;

   /// <summary>
   /// These fields are filled by the load callbacks and are not stored in the asset.
   /// </summary>
   [System.NonSerialized]
    public TerrainBlockType outerLayerBlockType;
    [System.NonSerialized]
    public TerrainBlockType mineableBlockType;
    [System.NonSerialized]
    public TerrainBlockType coreBlockType;
    [System.NonSerialized]
    public ElementTemplate requiredMiningFluidElementTemplate;
    [System.NonSerialized]
    public uint spawnChancePerOreChunk_withModifier;

   public void onLoad()
    {
        outerLayerBlockType = ItemTemplateManager.getTerrainBlockTemplate(outerLayerBlockType_identifier);
        // A failed lookup logs an error and leaves the field null. Loading continues.
        if (outerLayerBlockType == null)
        {
            Debug.LogError($"OreVeinTemplate {this.identifier} has invalid outerLayerBlockType: {outerLayerBlockType_identifier}");
        }

        mineableBlockType = ItemTemplateManager.getTerrainBlockTemplate(mineableBlockType_identifier);
        if (mineableBlockType == null)
        {
            Debug.LogError($"OreVeinTemplate {this.identifier} has invalid mineableBlockType: {mineableBlockType_identifier}");
        }
        coreBlockType = ItemTemplateManager.getTerrainBlockTemplate(coreBlockType_identifier);
        if (coreBlockType == null)
        {
            Debug.LogError($"OreVeinTemplate {this.identifier} has invalid coreBlockType: {coreBlockType_identifier}");
        }
    }

   public void onLoadPostprocess()
   {
      requiredMiningFluidElementTemplate = ItemTemplateManager.getElementTemplate(miningFluid_identifier);
      if (requiredMiningFluidElementTemplate == null)
      {
         Debug.LogError($"OreVeinTemplate {this.identifier} has invalid requiredMiningFluidElementTemplate: {miningFluid_identifier}");
      }
   }

   public void onSessionSettingsApply(long frequencySetting, long richnessSetting)
   {
      // The frequency is a percentage. With a base of 10, frequency 100 gives 10, 200 gives 5 and
      // 50 gives 20.
      spawnChancePerOreChunk_withModifier = (uint)(spawnChancePerOreChunk / (frequencySetting / 100f));
      mineableBlockType.onSessionSettingsApply(frequencySetting, richnessSetting);
      Debug.Log(this.name + " spawn change: " + spawnChancePerOreChunk_withModifier.ToString());
   }


    public static ulong generateStringHash(string identifier)
   {
      // Hashes the prefixed identifier to a 64-bit id.
      return GameRoot.generateStringHash64(idHash_prefix + identifier);
   }
  
   public bool _hasFixedVein()
   {
      return hasFixedVein;
   }

}

[CreateAssetMenu(fileName = "OreVeinTuning", menuName = "FOUNDRY/Tuning/OreVeinTuning")]
public class OreVeinTuning : ScriptableObject
{
    /// <summary>
    /// Margin around the vein radius. stampSegment clears it in debug mode.
    /// </summary>
    public int emptySpaceArroundVein;
    /// <summary>
    /// x is the drill box width across the tangent and y its height in cells.
    /// </summary>
    public Vector2Int drillSize;
    public int coreRadius;
    public int capRadius;
    public int capFadeRange;
    public int veinRadius;
    public int veinRadiusNoiseRange;
    public int centerNoiseRange;
    /// <summary>
    /// Scales the surface noise and also offsets it in stampOreVein.
    /// </summary>
    public int surfaceNoiseScale;
    public NoiseSettings surfaceNoiseSettings;
    public NoiseSettings radiusNoiseSettings;
    public NoiseSettings centerNoiseSettings;
    /// <summary>
    /// Identifier that the stamping system resolves through AssetManager.
    /// </summary>
    public string moundTerrainBlockType;
    public bool meshXPos = false;
    public bool meshXNeg = false;
    public bool meshZPos = false;
    public bool meshZNeg = false;
    public bool meshYPos = false;
    public bool meshYNeg = false;
    public Material mineableScanMaterial;
    public Material outerLayerScanMaterial;
    public Material scanPrepass0Material;
    public Material scanPrepass1Material;
    public bool drawMineableMesh = false;
    public bool drawOuterLayerMesh = false;
    public OreVeinTemplate debugSpawnVeinTemplate;
}
