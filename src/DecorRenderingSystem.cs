/*
 * Streams per-chunk vegetation decor into the renderer around the camera. OnAddedToWorld builds
 * one render prototype per WorldDecor asset and visual variation, keyed by a packed
 * template/variation id and also stored by index in prototypeTable. Each late update first applies
 * removals reported by the native chunk manager and queued terrain-removal placeholders. It then
 * streams out DecorChunks whose centre lies beyond the view distance plus half a chunk diagonal,
 * and streams in missing chunks inside it, filled from native vegetation data. setDecor and
 * despawnChunkDecor both group decor by prototype id through splitDecorIntoChangeLists, and
 * DecorChunks are recycled through decorChunkPool.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using C3.Profiling;
using ComputeRendering;
using UnityEngine;
using Debug = UnityEngine.Debug;

public sealed class DecorRenderingSystem : SystemManager.System
{
    /// <summary>
    /// Created with an empty callback in OnAddedToWorld; here it only scopes the late-update work.
    /// </summary>
    private LoadBalancingSystem.Section loadBalancingSection;
    /// <summary>
    /// Loaded from Resources in OnAddedToWorld; updateSettings and the late update read it, so the
    /// asset has to exist.
    /// </summary>
    private DecorRenderingTuning tuning;

    /// <summary>
    /// Filled by OnCreateTerrainRemovePlaceholder and emptied at the end of every
    /// processDecorRemoval, so each entry is applied at most once.
    /// </summary>
    private List<TerrainRemovalPlaceholder> terrainRemovePlaceholders = new List<TerrainRemovalPlaceholder>();

    /// <summary>
    /// Keyed by the 32-bit hash of the decor identifier; in this class it serves to reject
    /// duplicate ids at load.
    /// </summary>
    private Dictionary<uint, WorldDecor> decorPrefabs = new();

    /// <summary>
    /// Scratch grouping shared by setDecor and despawnChunkDecor. Lists are cleared rather than
    /// removed, so keys from earlier calls stay with empty lists and are skipped.
    /// </summary>
    private Dictionary<ulong, List<Chunk.VegetationDecorData>> decorChangeLists = new Dictionary<ulong, List<Chunk.VegetationDecorData>>();

    /// <summary>
    /// Keyed by DecorPrototypeId.pack(templateId, variationNum), the same key
    /// splitDecorIntoChangeLists builds from each decor entry.
    /// </summary>
    private Dictionary<ulong, DecorPrototype> prototypes = new Dictionary<ulong, DecorPrototype>();
    /// <summary>
    /// Slot i holds the prototype whose table index is i; it starts at 128 entries and doubles in
    /// getNextPrototypeTableIdx. DecorChunk receives it when clearing or removing decor by cell.
    /// </summary>
    private DecorPrototype[] prototypeTable = new DecorPrototype[128];

    /// <summary>
    /// A chunk id present here means that chunk's decor is streamed in; streamIn throws if the id
    /// is already present.
    /// </summary>
    private Dictionary<ulong, DecorChunk> decorChunks = new Dictionary<ulong, DecorChunk>();
    /// <summary>
    /// Both id lists are rebuilt each late update so that decorChunks is not changed while it is
    /// being enumerated.
    /// </summary>
    private List<ulong> chunksStreamingOut = new List<ulong>();
    private List<ulong> chunksStreamingIn = new List<ulong>();

    /// <summary>
    /// Grows to the largest vegetation count seen and never shrinks, so it can be longer than the
    /// data; callers pass the real count alongside it.
    /// </summary>
    private Chunk.VegetationDecorData[] vegetationDataBuffer = new Chunk.VegetationDecorData[0];

    /// <summary>
    /// Grows like vegetationDataBuffer and may hold stale ids past the current count, which
    /// processDecorRemoval never reads.
    /// </summary>
    private ulong[] chunkIdsWithRemovedDecor = new ulong[0];

    /// <summary>
    /// Increments for every DecorChunk taken from the pool, so a reused chunk gets a fresh id.
    /// </summary>
    private uint nextDecorChunkId = 0;

    private class Markers
    {
        public static readonly ProfilerMarker splitDecorIntoChangeLists = new("splitDecorIntoChangeLists");
        public static readonly ProfilerMarker setDecor = new("setDecor");
        public static readonly ProfilerMarker populateVegetation = new("populateVegetation");
        public static readonly ProfilerMarker processDecorRemoval = new("processDecorRemoval");
        public static readonly ProfilerMarker removeDecor = new("removeDecor");
        public static readonly ProfilerMarker gatherChunksStreamingOut = new("gatherChunksStreamingOut");
        public static readonly ProfilerMarker processChunksStreamingOut = new("processChunksStreamingOut");
        public static readonly ProfilerMarker gatherChunksStreamingIn = new("gatherChunksStreamingIn");
        public static readonly ProfilerMarker processChunksStreamingIn = new("processChunksStreamingIn");
    }


    /// <summary>
    /// Queried before the matching get-and-clear call so the receiving array can be made large
    /// enough.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "chunkManager_getNumberOfChunksWithRemovedVegetation")]
    public static extern int chunkManager_getNumberOfChunksWithRemovedVegetation();

    /// <summary>
    /// Writes the chunk ids into the given array, which processDecorRemoval sizes from the
    /// preceding count query.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "chunkManager_getAndClearChunksWithRemovedVegetation")]
    public static extern void chunkManager_getAndClearChunksWithRemovedVegetation(ulong[] chunkIds);

    /// <summary>
    /// Runs once when the system joins the world: loads tuning, registers every decor prototype,
    /// applies the settings, then creates the load-balancing section.
    /// </summary>
    public override void OnAddedToWorld()
    {
        tuning = Resources.Load<DecorRenderingTuning>("DecorRenderingTuning");

        RenderingSystem rs = World.Systems.Get<RenderingSystem>();
        RenderContext worldDecorCtx = rs.CreateContext("DecorRenderingSystem",
            new string[] { "FADE_DISTANCE_SCALING_ENABLED", "WORLD_DECOR" });

        MaterialHasher materialHasher = FoundryMaterialHasher.GetInstance();
        foreach (KeyValuePair<ulong, WorldDecor> iter in AssetManager.getAllAssetsOfType<WorldDecor>())
        {
            // Assets that carry a BuildableObjectGO component get no prototype here.
            if (iter.Value.TryGetComponent(out BuildableObjectGO _))
                continue;


            // A non-zero local position is only logged; the asset is still registered.
            if (iter.Value.transform.localPosition != Vector3.zero)
            {
                UnityEngine.Debug.LogError($"{iter.Value.name} position needs to be set to zero.", iter.Value);
            }

            // Two different identifiers that hash to the same 32-bit value are also rejected by
            // the throw below.
            uint templateId = GameRoot.generateStringHash32(iter.Value.identifier);
            if (decorPrefabs.ContainsKey(templateId))
                throw new Exception("Duplicate world decor templates with id" + iter.Value.identifier + " detected!");

            decorPrefabs[templateId] = iter.Value;

            const int lodErrorMultiplier = 100;
            // Truncated integer division, e.g. a toFPM value of 250 gives a maxUpscale of 2.
            int maxUpscale = (int)iter.Value.maxUpscale_str.toFPM() / 100;
            var allowRandomRotationY = iter.Value.allowRandomRotationY;

            VisualVariationsIterator visualVariationsIterator = new VisualVariationsIterator(iter.Value.gameObject);
            int variationCount = visualVariationsIterator.getNumVariations();
            // Each variation becomes its own prototype. applyVariation changes the shared
            // gameObject before the PrototypeTemplate is built from it, so these two steps must
            // stay in this order.
            for (uint variationNum = 0; variationNum < variationCount; variationNum++)
            {
                var prototypeId = DecorPrototypeId.pack(templateId, variationNum);
                if (prototypes.ContainsKey(prototypeId))
                    throw new Exception("Multiple world decors with id" + iter.Value.identifier + " detected.");

                visualVariationsIterator.applyVariation((int)variationNum);

                var template = new PrototypeTemplate(iter.Value.gameObject, materialHasher);

                var prototype = rs.CreatePrototype(template, worldDecorCtx);
                // Must run before the insert into prototypes below, because the index is
                // prototypes.Count; inserting first would leave slot 0 unused and shift every
                // index by one.
                int tableIdx = getNextPrototypeTableIdx();
                var decorPrototype = new DecorPrototype(iter.Value.gameObject.name, prototype, tableIdx,
                    allowRandomRotationY, 
                    lodErrorMultiplier,
                    maxUpscale);

                prototypes[prototypeId] = decorPrototype;
                prototypeTable[tableIdx] = decorPrototype;
            }
        }

        // Needs tuning, which was loaded at the start of this method.
        updateSettings();

        loadBalancingSection = World.Systems.Get<LoadBalancingSystem>().CreateSection("DecorRenderingSystem", () => { });
    }

    /// <summary>
    /// Clears the chunk's decor from the renderers before returning it to the pool, so the next
    /// setDecor starts from an empty chunk. Ids that are not streamed in are ignored.
    /// </summary>
    public void streamOut(ulong chunkId)
    {
        if (decorChunks.TryGetValue(chunkId, out DecorChunk decorChunk))
        {
            decorChunk.clearDecor(prototypeTable);
            decorChunks.Remove(chunkId);
            decorChunkPool.returnObject(decorChunk);
        }
    }

    //When a non-instance prototype is placed within the world it gets a table entry
    //this is so that terrain modifications can muck around and remove them ect.
    private int getNextPrototypeTableIdx()
    {
        // prototypes.Count equals the number of filled slots, because every new prototype goes
        // into both collections. Example: with 128 prototypes and a 128-slot table, the table
        // doubles to 256 and 128 is returned.
        int idx = prototypes.Count;

        // grow the array if needed
        if (prototypeTable.Length == prototypes.Count)
        {
            var newArray = new DecorPrototype[prototypeTable.Length * 2];
            Array.Copy(prototypeTable, newArray, prototypeTable.Length);
            prototypeTable = newArray;
        }

        return idx;
    }

    /// <summary>
    /// Adds decor to a chunk, creating its DecorChunk on first use, then passes each non-empty
    /// per-prototype group to it. An unknown prototype id throws after earlier groups have already
    /// been applied.
    /// </summary>
    public void setDecor(ulong chunkId, Chunk.VegetationDecorData[] decor, uint decorCount)
    {
        using var markerScope = Markers.setDecor.Auto();

        if (!this.decorChunks.TryGetValue(chunkId, out DecorChunk decorChunk))
        {
            ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out int x, out int z);

            decorChunk = decorChunkPool.getObject();
            decorChunk.id = this.nextDecorChunkId++;
            // Chunk coordinates times 32 give the world XZ corner, e.g. chunk (3, -2) gets offset
            // (96, -64).
            decorChunk.offset = new Vector2(x * 32, z * 32);

            this.decorChunks[chunkId] = decorChunk;
        }

        // Only the first decorCount entries are read, since the buffer may be longer.
        splitDecorIntoChangeLists(decor, decorCount, decorChangeLists);

        foreach (KeyValuePair<ulong, List<Chunk.VegetationDecorData>> kvp in this.decorChangeLists)
        {
            List<Chunk.VegetationDecorData> decorChangeList = kvp.Value;
            // Skips groups that were cleared this call but are still held from earlier calls.
            if (decorChangeList.Count > 0)
            {
                ulong prototypeId = kvp.Key;
                DecorPrototypeId.unpack(prototypeId, out uint templateId, out uint variationId);

                if (!this.prototypes.TryGetValue(prototypeId, out DecorPrototype prototype))
                {
                    throw new Exception($"Could not find decor prototype for id: {prototypeId}");
                }

                decorChunk.setDecor(prototype, decorChangeList);
            }
        }
    }

    /// <summary>
    /// Fetches the chunk's despawned vegetation from native code and removes it from the chunk's
    /// renderers, grouped by prototype.
    /// </summary>
    public void despawnChunkDecor(ulong chunkId)
    {
        uint decorCount = ChunkManager.chunks_getVegetationDespawnCount(chunkId);
        // decorCount is unsigned, so this returns only when it is zero.
        if (decorCount <= 0)
            return;

        // Allocate new pre-decor data array
        if (vegetationDataBuffer.Length < decorCount)
        {
            vegetationDataBuffer = new Chunk.VegetationDecorData[(int)decorCount];
        }

        // Populate
        ChunkManager.chunks_populateVegetationDespawnData(chunkId, vegetationDataBuffer, (uint)vegetationDataBuffer.Length);

        using var markerScope = Markers.removeDecor.Auto();

        // Chunks that are not streamed in have no rendered decor to remove.
        if (!decorChunks.TryGetValue(chunkId, out DecorChunk chunk))
            return;

        splitDecorIntoChangeLists(vegetationDataBuffer, decorCount, decorChangeLists);

        foreach (KeyValuePair<ulong, List<Chunk.VegetationDecorData>> kvp in decorChangeLists)
        {
            List<Chunk.VegetationDecorData> decorChangeList = kvp.Value;
            if (decorChangeList.Count > 0)
            {
                ulong prototypeId = kvp.Key;
                // Unlike setDecor, an unknown prototype id is skipped instead of throwing.
                if (prototypes.TryGetValue(prototypeId, out DecorPrototype prototype))
                {
                    chunk.removeDecor(prototype, decorChangeList);
                }
            }
        }
    }

    /// <summary>
    /// When vegetation preencode is concurrently blasted or terraformed we need to remove it from the renderers
    /// as quickly as possible to avoid vegetation ghosting/blending with new terrain ect
    /// </summary>
    private void processDecorRemoval()
    {
        // The loop below is bounded by this count and not by the array length, because the array
        // may be longer from an earlier frame.
        var chunkWithVegetationRemovedCount = chunkManager_getNumberOfChunksWithRemovedVegetation();
        if (chunkWithVegetationRemovedCount > chunkIdsWithRemovedDecor.Length)
        {
            chunkIdsWithRemovedDecor = new ulong[chunkWithVegetationRemovedCount];
        }

        chunkManager_getAndClearChunksWithRemovedVegetation(chunkIdsWithRemovedDecor);

        for (int i = 0; i < chunkWithVegetationRemovedCount; i++)
        {
            ulong chunkIdWithRemovedDecor = chunkIdsWithRemovedDecor[i];

            despawnChunkDecor(chunkIdWithRemovedDecor);
        }

        // update any prototype-placed decor
        foreach (TerrainRemovalPlaceholder item in terrainRemovePlaceholders)
        {
            if (decorChunks.TryGetValue(item.chunkId, out DecorChunk chunk))
            {
                chunk.removeDecorByCell(item.cell, prototypeTable);
            }
        }

        terrainRemovePlaceholders.Clear();
    }

    /// <summary>
    /// Derives the draw distance from tuning and the vegetation setting, e.g. 120 + 3 × 20 = 180
    /// with the default tuning and a setting of 3. A modelQuality of 1 keeps the LOD multiplier at
    /// 1; any other value uses 0.75.
    /// </summary>
    private void updateSettings()
    {
        RenderingSystem rs = World.Systems.Get<RenderingSystem>();
        viewDistance = tuning.minimumViewDistance + (GlobalStateManager.getSettingsData().vegetationRenderDistance *
                       tuning.viewDistanceAddedPerSettingIncrement);
        rs.SetDrawDistance(viewDistance);

        //set Lod distance multiplier
        int quality = GlobalStateManager.getSettingsData().modelQuality;
        rs.SetLodDistanceMultiplier(quality == 1 ? 1f : 0.75f);
    }

    [EventHandler]
    void handle(OnGameSettingsChanged evt)
    {
        updateSettings();
    }

    [EventHandler]
    void handle(OnCreateTerrainRemovePlaceholder evt)
    {
        this.terrainRemovePlaceholders.Add(new TerrainRemovalPlaceholder
        {
            chunkId = evt.chunkId,
            cell = evt.tx + ((evt.ty + 1) * 32 * 32) + (evt.tz * 32)
        });
    }

    /// <summary>
    /// If the native count is not available, no DecorChunk is created, so the chunk stays out of
    /// decorChunks and the next late update lists it again.
    /// </summary>
    private void streamIn(ulong chunkId)
    {
        if (decorChunks.ContainsKey(chunkId))
        {
            throw new Exception(string.Format("Duplicate decor chunk id dectected:{0}", chunkId));
        }

        // populate vegetation
        uint predecorCount = 0;
        if (ChunkManager.chunks_tryGetVegetationCount(chunkId, ref predecorCount) == IOBool.iotrue)
        {
            // Allocate new pre-decor data array
            if (vegetationDataBuffer.Length < predecorCount)
            {
                vegetationDataBuffer = new Chunk.VegetationDecorData[(int)predecorCount];
            }

            using var markerScope = Markers.populateVegetation.Auto();

            // Populate
            ChunkManager.chunks_populateVegetationData(chunkId, vegetationDataBuffer, (uint)vegetationDataBuffer.Length);

            // Decorate chunk
            setDecor(chunkId, vegetationDataBuffer, predecorCount);
        }
    }

    [EventHandler]
    void handle(OnLateUpdate evt)
    {
        using var section = loadBalancingSection.Auto();

        World.Systems.Get<RenderingSystem>().SetFadeOutRange(tuning.fadeOutRange);

        using (Markers.processDecorRemoval.Auto())
        {
            processDecorRemoval();
        }

        Camera cam = World.Systems.Get<CameraFrustumSystem>().getCamera();
        if (cam == null)
            return;

        Vector3 camPos = cam.transform.position;
        Vector2 camPosXZ = new Vector2(camPos.x, camPos.z);

        // Half a chunk is (16, 16), whose length is about 22.63, so a view distance of 180 becomes
        // roughly 202.6, compared as a square to avoid square roots.
        Vector2 halfChunkSize = new Vector2(32 / 2f, 32 / 2f);
        float extendedViewDst = viewDistance + halfChunkSize.magnitude;
        float extendedViewDstSqr = extendedViewDst * extendedViewDst;

        using (Markers.gatherChunksStreamingOut.Auto())
        {
            chunksStreamingOut.Clear();

            foreach (KeyValuePair<ulong, DecorChunk> kvp in decorChunks)
            {
                ulong chunkId = kvp.Key;
                DecorChunk chunk = kvp.Value;

                Vector2 chunkCenterXZ = chunk.offset + halfChunkSize;
                Vector2 displacement = chunkCenterXZ - camPosXZ;
                if (displacement.sqrMagnitude < extendedViewDstSqr)
                    continue;

                chunksStreamingOut.Add(chunkId);
            }
        }

        using (Markers.processChunksStreamingOut.Auto())
        {
            // streamOut runs only after gathering, since it removes entries from decorChunks,
            // which cannot change while it is enumerated.
            foreach (ulong chunkId in chunksStreamingOut)
            {
                streamOut(chunkId);
            }
        }

        // We don't need EXACT distance, just something that semi matches
        using (Markers.gatherChunksStreamingIn.Auto())
        {
            // A square of half-width extendedViewDst is turned into a chunk range, and each chunk
            // centre in it is then tested against the circle.
            Vector2 minPosXZ = camPosXZ - new Vector2(extendedViewDst, extendedViewDst);
            Vector2 maxPosXZ = camPosXZ + new Vector2(extendedViewDst, extendedViewDst);

            ChunkManager.getChunkCoordsFromWorldCoords((int)minPosXZ.x, (int)minPosXZ.y, out int minChunkX, out int minChunkZ);
            ChunkManager.getChunkCoordsFromWorldCoords((int)maxPosXZ.x, (int)maxPosXZ.y, out int maxChunkX, out int maxChunkZ);

            chunksStreamingIn.Clear();

            for (int z = minChunkZ; z <= maxChunkZ; z++)
            {
                for (int x = minChunkX; x <= maxChunkX; x++)
                {
                    // Integer 32 / 2 is 16, so this is the chunk centre, e.g. chunk (2, 1) gives
                    // (80, 48).
                    Vector2 chunkCenterXZ = new Vector2(
                        (x * 32) + (32 / 2),
                        (z * 32) + (32 / 2));

                    ulong chunkId = ChunkManager.calculateChunkIdx(x, z);
                    Vector2 disp = chunkCenterXZ - camPosXZ;
                    if (disp.sqrMagnitude > extendedViewDstSqr)
                        continue;

                    bool alreadyStreaming = decorChunks.ContainsKey(chunkId);
                    if (alreadyStreaming)
                        continue;

                    chunksStreamingIn.Add(chunkId);
                }
            }
        }

        using (Markers.processChunksStreamingIn.Auto())
        {
            foreach (ulong chunkId in chunksStreamingIn)
            {
                streamIn(chunkId);
            }
        }
    }

    /// <summary>
    /// Clears every existing list, then appends each of the first decorCount entries to the list
    /// for its packed template/variation id; e.g. entries A, B, A leave two in A's list and one in
    /// B's. The dictionary only gains keys.
    /// </summary>
    private static void splitDecorIntoChangeLists(Chunk.VegetationDecorData[] decorData, uint decorCount,
        Dictionary<ulong, List<Chunk.VegetationDecorData>> changeLists)
    {
        using var markerScope = Markers.splitDecorIntoChangeLists.Auto();

        // Make sure all change lists are cleared
        foreach (KeyValuePair<ulong, List<Chunk.VegetationDecorData>> kvp in changeLists)
        {
            kvp.Value.Clear();
        }

        // Split into a change list per decor template
        for (uint i = 0; i < decorCount; i++)
        {
            Chunk.VegetationDecorData d = decorData[i];

            ulong prototypeId = DecorPrototypeId.pack(d.templateId32, d.variationNum);
            if (!changeLists.TryGetValue(prototypeId, out List<Chunk.VegetationDecorData> changeList))
            {
                changeList = new List<Chunk.VegetationDecorData>();
                changeLists[prototypeId] = changeList;
            }

            changeList.Add(d);
        }
    }

    /// <summary>
    /// Shows the tuning asset, the decor total over all streamed-in chunks, and a node per
    /// prototype.
    /// </summary>
    public override void DrawEditor(EditorGUI gui)
    {
        gui.Object(tuning);

        int decorCount = 0;
        foreach (KeyValuePair<ulong, DecorChunk> kvp in decorChunks)
        {
            decorCount += kvp.Value.getDecorCount();
        }

        gui.Text($"Decor Count: {decorCount}");

        gui.TreeNode("Prototypes:", () =>
        {
            foreach (DecorPrototype prototype in prototypes.Values)
            {
                gui.TreeNode($"{prototype.getName()}", () =>
                {
                    prototype.drawEditor(gui);
                });
            }
        });
    }

    /// <summary>
    /// Chunks return here from streamOut and are taken again in setDecor.
    /// </summary>
    private readonly SimpleObjectPool<DecorChunk> decorChunkPool = new(() => new DecorChunk(128));

    /// <summary>
    /// Used until updateSettings overwrites it in OnAddedToWorld.
    /// </summary>
    private float viewDistance = 100f;
}
