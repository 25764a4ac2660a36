/*
 * Defines a biome layer as a list of BiomeLayerData entries, each describing one kind of placement
 * such as decor, vegetation, terrain blocks or a noise-based liquid. onLoad fills derived fields
 * that depend only on this asset: the hashed id of each entry's sub-layer and the noise-based
 * terrain flag. onLoadPostprocess resolves liquid template identifiers into ids through
 * ItemTemplateManager, so those templates must be findable there when it runs.
 */
using RENMETIX;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBiomeLayerTemplate", menuName = "FOUNDRY/BiomeLayerTemplate")]
public class BiomeLayerTemplate : FoundryTemplate
{
    public const string idHash_prefix = "blt_";

    public string name;
    public bool includeInGame;
    public BiomeLayerData[] biomeLayerData;

    public void onLoad()
    {
        // A null or empty list leaves nothing to derive.
        if (biomeLayerData != null && biomeLayerData.Length > 0)
        {
            for (uint i = 0; i < biomeLayerData.Length; ++i)
            {
                if (biomeLayerData[i].subBiomeLayer != null)
                {
                    // The sub-layer id is this class's prefixed hash of the sub-layer's
                    // identifier, the same value generateStringHash gives for that layer.
                    biomeLayerData[i].subBiomeLayerId = generateStringHash(biomeLayerData[i].subBiomeLayer.identifier);
                }
                if (biomeLayerData[i].type == BiomeLayerData.BiomeLayerDataType.Terrain)
                {
                    // Only terrain entries with noiseBasedPlacement set the flag, and it is never
                    // cleared here, so once true it stays true.
                    if (biomeLayerData[i].noiseBasedPlacement)
                    {
                        biomeLayerData[i].noiseBasedTerrainSpawn = true;
                    } 
                }
            }
        }
    }

    public void onLoadPostprocess()
    {
        if (biomeLayerData != null && biomeLayerData.Length > 0)
        {
            for (uint i = 0; i < biomeLayerData.Length; ++i)
            {
                if(biomeLayerData[i].type == BiomeLayerData.BiomeLayerDataType.NoiseBasedLiquid)
                {
                    // An empty identifier skips the lookup; a template that cannot be found is
                    // logged. In both cases liquidTemplateId is left unchanged.
                    if(biomeLayerData[i].liquidTemplate_identifier.Length > 0)
                    {
                        LiquidTemplate lt = ItemTemplateManager.getLiquidTemplate(biomeLayerData[i].liquidTemplate_identifier);
                        if(lt != null)
                        {
                            biomeLayerData[i].liquidTemplateId = lt.id;
                        }
                        else
                        {
                            Debug.LogError("BiomeLayerTemplate onLoadPostprocess: liquid template not found. Identifier: " + biomeLayerData[i].liquidTemplate_identifier);
                        }
                    }
                }
            }
        }
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }
}

[Serializable]
public class BiomeLayerData
{
    public enum BiomeLayerDataType
    {
        /// <summary>
        /// None is the default value 0, and neither onLoad nor onLoadPostprocess treats it
        /// specially.
        /// </summary>
        None,
        WorldDecorEntity,
        WorldDecorVegetation,
        UnderwaterWorldDecorVegetation,
        Terrain,
        NoiseBasedLiquid,
        UnderwaterWorldDecorEntity
    }

    [DoNotLocalize]
    public string surfaceBlock_identifier = "";
    [DoNotLocalize]
    public string groundBlock_identifier = "";

    [DoNotLocalize]
    public string underwaterSurfaceBlock_identifier = "";

    public BiomeLayerDataType type;
    public WorldDecorSpawnInfo[] decor;
    public WorldDecorSpawnInfo[] vegetation;
    public WorldDecorSpawnInfo[] underwaterVegetation;
    public WorldDecorSpawnInfo[] underwaterDecor;
    public uint vegetationChancePerBlockPercent;
    public bool excludeWorldDecorEntity;
    public bool excludeWorldDecorVegetation;
    public bool noiseBasedPlacement;
    public float noiseCutOffValue;
    public int noiseSeed;
    public NoiseSettings noiseSettings;

    [DoNotLocalize]
    public string liquidTemplate_identifier = "";
    public uint maxLiquidDepth;

    public BiomeLayerTemplate subBiomeLayer;

    /// <summary>
    /// These hidden fields are derived at load time by BiomeLayerTemplate rather than edited in the
    /// inspector.
    /// </summary>
    [HideInInspector]
    public ulong subBiomeLayerId;
    [HideInInspector]
    public ulong liquidTemplateId;

    [HideInInspector]
    public bool noiseBasedTerrainSpawn;
}
