/*
 * Decides for each generated long chunk whether an ore vein spawns there, builds that vein's
 * shape, drill points and scan points, and records it in native code and in two lookup
 * dictionaries. OnAddedToWorld must run first: it loads the tuning asset, creates the noise and
 * shape generators from it and registers the native stamp callback. SetWorldLayers must fill
 * attachmentPointBounds before any vein is generated, because GenerateVein reads its first entry.
 * The long-chunk handler picks a template, GenerateVein samples terrain height and lays out the
 * vein, and the native callback later looks the vein up to stamp it into terrain chunks.
 * workingData, the random sources and the dictionaries are shared state, touched under systemLock
 * on the paths that generate or look up veins, and save/load rebuilds both dictionaries from
 * OreVein.SaveData.
 */
using System.Collections.Generic;
using RENMETIX;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using System;
using System.Runtime.InteropServices;
using MessagePack;
using Unity.Collections;
using Unity.Profiling;


public sealed class OreVeinSpawningSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// MessagePack container for every spawned vein; the Key indices define the serialized layout,
    /// so existing keys must keep their numbers for saves to load.
    /// </summary>
    [MessagePackObject(false)]
    public class SaveData
    {
        /// <summary>
        /// The load handler compares the stored version against the literal 16 rather than this
        /// constant, and skips saves older than that.
        /// </summary>
        public const int SAVE_DATA_VERSION = 16;
        [Key(0)]
        public int saveDataVersion = SAVE_DATA_VERSION;

        [Key(1)]
        public OreVein.SaveData[] spawnedOreVeins;
    }

    /// <summary>
    /// Scratch buffers for GenerateVein, cleared at the start of each call and copied out with
    /// ToArray before the OreVein is built, so the vein never holds these lists.
    /// </summary>
    public class WorkingData
    {
        public List<AttachmentPointGroup> attachmentPointGroups = new();
        public List<OreVeinDrillPoint> drillPoints = new();
        public List<OreVeinControlPoint> controlPoints = new();
        public List<OreVeinScanPoint> scanPoints = new();

        /// <summary>
        /// One drill point count per side, in the same order as drillPointSides; reset for every
        /// attachment group.
        /// </summary>
        public int[] drillPointsPerSide = new int[4];

        /// <summary>
        /// Returns this so control points can be added in a chain.
        /// </summary>
        public WorkingData AddControlPoint(Vector3Int pos, int radius)
        {
            controlPoints.Add(new OreVeinControlPoint(pos, radius));
            return this;
        }

        /// <summary>
        /// Resets counts and all lists so nothing from the previous vein leaks into the next one.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < drillPointsPerSide.Length; i++)
            {
                drillPointsPerSide[i] = 0;
            }

            attachmentPointGroups.Clear();
            drillPoints.Clear();
            controlPoints.Clear();
            scanPoints.Clear();
        }
    }


    private bool spawnVeinsEverywhere;
    /// <summary>
    /// Four sides of the vein; each pairs the unit XZ direction from a drill point toward the vein
    /// center with a perpendicular tangent along which several drill points on that side are
    /// spread.
    /// </summary>
    private OreVeinDrillPointSide[] drillPointSides = new OreVeinDrillPointSide[4]
    {
        // pass.
        new()
        {
            drillPointToVeinCenterDir = new Vector3Int(-1, 0, 0),
            drillPointTangentToVeinCenterDir = new Vector3Int(0, 0, 1),
        },
        // front.
        new()
        {
            drillPointToVeinCenterDir = new Vector3Int(1, 0, 0),
            drillPointTangentToVeinCenterDir = new Vector3Int(0, 0, -1),
        },
        // left.
        new()
        {
            drillPointToVeinCenterDir = new Vector3Int(0, 0, -1),
            drillPointTangentToVeinCenterDir = new Vector3Int(1, 0, 0),
        },
        // right.
        new()
        {
            drillPointToVeinCenterDir = new Vector3Int(0, 0, 1),
            drillPointTangentToVeinCenterDir = new Vector3Int(-1, 0, 0),
        }
    };

    /// <summary>
    /// Refilled from oreVeinsById on every editor draw.
    /// </summary>
    private List<OreVein> sortedVeins = new List<OreVein>();
    /// <summary>
    /// Guards the two vein dictionaries; taken by the long-chunk handler, debug spawning, save
    /// loading and the native stamp callback.
    /// </summary>
    private object systemLock = new();

    // Used for sampling samples to get the ground level.
    private int[] heightSamples = new int[33 * 33];

    /// <summary>
    /// Vein lookup by entity id; also the source for saving and the editor view.
    /// </summary>
    private Dictionary<UInt64, OreVein> oreVeinsById = new();
    /// <summary>
    /// Vein lookup by owning long chunk, holding at most one vein per long chunk; the stamp
    /// callback uses it.
    /// </summary>
    private Dictionary<UInt64, OreVein> oreVeinsByLongChunkId = new();
    /// <summary>
    /// Both generators start at seed 0 and are reseeded from map seed plus long chunk id before
    /// use, so results depend only on map and chunk.
    /// </summary>
    private DeterministicRandom randomForOreVeinSpawning = new DeterministicRandom(0);
    private DeterministicRandom randomForOreVeinCreation = new DeterministicRandom(0);
    /// <summary>
    /// Built with a placeholder seed in OnAddedToWorld and reseeded per vein in GenerateVein.
    /// </summary>
    private NoiseGenerator radiusNoise;
    private NoiseGenerator centerNoise;
    private OreVeinTuning tuning;
    private OreVeinShapeGenerator shapeGenerator;

    // Attachment point bounds are Y positions. Bound 0 is always in the array.
    // i.e.: Three layers { -5, 5000, 10000}
    // [0: {7005, 12005}, 7005: {9030, 14030}, 9030: {5, 5005}, 5: {130, 5130}]
    private List<int> attachmentPointBounds = new();

    /// <summary>
    /// Reused by every GenerateVein call; callers hold systemLock while generating.
    /// </summary>
    private OreVeinSpawningSystem.WorkingData workingData = new OreVeinSpawningSystem.WorkingData();

    /// <summary>
    /// Static so the static P/Invoke entry point can reach the instance; set in OnAddedToWorld and
    /// cleared in OnRemovedFromWorld.
    /// </summary>
    private static OreVeinSpawningSystem singletonForNativeCallbacks;

    [DllImport("FoundryNative")]
    public static extern void chunks_registerStampOreVeinAsyncCB(_nativeHandler_stampOreVeinAsyncCB cb);

    public unsafe delegate void _nativeHandler_stampOreVeinAsyncCB(UInt64 chunkId, byte* terrain, IntPtr chunkPtr,
        byte* liquidTypeArray, byte* liquidAmountArray);

    /// <summary>
    /// AOT builds need a static method carrying this attribute to hand to native code, so this just
    /// forwards to the instance method.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(_nativeHandler_stampOreVeinAsyncCB))]
    public static unsafe void chunks_stampOreVeinAsyncCB(UInt64 chunkId, byte* terrain, IntPtr chunkPtr,
        byte* liquidTypeArray, byte* liquidAmountArray)
    {
        singletonForNativeCallbacks.stampOreVeinAsyncCB(chunkId, terrain, chunkPtr, liquidTypeArray, liquidAmountArray);
    }

    /// <summary>
    /// Tells native code about a new vein's id, template and anchor cell.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void oreVeinSystem_spawnOreVein(UInt64 id, ulong templateId, Vector3Int worldCellPos);

    [DllImport("FoundryNative")]
    public static extern void chunks_setOreVeinDebuggingEnabled(IOBool isDebuggingEnabled);

    /// <summary>
    /// Tuning must load before the noise and shape generators, which read its settings.
    /// </summary>
    public override unsafe void OnAddedToWorld()
    {
        tuning = Resources.Load<OreVeinTuning>("OreVeinTuning");

        // Register for the native callback.
        chunks_registerStampOreVeinAsyncCB(chunks_stampOreVeinAsyncCB);
        singletonForNativeCallbacks = this;

        radiusNoise = new NoiseGenerator(1337, tuning.radiusNoiseSettings);
        centerNoise = new NoiseGenerator(1337, tuning.centerNoiseSettings);
        shapeGenerator = new OreVeinShapeGenerator(tuning);

        // Native debugging is on when either the debugging or the everywhere config flag is set.
        chunks_setOreVeinDebuggingEnabled((AppCFG.enable_ore_vein_debugging ||
                                           AppCFG.enable_ore_veins_everywhere)
            ? IOBool.iotrue
            : IOBool.iofalse);
    }

    /// <summary>
    /// Expects layers ordered from highest to lowest level; a layer whose level is not strictly
    /// above the next one is skipped, and the last layer is never compared. Each remaining mineable
    /// layer adds 128 + level, then 0 closes the list. Example: levels {10, -20}, both mineable,
    /// give bounds {138, 108, 0}.
    /// </summary>
    public void SetWorldLayers(GameRoot.WorldLayer[] worldLayers)
    {
        for (int i = 0; i < worldLayers.Length; i++)
        {
            GameRoot.WorldLayer layer = worldLayers[i];

            if (i < worldLayers.Length - 1 &&
                layer.level <= worldLayers[i + 1].level)
            {
                // Not a valid layer!
                continue;
            }

            // Layers are matched to terrain block assets by string hash; unknown block types are
            // logged and ignored.
            if (!AssetManager.tryGetAsset(TerrainBlockType.generateStringHash(layer.blockType),
                    out TerrainBlockType blockType))
            {
                Dbg.LogWarning("Unknown terrain block type: " + layer.blockType);
                continue;
            }

            // Is this layer mineable?
            if (blockType.requiredMiningHardnessLevel != 0)
            {
                // Blank terrain level is  just 128 + world Y. Add this to get the top of this layer, then, subtract
                // the roc vein amount down from there.
                attachmentPointBounds.Add(128 + layer.level);
            }
        }

        // GenerateVein stops its 40-cell groups above bound 0 and places one extra group between
        // each neighbouring pair of bounds.
        attachmentPointBounds.Add(0);
    }

    // Fixed area for spawning at the start.
    // min: -2, -2 
    // max: 1, 1
    static bool IsInFixedSpawningRange(int longChunkX, int longChunkZ)
    {
        // Inclusive on both ends, covering a 4 by 4 block of 16 long chunks around the origin.
        return longChunkX >= -2 &&
               longChunkX <= 1 &&
               longChunkZ >= -2 &&
               longChunkZ <= 1;
    }

    /// <summary>
    /// Picks at most one template per long chunk. Inside the fixed range only templates with a
    /// fixed vein can match, and only in their seed-chosen chunk. Outside it, templates are rolled
    /// in dictionary order and the first success wins, so earlier templates take priority.
    /// </summary>
    [EventHandler]
    void Handle(OnLongChunkGenerateEntities evt)
    {
        ulong seed = GameRoot.getMapSeed();

        LongChunk.longChunkIdToLongChunkCoords(evt.longChunkId, out int longChunkX, out int longChunkZ);

        OreVeinTemplate matchingVeinTemplate = null;
        int fixedVeinIndex = 0;

        // && binds tighter than ||, so this is debugging at long chunk (0, 0), or the everywhere
        // flag on any chunk.
        bool shouldDebugSpawnVeins = AppCFG.enable_ore_vein_debugging && longChunkX == 0 && longChunkZ == 0 || AppCFG.enable_ore_veins_everywhere;

        // Do we spawn it in the fixed area?
        if (IsInFixedSpawningRange(longChunkX, longChunkZ))
        {
            foreach (OreVeinTemplate veinTemplate in ItemTemplateManager.getOreVeinTemplateDictionary().Values)
            {
                // Debug spawning takes the first template in the dictionary without any checks.
                if (shouldDebugSpawnVeins)
                {
                    matchingVeinTemplate = veinTemplate;
                    break;
                }

                if (!veinTemplate.hasFixedVein)
                {
                    continue;
                }

                // Resolve the fixed chunk from the idx.
                int startChunkX = Math.Min(veinTemplate.fixedVein_startChunkX, veinTemplate.fixedVein_endChunkX);
                // Min/Max make reversed start and end values still form a valid inclusive range.
                int endChunkX = Math.Max(veinTemplate.fixedVein_startChunkX, veinTemplate.fixedVein_endChunkX);
                int startChunkZ = Math.Min(veinTemplate.fixedVein_startChunkZ, veinTemplate.fixedVein_endChunkZ);
                int endChunkZ = Math.Max(veinTemplate.fixedVein_startChunkZ, veinTemplate.fixedVein_endChunkZ);

                int countX = endChunkX - startChunkX + 1;
                int countZ = endChunkZ - startChunkZ + 1;


                // Example: seed 10 with X from -2 to 1 gives countX 4 and offset 2, so the fixed X
                // is 0. Negative starts cast to ulong wrap, and in an unchecked context the sum
                // cast back to long is still the signed result. Both axes use the same seed.
                ulong minX = seed % (ulong)countX;
                ulong minZ = seed % (ulong)countZ;
                ulong fixedChunkX = (ulong)startChunkX + minX;
                ulong fixedChunkZ = (ulong)startChunkZ + minZ;


                // The whole Min/Max and modulo work runs for every fixed template until one
                // matches this chunk.
                if (longChunkX == (long)fixedChunkX && longChunkZ == (long)fixedChunkZ)
                {
                    matchingVeinTemplate = veinTemplate;
                    // Marks the vein as the fixed start vein; forwarded to GenerateVein and stored
                    // as isFixedStartObject.
                    fixedVeinIndex = 1;
                    break;
                }
            }
        }
        else
        {
            // Deterministically prepare our RNG for this long chunk.
            randomForOreVeinSpawning.setSeed(seed + evt.longChunkId);

            // Roll for each vein type.
            foreach (OreVeinTemplate veinTemplate in ItemTemplateManager.getOreVeinTemplateDictionary().Values)
            {
                if (shouldDebugSpawnVeins)
                {
                    matchingVeinTemplate = veinTemplate;
                    break;
                }

                // Passes only when next() is a multiple of the template's chance value, roughly
                // one in that value; a value of 1 always passes.
                if (randomForOreVeinSpawning.next() % veinTemplate.spawnChancePerOreChunk_withModifier != 0)
                {
                    continue;
                }

                matchingVeinTemplate = veinTemplate;
                break;
            }
        }


        if (matchingVeinTemplate != null)
        {
            // The native spawn and both dictionary writes happen while holding the lock, so
            // stampOreVeinAsyncCB, which takes the same lock, sees either no vein or a fully
            // registered one.
            lock (systemLock)
            {
                // Finally, map the vein to our long chunk id.
                UInt64 longChunkId = evt.longChunkId;

                OreVein oreVein = GenerateVein(EntityManager.generateNewEntityId(118UL, 0UL), matchingVeinTemplate, longChunkId,
                    fixedVeinIndex == 1);

                oreVeinSystem_spawnOreVein(oreVein.id, oreVein.template.id, oreVein.worldCellPos);

                oreVeinsById[oreVein.id] = oreVein;
                oreVeinsByLongChunkId[longChunkId] = oreVein;

                // The entity covers the whole 256-wide long chunk, 256 cells tall from Y 0.
                Vector3Int worldPos = new Vector3Int(longChunkX * 256, 0, longChunkZ * 256);
                FastAABB3D entityBounds = new FastAABB3D(worldPos[0], worldPos[1], worldPos[2], 256, 256, 256);

                // The entity belongs to the regular chunk holding the long chunk's center; long
                // chunk (1, 2) gives center (384, 640).
                ChunkManager.getChunkCoordsFromWorldCoords((int)(entityBounds.x + entityBounds.wX / 2),
                    (int)(entityBounds.z + entityBounds.wZ / 2), out int cx, out int cz);
                UInt64 chunkId = ChunkManager.calculateChunkIdx(cx, cz);

                // posY is always 0 and the size is the full long chunk box, not the vein's actual
                // extent.
                evt.generatedEntities.Add(new LongChunk.Entity()
                {
                    regularChunkId = chunkId,
                    entityId = oreVein.id,
                    aabb = entityBounds,
                    sharedData = new LongChunk.Entity.ExtraData()
                    {
                        posX = (int)(entityBounds.x + entityBounds.wX / 2),
                        posY = (int)worldPos[1],
                        posZ = (int)(entityBounds.z + entityBounds.wZ / 2),
                        sizeX = (int)entityBounds.wX,
                        sizeY = (int)entityBounds.wY,
                        sizeZ = (int)entityBounds.wZ,
                        subTypeId = oreVein.template.id,
                        miningLayerHardness = 0,
                        isSurface = 0,
                        isFixedStartObject = fixedVeinIndex
                    }
                });
            }
        }
    }

    /// <summary>
    /// Debug aid: places the local character 8 cells above the terrain at world (128, 128).
    /// </summary>
    [EventHandler]
    void Handle(OnClientRenderCharacterCreated evt)
    {
        if (AppCFG.enable_ore_vein_debugging)
        {
            // Teleport the character on top of the vein.
            Vector3Int worldIdealPos = new Vector3Int(128, 0, 128);
            worldIdealPos.y = ChunkManager.chunkManager_getHeightValueAtWorldPos(worldIdealPos.x, worldIdealPos.z) + 8;

            RenderCharacter renderCharacter = GameRoot.getClientRenderCharacter();
            // The controller is disabled while the transform is written and re-enabled afterwards.
            renderCharacter.controller.enabled = false;
            renderCharacter.transform.position = worldIdealPos;
            renderCharacter.controller.enabled = true;
        }
    }

    public override void OnRemovedFromWorld()
    {
        // Any native stamp callback after this point has no instance to forward to.
        singletonForNativeCallbacks = null;
    }

    /// <summary>
    /// Returns null and logs a warning when the long chunk already has a vein. Unlike the
    /// long-chunk handler, this neither informs native code nor adds a long-chunk entity, and never
    /// marks the vein as fixed.
    /// </summary>
    public OreVein DebugSpawnVein(OreVeinTemplate veinTemplate, Vector3Int worldCellPos)
    {
        OreVein oreVein = null;

        // Finally, map the vein to our long chunk id.
        UInt64 longChunkId = LongChunk.worldCoordsToLongChunkId(worldCellPos.x, worldCellPos.z);

        lock (systemLock)
        {
            if (!oreVeinsByLongChunkId.ContainsKey(longChunkId))
            {
                oreVein = GenerateVein(EntityManager.generateNewEntityId(118UL, 0UL), veinTemplate, longChunkId, false);
                oreVeinsById[oreVein.id] = oreVein;
                oreVeinsByLongChunkId[longChunkId] = oreVein;
            }
            else
            {
                Debug.LogWarning($"Long chunk {longChunkId} already has ore vein.");
            }
        }

        return oreVein;
    }

    /// <summary>
    /// Grabs the core world position and radius for a particular Y positional height. Assumes sorted control points.
    /// </summary>
    /// <param name="controlPoints"> must be sorted by higher world positions. </param>
    /// <param name="worldY"> desired world y position </param>
    /// <param name="coreWorldPos"> output core world position</param>
    /// <param name="outerRadius"> output radius</param>
    public static void getCorePosAndOuterRadiusFromWorldY(OreVeinControlPoint[] controlPoints, int worldY,
        out Vector3Int coreWorldPos, out int outerRadius)
    {
        // Points are ordered top to bottom, as GenerateVein adds them, so anything at or above the
        // first point uses it unchanged.
        if (worldY >= controlPoints[0].worldPos.y)
        {
            coreWorldPos = controlPoints[0].worldPos;
            outerRadius = controlPoints[0].radius;
            return;
        }

        // Finds the first point at or below worldY and interpolates between it and the point
        // above. Example: above at y 10 radius 8, below at y 6 radius 4, worldY 8 gives factor 0.5
        // and radius 6.
        for (int i = 1; i < controlPoints.Length; i++)
        {
            OreVeinControlPoint nextPoint = controlPoints[i];
            if (worldY >= nextPoint.worldPos.y)
            {
                OreVeinControlPoint currPoint = controlPoints[i - 1];

                // blend the two points together.
                float factor = ((float)worldY - (float)currPoint.worldPos.y) /
                               ((float)nextPoint.worldPos.y - (float)currPoint.worldPos.y);
                Vector3 posBlend = currPoint.worldPos +
                                   factor * (Vector3)(nextPoint.worldPos - currPoint.worldPos);
                // Int casts truncate toward zero rather than rounding.
                coreWorldPos = new Vector3Int((int)posBlend.x, (int)posBlend.y, (int)posBlend.z);

                float radiusBlend = currPoint.radius + factor * (nextPoint.radius - currPoint.radius);
                outerRadius = (int)radiusBlend;
                return;
            }
        }

        // Below every point the last, lowest point is used unchanged.
        coreWorldPos = controlPoints[controlPoints.Length - 1].worldPos;
        outerRadius = controlPoints[controlPoints.Length - 1].radius;
    }


    /// <summary>
    /// Every random source is reseeded from map seed plus long chunk id, so the same terrain
    /// heights yield the same vein. The order and number of random draws is part of the output:
    /// adding or removing a draw shifts every later value.
    /// </summary>
    private OreVein GenerateVein(UInt64 id, OreVeinTemplate template, UInt64 longChunkId, bool isFixedSpawn)
    {
        // Drops points and groups left over from the previous vein.
        workingData.Clear();

        // Initialize our seeds.
        randomForOreVeinCreation.setSeed(GameRoot.getMapSeed() + longChunkId);
        // The noise seeds are truncated to int, unlike the 64-bit seeds above.
        radiusNoise.setSeed((int)GameRoot.getMapSeed() + (int)longChunkId);
        centerNoise.setSeed((int)GameRoot.getMapSeed() + (int)longChunkId);
        shapeGenerator.SetSeed(GameRoot.getMapSeed() + longChunkId);

        LongChunk.longChunkIdToLongChunkCoords(longChunkId, out int longChunkX, out int longChunkZ);
        // The vein is anchored 144 cells into the long chunk on X and Z.
        Vector2Int startPos = new Vector2Int(longChunkX * 256, longChunkZ * 256) + new Vector2Int(144, 144);

        // A 33 by 33 grid at 4-cell steps from -64 to 64 fills heightSamples exactly.
        int idx = 0;
        for (int z = -64; z <= 64; z += 4)
        {
            for (int x = -64; x <= 64; x += 4)
            {
                heightSamples[idx++] = ChunkManager.chunkManager_getHeightValueAtWorldPos(startPos.x + x, startPos.y + z);
            }
        }
        // Sorting and taking index 272 of 1089 picks the lower-quartile height, so peaks and
        // spikes do not lift the vein.
        Array.Sort(heightSamples);
        int groundHeightLevelOffset = heightSamples[heightSamples.Length / 4];

        // At or below the blank terrain level 128 counts as surface; a fixed start vein on the
        // surface is pinned to 127.
        bool isSurface = groundHeightLevelOffset <= 128;
        if (isSurface && isFixedSpawn)
        {
            groundHeightLevelOffset = 127;
        }

        groundHeightLevelOffset += tuning.surfaceNoiseScale;

        // NOTE: Start drill points at the height level of where they will cut into at the height level ABOVE
        // This is because while drilling the vein core will be at the BOTTOM (or maybe middle?). so
        // so have to offset them.
        for (int tyOffset = groundHeightLevelOffset - 40; tyOffset > attachmentPointBounds[0]; tyOffset -= 40)
        {
            // Groups every 40 cells down from ground level, with small jitter. Example: ground 300
            // and bound 138 give groups near 260, 220, 180 and 140.
            workingData.attachmentPointGroups.Add(new AttachmentPointGroup()
            {
                positionY = tyOffset + randomForOreVeinCreation.range(-3, 3),
                amountAttachmentPoints = randomForOreVeinCreation.range(3, 6),
            });
        }
        for (int i = 0; i < attachmentPointBounds.Count - 1; i++)
        {
            // One group midway between each pair of neighbouring bounds; bounds {138, 108, 0} add
            // groups near 123 and 54.
            workingData.attachmentPointGroups.Add(new AttachmentPointGroup()
            {
                positionY = (attachmentPointBounds[i] + attachmentPointBounds[i+1]) / 2 + randomForOreVeinCreation.range(-3, 3),
                amountAttachmentPoints = randomForOreVeinCreation.range(3, 6),
            });
        }

        // One control point per Y from ground level down to 0, top first, which meets the
        // descending order getCorePosAndOuterRadiusFromWorldY requires.
        shapeGenerator.SetOreVeinPosition(new Vector3Int(startPos.x, groundHeightLevelOffset, startPos.y));

        // Setup our shape for the vein we wanna spawn
        for (int i = groundHeightLevelOffset; i >= 0; i--)
        {
            var radius = shapeGenerator.SampleRadius(i);
            var center = shapeGenerator.SampleCenter(i);
            workingData.AddControlPoint(new Vector3Int(center.x, i, center.y), radius);
        }

        OreVeinControlPoint[] abstractPathControlPoints = workingData.controlPoints.ToArray();

        // Map our drill pattern to the controlPoints map. 
        int debug_firstDrillPointLineStartIdx = -1;
        // While the first index stays at -1, the level-skipping branch below never runs.
        int debug_currDrillPointLine = 0;
        foreach (AttachmentPointGroup apPair in workingData.attachmentPointGroups)
        {
            int topY = apPair.positionY;

            // Counts are reset per group, so each group spreads its own points.
            for (int i = 0; i < 4; i++)
            {
                workingData.drillPointsPerSide[i] = 0;
            }

            // Each pick adds a point to one of the first three sides; a side reaching 2 closes a
            // slot, and the ascending sort moves full sides to the high end so picks from the low
            // indices land on sides with fewer points.
            int openSlots = 3;
            for (int i = 0; i < apPair.amountAttachmentPoints; i++)
            {
                int randomSlot = randomForOreVeinCreation.range(0, openSlots - 1);
                int value = workingData.drillPointsPerSide[randomSlot] + 1;
                workingData.drillPointsPerSide[randomSlot] = value;
                if (value == 2)
                {
                    openSlots--;
                }

                Array.Sort(workingData.drillPointsPerSide, 0, 3);
            }

            // Shuffle around this array.
            // By mangling the locations, we will try to find ways to better decouple the "front" deposits.
            for (int i = 0; i < 3; i++)
            {
                int t = workingData.drillPointsPerSide[i];
                var rand = randomForOreVeinCreation.range(i + 1, 3);
                workingData.drillPointsPerSide[i] = workingData.drillPointsPerSide[rand];
                workingData.drillPointsPerSide[rand] = t;
            }

            int drillCount = 0;
            for (int i = 0; i < 4; i++)
            {
                int v = workingData.drillPointsPerSide[i];
                drillCount += v;
            }

            for (int dirIndex = 0; dirIndex < 4; dirIndex++)
            {
                int count = workingData.drillPointsPerSide[dirIndex];

                // Sides without points get no drill points and no scan point.
                if (count == 0)
                {
                    continue;
                }

                Vector3Int drillPointToVeinCenter = drillPointSides[dirIndex].drillPointToVeinCenterDir;
                // The perpendicular direction to "away from the center"
                Vector3Int drillPointTangentToVeinCenter = drillPointSides[dirIndex].drillPointTangentToVeinCenterDir;

                // Find the point at level
                Vector3Int avgPosition = Vector3Int.zero;
                int validCount = 0;


                // Centers the row along the tangent: integer division gives offset 0 for one point
                // and -1 drill width for two.
                Vector3Int drillPointStartPos =
                    drillPointTangentToVeinCenter * tuning.drillSize.x * (-count / 2); // Starting left offset

                for (int drillPointIndex = 0;
                     drillPointIndex < count;
                     drillPointIndex++)
                {
                    // The top is our next level level.
                    getCorePosAndOuterRadiusFromWorldY(abstractPathControlPoints, topY + tuning.drillSize.y, out var topCorePos,
                        out var topOuterRadius);

                    getCorePosAndOuterRadiusFromWorldY(abstractPathControlPoints, topY, out var corePos,
                        out var outerRadius);

                    int drillPointRadius = Math.Min(topOuterRadius, outerRadius) - 2;

                    // Starts from the core at topY, steps outward against the to-center direction
                    // by the radius, then along the tangent by drill width per index.
                    var offsetPos = drillPointStartPos +
                                    new Vector3Int(corePos.x, topY, corePos.z) +
                                    -drillPointToVeinCenter * (drillPointRadius) +
                                    drillPointTangentToVeinCenter * drillPointIndex * tuning.drillSize.x;

                    // Only active when a first line index is set; it keeps the points of one line
                    // and skips the rest.
                    if (debug_firstDrillPointLineStartIdx >= 0)
                    {
                        if (debug_currDrillPointLine != debug_firstDrillPointLineStartIdx)
                        {
                            debug_currDrillPointLine++;
                            // skipping a level
                            continue;
                        }

                        debug_currDrillPointLine++;
                    }

                    workingData.drillPoints.Add(new OreVeinDrillPoint()
                    {
                        id = EntityManager.generateNewEntityId(101UL, 0UL),
                        drillPointToVeinCenterDir = drillPointToVeinCenter,
                        drillPointTangentToVeinDir = drillPointTangentToVeinCenter,
                        position = offsetPos,
                        radius = drillPointRadius,
                    });
                    validCount++;
                    avgPosition += offsetPos;
                }

                // The scan point sits at the integer average of the side's drill points.
                if (validCount > 0)
                {
                    workingData.scanPoints.Add(new OreVeinScanPoint()
                    {
                        id = EntityManager.generateNewEntityId(101UL, 0UL),
                        position = avgPosition / validCount,
                    });
                }
            }
        }

        // The anchor uses the sampling center and ground height, not the noise-shifted core.
        Vector3Int pos = new Vector3Int(startPos.x, groundHeightLevelOffset, startPos.y);
        return new OreVein(id, template, pos, workingData.drillPoints.ToArray(),
            abstractPathControlPoints, workingData.scanPoints.ToArray(), isSurface);
    }

    /// <summary>
    /// Returns the live dictionary; callers read it without taking systemLock.
    /// </summary>
    public Dictionary<UInt64, OreVein> GetSpawnedOreVeins()
    {
        return oreVeinsById;
    }

    public Dictionary<UInt64, OreVein> GetSpawnedOreVeinsByLongChunkId()
    {
        return oreVeinsByLongChunkId;
    }

    [EventHandler]
    void Handle(OnLockstepPstTick evt)
    {
    }

    /// <summary>
    /// Called by native code for each chunk it stamps. The lock covers only the lookup; stamping
    /// runs outside it. Chunks whose long chunk has no vein are left untouched.
    /// </summary>
    private unsafe void stampOreVeinAsyncCB(UInt64 chunkId, byte* terrain, IntPtr chunkPtr,
        byte* liquidTypeArray, byte* liquidAmountArray)
    {
        UInt64 longChunkId = LongChunk.chunkIdToLongChunkId(chunkId);
        OreVein oreVein = null;

        lock (systemLock)
        {
            oreVeinsByLongChunkId.TryGetValue(longChunkId, out oreVein);
        }

        if (oreVein != null)
        {
            World.Systems.Get<OreVeinStampingSystem>().stampOreVein(oreVein, chunkId, terrain, chunkPtr,
                liquidTypeArray, liquidAmountArray, false);
        }
    }

    /// <summary>
    /// Writes one entry per vein in the id dictionary; the version field keeps its default of 16.
    /// </summary>
    [EventHandler]
    void handle(OnSaveGame evt)
    {
        OreVein.SaveData[] oreVeins = new OreVein.SaveData[oreVeinsById.Count];
        int idx = 0;
        foreach (var kvp in oreVeinsById)
        {
            oreVeins[idx++] = kvp.Value.Serialize();
        }


        evt.save.oreVeinSpawningSystemSaveData = new OreVeinSpawningSystem.SaveData()
        {
            spawnedOreVeins = oreVeins
        };
    }

    /// <summary>
    /// No save data, or a version below 16, loads nothing. Existing entries are not cleared, so
    /// matching keys are overwritten.
    /// </summary>
    [EventHandler]
    void handle(OnLoadGame evt)
    {
        if (evt.save.oreVeinSpawningSystemSaveData == null)
            return;

        SaveData saveData = evt.save.oreVeinSpawningSystemSaveData;
        if (saveData.saveDataVersion < 16)
            return;

        lock (systemLock)
        {
            foreach (OreVein.SaveData oreVeinSaveData in saveData.spawnedOreVeins)
            {
                OreVein oreVein = new OreVein(oreVeinSaveData);
                oreVeinsById[oreVeinSaveData.id] = oreVein;

                // The long chunk key is derived from the saved anchor cell, so a vein is filed
                // under the long chunk containing that cell.
                UInt64 longChunkId = LongChunk.worldCoordsToLongChunkId(oreVeinSaveData.worldCellPos.x,
                    oreVeinSaveData.worldCellPos.z);
                oreVeinsByLongChunkId[longChunkId] = oreVein;
            }
        }
    }

    /// <summary>
    /// Editor view listing every vein with its distance to the camera, a teleport button and its
    /// drill and scan points.
    /// </summary>
    public override void DrawEditor(EditorGUI gui)
    {
        gui.Checkbox("Spawn Veins Everywhere:", ref spawnVeinsEverywhere);
        gui.Text($"Map Seed:{GameRoot.getMapSeed()}");
        gui.Text($"Spawned Veins:{oreVeinsById.Count}");
        gui.TreeNode($"Spawned Veins:{oreVeinsById.Count}", () =>
        {
            Vector3 camPos = World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;

            sortedVeins.Clear();
            foreach (var pair in oreVeinsById)
            {
                sortedVeins.Add(pair.Value);
            }

            foreach (var oreVein in oreVeinsById.Values)
            {
                // Distance is recomputed for every vein on each draw.
                float dist = (camPos - oreVein.worldCellPos).magnitude;

                gui.TreeNode($"{oreVein.id}", () =>
                {
                    gui.Text($"worldCellPos={oreVein.worldCellPos}");
                    gui.Text($"Distance: " +
                             $"{dist:F1}" +
                             $"m)"); // Display distance in meters

                    if (gui.Button("Teleport"))
                    {
                        var renderCharacter = GameRoot.getClientRenderCharacter();
                        // Places the character 5 cells above the vein anchor cell.
                        renderCharacter.transform.position =
                            new Vector3(oreVein.worldCellPos.x, (oreVein.worldCellPos.y + 5),
                                oreVein.worldCellPos.z);
                    }

                    gui.TreeNode($"Drill Points({oreVein.drillPoints.Length})", () =>
                    {
                        foreach (OreVeinDrillPoint drillPoint in oreVein.drillPoints)
                        {
                            gui.Text($"id={drillPoint.id}, pos={drillPoint.position}");
                        }
                    });

                    gui.TreeNode($"Scan Points({oreVein.scanPoints.Length})",
                        () =>
                        {
                            foreach (OreVeinScanPoint scanPoint in oreVein.scanPoints)
                            {
                                gui.Text($"id={scanPoint.id}, pos={scanPoint.position}");
                            }
                        });
                });
            }
        });
    }
}
