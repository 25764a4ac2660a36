/*
 * Converts a biome asset into a weighted spawn table for environment effects. Each effect prefab
 * gets as many table slots as its spawnRatio, so picking a uniformly random slot chooses prefabs
 * in proportion to their ratios. Each distinct prefab gets one object pool, which all of its slots
 * share. Every slot also carries the biome's surface block index, which the spawner compares
 * against the terrain. The spawner reads spawnTable and effectChancePerBlockPercent, and
 * drawEditor lists them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENMETIX;

public class BiomeEffectSpawnRules
{
    public struct SpawnTableEntry
    {
        public EnvironmentEffect prefab;
        public SimpleObjectPool<EnvironmentEffect> effectPool;
        public byte allowedSurfaceBlockType;
    }

    /// <summary>Name copied from the biome name.</summary>
    public string name;
    /// <summary>This is how many chances out of a thousand an effect has to spawn at any given xz coord on a world chunk.
    /// </summary>
    public uint effectChancePerBlockPercent;
    /// <summary>
    /// Holds the key from GameRoot.TerrainIdxLookupTable, not the asset hash. It stays 0 if the
    /// biome names no surface block or if that block asset isn't found.
    /// </summary>
    private byte blockTypeIdxToSpawnOn;
    public SpawnTableEntry[] spawnTable;
    /// <summary>
    /// Keeps one pool per distinct prefab within this biome, so duplicate prefab entries in
    /// biome.effects share a pool.
    /// </summary>
    private Dictionary<EnvironmentEffect, SimpleObjectPool<EnvironmentEffect>> effectPools = new Dictionary<EnvironmentEffect, SimpleObjectPool<EnvironmentEffect>>();

    public BiomeEffectSpawnRules(BiomeTemplate biome)
    {
        this.name = biome.identifier;

        if (biome.surfaceBlock_identifier != null)
        {
            ulong hash = TerrainBlockType.generateStringHash(biome.surfaceBlock_identifier);
            if (AssetManager.tryGetAsset(hash, out TerrainBlockType terrainBlockType))
            {
                // Stores the key that the lookup table holds for this hash, narrowed to a byte.
                blockTypeIdxToSpawnOn = (byte)GameRoot.TerrainIdxLookupTable.getKeyByValue(hash);
            }
            else
            {
                UnityEngine.Debug.LogError($"Could not find surface block type for biome {biome.identifier}", biome);
            }
        }

        if (biome.effects != null)
        {
            // The first pass sizes the table as the sum of the ratios. For example, ratios 3 and 1
            // give 4 slots, and 3 of them belong to the first prefab.
            int spawnTableLength = 0;
            foreach (EnvironmentEffectSpawnInfo spawnInfo in biome.effects)
            {
                if (spawnInfo.prefab == null)
                {
                    continue;
                }
                SimpleObjectPool<EnvironmentEffect> pool;
                if (!effectPools.TryGetValue(spawnInfo.prefab, out pool))
                {
                    //We need to capture a variable in out effectPools and get the prefab of the env effect we need in spawnTable. Copy it to a local variable that serves as a lambda capture.
                    var localPrefabCopy = spawnInfo.prefab;
                    pool = new SimpleObjectPool<EnvironmentEffect>( () => { return UnityEngine.Object.Instantiate(localPrefabCopy); } );
                    effectPools[spawnInfo.prefab] = pool;
                }
                // An invalid size is only logged; the prefab still goes into the table.
                if(spawnInfo.prefab.size.x <= 0 || spawnInfo.prefab.size.y <= 0 || spawnInfo.prefab.size.z <= 0)
                {
                    UnityEngine.Debug.LogError($"Effect '{spawnInfo.prefab.name}' size must be greater then zero.", spawnInfo.prefab);
                }
                spawnTableLength += spawnInfo.spawnRatio;
            }

            spawnTable = new SpawnTableEntry[spawnTableLength];
            int offset = 0;
            // The second pass must skip the same null prefabs as the first pass, so that offset
            // ends exactly at the table length.
            foreach (EnvironmentEffectSpawnInfo spawnInfo in biome.effects)
            {
                if (spawnInfo.prefab == null)
                {
                    continue;
                }
                effectPools.TryGetValue(spawnInfo.prefab, out var pool);
                for (int i = 0; i < spawnInfo.spawnRatio; i++)
                {
                    spawnTable[offset++] = new SpawnTableEntry
                    {
                        prefab = spawnInfo.prefab,
                        effectPool = pool,
                        allowedSurfaceBlockType = blockTypeIdxToSpawnOn,
                    };
                }
            }
        }
        else
        {
            // Uses an empty table rather than null, so the spawner and drawEditor can read Length
            // without checks.
            spawnTable = new SpawnTableEntry[0];
        }

        this.effectChancePerBlockPercent = biome.effectChancePerBlockPercent;
    }

    public void drawEditor(EditorGUI gui)
    {
        gui.Text($"EffectChancePerBlockPercent: {effectChancePerBlockPercent}");
        gui.Text($"SpawnTableLength: {spawnTable.Length}");
        foreach (var entry in spawnTable)
        {
            gui.Object(entry.prefab);
        }
    }
}
