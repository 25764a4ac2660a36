/*
 * Turns a WorldDecorSpawnInfo into a native decor type through the FoundryNative library.
 * createNativeDecorSpawnData classifies the prefab as Vegetation, or as Entity when it has a
 * BuildableObjectGO component. For an Entity it finds the BuildableObjectTemplate whose
 * prefabOnDisk is that prefab and maps the decor id to it natively. getDecorPtrForBiomeLayer
 * returns the resulting pointer, while registerDecorWithTerrainBlockType passes it straight to the
 * native side.
 */
using RENMETIX;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Authoring data for one decor spawn; the amount strings are converted with toFPM when the native
/// type is built, and size and vegetation_spawnRatio are passed as unsigned values.
/// </summary>
[Serializable]
public sealed class WorldDecorSpawnInfo
{
    public WorldDecor worldDecorPrefab;
    [DoNotLocalize] public string amountPerChunkMin = "";
    [DoNotLocalize] public string amountPerChunkMax = "";
    public Vector3Int size = new Vector3Int(1, 1, 1);
    public uint vegetation_spawnRatio = 100;
}

public sealed class WorldDecorGenerationSystem : SystemManager.System
{
    [DllImport("FoundryNative", EntryPoint = "WorldDecorGenerationSystem_registerDecorWithTerrainBlockType")]
    private static extern void WorldDecorGenerationSystem_registerDecorWithTerrainBlockType(ulong oreId, System.IntPtr decorPtr);
    [DllImport("FoundryNative", EntryPoint = "WorldDecorGenerationSystem_mapDecorIdToBot")]
    private static extern void WorldDecorGenerationSystem_mapDecorIdToBot(ulong decorId, ulong botId);
    [DllImport("FoundryNative", EntryPoint = "WorldDecorGenerationSystem_createDecorType")]
    static extern System.IntPtr WorldDecorGenerationSystem_createDecorType(
        ulong id, uint id32, uint type,
        uint sizeX, uint sizeY, uint sizeZ,
        IOBool allowRotationY, long maxUpScale_fpm,
        long amountPerChunkMin, long amountPerChunkMax, uint vegetationSpawnRatio, uint decorFlags,
        ulong botId, int variationCount);

    private VisualVariationsManager visualVariationsManager;

    public WorldDecorGenerationSystem(VisualVariationsManager visualVariationsManager)
    {
        this.visualVariationsManager = visualVariationsManager;
    }

    /// <summary>
    /// Reads worldDecor.id, so WorldDecor.initId must already have run for the prefab, since id is
    /// not serialized.
    /// </summary>
    private System.IntPtr createNativeDecorSpawnData(WorldDecorSpawnInfo decorSpawnInfo)
    {
        if (decorSpawnInfo.worldDecorPrefab == null)
        {
            Debug.LogError("Decor spawn info is missing worldDecorPrefab");
        }

        WorldDecor worldDecor = decorSpawnInfo.worldDecorPrefab;

        int numVariations = new VisualVariationsIterator(worldDecor.gameObject).getNumVariations();
        uint spawnRatio = decorSpawnInfo.vegetation_spawnRatio;

        WorldDecor.DecorType type = WorldDecor.DecorType.Vegetation;
        ulong botId = 0;
        if (decorSpawnInfo.worldDecorPrefab.TryGetComponent(out BuildableObjectGO _))
        {
            // find the corresponding bot id for this decor
            BuildableObjectTemplate foundTemplate = null;
            // Scans every template; a second match is logged as an error, and the first one found
            // is kept.
            foreach (var iter in ItemTemplateManager.getAllBuildableObjectTemplates())
            {
                if (iter.Value.prefabOnDisk != worldDecor.gameObject)
                {
                    continue;
                }

                if (foundTemplate != null)
                {
                    Debug.LogError("Each BuildableObjectTemplate must reference a unique prefab. Invalid templates: \n" +
                        iter.Value.identifier + "\n" + foundTemplate.identifier, iter.Value);
                }
                else
                {
                    foundTemplate = iter.Value;
                    botId = foundTemplate.id;
                }
            }

            // found entity
            type = WorldDecor.DecorType.Entity;

            // map the decor prefab's id to bot id so we can look it up when creating entities from it.
            WorldDecorGenerationSystem_mapDecorIdToBot(worldDecor.id, foundTemplate.id);
        }

        // Arguments follow the native signature order: 64-bit id, 32-bit hash of the identifier,
        // decor type, three sizes, rotation flag as IOBool, values converted by toFPM, spawn
        // ratio, flags, botId (0 for vegetation) and variation count.
        var decorType = WorldDecorGenerationSystem_createDecorType(
            decorSpawnInfo.worldDecorPrefab.id,
            GameRoot.generateStringHash32(decorSpawnInfo.worldDecorPrefab.identifier),
            (uint)type,
            (uint)decorSpawnInfo.size.x, (uint)decorSpawnInfo.size.y, (uint)decorSpawnInfo.size.z,
            worldDecor.allowRandomRotationY ? IOBool.iotrue : IOBool.iofalse,
            worldDecor.maxUpscale_str.toFPM(),
            decorSpawnInfo.amountPerChunkMin.toFPM(), decorSpawnInfo.amountPerChunkMax.toFPM(),
            spawnRatio,
            (uint)worldDecor.decorFlags,
            botId /*only used for item pickup decors*/,
            numVariations);

        return decorType;
    }

    public System.IntPtr getDecorPtrForBiomeLayer(WorldDecorSpawnInfo decorSpawnInfo)
    {
        return createNativeDecorSpawnData(decorSpawnInfo);
    }

    /// <summary>
    /// Unlike getDecorPtrForBiomeLayer, the pointer is not returned; the native side receives it
    /// together with terrainBlockTypeId.
    /// </summary>
    public void registerDecorWithTerrainBlockType(ulong terrainBlockTypeId, WorldDecorSpawnInfo decorSpawnInfo)
    {
        System.IntPtr decorType = createNativeDecorSpawnData(decorSpawnInfo);
        WorldDecorGenerationSystem_registerDecorWithTerrainBlockType(terrainBlockTypeId, decorType);
    }
}
