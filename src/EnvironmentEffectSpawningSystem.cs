/*
 * Turns native chunk callbacks into pooled effect objects in the scene. The native library calls
 * back with a chunk's terrain and buildable-entity boxes. A pooled EnvironmentEffectSpawner writes
 * the spawn points into a pooled EffectSpawnList, which is queued under a lock. Each late update
 * dequeues one list, and if its chunk is still tracked, that chunk's EffectChunk replaces its
 * effects with objects taken from the per-prefab pools. OnAddedToWorld builds the rules and pools,
 * registers the callback and stores the instance that the static callback forwards to.
 */
using AOT;
using RENMETIX;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public class EnvironmentEffectSpawningSystem : SystemManager.System
{
    /// <summary>
    /// The native callback is a static MonoPInvokeCallback, so it reaches the system through this
    /// field, which OnRemovedFromWorld clears.
    /// </summary>
    private static EnvironmentEffectSpawningSystem singletonForNativeCallbacks;

    /// <summary>
    /// Holds the effect objects currently placed for one chunk. Each entry remembers the pool it
    /// came from, so clear can return it to the right pool.
    /// </summary>
    public class EffectChunk
    {
        private struct SpawnedEffect
        {
            public EnvironmentEffect effect;
            public SimpleObjectPool<EnvironmentEffect> effectPool;
            public Vector3Int pos;
        }

        List<SpawnedEffect> spawnedEffects = new List<SpawnedEffect>();

        public void drawEditor(EditorGUI gui)
        {
            foreach (SpawnedEffect spawnedEffect in spawnedEffects)
            {
                using (var horizontalScope = gui.AutoHorizontal())
                {
                    gui.Object(spawnedEffect.effect);
                    if (gui.Button("Teleport"))
                    {
                        GameRoot.getClientRenderCharacter().transform.position = spawnedEffect.effect.transform.position;
                        gui.Select(spawnedEffect.effect);
                    }
                }
            }
        }

        /// <summary>
        /// Clears first, so a repeated list for the same chunk replaces the effects instead of
        /// adding to them. Local x and z become world coordinates by adding chunk coords*32, and y
        /// is used as is. Example: chunk (2, -1) with local (5, 40, 7) gives world (69, 40, -25).
        /// </summary>
        public void refresh(ulong chunkId, EffectSpawnList effectSpawnList)
        {
            clear();
            ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out int chunk_x, out int chunk_z);
            int chunkOriginX = chunk_x * 32;
            int chunkOriginZ = chunk_z * 32;

            foreach (EnvironmentEffectSpawner.EffectSpawnPoint spawn in effectSpawnList.spawnPoints)
            {
                var effect = spawn.effectPool.getObject();
                effect.transform.position = new Vector3(spawn.pos.x+chunkOriginX, spawn.pos.y, spawn.pos.z+chunkOriginZ);
                effect.gameObject.SetActive(true);
                spawnedEffects.Add(new SpawnedEffect() { effect = effect, effectPool = spawn.effectPool, pos = spawn.pos });
            }
        }

        /// <summary>
        /// Deactivates each object before returning it to its pool, and refresh activates objects
        /// after getObject, so objects waiting in a pool are inactive.
        /// </summary>
        public void clear()
        {
            foreach (SpawnedEffect effect in spawnedEffects)
            {
                effect.effect.gameObject.SetActive(false);
                effect.effectPool.returnObject(effect.effect);
            }
            spawnedEffects.Clear();
        }

        public int getEffectCount()
        {
            return spawnedEffects.Count;
        }
    }

    /// <summary>
    /// The pooled result of one spawner run. It is reused, so generateEffectSpawnList overwrites
    /// chunkId and clears spawnPoints each time.
    /// </summary>
    public class EffectSpawnList
    {
        public ulong chunkId;
        public List<EnvironmentEffectSpawner.EffectSpawnPoint> spawnPoints = new List<EnvironmentEffectSpawner.EffectSpawnPoint>();
    }

    private SimpleObjectPool<EffectChunk> effectChunkPool;

    /// <summary>
    /// The spawner and list pools are the MT variants because spawnEffectsAsyncCB takes objects
    /// from them, while tryProcessNextEffectList returns lists to them.
    /// </summary>
    private SimpleObjectPoolMT<EnvironmentEffectSpawner> mt_environmentEffectSpawnerPool;
    private SimpleObjectPoolMT<EffectSpawnList> mt_effectSpawnListPool;

    /// <summary>
    /// Chunks currently in the sliding window; a spawn list for a chunk missing here is discarded.
    /// </summary>
    private Dictionary<ulong, EffectChunk> chunks = new Dictionary<ulong, EffectChunk>();
    private Dictionary<ulong, BiomeEffectSpawnRules> biomeEffectSpawnRules= new Dictionary<ulong, BiomeEffectSpawnRules>();

    public unsafe delegate void _nativeHandler_spawnEnvironmentEffectsAsyncCB(ulong chunkId, byte* terrain, Chunk.InternalAABB3D* buildableEntityAABBs, int buildableEntityAABBCount);
    [DllImport("FoundryNative")]
    public static extern void chunks_registerSpawnEnvironmentEffectsAsyncCB(_nativeHandler_spawnEnvironmentEffectsAsyncCB cb);

    /// <summary>
    /// Builds one rules object per biome asset, keyed as in the asset dictionary. The spawner
    /// factory hands every new spawner this same dictionary.
    /// </summary>
    public override unsafe void OnAddedToWorld()
    {
        foreach(KeyValuePair<ulong, BiomeTemplate> pair in AssetManager.getAllAssetsOfType<BiomeTemplate>())
        {
            biomeEffectSpawnRules[pair.Key] = new BiomeEffectSpawnRules(pair.Value);
        }

        mt_environmentEffectSpawnerPool = new SimpleObjectPoolMT<EnvironmentEffectSpawner>(() =>
        {
            return new EnvironmentEffectSpawner(biomeEffectSpawnRules, GameRoot.getMapSeed());
        });

        mt_effectSpawnListPool = new SimpleObjectPoolMT<EffectSpawnList>(() =>
        {
            return new EffectSpawnList();
        });

        effectChunkPool = new SimpleObjectPool<EffectChunk>(() =>
        {
            return new EffectChunk();
        });

        chunks_registerSpawnEnvironmentEffectsAsyncCB(chunks_spawnEnvironmentEffectsAsyncCB);
        singletonForNativeCallbacks = this;
    }

    public override void OnRemovedFromWorld()
    {
        singletonForNativeCallbacks = null;
    }

    [EventHandler]
    private void handle(OnSlidingWindowChanged evt)
    {
        foreach(ulong chunkRemoved in evt.chunksRemoved)
        {
            if (chunks.TryGetValue(chunkRemoved, out EffectChunk effectChunk))
            {
                effectChunk.clear();
                effectChunkPool.returnObject(effectChunk);
                chunks.Remove(chunkRemoved);
            }
        }

        foreach(ulong chunkAdded in evt.chunksAdded)
        {
            EffectChunk effectChunk = effectChunkPool.getObject();
            chunks[chunkAdded] = effectChunk;
        }
    }

    /// <summary>
    /// Borrows a spawner, fills a list, queues the list under the lock and returns the spawner. The
    /// list stays out of its pool until tryProcessNextEffectList hands it back.
    /// </summary>
    public unsafe void spawnEffectsAsyncCB(ulong chunkId, ReadOnlySpan<byte> terrain, ReadOnlySpan<FastAABB3D> buildableEntityAABBs)
    {
        EnvironmentEffectSpawner effectSpawner = mt_environmentEffectSpawnerPool.getObject();

        EffectSpawnList effectSpawnList = mt_effectSpawnListPool.getObject();
        effectSpawner.generateEffectSpawnList(chunkId, terrain, effectSpawnList, buildableEntityAABBs);

        lock(mt_effectSpawnListQueue)
        {
            mt_effectSpawnListQueue.Enqueue(effectSpawnList);
        }

        mt_environmentEffectSpawnerPool.returnObject(effectSpawner);
    }

    /// <summary>
    /// Shared between the callbacks that enqueue and the handlers that dequeue, so every access
    /// takes its lock.
    /// </summary>
    private Queue<EffectSpawnList> mt_effectSpawnListQueue = new Queue<EffectSpawnList>();

    [EventHandler]
    private void handle(OnGameLoadCompleted evt)
    {
        //Ensure that if any environment effect spawn lists are outstanding, they are applied now
        while (tryProcessNextEffectList()) ;
    }

    public override void DrawEditor(EditorGUI gui)
    {
        lock (mt_effectSpawnListQueue)
        {
            gui.Text($"Spawn List Queue Length: {mt_effectSpawnListQueue.Count}");
        }

        gui.TreeNode("Active Chunks", () =>
        {
            foreach (KeyValuePair<ulong, EffectChunk> kvp in chunks)
            {
                if(kvp.Value.getEffectCount() != 0)
                    gui.TreeNode($"{kvp.Key}", () => kvp.Value.drawEditor(gui));
            }
        });

        gui.TreeNode("Spawn Rules", () =>
        {
            foreach (BiomeEffectSpawnRules spawnRule in biomeEffectSpawnRules.Values)
            {
                gui.TreeNode(spawnRule.name, () => spawnRule.drawEditor(gui));
            }
        });
    }

    /// <summary>
    /// Dequeues at most one list under the lock and applies it outside the lock, so enqueuing isn't
    /// blocked while objects are spawned. A list whose chunk has left the window goes back to its
    /// pool unused. Returns true when a list was taken, which lets the load handler loop until the
    /// queue is empty.
    /// </summary>
    bool tryProcessNextEffectList()
    {
        EffectSpawnList spawnList = null;
        lock (mt_effectSpawnListQueue)
        {
            if (mt_effectSpawnListQueue.Count > 0)
            {
                spawnList = mt_effectSpawnListQueue.Dequeue();
            }
        }

        if (spawnList != null)
        {
            if (chunks.TryGetValue(spawnList.chunkId, out EffectChunk chunk))
            {
                chunk.refresh(spawnList.chunkId, spawnList);
            }
            mt_effectSpawnListPool.returnObject(spawnList);
            return true;
        }
        return false;
    }

    [EventHandler]
    private void handle(OnLateUpdate obj)
    {
        // Handles one list per late update, so a backlog of n lists takes n frames.
        tryProcessNextEffectList();
    }


    [MonoPInvokeCallback(typeof(_nativeHandler_spawnEnvironmentEffectsAsyncCB))]
    public unsafe static void chunks_spawnEnvironmentEffectsAsyncCB(ulong chunkId, byte* terrain, Chunk.InternalAABB3D* buildableEntityAABBs, int buildableEntityAABBCount)
    {
        // Wraps the native buffers without copying them: the terrain as CHUNK_DIM_Y *
        // CHUNK_DIM_XZ_SQUARED bytes, and the boxes read as FastAABB3D values.
        // generateEffectSpawnList finishes before this returns, so the buffers are read only
        // during the call.
        ReadOnlySpan<byte> terrainSpan = new ReadOnlySpan<byte>(terrain, params_csharp.CHUNK_DIM_Y * params_csharp.CHUNK_DIM_XZ_SQUARED);
        ReadOnlySpan<FastAABB3D> span = new ReadOnlySpan<FastAABB3D>(buildableEntityAABBs, buildableEntityAABBCount);
        singletonForNativeCallbacks.spawnEffectsAsyncCB(chunkId, terrainSpan, span);
    }
}
