/*
 * Holds a biome's settings: surface and ground blocks, grid color, height rule, critter and effect
 * spawning, climate minimums, an environment event and its biome layer. onLoad only loads
 * localized text, and generateStringHash hashes an identifier with the "bt_" prefix.
 */
using RENMETIX;
using UnityEngine;


[CreateAssetMenu(fileName = "NewBiomeTemplate", menuName = "FOUNDRY/BiomeTemplate")]
public class BiomeTemplate : FoundryTemplate
{
    public const string idHash_prefix = "bt_";

    [DoNotLocalize]
    public string surfaceBlock_identifier = "";
    [DoNotLocalize]
    public string groundBlock_identifier = "";
    [Localize("Biome")]
    public string name;
    public Color32 gridColor;
    public bool isHeightBased;
    public int lowestPossibleHeight;
    public uint critterSpawnChance;
    [DoNotLocalize]
    public string[] critterTemplates = new string[0];

    public EnvironmentEffectSpawnInfo[] effects;
    public uint effectChancePerBlockPercent;

    public uint temperature_min;
    public uint precipitation_min;
    public EnvironmentEvent environmentEvent;
    public BiomeLayerTemplate biomeLayer;

    public void onLoad()
    {
        PoMgr._loadLocalization(this);
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    private bool _isHeightBased()
    {
        return isHeightBased;
    }
}
