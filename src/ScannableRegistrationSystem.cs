/*
 * Registers scannable resources with ScannableTrackingSystem as long chunks enter the simulation.
 * Added long-chunk ids are queued; after game load the queue is drained at once, and from then on
 * each late update processes one chunk. Processing reads every entity in the chunk and registers
 * ore patches, reservoirs and ore veins with their drill points. Each registration carries texts,
 * colours, icons, a chunk-local box and required unlock ids. Held unlocks are pushed to the
 * tracking system at load and after each finished research, and destroyed entities are removed by
 * searching the chunks under their long chunk.
 */
using RENMETIX;
using System.Collections.Generic;
using UnityEngine;

public class ScannableRegistrationSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Long chunks added to the simulation wait here until OnGameLoadCompleted drains them or
    /// OnLateUpdate takes one per frame.
    /// </summary>
    private Queue<ulong> pendingLongChunks = new Queue<ulong>();

    private ScannableTrackingSystem trackingSystem;

    public static HashId RESOURCE_TYPE_ORE_PATCH = new HashId("OrePatch");
    public static HashId RESOURCE_TYPE_ORE_VEIN = new HashId("OreVein");
    public static HashId RESOURCE_TYPE_ORE_VEIN_DRILL_POINT = new HashId("OreVeinDrillPoint");
    public static HashId RESOURCE_TYPE_RESERVOIR = new HashId("Reservoir");

    public static HashId UNLOCK_REQUIRED_NONE = new HashId();

    /// <summary>
    /// Leaves out RESOURCE_TYPE_ORE_VEIN, so a vein appears in this list only through its drill
    /// points. The handheld list below holds the same three types.
    /// </summary>
    public static HashId[] SCAN_INDICATOR_RESOURCE_TYPES = new HashId[]
    {
            RESOURCE_TYPE_ORE_PATCH,
            RESOURCE_TYPE_ORE_VEIN_DRILL_POINT,
            RESOURCE_TYPE_RESERVOIR
    };

    public static HashId[] SCAN_HANDHELD_SCREEN_RESOURCE_TYPES = new HashId[]
    {
            RESOURCE_TYPE_ORE_PATCH,
            RESOURCE_TYPE_ORE_VEIN_DRILL_POINT,
            RESOURCE_TYPE_RESERVOIR
    };

    public override void OnAddedToWorld()
    {
        trackingSystem = World.Systems.Get<ScannableTrackingSystem>();
    }

    [EventHandler]
    void Handle(OnLongChunkAddedToSim evt)
    {
        // Only queues the id; the chunk's entities are read later in ProcessSingleChunk.
        pendingLongChunks.Enqueue(evt.longChunkId);
    }

    [EventHandler]
    void Handle(OnLongChunkEntityDestroyed evt)
    {
        ScannableTrackingSystem trackingSystem = World.Systems.Get<ScannableTrackingSystem>();

        LongChunk.longChunkIdToLongChunkCoords(evt.longChunkId, out int lx, out int lz);
        // Long chunks span 256 units. Long coords (1, 2) give a box from (256, 0, 512) to (512,
        // 256, 768), and every chunk section in that box is tried.
        Vector3Int minChunkCorner = new Vector3Int(lx * 256, 0, lz * 256);
        Vector3Int maxChunkCorner = minChunkCorner + new Vector3Int(256, 256, 256);
        bool removedScannable = false;
        foreach (ChunkSection section in new ChunkIterator(minChunkCorner, maxChunkCorner))
        {
            if (trackingSystem.tryRemoveScannable(section.chunkId, evt.entityId))
            {
                removedScannable = true;
                break;
            }
        }
        // The loop stops at the first chunk that held the entity; if none did, an error is logged.
        if (!removedScannable)
        {
            Debug.LogError($"Could not find scannable to remove: {evt.entityId}");
        }
    }

    private static string getImproveMiningForceResearchTooltip()
    {
        return PoMgr._po("MAP_INCREASE_MINING_FORCE",
                "Increase Mining Force research level to gain access to unreachable resources.");
    }

    private void RegisterOrePatch(LongChunk.Entity entity)
    {
        TerrainBlockType terrainBlockType = ItemTemplateManager.getTerrainBlockTemplate(entity.sharedData.subTypeId);

        // Height is the box middle by integer division: y 40 and wY 10 give 45.
        string regularText = PoMgr._po("MAP_ORE_PATCH",
            "<u><b>{0}</b></u>\nHeight: ~{1}m\nSize: {2}x{3}x{4}",
             new object[] { terrainBlockType.name, entity.aabb.y + entity.aabb.wY / 2, entity.aabb.wX,
                                entity.aabb.wY, entity.aabb.wZ });
        string unreachableText = PoMgr._po("MAP_ORE_PATCH_UNREACHABLE",
            "<u><b>{0}</b></u>  <b>(Unreachable)</b>\nHeight: ???\nSize: ???\nMining Force Required: {1}\n\n<i>{2}</i>",
            new object[] { terrainBlockType.name, entity.sharedData.miningLayerHardness,
                getImproveMiningForceResearchTooltip() });

        Color indicatorColor = new Color(terrainBlockType.mapColor.r, terrainBlockType.mapColor.g,
                                            terrainBlockType.mapColor.b, 1);

        HashId[] unlocks = null;
        // Hardness above 0 adds the mining-hardness unlock to the ore's scan unlock, so both ids
        // are listed for this scannable.
        if (entity.sharedData.miningLayerHardness > 0)
        {
            unlocks = new HashId[] {
                    terrainBlockType.scanUnlockId,
                    ResearchSystem.getMiningHardnessLevelUnlockId(
                        entity.sharedData.miningLayerHardness) };
        }
        else
        {
            unlocks = new HashId[] { terrainBlockType.scanUnlockId };
        }

        // sharedData.pos is the box centre, so subtracting half the size gives the min corner. For
        // example, posX 20 and sizeX 7 give 17, which ScanIndicatorSystem treats as chunk-local.
        trackingSystem.registerScannable(
            entity.entityId,
            RESOURCE_TYPE_ORE_PATCH,
            regularText,
            unreachableText,
            indicatorColor,
            terrainBlockType.name,
            terrainBlockType.mapColor,
            terrainBlockType.ore_yield_template.icon,
            entity.regularChunkId,
            new Vector3Int(
                entity.sharedData.posX - entity.sharedData.sizeX / 2,
                entity.sharedData.posY - entity.sharedData.sizeY / 2,
                entity.sharedData.posZ - entity.sharedData.sizeZ / 2),
            new Vector3Int(entity.sharedData.sizeX, entity.sharedData.sizeY,
                entity.sharedData.sizeZ),
            unlocks,
            terrainBlockType);
    }

    private void RegisterReservoir(LongChunk.Entity entity)
    {
        ReservoirTemplate res = ItemTemplateManager.getReservoirTemplate(entity.sharedData.subTypeId);

        string regularText = PoMgr._po("MAP_RESERVOIR",
            "<u><b>{0}</b></u>\nHeight: ~{1}m\nSize: {2}x{3}x{4}",
            new object[] { res.name, entity.aabb.y + entity.aabb.wY / 2, entity.aabb.wX, entity.aabb.wY, entity.aabb.wZ });
        string unreachableText = PoMgr._po("MAP_RESERVOIR_UNREACHABLE",
            "<u><b>{0}</b></u>  <b>(Unreachable)</b>\nHeight: ???\nSize: ???\nMining Force Required: {1}\n\n<i>{2}</i>",
            new object[] { res.name, entity.sharedData.miningLayerHardness,
                getImproveMiningForceResearchTooltip() });

        Color color = new Color(res.mapColor.r, res.mapColor.g, res.mapColor.b, 1);

        // Unlocks come from the reservoir's terrain block type, while the texts use the
        // reservoir's own name.
        TerrainBlockType terrainBlockType = res.terrainBlockType;
        HashId[] unlocks = null;
        if (entity.sharedData.miningLayerHardness > 0)
        {
            unlocks = new HashId[] {
                terrainBlockType.scanUnlockId,
                ResearchSystem.getMiningHardnessLevelUnlockId(
                entity.sharedData.miningLayerHardness) };
        }
        else
        {
            unlocks = new HashId[] { terrainBlockType.scanUnlockId };
        }

        trackingSystem.registerScannable(
            entity.entityId,
            RESOURCE_TYPE_RESERVOIR,
            regularText,
            unreachableText,
            color, 
            terrainBlockType.name,
            terrainBlockType.mapColor,
            res.icon,
            entity.regularChunkId,
            new Vector3Int(
                entity.sharedData.posX - entity.sharedData.sizeX / 2,
                entity.sharedData.posY - entity.sharedData.sizeY / 2,
                entity.sharedData.posZ - entity.sharedData.sizeZ / 2),
            new Vector3Int(entity.sharedData.sizeX, entity.sharedData.sizeY,
                entity.sharedData.sizeZ),
            unlocks,
            terrainBlockType);
    }

    [EventHandler]
    void Handle(OnGameLoadCompleted _)
    {
        RefreshUnlocks();

        // Drains the whole queue here, so chunks added during loading are registered at once
        // instead of one per frame.
        while (pendingLongChunks.Count > 0)
        {
            ProcessSingleChunk();
        }
    }

    [EventHandler]
    void handle(OnResearchFinished _)
    {
        RefreshUnlocks();
    }

    /// <summary>
    /// Registers every unlock already held. It runs again after each finished research, so the same
    /// ids are registered repeatedly.
    /// </summary>
    private void RefreshUnlocks()
    {
        // Register ore unlocks
        foreach (ulong id in ResearchSystem.getUnlockedOres())
        {
            TerrainBlockType block = AssetManager.getAsset<TerrainBlockType>(id);
            trackingSystem.registerUnlock(block.scanUnlockId);
        }

        // Register mining force unlocks
        for (int i = 0; i <= ResearchSystem.getUnlockedMiningHardnessLevel(); ++i)
        {
            // The loop is inclusive, so an unlocked level of 2 registers levels 0, 1 and 2.
            trackingSystem.registerUnlock(ResearchSystem.getMiningHardnessLevelUnlockId(i));
        }
    }

    private void ProcessSingleChunk()
    {
        // OnLateUpdate calls this every frame, so an empty queue just returns.
        if (pendingLongChunks.Count == 0)
        {
            return;
        }

        ulong longChunkId = pendingLongChunks.Dequeue();

        int numEntities = LongChunkSystem.LongChunkSystem_getEntityCountForLongChunk(longChunkId);
        for (int i = 0; i < numEntities; ++i)
        {
            LongChunk.Entity entity = LongChunkSystem.LongChunkSystem_getEntityInLongChunkByIdx(longChunkId, i);
            ulong entityType = EntityManager.getTypeFromEntityId(entity.entityId);
            // Entity types other than the three below are ignored.
            switch (entityType)
            {
                case 74ul:
                    RegisterOrePatch(entity);
                    break;
                case 75ul:
                    RegisterReservoir(entity);
                    break;
                case 118ul:
                    // The vein is looked up by long chunk id, not from the entity.
                    RegisterOreVein(longChunkId);
                    break;
            }
        }
    }

    [EventHandler]
    void handle(OnLateUpdate _)
    {
        // Handle a single chunk per frame to avoid any pause
        ProcessSingleChunk();
    }

    private void RegisterOreVein(ulong longChunkId)
    {
        // Fetch the ore vein from this chunk
        if (!GameRoot.World.Systems.Get<OreVeinSpawningSystem>().GetSpawnedOreVeinsByLongChunkId().TryGetValue(longChunkId, out OreVein oreVein))
        {
            // A long chunk with no spawned vein registers nothing.
            return;
        }

        // Get the regular chunk that the terrain cell was in
        ChunkManager.getChunkCoordsFromWorldCoords(oreVein.worldCellPos.x, oreVein.worldCellPos.z, out int x, out int z);
        ulong chunkId = ChunkManager.calculateChunkIdx(x, z);

        // Main ore vein ore type
        string title = oreVein.template.mineableBlockType.name;

        string drillPoints = PoMgr._po("MAP_VEIN_DRILL_POINTS", "Drill Points:");
        string regularText = $"<b><u>{title}</u></b>\n{drillPoints} {oreVein.drillPoints.Length}";

        // At least the ore vein center size is the same for all veins
        Vector3Int oreVeinSize = new Vector3Int(18, 18, 18);
        // Gives the chunk-local min corner of an 18-unit cube centred on the vein cell. Cell (70,
        // 30, 100) in chunk (2, 3) gives (6, 30, 4) minus (9, 9, 9), which is (-3, 21, -5).
        Vector3Int posInChunk = oreVein.worldCellPos - new Vector3Int(x * 32, 0, z * 32) - (oreVeinSize/2);
        
        // Main register ore vein
        Color indicatorColor = new Color(1f, 1f, 1f, 1);
        TerrainBlockType terrainBlockType = oreVein.template.mineableBlockType;

        // The vein uses the same text for the reachable and unreachable cases, no icon, and only
        // the ore's scan unlock.
        trackingSystem.registerScannable(oreVein.id, RESOURCE_TYPE_ORE_VEIN, regularText,
            regularText, oreVein.template.mapColor, title, indicatorColor,
            null, chunkId, posInChunk, oreVeinSize,
            new HashId[] { terrainBlockType.scanUnlockId }, terrainBlockType);

        // Each scan point is different based on position
        foreach (OreVeinScanPoint scanPoint in oreVein.scanPoints)
        {
            // Each drill point is a 6-unit cube centred on its own position. It is placed in the
            // chunk containing that position, which can differ from the vein centre's chunk.
            Vector3Int drillPointSize = new Vector3Int(6, 6, 6);
            Vector3Int worldDrillPoint = scanPoint.position + new Vector3Int(0, 0, 0);
            ChunkManager.getChunkCoordsFromWorldCoords(worldDrillPoint.x, worldDrillPoint.z, out int drillPointChunkX, out int drillPointChunkZ);
            ulong drillPointChunkId = ChunkManager.calculateChunkIdx(drillPointChunkX, drillPointChunkZ);
            Vector3Int drillPointPosInChunk = worldDrillPoint - new Vector3Int(drillPointChunkX * 32, 0, drillPointChunkZ * 32) - (drillPointSize/2);
            trackingSystem.registerScannable(scanPoint.id, RESOURCE_TYPE_ORE_VEIN_DRILL_POINT, "Drill Point",
                "Drill Point", indicatorColor, terrainBlockType.name, terrainBlockType.mapColor,
                terrainBlockType.oreVeinMineable_yieldItem_template.icon,
                drillPointChunkId, drillPointPosInChunk, drillPointSize,
                new HashId[] { terrainBlockType.scanUnlockId }, terrainBlockType);
        }
    }
}
