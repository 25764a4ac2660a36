/*
 * Decides where environment effects go within one chunk. generateEffectSpawnList is the only entry
 * point, and it fixes the order of the steps. First it converts the occupied boxes to chunk-local
 * space and fills a per-column height map. Then it looks up each column's biome rules, which needs
 * those heights. Finally it rolls each column for an effect that must pass bounds, terrain,
 * surface and occupancy checks. The random generator is reseeded from the map seed plus the chunk
 * id. The per-chunk buffers are instance fields reused between calls, so one instance can serve
 * only one chunk at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class EnvironmentEffectSpawner
{
    /// <summary>
    /// pos is in chunk-local block coordinates: x and z lie within the chunk, and y is one layer
    /// above the top solid block. The system adds the chunk origin when it places the object.
    /// </summary>
    public struct EffectSpawnPoint
    {
        public SimpleObjectPool<EnvironmentEffect> effectPool;
        public Vector3Int pos;
    }

    private ulong mapSeed;
    private DeterministicRandom random;

    //Pointer to a map in EnvironmentEffectSpawningSystem, spawners can query this map through chunkManager and a biome id, this map should be static and should not be recreated or destroyed inside the EnvironmentEffectSpawner class
    // Links Biome (type) to BiomeEffectSpawnRules (Has a list of environmentEffects and chance for effects to spawn)
    private Dictionary<ulong, BiomeEffectSpawnRules> biomeEffectSpawnRules; 

    /// <summary>
    /// Biome rules for each xz column, indexed x + z*32; null where the column's biome has no
    /// rules.
    /// </summary>
    private BiomeEffectSpawnRules[] biomeEffectSpawnerMap = new BiomeEffectSpawnRules[32 * 32];

    /// <summary>Contains the y coord of the most significant block in every xz column.</summary>
    private byte[] heightMap = new byte[32 * 32];

    /// <summary>
    /// Occupied boxes in chunk-local coordinates, rebuilt for each chunk.
    /// </summary>
    private List<FastAABB3D> occupiedBounds = new List<FastAABB3D>();

    /// <summary>
    /// The rules dictionary is held by reference and shared with every other spawner the pool
    /// creates.
    /// </summary>
    public EnvironmentEffectSpawner(Dictionary<ulong, BiomeEffectSpawnRules> effectSpawners, ulong mapSeed)
    {
        this.biomeEffectSpawnRules = effectSpawners;
        this.random = new DeterministicRandom(mapSeed);
        this.mapSeed = mapSeed;
    }

    public void generateEffectSpawnList(ulong chunkId, ReadOnlySpan<byte> terrain, EnvironmentEffectSpawningSystem.EffectSpawnList spawnList, ReadOnlySpan<FastAABB3D> occupiedBoundingBoxesSpan)
    {
        spawnList.chunkId = chunkId;
        spawnList.spawnPoints.Clear();
        // Reseeding per chunk makes the rolls depend only on the map seed and the chunk id, not on
        // which chunks this pooled instance handled before.
        random.setSeed(this.mapSeed + chunkId);

        convertWorldSpaceBoundingBoxesToLocalSpace(chunkId, occupiedBoundingBoxesSpan);
        fillHeightMap(terrain);
        fillBiomeMap(chunkId);
        generateEffectSpawnPoints(spawnList.spawnPoints, terrain);
    }

    /// <summary>
    /// Shifts world-space boxes into chunk-local coordinates and clips x and z to the chunk,
    /// keeping y and wY. Example, with a chunk width of 32 and a chunk origin of x 64: a box at x
    /// 60 with wX 8 becomes x 0 with wX 4, because its end 68 - 64 = 4.
    /// </summary>
    private void convertWorldSpaceBoundingBoxesToLocalSpace(ulong chunkId, ReadOnlySpan<FastAABB3D> occupiedBoundingBoxesSpan)
    {
        ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out int chunkXCoord, out int chunkZCoord);
        int chunkOriginX = chunkXCoord * params_csharp.CHUNK_DIM_XZ;
        int chunkOriginZ = chunkZCoord * params_csharp.CHUNK_DIM_XZ;
        occupiedBounds.Clear();
        foreach (var aabb in occupiedBoundingBoxesSpan)
        {
            int localOccupiedX = Math.Clamp(aabb.x - chunkOriginX, 0, params_csharp.CHUNK_DIM_XZ-1);
            int localOccupiedZ = Math.Clamp(aabb.z - chunkOriginZ, 0, params_csharp.CHUNK_DIM_XZ-1);
            int localEndX = Math.Clamp(aabb.x + aabb.wX - chunkOriginX, 0, params_csharp.CHUNK_DIM_XZ);
            int localEndZ = Math.Clamp(aabb.z + aabb.wZ - chunkOriginZ, 0, params_csharp.CHUNK_DIM_XZ);
            occupiedBounds.Add(new FastAABB3D { x = localOccupiedX, y = aabb.y, z = localOccupiedZ, wX = localEndX-localOccupiedX, wY = aabb.wY, wZ = localEndZ - localOccupiedZ });
        }
    }

    /// <summary>
    /// Looks up the biome at each column's world x and z, at the height taken from heightMap, so
    /// this must run after fillHeightMap. Columns whose biome has no rules get null and are skipped
    /// later.
    /// </summary>
    private void fillBiomeMap(ulong chunkId)
    {
        ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out int chunkXCoord, out int chunkZCoord);
        for(int z = 0; z < params_csharp.CHUNK_DIM_XZ; z++)
        {
            for(int x = 0; x < params_csharp.CHUNK_DIM_XZ; x++)
            {
                int colIdx = x+z*32;
                byte height = heightMap[x + z * params_csharp.CHUNK_DIM_XZ];
                ulong biomeId = EnvironmentSystem.chunkManager_getBiomeInArea(x+ chunkXCoord * params_csharp.CHUNK_DIM_XZ, height, z+ chunkZCoord * params_csharp.CHUNK_DIM_XZ);
                if (biomeEffectSpawnRules.TryGetValue(biomeId, out BiomeEffectSpawnRules s))
                {
                    biomeEffectSpawnerMap[colIdx] = s;
                }
                else
                {
                    biomeEffectSpawnerMap[colIdx] = null;
                }
            }
        }
    }

    /// <summary>
    /// Scans the terrain from the top layer down and records, for each column, the first layer that
    /// holds a non-zero block. Here z counts layers and y counts rows, matching the index
    /// layer*CHUNK_DIM_XZ_SQUARED + row*CHUNK_DIM_XZ + x. The count of unfilled columns lets the
    /// scan stop early once every column has a height.
    /// </summary>
    private void fillHeightMap(ReadOnlySpan<byte> terrain)
    {
        // Cleared first because 0 marks a column whose top block hasn't been found yet in this
        // chunk.
        Array.Clear(heightMap, 0, heightMap.Length);
        int remainingHeightLenUnfilled = heightMap.Length;

        for (int z = params_csharp.CHUNK_DIM_Y - 1; z >= 0; z--)
        {
            if (remainingHeightLenUnfilled == 0)
            {
                break;
            }
            int yOffset = z * params_csharp.CHUNK_DIM_XZ_SQUARED;
            for (int y = 0; y < params_csharp.CHUNK_DIM_XZ; y++)
            {
                int heightOffset = y * params_csharp.CHUNK_DIM_XZ;
                int colOffset = yOffset + heightOffset;

                for (int x = 0; x < params_csharp.CHUNK_DIM_XZ; x++)
                {
                    int colIdx = x + heightOffset;

                    // This column already got its top block from a higher layer.
                    if (heightMap[colIdx] > 0)
                    {
                        continue;
                    }

                    int blockIdx = colOffset + x;
                    int block = terrain[blockIdx];
                    if (block != 0)
                    {
                        heightMap[colIdx] = (byte)z;
                        remainingHeightLenUnfilled--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Visits columns in a fixed z-then-x order, which keeps the sequence of random draws
    /// reproducible for a given seed. Each column first rolls against effectChancePerBlockPercent,
    /// then picks a spawn-table slot, so prefabs with more slots are picked more often. A candidate
    /// is dropped at the first check it fails.
    /// </summary>
    private void generateEffectSpawnPoints(List<EffectSpawnPoint> spawnPoints, ReadOnlySpan<byte> terrain)
    {
        for (int z = 0; z < 32; z++)
        {
            for (int x = 0; x < 32; x++)
            {
                int colIdx = x+z*32;
                BiomeEffectSpawnRules spawner = biomeEffectSpawnerMap[colIdx];
                // Skipping before any draw means columns without rules consume no random numbers.
                if (spawner == null || spawner.spawnTable.Length == 0)
                {
                    continue;
                }

                bool shouldPlaceEffect = random.range(0, 1000) <= spawner.effectChancePerBlockPercent;
                if (!shouldPlaceEffect)
                {
                    continue;
                }

                int entryIdx = random.range(0, spawner.spawnTable.Length - 1);
                BiomeEffectSpawnRules.SpawnTableEntry entry = spawner.spawnTable[entryIdx];
                // This check must come first: the later checks index the terrain across the
                // effect's footprint, which has to lie inside the chunk.
                if (isEffectOutsideOfChunkBounds(entry.prefab, x, z))
                {
                    continue;
                }

                // Only the single layer directly above the surface is tested, across the whole
                // footprint.
                if (doesEffectIntersectTerrain(entry.prefab, terrain, x, heightMap[colIdx] + 1, z))
                {
                    continue;
                }

                // The block at heightMap itself, under the candidate, must match the rule's
                // surface type index.
                if(!isEffectOnCorrectSurfaceType(entry.allowedSurfaceBlockType, terrain, x, heightMap[colIdx], z))
                {
                    continue;
                }

                if(isSpaceOccupied(entry.prefab, x, heightMap[colIdx] + 1, z))
                {
                    continue;
                }
                spawnPoints.Add(new EffectSpawnPoint() {effectPool = entry.effectPool, pos = new Vector3Int(x, heightMap[colIdx] + 1, z) } );
            }
        }
    }

    /// <summary>
    /// Builds the effect's box centred on the column in the same way as the bounds check, starting
    /// at localY and size.y tall, and returns true at the first overlap. With no occupied boxes it
    /// returns false. Example: size.x 3 at localX 10 covers x 9 to 11.
    /// </summary>
    public bool isSpaceOccupied(EnvironmentEffect effect, int localX, int localY, int localZ)
    {
        FastAABB3D effectAABB = new FastAABB3D(localX - ((effect.size.x - 1) / 2), localY, localZ - ((effect.size.z - 1) / 2), effect.size.x, effect.size.y, effect.size.z);

        foreach (FastAABB3D bound in occupiedBounds)
        {
            if (bound.Intersects(effectAABB))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Example: size 4 at localPos 30 spans 29 to 32, and 32 &gt;= 32 rejects it. Size 1 passes for
    /// any localPos from 0 to 31.
    /// </summary>
    private bool isEffectOutOfChunkBounds(int localPos, int effectSize)
    {
        // The half-width is (size-1)/2 on the left and size/2 on the right, so an even size extends
        // one block further to the right.
        return localPos - ((effectSize - 1) / 2) < 0 || localPos + (effectSize / 2) >= 32;
    }

    private bool isEffectOutsideOfChunkBounds(EnvironmentEffect effect, int localX, int localZ)
    {
        return isEffectOutOfChunkBounds(localX, effect.size.x) || isEffectOutOfChunkBounds(localZ, effect.size.z);
    }

    /// <summary>
    /// localY is clamped to at most 255 before indexing. Any non-zero block in the footprint at
    /// that layer counts as an intersection.
    /// </summary>
    private bool doesEffectIntersectTerrain(EnvironmentEffect effect, ReadOnlySpan<byte> terrain, int localX, int localY, int localZ)
    {
        localY = Mathf.Min(localY, 255);
        for (int z = 0; z < effect.size.z; z++)
        {
            for (int x = 0; x < effect.size.x; x++)
            {
                int effectCoordX = localX + x - ((effect.size.x - 1) / 2);
                int effectCoordZ = localZ + z - ((effect.size.z - 1) / 2);
                // Uses the x + z*32 + y*32*32 layout of the terrain span.
                int blockIndex = effectCoordX + effectCoordZ * 32 + localY * 32 * 32;
                if (terrain[blockIndex] > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool isEffectOnCorrectSurfaceType(byte allowedSurfaceBlockType, ReadOnlySpan<byte> terrain, int localX, int localHeight, int localZ)
    {
        // Rejects height 0, which is the value fillHeightMap leaves for columns with no top block
        // found, and any height of 256 or more.
        if(localHeight == 0 || localHeight >= 256)
        {
            return false;
        }
        int blockIndex = localX + localZ * 32 + localHeight * 32 * 32;
        byte blockType = terrain[blockIndex];
        return blockType == allowedSurfaceBlockType;
    }
}
