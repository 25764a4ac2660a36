/*
 * Keeps per-chunk liquid grids and advances a liquid simulation one lockstep tick at a time, only
 * inside active regions of world space. Chunks arrive from native generation through a static
 * callback into a locked pending dictionary. They move to generatedChunks when rendering registers
 * them and into simulatedChunks when the simulation does, while loading a save fills both
 * directly. Each tick turns terrain edits, flood-fill steps and the previous tick's results into
 * regions, clips them per chunk and simulates each chunk into pooled scratch arrays. Results are
 * committed only after every chunk has run, and still-changing regions become the next tick's
 * work. Native code also reads cells through a callback that relies on the singleton set in
 * OnAddedToWorld.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using RENMETIX;
using RENMETIX.Profiling;
using UnityEngine;


public class LiquidSystem : RENMETIX.SystemManager.System {
    /// <summary>
    /// Chunks received from native generation or loaded from a save, keyed by chunk index; other
    /// systems read this dictionary through getGeneratedChunks.
    /// </summary>
    Dictionary<ulong, LiquidChunk> generatedChunks = new();
	/// <summary>
	/// Chunks that simulation, saving, queries and the native cell callback use;
	/// getOrCreateLiquidChunk adds empty chunks here on demand.
	/// </summary>
	Dictionary<ulong, LiquidChunk> simulatedChunks = new();
	/// <summary>
	/// Rebuilt every tick: for each touched chunk, the chunk-local boxes to simulate, held in lists
	/// borrowed from activeRegionListPool.
	/// </summary>
	Dictionary<ulong, List<ActiveRegion>> activeChunks = new();
	SimpleObjectPool<List<ActiveRegion>> activeRegionListPool  = new(()=>new List<ActiveRegion>());
	SimpleObjectPool<List<LiquidChunkSimulatedThisFrame.Region>> simulationedRegionListPool = new(()=>new List<LiquidChunkSimulatedThisFrame.Region>());
    /// <summary>
    /// Scratch space for one chunk's merged regions; it starts with 4 slots and is replaced by a
    /// larger array when a chunk has more regions.
    /// </summary>
    ActiveRegion[] combinedActiveRegions = new ActiveRegion[4];
    int numCombinedActiveRegions;
    /// <summary>
    /// World-space regions for the current tick; newActiveRegions collects the next tick's, and the
    /// two lists are swapped at the end of each tick.
    /// </summary>
    List<ActiveRegion> activeRegions = new ();
	List<ActiveRegion> expandedActiveRegions = new ();
    List<ActiveRegion> newActiveRegions = new ();
    List<LiquidChunkSimulatedThisFrame> liquidChunksSimulatedThisFrame = new ();
	/// <summary>
	/// A set, so a chunk changed several times before late update still raises only one modified
	/// event.
	/// </summary>
	HashSet<ulong> chunksModifiedThisFrame = new();
	Queue<FloodFillCell> floodFillQueue = new();
	/// <summary>
	/// Pooled full-chunk buffers that the simulation writes into before results are committed.
	/// </summary>
	SimpleObjectPool<byte[]> freeLiquidContentsArrays = new(()=> new byte[LiquidChunk.numCells]);
	SimpleObjectPool<byte[]> freeLiquidAmountsArrays = new(()=> new byte[LiquidChunk.numCells]);
	LiquidTuning tuning;
	LiquidChunkCompressor chunkCompressor = new LiquidChunkCompressor();
    /// <summary>
    /// Static and locked because the native generation callback writes to it, while the main thread
    /// drains it in movePendingChunkToGeneratedChunks.
    /// </summary>
    private static Dictionary<ulong, LiquidChunk> pendingChunks = new Dictionary<ulong, LiquidChunk>();
    private bool pauseSimulation = false;
    private new class Markers {
        public static readonly ProfilerMarker render = new (nameof(render));
        public static readonly ProfilerMarker rebuildMesh = new (nameof(rebuildMesh));
        public static readonly ProfilerMarker updateDebugInput = new ("debugSpawnLiquid");
        public static readonly ProfilerMarker movePendingChunksToGeneratedChunks = new (nameof(movePendingChunksToGeneratedChunks));
        public static readonly ProfilerMarker updateCompressionQueue = new (nameof(updateCompressionQueue));
        public static readonly ProfilerMarker gatherTerrainModifications = new (nameof(gatherTerrainModifications));
        public static readonly ProfilerMarker postProcessActiveRegions = new (nameof(postProcessActiveRegions));
        public static readonly ProfilerMarker preProcessActiveRegions = new (nameof(preProcessActiveRegions));
        public static readonly ProfilerMarker expandActiveRegions = new (nameof(expandActiveRegions));
        public static readonly ProfilerMarker gatherActiveChunks = new (nameof(gatherActiveChunks));
        public static readonly ProfilerMarker combineActiveRegions = new (nameof(combineActiveRegions));

    }
    /// <summary>
    /// Sets the singleton before registering the native callbacks, because tryGetLiquidCellContents
    /// reads it; the static pending dictionary is then emptied under its lock.
    /// </summary>
    public override unsafe void OnAddedToWorld()
    {
		tuning = Resources.Load<LiquidTuning>("LiquidTuning");
        singletonForNativeCallbacks = this;
		LiquidSystem_registerFinishChunkGenerationCB(finishLiquidChunkGeneration);
		LiquidSystem_registerTryGetLiquidCellContentsCB(tryGetLiquidCellContents);
        lock (pendingChunks) {
            pendingChunks.Clear();
        }

        AssetManager.tryGetAsset("_base_water", out debugSpawnTemplate);
    }
    
    public override void OnRemovedFromWorld()
    {
        singletonForNativeCallbacks = null;
    }
    
    /// <summary>
    /// Chunks loaded from a save are skipped here because OnLoadGame places them directly.
    /// </summary>
    [EventHandler]
    void handle(OnChunkRegisteredWithRendering evt) {
        if (evt.isLoadedFromSaveFile) {
            return;
        }
        movePendingChunkToGeneratedChunks(evt.chunkId);
    }

    /// <summary>
    /// Stores the instance from generatedChunks in simulatedChunks, so both dictionaries share one
    /// object per chunk.
    /// </summary>
    [EventHandler]
    void handle(OnChunkRegisteredWithSim evt) {
        if (evt.isLoadedFromSaveFile) {
            return;
        }
        generatedChunks.TryGetValue(evt.chunkId, out var chunk);
        simulatedChunks[evt.chunkId] = chunk;
    }
    

    /// <summary>
    /// The chunk must already be pending, because the dictionary indexer throws for a missing id.
    /// Pending chunks are created without a compressor, so one is attached before the chunk enters
    /// generatedChunks.
    /// </summary>
    void movePendingChunkToGeneratedChunks(ulong chunkId) {
        using var scope = Markers.movePendingChunksToGeneratedChunks.Auto();
        
        lock (pendingChunks) {
            var chunk = pendingChunks[chunkId];
            chunk.setCompressor(chunkCompressor);
            generatedChunks[chunkId] = chunk;
            pendingChunks.Remove(chunkId);
        }
        
        // From here on we should be on the main thread.
        World.Events.Trigger(new OnLiquidChunkModified{chunkId = chunkId});
    }
    
    [EventHandler]
    void handle(OnGameLoadCompleted _) {
        chunkCompressor.clearCompressionQueue(); // This way chunks loaded from disk will not be compressed & written to disk again.

        // Ensures that all chunks are compressed, so that when we begin saving the first one won't have to wait on all the rest
        // to finish compressing.
        foreach (var kv in simulatedChunks) {
            if (!kv.Value.isCompressed()) kv.Value.compress();
        }
    }
    
    /// <summary>
    /// Maps the debug template's id back to its key in the liquid lookup table and narrows that key
    /// to the byte stored in liquid content cells.
    /// </summary>
    private byte getDebugSpawnLiquidTemplateByteIdx() {
        return (byte)(GameRoot.LiquidIdxLookupTable.getKeyByValue(debugSpawnTemplate.id));
    }

    /// <summary>
    /// Tick order: hash the starting region count, advance the flood fill (even while paused), add
    /// terrain edits, let other systems edit the list, expand, split per chunk, simulate, commit,
    /// pass the regions to native code, swap the lists and hash again.
    /// </summary>
    [EventHandler]
    unsafe void handle(OnLockstepPstTick evt) {
        evt.hasher.addHash("activeRegionCount_startOfSim", (ulong)activeRegions.Count);
        updateFloodFill();
        if (pauseSimulation) return;

        using (Markers.gatherTerrainModifications.Auto()) {
            // Terrain edits in chunks without liquid are dropped; every other edit becomes a
            // one-cell region at the edited block, and the native list is cleared once read.
            var terrainModificationCount = chunkManager_getTerrainModificationCount();
            var terrainModifications = chunkManager_getTerrainModifications();
            for (int i = 0; i < terrainModificationCount; i++) {
                if (!tryGetLiquidChunk(terrainModifications[i].chunkId, out var liquidChunk)) {
                    continue;
                }
                ChunkManager.getChunkCoordsFromChunkIdx(terrainModifications[i].chunkId, out var chunkXCoord, out var chunkZCoord);
                var blockWorldPos = ChunkManager.getWorldCoordsFromTerrainBlockIdx(chunkXCoord, chunkZCoord, terrainModifications[i].blockIdx);

                var activeRegion = new ActiveRegion {
                    pos = blockWorldPos,
                    size = new Vector3Int(1,1,1),
                };
                
                activeRegions.Add(activeRegion);
            }
            chunkManager_clearTerrainModifications();
        }
        
        liquidChunksSimulatedThisFrame.Clear();

        // Build the list of newActiveRegions
        using (Markers.preProcessActiveRegions.Auto()) {
            // Handlers receive the live list and can add or change regions before expansion.
            World.Events.Trigger(new OnPreprocessLiquidActiveRegions{activeRegions = activeRegions});
        }

        using (Markers.expandActiveRegions.Auto()) {
            newActiveRegions.Clear();
            expandedActiveRegions.Clear();
            foreach (var activeRegion in activeRegions) {
                // Grows each region by one cell on every side: pos (10,5,10) with size (1,1,1)
                // becomes pos (9,4,9) with size (3,3,3).
                var pos = activeRegion.pos - new Vector3Int(1,1,1);
                var size = activeRegion.size + new Vector3Int(1,1,1) * 2;
                
                // Ignore updates that would change the ground layer, these often update needlessly
                if (pos.y <= 0) {
                    // Example: an edit at y 0 expands to pos.y -1 and size.y 3, which becomes
                    // size.y max(3 - 1 - 1, 1) = 1 at pos.y 1, so only layer 1 remains.
                    size.y = Math.Max(size.y + pos.y - 1, 1);
                    pos.y = 1;
                }

                expandedActiveRegions.Add(new ActiveRegion {
                    pos = pos,
                    size = size
                });
            }
        }
        
        using (Markers.gatherActiveChunks.Auto()) {
            // The previous tick's lists are cleared and returned to the pool before any are handed
            // out again.
            foreach (var kv in activeChunks)
            {
                kv.Value.Clear();
                activeRegionListPool.returnObject(kv.Value);
            }

            activeChunks.Clear();
            
            foreach (var activeRegion in expandedActiveRegions)
            {
                // Visits each chunk that the box from pos to pos + size overlaps, clipping the
                // same world region separately for each of them.
                foreach (var chunk in new ChunkIterator(activeRegion.pos, activeRegion.pos + activeRegion.size)) {
                    ChunkManager.getChunkCoordsFromChunkIdx(chunk.chunkId, out int chunkX, out var chunkY);

                    if (!activeChunks.TryGetValue(chunk.chunkId, out var list)) {
                        list = activeRegionListPool.getObject();
                        activeChunks[chunk.chunkId] = list;
                    }

                    var chunkCubeMinCorner = chunkX * LiquidChunk.length;
                    var chunkCubeMinZ = chunkY * LiquidChunk.length;

                    int lx, ux, lz, uz, ly, uy;

                    // Bounds become chunk-local and are clamped to 0..length-1 in x and z and to
                    // 1..height-1 in y, with pos + size itself included. For example, a region at
                    // x 5 with size 3 in a chunk at origin 0 yields lx 5, ux 8 and a size of 4.
                    lx = activeRegion.pos.x - chunkCubeMinCorner;
                    ux = activeRegion.pos.x + activeRegion.size.x - chunkCubeMinCorner;
                    lx = Math.Min(Math.Max(lx, 0), LiquidChunk.length - 1);
                    ux = Math.Min(Math.Max(ux, 0), LiquidChunk.length - 1);
                    
                    lz = activeRegion.pos.z - chunkCubeMinZ;
                    uz = activeRegion.pos.z + activeRegion.size.z - chunkCubeMinZ;
                    lz = Math.Min(Math.Max(lz, 0), LiquidChunk.length - 1);
                    uz = Math.Min(Math.Max(uz, 0), LiquidChunk.length - 1);

                    
                    // We ignore the ground layer, see note above about why.
                    ly = Math.Min(Math.Max(1, activeRegion.pos.y), LiquidChunk.height - 1);
                    uy = Math.Min(Math.Max(1, activeRegion.pos.y + activeRegion.size.y), LiquidChunk.height - 1);
                    
                    var minChunkRelative = new Vector3Int(lx, ly, lz);
                    var size = new Vector3Int(ux - lx + 1, uy - ly + 1, uz - lz + 1);
                    
                    list.Add(new ActiveRegion {
                        pos = minChunkRelative,
                        size = size
                    });
                }
            }
        }

        foreach (var chunk in activeChunks) {
            var chunkId = chunk.Key;
        
            ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out var chunkX, out var chunkZ);
            var chunkOriginX = chunkX * LiquidChunk.length;
            var chunkOriginZ = chunkZ * LiquidChunk.length;

            bool anyActive = false;

            // One pair of scratch buffers per chunk, shared by all of that chunk's regions this
            // tick.
            var liquidAmountsNew = freeLiquidAmountsArrays.getObject();
            var liquidContentsNew = freeLiquidContentsArrays.getObject();

            var simulatedRegions = simulationedRegionListPool.getObject();

            // Creates an empty chunk when a region reaches a chunk that has no liquid yet.
            var liquidChunk = getOrCreateLiquidChunk(chunkId);
            var chunkSize = new Vector3Int(LiquidChunk.length, LiquidChunk.height, LiquidChunk.length);

            using (Markers.combineActiveRegions.Auto()) {
                numCombinedActiveRegions = 0;
                if (combinedActiveRegions.Length < chunk.Value.Count) {
                    combinedActiveRegions = new ActiveRegion[chunk.Value.Count * 2]; // This should only trigger a lot during the first few frames if at all.
                }
                // Greedy merge: each region joins the first combined region whose TryCombineWith
                // succeeds, otherwise it takes a new slot. The array holds at least as many slots
                // as there are regions, so it never overflows.
                for (int i = 0; i<chunk.Value.Count; i++) {
                    var ar = chunk.Value[i];

                    bool addedToACombinedRegion = false;
                    for (int j = 0; j < numCombinedActiveRegions; j++) {
                        if (combinedActiveRegions[j].TryCombineWith(in ar)) {
                            addedToACombinedRegion = true;
                            break;
                        }
                    }
                    if (!addedToACombinedRegion) combinedActiveRegions[numCombinedActiveRegions++] = chunk.Value[i];
                }
            }
            
            for (int arIdx = 0; arIdx < numCombinedActiveRegions; arIdx++) {
                var ar = combinedActiveRegions[arIdx];

                // A neighbour chunk is fetched, and created if absent, only when the region
                // touches that side of this chunk; otherwise null is passed.
                LiquidChunk negXChunk = null;
                if (ar.pos.x == 0) {
                    negXChunk = getOrCreateLiquidChunk(ChunkManager.calculateChunkIdx(chunkX - 1, chunkZ));
                }
                LiquidChunk xChunk = null;
                if (ar.pos.x + ar.size.x == LiquidChunk.length) {
                    xChunk = getOrCreateLiquidChunk(ChunkManager.calculateChunkIdx(chunkX + 1, chunkZ));
                }

                LiquidChunk negZChunk = null;
                if (ar.pos.z == 0) {
                    negZChunk = getOrCreateLiquidChunk(ChunkManager.calculateChunkIdx(chunkX, chunkZ - 1));
                }
                LiquidChunk zChunk = null;
                if (ar.pos.z + ar.size.z == LiquidChunk.length) {
                    zChunk = getOrCreateLiquidChunk(ChunkManager.calculateChunkIdx(chunkX, chunkZ + 1));
                }

                liquidChunk.simulate(ar.pos, 
                    ar.size, 
                    chunkSize, 
                    negXChunk, 
                    xChunk, 
                    negZChunk, 
                    zChunk, 
                    liquidAmountsNew, 
                    liquidContentsNew, 
                    out var partialMin, 
                    out var partialMax,
                    out var anyRegionsActive);

                if (anyRegionsActive) anyActive = true;
                
                // simulate reports an empty result as partialMax.x below partialMin.x; only
                // non-empty results are committed and carried into the next tick.
                if (partialMax.x >= partialMin.x) {
                    simulatedRegions.Add(new LiquidChunkSimulatedThisFrame.Region {
                        newChunkSimulationRegionStart  = partialMin,
                        newChunkSimulationRegionEnd = partialMax,
                    });
                    
                    // The result box is moved back to world space, and its size is partialMax -
                    // partialMin.
                    var partialWorldOrigin = partialMin + new Vector3Int(chunkOriginX, 0, chunkOriginZ);
                    var partialWorldMaxCorner = partialMax + new Vector3Int(chunkOriginX, 0, chunkOriginZ);

                    newActiveRegions.Add(new ActiveRegion {
                        pos = partialWorldOrigin,
                        size = partialWorldMaxCorner - partialWorldOrigin
                    });
                }
            }
            
            liquidChunksSimulatedThisFrame.Add(new LiquidChunkSimulatedThisFrame {
                chunk = liquidChunk,
                newLiquidAmountsArray = liquidAmountsNew,
                newLiquidContentsArray = liquidContentsNew,
                regions = simulatedRegions
            });

            // Only chunks where simulate reported activity are announced in the next late update.
            if (anyActive) {
                chunksModifiedThisFrame.Add(chunkId);
            }
        }
        
        // Only copy data to a permenant array and return it to the pool after completing the whole frame, so the simulation
        // doesn't get half old simulation steps and half new going into it.
        foreach (var chunk in liquidChunksSimulatedThisFrame) {
            foreach (var partialRegion in chunk.regions) {
                chunk.chunk.copyNewSimulatedDataToOriginalArray(partialRegion.newChunkSimulationRegionStart, partialRegion.newChunkSimulationRegionEnd,
                    chunk.newLiquidAmountsArray, chunk.newLiquidContentsArray);    
            }
        
            freeLiquidAmountsArrays.returnObject(chunk.newLiquidAmountsArray);
            freeLiquidContentsArrays.returnObject(chunk.newLiquidContentsArray);
            chunk.regions.Clear();
            simulationedRegionListPool.returnObject(chunk.regions);
        }
        
        postProcessActiveRegions();
        
        // Advance the next frame's new active regions into this frame, and reuse this frame's old list as next frame's new.
        activeRegions.Clear();
        (activeRegions, newActiveRegions) = (newActiveRegions, activeRegions);
        
        evt.hasher.addHash("activeRegionCount_endOfSim", (ulong)activeRegions.Count);
    }

    ActiveRegion[] activeRegionArray;

    /// <summary>
    /// Receives this tick's regions before the swap. They are copied into an array that is reused
    /// unless too short, pinned with fixed, and passed as pointer plus count. Entries past count
    /// may be left over from earlier ticks, so native code must read only count entries.
    /// </summary>
    unsafe void postProcessActiveRegions() {
        using var scope = Markers.postProcessActiveRegions.Auto();

        if (activeRegionArray == null || activeRegionArray.Length < activeRegions.Count) {
            activeRegionArray = new ActiveRegion[activeRegions.Count];
        }

        for (int i = 0; i < activeRegions.Count; i++) {
            activeRegionArray[i] = activeRegions[i];            
        }
        
        fixed (ActiveRegion* ptr = activeRegionArray)
        {
            LiquidSystem_postProcessActiveRegions(ptr, activeRegions.Count);   
        }
    }
    
    [EventHandler]
	void handle(OnSaveGame evt) {
        var saveData = new LiquidSystemSaveData();
        foreach (var chunk in simulatedChunks) {
	        saveData.chunks[chunk.Key] = chunk.Value.serialize();
        }
        
        saveData.activeRegions = new ActiveRegion[activeRegions.Count];
        saveData.activeRegions = this.activeRegions.ToArray();
        
        evt.save.liquidSystemSaveData = saveData;
    }
    
    [EventHandler]
    void handle(OnLoadGame evt) {
	    // Nothing is restored when there is no liquid data, when its version is below 3, or when
	    // the game is starting for the first time.
	    if (evt.save.liquidSystemSaveData == null) return;
	    
	    var saveData = evt.save.liquidSystemSaveData;

		// Ignore older versions of the save data
	    if (saveData.saveDataVersion < 3) {
		    if (saveData.saveDataVersion == 3)
                throw new Exception($"Sorry, you will have to create a new save file due to changes in how the liquid system is save/loaded.");

            return;
        }
	    
	    if (evt.save.isFirstGameStart) return;
	    
	    // Each saved chunk is rebuilt with the shared compressor and placed in both dictionaries
	    // as a single instance.
	    foreach (var saveChunk in saveData.chunks) {
	    	LiquidChunk chunk = new LiquidChunk(saveChunk.Key, saveChunk.Value.cellAmountsArray, saveChunk.Value.cellAmountsCompressedSize,
			    saveChunk.Value.cellContentsArray, saveChunk.Value.cellContentsCompressedSize, chunkCompressor);

            simulatedChunks[saveChunk.Key] = chunk;
            generatedChunks[saveChunk.Key] = chunk;
	    }

	    // Modified events are raised only after every chunk is in place, so handlers can already
	    // read neighbouring chunks.
	    foreach (var saveChunk in saveData.chunks) {
		    World.Events.Trigger(new OnLiquidChunkModified{chunkId = saveChunk.Key});
	    }
	    
	    // Saved regions are appended to activeRegions, so the simulation picks up from the saved
	    // state.
	    if (saveData.activeRegions != null) {
		    foreach (var activeRegion in saveData.activeRegions) {    
			    this.activeRegions.Add(activeRegion);
            }
	    }
    }

    /// <summary>
    /// Static debug selection used by the editor's Simulate Debug Cell button.
    /// </summary>
    public static ulong debugChunkIdx = 0;
    public static int debugCell = -1;
    
    public void setDebugCell(ulong chunkIdx, int terrainArrayIdx) {
	    debugChunkIdx = chunkIdx;
	    debugCell = terrainArrayIdx;
    }
    
    /// <summary>
    /// Does nothing for chunks without liquid data; otherwise it queues a one-cell region at the
    /// block, which the next tick simulates.
    /// </summary>
    public void simulateCell(ulong chunkIdx, uint terrainArrayIdx) {
        if (!simulatedChunks.TryGetValue(chunkIdx, out var liquidChunk))
        {
            return;
        }
		ChunkManager.getChunkCoordsFromChunkIdx(chunkIdx, out var chunkXCoord, out var chunkZCoord);
		var blockWorldPos = ChunkManager.getWorldCoordsFromTerrainBlockIdx(chunkXCoord, chunkZCoord, terrainArrayIdx);

		var activeRegion = new ActiveRegion {
		    pos = blockWorldPos,
		    size = new Vector3Int(1,1,1),
	    };
	    
	    activeRegions.Add(activeRegion);
    }


    /// <summary>
    /// Runs outside the lockstep tick: compression work first, then one modified event per chunk
    /// changed since the last late update.
    /// </summary>
    [EventHandler]
    void handle(OnLateUpdate _) {
        using (Markers.updateCompressionQueue.Auto()) {
            chunkCompressor.updateCompressionQueue(simulatedChunks);
        }

        foreach (var chunkId in chunksModifiedThisFrame) {
            World.Events.Trigger(new OnLiquidChunkModified{chunkId = chunkId});
        }
        chunksModifiedThisFrame.Clear();

        using (Markers.updateDebugInput.Auto()) {
            updateDebugInput();
        }
    }
    
    void updateDebugInput() {
        // Shift+Ctrl+Period fills the cell at the terrain hit, and Shift+Ctrl+Comma starts a flood
        // fill there; both are queued as lockstep events rather than applied here.
        if (DebugInput.GetKey(KeyCode.LeftShift) && DebugInput.GetKey(KeyCode.LeftControl) && DebugInput.GetKeyDown(KeyCode.Period) && World.Systems.Get<RaycastHelperSystem>().raycastFromCameraToTerrain(out _, out var terrainHitPos)) {
            GameRoot.addLockstepEvent(new SetLiquidCellEvent(terrainHitPos.x, terrainHitPos.y, terrainHitPos.z, getDebugSpawnLiquidTemplateByteIdx(), 255));
        }
        
        if (DebugInput.GetKey(KeyCode.LeftShift) && DebugInput.GetKey(KeyCode.LeftControl) && DebugInput.GetKeyDown(KeyCode.Comma) && World.Systems.Get<RaycastHelperSystem>().raycastFromCameraToTerrain(out _, out var spot)) {
            GameRoot.addLockstepEvent(new LiquidFloodFillEvent(spot.x, spot.y, spot.z, getDebugSpawnLiquidTemplateByteIdx(), 255));
        }
    }

    /// <summary>
    /// Seeds the queue with the debug spawn liquid type at amount 255 and a spread budget of 30
    /// steps; updateFloodFill processes it over later ticks.
    /// </summary>
    internal void startFloodFill(int worldX, int worldY, int worldZ, byte liquidType, byte liquidAmount) {
        floodFillQueue.Enqueue(new FloodFillCell {
            pos = new Vector3Int(worldX, worldY, worldZ),
            contents = getDebugSpawnLiquidTemplateByteIdx(),
            amount = 255,
            maxFloodFillDistance = 30
        });
    }

    /// <summary>
    /// Writes the cell, creating the chunk if needed, announces the change at once, and queues a
    /// one-cell region so the next tick simulates it.
    /// </summary>
    internal void setLiquidCell(int worldX, int worldY, int worldZ, byte liquidType, byte liquidAmount) {
        ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(worldX, worldY, worldZ, out var chunkX, out var chunkZ, out var terrainArrayX, out var terrainArrayY, out var terrainArrayZ);
        var chunkIdx = calculateChunkIdx(worldX, worldZ);
        getOrCreateLiquidChunk(chunkIdx).setLiquidCell((int)terrainArrayX, (int)terrainArrayY, (int)terrainArrayZ, liquidType, liquidAmount);
        World.Events.Trigger(new OnLiquidChunkModified{chunkId = chunkIdx});
        
        activeRegions.Add(new ActiveRegion {
            pos = new(worldX, worldY, worldZ),
            size = new Vector3Int(1, 1, 1)
        });
    }

    /// <summary>
    /// Breadth-first fill that takes at most five queued cells per tick, and a skipped cell still
    /// uses one of the five. Cells in missing terrain chunks, cells already at 255 and solid cells
    /// are skipped. Each filled cell with budget left enqueues its ±X, ±Z and lower neighbours with
    /// one less budget, never the cell above. A cell reached twice is skipped by the 255 check when
    /// the seed amount is 255.
    /// </summary>
    unsafe void updateFloodFill() {
        for (int i = 0; i < 5; i++) {
            if (floodFillQueue.Count == 0) break;
            
            var cell = floodFillQueue.Dequeue();
            var worldX = cell.pos.x;
            var worldY = cell.pos.y;
            var worldZ = cell.pos.z;
            var contents = cell.contents;
            var amount = cell.amount;
            var chunkId = calculateChunkIdx(worldX, worldZ);
            if (LiquidSystem_doesTerrainChunkExist(chunkId) == IOBool.iotrue) {
                ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(worldX, worldY, worldZ, out var chunkX, out var chunkZ, out var terrainArrayX, out var terrainArrayY, out var terrainArrayZ);
                // Arrays are laid out with x fastest, then z, then y: index = x + z * length + y *
                // length * length.
                var terrainArrayIdx = terrainArrayX + terrainArrayZ * LiquidChunk.length + terrainArrayY * LiquidChunk.length * LiquidChunk.length;

                // If there's already liquid here, don't override it.
                if (tryGetLiquidChunk(chunkId, out var c)) {
                    c.getDecompressedArrays(out _, out var liquidAmountsOut);
                    if (liquidAmountsOut[terrainArrayIdx] == 255) continue; 
                }
                
                // If there's solid ground here, don't overwrite it
                if (*(LiquidSystem_getTerrainArrayForChunkId(chunkId)+terrainArrayIdx) > 0) continue;
                
                setLiquidCell(worldX, worldY, worldZ, contents, amount);
                
                if (cell.maxFloodFillDistance > 0) {
                    floodFillQueue.Enqueue(new FloodFillCell {
                        pos = new Vector3Int(worldX + 1, worldY, worldZ),
                        contents = contents,
                        amount = amount,
                        maxFloodFillDistance = cell.maxFloodFillDistance - 1
                    });
                    
                    floodFillQueue.Enqueue(new FloodFillCell {
                        pos = new Vector3Int(worldX - 1, worldY, worldZ),
                        contents = contents,
                        amount = amount,
                        maxFloodFillDistance = cell.maxFloodFillDistance - 1
                    });
                    
                    floodFillQueue.Enqueue(new FloodFillCell {
                        pos = new Vector3Int(worldX, worldY - 1, worldZ),
                        contents = contents,
                        amount = amount,
                        maxFloodFillDistance = cell.maxFloodFillDistance - 1
                    });
                    
                    floodFillQueue.Enqueue(new FloodFillCell {
                        pos = new Vector3Int(worldX, worldY, worldZ+1),
                        contents = contents,
                        amount = amount,
                        maxFloodFillDistance = cell.maxFloodFillDistance - 1
                    });
                    
                    floodFillQueue.Enqueue(new FloodFillCell {
                        pos = new Vector3Int(worldX, worldY, worldZ-1),
                        contents = contents,
                        amount = amount,
                        maxFloodFillDistance = cell.maxFloodFillDistance - 1
                    });
                }
            }
        }
    }

    /// <summary>
    /// Converts world X/Z to chunk coordinates, then to the chunk index used as the key in every
    /// dictionary here.
    /// </summary>
    public static ulong calculateChunkIdx(int worldX, int worldZ) {
	    ChunkManager.getChunkCoordsFromWorldCoords(worldX, worldZ, out var chunkX, out var chunkZ);
	    var chunkIdx = ChunkManager.calculateChunkIdx(chunkX, chunkZ);
	    return chunkIdx;
    }
    
    public bool tryGetLiquidChunk(ulong chunkId, out LiquidChunk chunk) {
        return simulatedChunks.TryGetValue(chunkId, out chunk);
    }

    /// <summary>
    /// New chunks start with zeroed buffers and 0 for both compressed sizes.
    /// </summary>
    private LiquidChunk getOrCreateLiquidChunk(ulong chunkId) {
        if (!simulatedChunks.TryGetValue(chunkId, out var liquidChunk)) {
            liquidChunk = new LiquidChunk(chunkId, new byte[LiquidChunk.numCells], 0, new byte[LiquidChunk.numCells], 0, chunkCompressor); // Create empty chunk if one does not yet exist.
			simulatedChunks[chunkId] = liquidChunk;
        }

        return liquidChunk;
    }

    /// <summary>
    /// Returns the amount as a fraction of 255, so 128 gives about 0.5. A y outside 0..height-1, or
    /// a chunk without liquid, gives 0.
    /// </summary>
    public float getLiquidAmount(Vector3 worldPos) {
	    ChunkManager.convertWorldFloatCoordsToIntCoords(worldPos, out var worldInt);
	    if (worldInt.y < 0 || worldInt.y >= LiquidChunk.height) return 0;
	    
        ChunkManager.getChunkIdxAndTerrainArrayIdxFromWorldCoords(worldInt.x, worldInt.y, worldInt.z, out var chunkId,out var terrainArrayIdx);
        if (tryGetLiquidChunk(chunkId, out var chunk)) {
	        chunk.getDecompressedArrays(out _, out var liquidArray);

	        return liquidArray[terrainArrayIdx] / 255f;
        }

        return 0;
    }

	public Dictionary<ulong, LiquidChunk> getGeneratedChunks() {
		return generatedChunks;
	}
    
    /// <summary>
    /// Called from native code, so it is static and touches only the locked pendingChunks. A
    /// reported size of 0 makes it copy a full numCells buffer instead; bufA receives the amounts
    /// and bufB the types. The chunk has no compressor until movePendingChunkToGeneratedChunks
    /// attaches one.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(finishChunkGenerationCB))]
    unsafe static void finishLiquidChunkGeneration(
	    ulong chunkId, 
	    byte* liquidTypeCompressed, 
	    int liquidTypeCompressedSize, 
	    byte* liquidAmountCompressed,
	    int liquidAmountCompressedSize) {
		
		var sizeA = liquidTypeCompressedSize > 0 ? liquidTypeCompressedSize : LiquidChunk.numCells;
		var sizeB = liquidAmountCompressedSize > 0 ? liquidAmountCompressedSize : LiquidChunk.numCells;
		var bufA = new byte[sizeB];
		var bufB = new byte[sizeA];
		Marshal.Copy((IntPtr)liquidTypeCompressed, bufB,0, sizeA);
		Marshal.Copy((IntPtr)liquidAmountCompressed, bufA, 0, sizeB);

		LiquidChunk chunk = new LiquidChunk(chunkId, bufA, liquidAmountCompressedSize, bufB, liquidTypeCompressedSize, null);

        lock (pendingChunks) {
            pendingChunks[chunk.chunkId] = chunk;
        }
    }
    /// <summary>
    /// Set in OnAddedToWorld and cleared in OnRemovedFromWorld; the static callbacks reach the
    /// system through it.
    /// </summary>
    static LiquidSystem singletonForNativeCallbacks;
    
    /// <summary>
    /// Editor panel with a pause toggle, region and chunk counts, the debug cell button and
    /// selection of the debug spawn liquid.
    /// </summary>
    public override void DrawEditor(EditorGUI gui)
    {
	    gui.Object(tuning);
	    gui.Checkbox("Pause Simulation: ", ref pauseSimulation);
	    gui.Text($"Active Region Count: {activeRegions.Count}");
	    gui.Text($"Chunk Count: {simulatedChunks.Count}");
	    
	    if (gui.Button("Simulate Debug Cell")) {
		    GameRoot.World.Systems.Get<LiquidSystem>().simulateCell(debugChunkIdx, (uint)debugCell);
	    }
	    
	    gui.Text("Set Debug Spawn Liquid Type:");
	    using (gui.AutoIndent()) {
		    foreach (var liquid in AssetManager.getAllAssetsOfType<LiquidTemplate>().Values) {
			    if (gui.Object(liquid.name, liquid)) {
				    debugSpawnTemplate = liquid;
			    }
		    }
	    }
    }

    LiquidTemplate debugSpawnTemplate;
    
    /// <summary>
    /// Writes one cell's type and amount and returns true only when the chunk exists and the amount
    /// is above zero; for an empty cell the outputs are still written.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(tryGetLiquidCellContentsCB))]
    static IOBool tryGetLiquidCellContents(ulong chunkId, int cell, ref byte liquidTypeIdx, ref byte liquidAmount) {
	    if (singletonForNativeCallbacks.tryGetLiquidChunk(chunkId, out var chunk)) {
		    chunk.getDecompressedArrays(out var liquidTypes, out var liquidAmounts);
		    liquidTypeIdx = liquidTypes[cell];
		    liquidAmount = liquidAmounts[cell];
		    if (liquidAmount <= 0) return IOBool.iofalse;
		    return IOBool.iotrue;
	    }
	    return IOBool.iofalse;
    }
    
    /// <summary>
    /// Delegate signatures the native library calls through; they must match the native
    /// declarations.
    /// </summary>
    public unsafe delegate void finishChunkGenerationCB(ulong chunkId, byte* liquidTypeCompressed, int liquidTypeCompressedSize, byte* liquidAmount, int liquidAmountCompressedSize);
    public delegate IOBool tryGetLiquidCellContentsCB(ulong chunkId, int cell, ref byte liquidTypeIdx, ref byte liquidAmount);
    
    [DllImport("FoundryNative")]
    public static extern unsafe void LiquidSystem_postProcessActiveRegions(ActiveRegion* activeRegions, int activeRegionCount);
    
    [DllImport("FoundryNative")]
    public static extern IOBool LiquidSystem_doesTerrainChunkExist(ulong chunkId);
    
    [DllImport("FoundryNative")]
    public static extern unsafe byte* LiquidSystem_getTerrainArrayForChunkId(ulong chunkId);
    
    /// <summary>
    /// The tick reads these in order: count, then pointer, then clear, using the pointer before
    /// clearing.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern uint chunkManager_getTerrainModificationCount();
    
    [DllImport("FoundryNative")]
    public static extern unsafe TerrainModification* chunkManager_getTerrainModifications();
    
    [DllImport("FoundryNative")]
    public static extern void chunkManager_clearTerrainModifications();
    
    [DllImport("FoundryNative")]
    public static extern int LiquidSystem_getChunkCompressedSize(ulong chunkId);
    
    [DllImport("FoundryNative")]
    public static extern int LiquidSystem_fillTerrainArray(ulong chunkId, byte[] terrainArray);
    
    [DllImport("FoundryNative")]
	public static extern void LiquidSystem_registerFinishChunkGenerationCB(finishChunkGenerationCB finishChunkGenerationCB);
    
	[DllImport("FoundryNative")]
	public static extern void LiquidSystem_registerTryGetLiquidCellContentsCB(tryGetLiquidCellContentsCB tryGetLiquidCellContentsCB);
}
