/*
 * Defines a designer-authored reservoir asset: its size and height ranges, content amounts typed
 * as text, spawn chances per chunk, and the terrain block and element it refers to. onLoad turns
 * the content strings into fixed-point longs, resolves both identifiers through
 * ItemTemplateManager, checks the height range and loads localization. onSessionSettingsApply then
 * derives the _withModifier copies from those bases and two percentage settings, so it reads
 * whatever onLoad stored. Most hidden fields below the tool-assigned marker are filled by these
 * two methods rather than in the Inspector.
 */
using RENMETIX;
using UnityEngine;

//
// ////////////////////////////////////////////////////////////////////////////////////
//
//					**** WARNING: EDITING THESE FILES VIA WORD OR TEXT PAD ***
//		 			WILL CORRUPT THE .ASSET FILES. ONLY USE UNITY EDITOR!!!
//
// ////////////////////////////////////////////////////////////////////////////////////
//


[CreateAssetMenu(fileName = "NewReservoirTemplate", menuName = "FOUNDRY/ReservoirTemplate")]
public class ReservoirTemplate : FoundryTemplate
{
    /// <summary>
    /// Prepended by generateStringHash, so a reservoir template hashes a different string than
    /// another template type with the same identifier.
    /// </summary>
    public const string idHash_prefix = "reservoirt_";

    [Localize("Reservoir Template")] public string name = default;
    [DoNotLocalize] public string terrainBlockIdentifier = default;
    [DoNotLocalize] public string elementIdentifier = default;
    public Vector3Int minSize = default;
    public Vector3Int maxSize = default;
    public uint maxHeight = default;
    public uint minHeight = default;

    /// <summary>
    /// Source text for the content values; onLoad converts each with toFPM into the matching _fpm
    /// field, so editing these takes effect only on the next load.
    /// </summary>
    [DoNotLocalize] public string minContent_str = default;
    [DoNotLocalize] public string maxContent_str = default;
    [DoNotLocalize] public string contentIncreasePerTile_str = default;
    public Sprite icon = default;
    public TerrainBlockType.OreSpawnFlags oreSpawnFlags = default;

    /// <summary>
    /// Base chances before session settings; onSessionSettingsApply divides them by the frequency
    /// percentage into the _withModifier fields.
    /// </summary>
    public uint chancePerChunk_ground = default;
    public uint chancePerChunk_surface = default;

    public int ore_startChunkX = default;
    public int ore_startChunkZ = default;


    // TOOL-ASSIGNED: items below are not set by designers
    // ------------------------------------------------------------

    [HideInInspector] public TerrainBlockType terrainBlockType = null;
    [HideInInspector] public ElementTemplate elementTemplate = null;

    /// <summary>
    /// Fixed-point bases written by onLoad; the modifier step always starts from these, never from
    /// its own earlier output.
    /// </summary>
    [HideInInspector] public long minContentL_fpm = default;
    [HideInInspector] public long maxContentL_fpm = default;
    /// <summary>
    /// Recomputed from the bases on every apply, so applying settings again replaces the values
    /// instead of compounding them.
    /// </summary>
    [HideInInspector] public long minContentL_withModifier_fpm = default;
    [HideInInspector] public long maxContentL_withModifier_fpm = default;
    [HideInInspector] public long contentIncreasePerTile_fpm = default;
    [HideInInspector] public long contentIncreasePerTile_withModifier_fpm = default;

    [HideInInspector] public uint chancePerChunk_ground_withModifier = default;
    [HideInInspector] public uint chancePerChunk_surface_withModifier = default;

    [HideInInspector] public ResearchTemplate researchTemplateToUnlock = default;

    public Color mapColor = Color.magenta;


    public void onLoad()
    {
        minContentL_fpm = minContent_str.toFPM();
        maxContentL_fpm = maxContent_str.toFPM();
        contentIncreasePerTile_fpm = contentIncreasePerTile_str.toFPM();

        // The identifier is hashed with TerrainBlockType's own hash function before the lookup; on
        // a miss the error is only logged, the field stays null and loading goes on.
        terrainBlockType = ItemTemplateManager.getTerrainBlockTemplate(TerrainBlockType.generateStringHash(terrainBlockIdentifier));
        if (terrainBlockType == null)
        {
            Debug.LogError("ReservoirTemplate.onLoad: unknown terrainBlockIdentifier:" + terrainBlockIdentifier);
        }

        elementTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(elementIdentifier));
        if (elementTemplate == null)
        {
            Debug.LogError("ReservoirTemplate.onLoad: unknown elementIdentifier:" + elementIdentifier);
        }

        // Equal values are rejected too: min 5 and max 5 log an error. The values are kept as set.
        if (maxHeight <= minHeight)
        {
            Debug.LogError("Reservoir Template: invalid min/max height values! Identifier: " + identifier);
        }

        PoMgr._loadLocalization(this);
    }

    /// <summary>
    /// frequencySetting and richnessSetting are percentages, where 100 leaves values unchanged.
    /// </summary>
    public void onSessionSettingsApply(long frequencySetting, long richnessSetting)
    {
        // A higher frequency gives a smaller stored value: chance 40 at frequency 200 gives 40 /
        // 2.0 = 20, and at frequency 300 gives 13.33, truncated to 13 by the uint cast.
        chancePerChunk_ground_withModifier = (uint)(((float)chancePerChunk_ground) / (frequencySetting / 100.0f));
        chancePerChunk_surface_withModifier = (uint)(((float)chancePerChunk_surface) / (frequencySetting / 100.0f));

        // The richness percentage is turned into a multiplier scaled by 10000: richness 150 gives
        // 1.5, then 15000, which fpm_mul_r combines with the fixed-point base.
        minContentL_withModifier_fpm = FixedPointMath.fpm_mul_r(minContentL_fpm, (long)((richnessSetting / 100.0f) * 10000.0f));
        maxContentL_withModifier_fpm = FixedPointMath.fpm_mul_r(maxContentL_fpm, (long)((richnessSetting / 100.0f) * 10000.0f));
        contentIncreasePerTile_withModifier_fpm = FixedPointMath.fpm_mul_r(contentIncreasePerTile_fpm, (long)((richnessSetting / 100.0f) * 10000.0f));
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    /// <summary>
    /// Private check for whether StartLocation is among the flags set in oreSpawnFlags.
    /// </summary>
    bool _isStartLocationOre()
    {
        return oreSpawnFlags.HasFlagNonAlloc(TerrainBlockType.OreSpawnFlags.StartLocation);
    }
}
