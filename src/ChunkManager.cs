/*
 * Tracks which chunks exist and keeps a square sliding window of chunk ids around the viewer,
 * stored as a ring buffer, for fast lookups. It also decides which render chunks load or unload
 * and drives the chunk mesh pipeline against the native library. Mesh jobs are pushed to native
 * code, and its completion callback fills preallocated writable mesh data and a pooled lightmap.
 * renderUpdate then applies those meshes, queues physics bakes on the job system and hands the
 * baked meshes to their render chunks. All state sits on one static singleton, and Init must
 * create it before any other static member is used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using AOT;
using C3.Profiling;
using System.Runtime.CompilerServices;

/// <summary>
/// 
/// The ChunkManager is the central hub for chunk management.
/// It handles the "sliding window" for fast spatial lookups of chunk IDs.
/// It handles loading/unloading chunks based on the player position, and keeps track 
/// of which chunks are currently loaded.
/// It also handles mesh generation, but it delegates the mesh generation job and mesh construction to the native library.
/// 
/// </summary>
public class ChunkManager{
	/// <summary>
	/// Deferred spawn request held until spawnDelayedVisualObjects runs. type picks the branch
	/// there: 0 spawns a shattering terrain cube using terrainBlockType, 1 spawns a fractured
	/// object and plays bot01's after-harvest sound, and 2 just instantiates the prefab.
	/// </summary>
	public struct DelayedVisualObjectSpawn {
		public int type;
		public GameObject prefab;
		public Vector3 position;
		public Quaternion rotation;
		/// <summary>
		/// Only the x component is read, as a uniform multiplier for type 1.
		/// </summary>
		public Vector3 scale;
		public bool hasExplosionForce;
		public float explosion_force;
		public Vector3 explosionPos;
		public float explosion_radius;
		public TerrainBlockType terrainBlockType;
		public BuildableObjectTemplate bot01;
		public DelayedVisualObjectSpawn(int type,GameObject prefab,Vector3 position,Quaternion rotation,Vector3 scale,bool hasExplosionForce,float explosion_force,Vector3 explosionPos,float explosion_radius,TerrainBlockType terrainBlockType,BuildableObjectTemplate bot01){
			this.type = type;
			this.prefab = prefab;
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
			this.hasExplosionForce = hasExplosionForce;
			this.explosion_force = explosion_force;
			this.explosionPos = explosionPos;
			this.explosion_radius = explosion_radius;
			this.terrainBlockType = terrainBlockType;
			this.bot01 = bot01;
		}
	}

	/// <summary>
	/// One pending mesh request per chunk id. Entries start not ready. renderUpdate marks an entry
	/// ready and fixes its jobSubPriority once native reports the job can be pushed. lightOnly asks
	/// for a lightmap-only pass.
	/// </summary>
	private struct ChunkMeshGenerationQueueEntry {
		public ulong cidx;
		public int jobSubPriority;
		public bool lightOnly;
		public bool areChunksReadyToBeMeshed;
	}

	/// <summary>
	/// Signatures handed to the native registration calls. Their parameter order and types must
	/// match what native calls with, because the marshaller cannot check them.
	/// </summary>
	public delegate void _nativeCB_chunkRegisteredWithRendering(ulong chunkId,IOBool isLoadedFromSaveFile);
	public delegate void _nativeCB_chunkRegisteredWithSimulation(ulong chunkId,IOBool isLoadedFromSaveFile);
	/// <summary>
	/// Native reports one finished mesh job through raw pointers into its buffers. The handler
	/// copies what it keeps into managed or Unity mesh memory rather than storing the pointers.
	/// </summary>
	public unsafe delegate void _nativeCB_finishChunkMeshing(
		ulong chunkId,
		int jobSubPriority,

		int collisionVerticeCount,
		int collisionTriangleCount,
		Vector3 collisionBoundsMin,
		Vector3 collisionBoundsMax,
		Vector3* collisionVertices,
		UInt16* collisionTriangles16,
		UInt32* collisionTriangles32,
			
		Vector3 renderBoundsMin,
		Vector3 renderBoundsMax,

		int renderVerticeCountLOD0,
		int renderTriangleCountLOD0,
		ChunkRenderVertex* chunkRenderVerticesLOD0,
		UInt16* renderTriangles16LOD0,
		UInt32* renderTriangles32LOD0,

		int shadowVerticeCountLOD0,
		int shadowTriangleCountLOD0,
		ChunkShadowVertex* chunkShadowVerticesLOD0,
		UInt16* shadowTriangles16LOD0,
		UInt32* shadowTriangles32LOD0,

		int renderVerticeCountLOD1,
		int renderTriangleCountLOD1,
		ChunkRenderVertex* chunkRenderVerticesLOD1,
		UInt16* renderTriangles16LOD1,
		UInt32* renderTriangles32LOD1,

		int shadowVerticeCountLOD1,
		int shadowTriangleCountLOD1,
		ChunkShadowVertex* chunkShadowVerticesLOD1,
		UInt16* shadowTriangles16LOD1,
		UInt32* shadowTriangles32LOD1,

		int trimVerticeCount,
			int trimRenderTriangleCount,
			ChunkTrimVertex* trimChunkRenderVertices,
			UInt16* trimTriangles16,
			UInt32* trimTriangles32,
			
			uint lightOnly,
			byte* lightmap,
			byte* lightmap_dbg
		
		
	);

	/// <summary>
	/// Lets native mark a chunk's mesh and/or lighting as dirty.
	/// </summary>
	public delegate void _nativeCB_flagChunkVisualsAsDirty(ulong cidx,IOBool refreshMesh,IOBool refreshLighting);

	/// <summary>
	/// Lets native request a visual spawn by template id; the handler maps it to a
	/// DelayedVisualObjectSpawn.
	/// </summary>
	public delegate void _nativeCB_queueDelayedVisualObjectSpawn(int type,ulong botId,v3 position,UnityEngine.Quaternion rotation,v3 scale,IOBool hasExplosionForce,float explosionForce,v3 explosionPos,float explosionRadius);

	/// <summary>
	/// Lets native request chunk generation around a position.
	/// </summary>
	public delegate void _nativeHandler_queueChunkGeneration(v3 pos,int generationRange);
	

	#region PInvoke
	/// <summary>
	/// Chunk ids passed to these calls use the packing of calculateChunkIdx; block indices come
	/// from Chunk.getTerrainArrayIdx.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_getTerrainData")]public static extern byte chunks_getTerrainData(ulong chunkIdx,uint blockIdx);		

	[DllImport("FoundryNative",EntryPoint="chunks_removeTerrainBlock")]public static extern IOBool chunks_removeTerrainBlock(ulong chunkIdx,uint blockIdx,ref byte terrainType);

	[DllImport("FoundryNative",EntryPoint="chunks_getBuildingPartBlock")]public static extern byte chunks_getBuildingPartBlock(ulong chunkIdx,uint blockIdx,ref ulong entityIdOut);

	[DllImport("FoundryNative",EntryPoint="chunks_checkBlockEmpty")]public static extern IOBool chunks_checkBlockEmpty(int worldX,int worldY,int worldZ,IOBool checkTerrain,IOBool checkBuildingParts);

	[DllImport("FoundryNative",EntryPoint="chunks_getAdditionalBlockData")]public static extern IOBool chunks_getAdditionalBlockData(ulong chunkIdx,uint blockIdx,ref Chunk.AdditionalBlockData data);



	/// <summary>
	/// The vegetation populate calls take a managed array plus its element count.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_tryGetVegetationCount")]public static extern IOBool chunks_tryGetVegetationCount(ulong chunkIdx,ref uint vegetationCount);

	[DllImport("FoundryNative",EntryPoint="chunks_populateVegetationData")]public static extern void chunks_populateVegetationData(ulong chunkIdx,Chunk.VegetationDecorData[] decorArray,uint decorArraySize);

	[DllImport("FoundryNative",EntryPoint="chunks_registerBedrockIdx")]public static extern void chunks_registerBedrockIdx(byte bedrockIdx);

	[DllImport("FoundryNative",EntryPoint="chunks_registerWorldLayer")]public static extern void chunks_registerWorldLayer(int noiseLevel,uint noiseHeight,byte blockTypeBelow,float frequency,float perturb,uint mapSeedAddition);

	[DllImport("FoundryNative",EntryPoint="chunks_registerBiome")]public static extern void chunks_registerBiome(ulong id,byte topTerrainType,byte groundTerrainType,uint critterSpawnChance);

	[DllImport("FoundryNative",EntryPoint="chunks_loadBiomeGridFromPath")]public static extern void chunks_loadBiomeGridFromPath(string path);


	[DllImport("FoundryNative",EntryPoint="chunks_getVegetationDespawnCount")]public static extern uint chunks_getVegetationDespawnCount(ulong chunkIdx);

	[DllImport("FoundryNative",EntryPoint="chunks_populateVegetationDespawnData")]public static extern void chunks_populateVegetationDespawnData(ulong chunkIdx,Chunk.VegetationDecorData[] decorArray,uint decorArraySize);


	/// <summary>
	/// Reservoir data is written through a ref struct, and the IOBool result reports whether it was
	/// filled.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_getReservoirData")]public static extern IOBool chunks_getReservoirData(ulong chunkIdx,ulong reservoirId,ref Chunk.ReservoirData reservoirData);

	[DllImport("FoundryNative",EntryPoint="chunks_getReservoirCount")]public static extern int chunks_getReservoirCount(ulong chunkIdx);


	[DllImport("FoundryNative",EntryPoint="chunks_getOrePatchCount")]public static extern uint chunks_getOrePatchCount(ulong chunkIdx);



	/// <summary>
	/// Lib data is saved and loaded as one byte array with an explicit size, next to the per-chunk
	/// save data.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_toSavegame_getRequiredByteSizeForLibData")]public static extern uint chunks_toSavegame_getRequiredByteSizeForLibData();
		
	[DllImport("FoundryNative",EntryPoint="chunks_toSavegame_writeLibData")]public static extern IOBool chunks_toSavegame_writeLibData(byte[] data,uint dataSize);
		
	[DllImport("FoundryNative",EntryPoint="chunks_fromSavegame_readLibData")]public static extern IOBool chunks_fromSavegame_readLibData(byte[] data,uint dataSize);

	[DllImport("FoundryNative",EntryPoint="chunks_populateMapArray")]public static extern unsafe void chunks_populateMapArray(ulong chunkIdx,void* mapArray,void* mapArray_buildings,void* mapArray_liquid_depth,void* mapArray_liquid_type,uint tileX,uint tileZ,uint chunksPerTile,uint lastMapUpdateId,uint lastMapUpdateId_buildings,ref uint out_lastMapUpdateId,ref uint out_lastMapUpdateId_buildings,ref uint out_chunkExists);



	/// <summary>
	/// Checked each frame by renderUpdate for entries not yet ready; only ready entries are pushed.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_canPushMeshGenerationJob")]public static extern IOBool chunks_canPushMeshGenerationJob(ulong chunkId);

	/// <summary>
	/// Kept private. Callers go through pushChunkForMeshGeneration, which enqueues the writable
	/// mesh data that the completion callback dequeues; a direct push would throw that queue out of
	/// step.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_pushMeshGenerationJob")]
	static extern void chunks_pushMeshGenerationJob(ulong chunkId,int jobSubPriority,IOBool lightOnly);

	/// <summary>
	/// Each create call returns a ulong id that the matching remove call takes.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunks_createTerrainRemovalPlaceholder")]public static extern ulong chunks_createTerrainRemovalPlaceholder(ulong chunkId,uint blockX,uint blockY,uint blockZ);
	
	[DllImport("FoundryNative",EntryPoint="chunks_removeTerrainRemovalPlaceholder")]public static extern void chunks_removeTerrainRemovalPlaceholder(ulong placeholderId);

	[DllImport("FoundryNative",EntryPoint="chunks_createTerrainRemovalPlaceholder_BuildingParts")]public static extern ulong chunks_createTerrainRemovalPlaceholder_BuildingParts(ulong chunkId,uint blockX,uint blockY,uint blockZ);
	
	[DllImport("FoundryNative",EntryPoint="chunks_removeTerrainRemovalPlaceholder_BuildingParts")]public static extern void chunks_removeTerrainRemovalPlaceholder_BuildingParts(ulong placeholderId);
	
	[DllImport("FoundryNative",EntryPoint="chunks_refreshAllLightInterfaces")]public static extern void chunks_refreshAllLightInterfaces();

	[DllImport("FoundryNative",EntryPoint="chunks_createLongChunkThatOverlapsRegularChunk")]public static extern void chunks_createLongChunkThatOverlapsRegularChunk(ulong chunkId);
		
	[DllImport("FoundryNative",EntryPoint="chunks_getMeshGenerationJobsInFlight")]public static extern uint chunks_getMeshGenerationJobsInFlight();



	/// <summary>
	/// Given the packed id of the window center after every sliding window update.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunkManager_slidingWindowUpdateCallback")]public static extern void chunkManager_slidingWindowUpdateCallback(ulong chunkId);

	/// <summary>
	/// Called for every chunk entering or leaving the sliding window, with removals sent before
	/// additions.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunkManager_addVisibleChunk")]public static extern void chunkManager_addVisibleChunk(ulong chunkId);

	[DllImport("FoundryNative",EntryPoint="chunkManager_removeVisibleChunk")]public static extern void chunkManager_removeVisibleChunk(ulong chunkId);

	[DllImport("FoundryNative",EntryPoint="chunkManager_setIfChunkIsWithinCameraFrustum")]public static extern void chunkManager_setIfChunkIsWithinCameraFrustum(ulong chunkId,IOBool newState);



	[DllImport("FoundryNative",EntryPoint="removeTerrainEvent_process")]public static extern IOBool removeTerrainEvent_process(v3i worldPos,ulong characterHash,uint maxAmountToMine);



	[DllImport("FoundryNative",EntryPoint="chunkManager_setDebugChunkCell")]public static extern void chunkManager_setDebugChunkCell(ulong chunkIdx,uint terrainArrayIdx);

	[DllImport("FoundryNative",EntryPoint="chunkManager_setLightmapDebuggingEnabled")]public static extern void chunkManager_setLightmapDebuggingEnabled(IOBool newState);



	[DllImport("FoundryNative",EntryPoint="_dbg_visualizeConveyorSegments")]public static extern void _native_visualizeConveyorSegments();



	/// <summary>
	/// Each register call hands a delegate to native code. The delegate must stay reachable for as
	/// long as native may call it, or the garbage collector can free it.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="registerNativeCB_flagChunkVisualsAsDirty")]public static extern void registerNativeCB_flagChunkVisualsAsDirty(ChunkManager._nativeCB_flagChunkVisualsAsDirty flagChunkVisualsAsDirtyCB);

	/// <summary>
	/// Returns raw native memory; the managed side does no bounds checking on it.
	/// </summary>
	[DllImport("FoundryNative",EntryPoint="chunkManager_getTerrainPtr")]public static extern unsafe byte* chunkManager_getTerrainPtr(ulong chunkdId);

	[DllImport("FoundryNative",EntryPoint="chunkManager_getChunkPtr")]public static extern IntPtr chunkManager_getChunkPtr(ulong chunkdId);

	[DllImport("FoundryNative",EntryPoint="chunkManager_flushCompressionQueue")]public static extern void chunkManager_flushCompressionQueue();

	[DllImport("FoundryNative",EntryPoint="chunkManager_getHeightValueAtWorldPos")]public static extern int chunkManager_getHeightValueAtWorldPos(int worldX,int worldZ);

	[DllImport("FoundryNative",EntryPoint="chunkManager_doesChunkHaveAnyBuildings")]public static extern IOBool chunkManager_doesChunkHaveAnyBuildings(ulong chunkId);

	[DllImport("FoundryNative",EntryPoint="chunkManager_fixMissingOrePatches")]public static extern unsafe void chunkManager_fixMissingOrePatches(ulong chunkId,byte* liquidContentsArray,byte* liquidAmountsArray,void* mtPtr);



	[DllImport("FoundryNative",EntryPoint="registerNativeCB_chunkRegisteredWithSimulation")]public static extern void registerNativeCB_chunkRegisteredWithSimulation(_nativeCB_chunkRegisteredWithSimulation chunkRegisteredWithSimulationCB);

	[DllImport("FoundryNative",EntryPoint="registerNativeCB_chunkRegisteredWithRendering")]public static extern void registerNativeCB_chunkRegisteredWithRendering(_nativeCB_chunkRegisteredWithRendering chunkRegisteredWithRenderingCB);

	[DllImport("FoundryNative",EntryPoint="registerNativeCB_finishChunkMeshing")]public static extern void registerNativeCB_finishChunkMeshing(_nativeCB_finishChunkMeshing finishChunkMeshingCB);

	[DllImport("FoundryNative",EntryPoint="registerNativeCB_queueDelayedVisualObjectSpawn")]public static extern void registerNativeCB_queueDelayedVisualObjectSpawn(_nativeCB_queueDelayedVisualObjectSpawn cb);

	[DllImport("FoundryNative",EntryPoint="registerNativeCB_queueChunkGeneration")]public static extern void registerNativeCB_queueChunkGeneration(_nativeHandler_queueChunkGeneration cb);

	#endregion
	
	#region get-set
	/// <summary>
	/// Both distances are chunk radii, not meters.
	/// </summary>
	public static int _getChunkLoadDistance(){return singleton.CHUNKS_LOAD_DISTANCE;}

	/// <summary>
	/// Chunks are 32 world units wide, so a render distance of 8 gives 256.
	/// </summary>
	public static int getMaxViewDistanceInMeters(){return singleton.CHUNKS_RENDER_DISTANCE*32;}


	public static bool isInitialized(){return singleton!=null;}


	/// <summary>
	/// Yaw-only rotations set in Init, at -45 and -135 degrees.
	/// </summary>
	public static Quaternion CharacterFrustumQ0{get{return singleton.characterFrustumQ0;}}
	public static Quaternion CharacterFrustumQ1{get{return singleton.characterFrustumQ1;}}
	#endregion

	/// <summary>
	/// Chunk radius of both the render area and the sliding window; the window side is
	/// 2*CHUNKS_RENDER_DISTANCE+1.
	/// </summary>
	public int CHUNKS_RENDER_DISTANCE;
	/// <summary>
	/// Chunk radius used when requesting generation around characters and at game start.
	/// </summary>
	public int CHUNKS_LOAD_DISTANCE;
	public int CHUNKS_ITEM_RENDER_DISTANCE;

	private static ChunkManager singleton = null;

	/// <summary>
	/// Chunk ids flagged for a full remesh or for a lighting-only refresh; refreshDirtyChunks
	/// drains both.
	/// </summary>
	private HashSet<ulong> chunksWithDirtyMeshes = new HashSet<ulong>();
	private HashSet<ulong> chunksWithDirtyLighting = new HashSet<ulong>();


	/// <summary>
	/// Render chunks currently assigned to a chunk id. Membership here is exactly what
	/// isChunkVisible tests.
	/// </summary>
	private Dictionary<ulong,RenderChunk> dict_loadedRenderChunks;
	/// <summary>
	/// Idle render chunk objects. One is taken from the front when a chunk becomes visible, and it
	/// goes back only when its async unload finishes.
	/// </summary>
	private List<RenderChunk> list_renderChunkPool;
	private int renderChunkCount;
	/// <summary>
	/// True while any render chunk init or unload is pending. transitionCounter counts those
	/// operations, and updateRenderChunksBasedOnPosition skips render chunk changes while this is
	/// set.
	/// </summary>
	private bool renderChunkTransitionActive;
	private int transitionCounter;
	/// <summary>
	/// Every chunk registered through registerNewChunk, keyed by packed chunk id.
	/// </summary>
	private Dictionary<ulong,Chunk> dict_chunks = new Dictionary<ulong,Chunk>();
		
	/// <summary>
	/// Maps each chunk id inside the sliding window to its slot in chunksSW_array. It is rebuilt on
	/// jumps and patched on single steps.
	/// </summary>
	private Dictionary<ulong,int> chunkToSlidingWindowIdx = new Dictionary<ulong,int>();


	private Quaternion characterFrustumQ0 = Quaternion.identity;
	private Quaternion characterFrustumQ1 = Quaternion.identity;
	
	
	/// <summary>
	/// Starts with x at int.MaxValue, so the first position update sees a change and builds the
	/// render set.
	/// </summary>
	private Vector3Int lastRenderChunkCenterCoordinates = new Vector3Int(2147483647,0,2147483647);

	private HashSet<ulong> chunkSWDuplicateCheck = new HashSet<ulong>();
	/// <summary>
	/// Slot in the window array that holds the center chunk. A single step moves it by one, modulo
	/// the side length, so the array is reused as a ring buffer instead of being shifted.
	/// </summary>
	private v3i chunksSW_localCenter = v3i.zero;
	/// <summary>
	/// Chunk coordinates of the window center. For chunk coordinates near the origin, the initial
	/// value makes the first updateChunkSlidingWindow call see |dx|+|dz|&gt;1 and rebuild every
	/// slot.
	/// </summary>
	public v3i chunksSW_centerWorldCoords = new v3i(999999,0,999999);
	
	
	/// <summary>
	/// Row-major window of chunk ids, side*side entries, indexed by _getChunkSWIdx. Slots wrap
	/// around, so the world chunk a slot holds depends on the current center. Slots never filled
	/// hold the sentinel written by Init.
	/// </summary>
	private ulong[] chunksSW_array;
	private int chunksSW_sideLength;
	/// <summary>
	/// Equals CHUNKS_RENDER_DISTANCE, the number of chunks on each side of the center.
	/// </summary>
	private int chunksSW_perSidePadding;

	/// <summary>
	/// Rings group window cells by Chebyshev distance from the center. The arrays hold 64 rings of
	/// 512 cells, and ring r has 8r cells, so they fit render distances up to 63.
	/// </summary>
	private int chunksSW_ringCount;
	private int[][] chunkSW_ringArrayIndices = new int[64][];
	private v3i[][] chunkSW_ringArrayOffsets = new v3i[64][];
	private int[] chunkSW_ringArrayIndicesCount = new int[64];

	/// <summary>
	/// Reused for every window change and passed by reference in OnSlidingWindowChanged, so
	/// receivers should read them before the next change clears them.
	/// </summary>
	private List<ulong> chunkSW_chunksRemoved = new List<ulong>();
	private List<ulong> chunkSW_chunksAdded = new List<ulong>();

	/// <summary>
	/// FIFO of writable mesh data, allocated before each full mesh job is pushed. The callback
	/// takes the oldest entry, so full-mesh callbacks must arrive in push order for each data block
	/// to match its job. Access is guarded by locking the queue itself.
	/// </summary>
	private Queue<RenderChunk.MeshConstructionData> pendingMeshData = new Queue<RenderChunk.MeshConstructionData>();
	
	/// <summary>
	/// Collision meshes carry only a float3 position in stream 0, which matches the Vector3
	/// vertices from native.
	/// </summary>
	static VertexAttributeDescriptor[] COLLISION_MESH_VERTEX_BUFFER_LAYOUT = new VertexAttributeDescriptor[]{new VertexAttributeDescriptor(VertexAttribute.Position,format:VertexAttributeFormat.Float32,dimension:3,stream:0)};
	/// <summary>
	/// Double buffer. The callback appends to finishedMeshData under its lock, and renderUpdate
	/// moves everything into the BeingProcessed list so the lock is held only for the copy.
	/// </summary>
	private List<RenderChunk.MeshConstructionData> finishedMeshData = new List<RenderChunk.MeshConstructionData>();
	private List<RenderChunk.MeshConstructionData> finishedMeshDataBeingProcessed = new List<RenderChunk.MeshConstructionData>();


	/// <summary>
	/// Meshes waiting for a PHYSICS_BAKE job. One job is queued per enqueued item and each job
	/// dequeues one, so the counts stay equal. The finished list uses the same double buffering as
	/// above.
	/// </summary>
	private Queue<RenderChunk.MeshConstructionData> meshesQueuedForPhysicsBake = new Queue<RenderChunk.MeshConstructionData>();
	private List<RenderChunk.MeshConstructionData> meshesfinishedBakingPhysics = new List<RenderChunk.MeshConstructionData>();
	private List<RenderChunk.MeshConstructionData> meshesfinishedBakingPhysicsBeingProcessed = new List<RenderChunk.MeshConstructionData>();
	/// <summary>
	/// Meshes queued for baking minus those whose bake renderUpdate has collected. Zero is one
	/// condition of isDoneLoadingChunksOnGameStartup.
	/// </summary>
	private int pendingMeshesQueuedforPhysicsBakeCount;

	/// <summary>
	/// High priority holds regular object spawns and is always drained first; low priority holds
	/// type 0 terrain cubes.
	/// </summary>
	private Queue<DelayedVisualObjectSpawn> queue_delayedVisualObjectSpawn_highPriority = new Queue<DelayedVisualObjectSpawn>(1024);
	private Queue<DelayedVisualObjectSpawn> queue_delayedVisualObjectSpawn_lowPriority = new Queue<DelayedVisualObjectSpawn>(1024);//terrain spheres exploding

	/// <summary>
	/// Session-only de-duplication. The first set holds chunk ids already sent for generation, the
	/// second holds center chunks whose surroundings were already requested. This class only ever
	/// adds to them.
	/// </summary>
	HashSet<ulong> hs_sessionOnly_chunkIdsPushedForGeneration = new HashSet<ulong>();
	HashSet<ulong> hs_sessionOnly_chunkIdsAlreadyVisited = new HashSet<ulong>();

	/// <summary>
	/// Scratch collections reused by updateRenderChunks so it does not allocate on each call.
	/// </summary>
	private HashSet<ulong> visibleChunkIndices = new HashSet<ulong>();
	private List<ulong> _list_chunkIdxToLoad = new List<ulong>();
	private List<RenderChunk> _list_chunksToUnload = new List<RenderChunk>();

	/// <summary>
	/// Pending mesh requests, at most one per chunk id, because addChunkToMeshGenerationQueue
	/// de-duplicates.
	/// </summary>
	private List<ChunkMeshGenerationQueueEntry> chunkMeshGenerationQueue = new List<ChunkMeshGenerationQueueEntry>();
	
	/// <summary>
	/// Created in Init; renderUpdate wraps its whole body in this section.
	/// </summary>
	LoadBalancingSystem.Section loadBalancingSection;

	



	public ChunkManager(){
	}

	/// <summary>
	/// Whether the ore patch fixup has run for the loaded save; populateSavegame writes it back.
	/// </summary>
	bool hasOrePatchFixupBeenApplied = false;

	/// <summary>
	/// Profiler markers for the phases of renderUpdate and the chunk update paths.
	/// </summary>
	public static class Markers {
		public static readonly ProfilerMarker validateSlidingWindowArrayEditorOnly = new ProfilerMarker("validateSlidingWindowArrayEditorOnly");
		public static readonly ProfilerMarker pushMeshGenerationJob = new ProfilerMarker("chunks_pushMeshGenerationJob");
		public static readonly ProfilerMarker updateChunkMeshGenerationQueue = new ProfilerMarker("updateChunkMeshGenerationQueue");
		public static readonly ProfilerMarker checkIfChunksAreReadyToBeMeshed = new ProfilerMarker("checkIfChunksAreReadyToBeMeshed");
		public static readonly ProfilerMarker pushChunkForMeshGeneration = new ProfilerMarker("pushChunkForMeshGeneration");
		public static readonly ProfilerMarker registerNewChunk = new ProfilerMarker("registerNewChunk");
		public static readonly ProfilerMarker updateNativePollingStates = new ProfilerMarker("updateNativePollingStates");
		public static readonly ProfilerMarker refreshStoragePanels = new ProfilerMarker("refreshStoragePanels");
		public static readonly ProfilerMarker updateRenderChunksBasedOnCharacterPosition = new ProfilerMarker("updateRenderChunksBasedOnCharacterPosition");
		public static readonly ProfilerMarker processFinishedMeshesAndQueuePhysicsBaking = new ProfilerMarker("processFinishedMeshesAndQueuePhysicsBaking");
	}
		
	#region general
	/// <summary>
	/// Destroys the GameObjects of assigned render chunks and empties the map. The Unity truthiness
	/// check skips objects that are already destroyed. Does nothing before Init.
	/// </summary>
	public static void destroy(){
		
		if(singleton!=null){

			foreach(RenderChunk renderChunk in singleton.dict_loadedRenderChunks.Values){
				if(renderChunk){
					GameObject.Destroy(renderChunk.gameObject);
				}
			}
			singleton.dict_loadedRenderChunks.Clear();
		}
		
	}

	/// <summary>
	/// Native entry points carry MonoPInvokeCallback so ahead-of-time compiled builds can call them
	/// from native code. IOBool is converted to bool before the managed method runs.
	/// </summary>
	[MonoPInvokeCallback(typeof(_nativeCB_flagChunkVisualsAsDirty))]public static void nativeHandler_flagChunkVisualsAsDirty(ulong cidx,IOBool refreshMesh,IOBool refreshLighting){
		flagChunkVisualsAsDirty(cidx,refreshMesh==IOBool.iotrue,refreshLighting==IOBool.iotrue);
	}
	
	/// <summary>
	/// Relays native chunk registration to the world event bus as a typed event.
	/// </summary>
	[MonoPInvokeCallback(typeof(_nativeCB_chunkRegisteredWithSimulation))]public static void nativeHandler_chunkRegisteredWithSimulation(ulong chunkId,IOBool isLoadedFromSaveFile){
		GameRoot.World.Events.Trigger<OnChunkRegisteredWithSim>(new OnChunkRegisteredWithSim(){chunkId = chunkId,isLoadedFromSaveFile = isLoadedFromSaveFile==IOBool.iotrue},false);
	}
	
	[MonoPInvokeCallback(typeof(_nativeCB_chunkRegisteredWithRendering))]public static void nativeHandler_chunkRegisteredWithRendering(ulong chunkId,IOBool isLoadedFromSaveFile){
		GameRoot.World.Events.Trigger<OnChunkRegisteredWithRendering>(new OnChunkRegisteredWithRendering(){chunkId = chunkId,isLoadedFromSaveFile = isLoadedFromSaveFile==IOBool.iotrue},false);
	}
	
	/// <summary>
	/// Full jobs (lightOnly false) get a five-mesh writable block enqueued before the push, so it
	/// is there when the callback dequeues it. Light-only jobs allocate nothing because their
	/// callback skips the mesh branch. The enqueue must come before the push.
	/// </summary>
	public static void pushChunkForMeshGeneration(ulong chunkId,int jobSubPriority,IOBool lightOnly){
		if(lightOnly==IOBool.iofalse){
			RenderChunk.MeshConstructionData meshConstructionData = new RenderChunk.MeshConstructionData();
			meshConstructionData.meshDataArray = UnityEngine.Mesh.AllocateWritableMeshData(5);//5 meshes
			lock(singleton.pendingMeshData){singleton.pendingMeshData.Enqueue(meshConstructionData);}
		}
		ChunkManager.Markers.pushMeshGenerationJob.Begin();
		chunks_pushMeshGenerationJob(chunkId,jobSubPriority,lightOnly);
		ChunkManager.Markers.pushMeshGenerationJob.End();
	}

	/// <summary>
	/// Fills one MeshData from native buffers as a single triangle submesh. Vertex bytes are copied
	/// wholesale, so VertexDataType must match the native struct and the layout descriptor byte for
	/// byte. triangleCount is used directly as the index count. Bounds come from native because
	/// recalculation and index validation are switched off.
	/// </summary>
	private static unsafe void ConstructMesh<VertexDataType>(Mesh.MeshData meshData,VertexAttributeDescriptor[] vertexBufferLayout,Bounds bounds,int verticeCount,int triangleCount,void* vertices,UInt16* triangles16,UInt32* triangles32) where VertexDataType : struct {
		MeshUpdateFlags meshUpdateFlags = MeshUpdateFlags.DontValidateIndices | MeshUpdateFlags.DontResetBoneBounds | MeshUpdateFlags.DontNotifyMeshUsers | MeshUpdateFlags.DontRecalculateBounds;
		meshData.SetVertexBufferParams(verticeCount,vertexBufferLayout);
		UnsafeUtility.MemCpy(NativeArrayUnsafeUtility.GetUnsafeBufferPointerWithoutChecks(meshData.GetVertexData<VertexDataType>(0)),vertices,verticeCount*UnsafeUtility.SizeOf<VertexDataType>());
		// With up to 65535 vertices the 16-bit buffer is used. For example, 70000 vertices copies
		// the UInt32 buffer and never reads triangles16.
		if(verticeCount<=65535){
			meshData.SetIndexBufferParams(triangleCount,IndexFormat.UInt16);
			UnsafeUtility.MemCpy(NativeArrayUnsafeUtility.GetUnsafeBufferPointerWithoutChecks(meshData.GetIndexData<UInt16>()),triangles16,triangleCount*UnsafeUtility.SizeOf<UInt16>());
		} else {
			meshData.SetIndexBufferParams(triangleCount,IndexFormat.UInt32);
			UnsafeUtility.MemCpy(NativeArrayUnsafeUtility.GetUnsafeBufferPointerWithoutChecks(meshData.GetIndexData<UInt32>()),triangles32,triangleCount*UnsafeUtility.SizeOf<UInt32>());
		}
		SubMeshDescriptor subMeshDescriptor = new SubMeshDescriptor(0,triangleCount,MeshTopology.Triangles);
		subMeshDescriptor.bounds = bounds;
		subMeshDescriptor.vertexCount = verticeCount;
		meshData.subMeshCount = 1;
		meshData.SetSubMesh(0,subMeshDescriptor,meshUpdateFlags);
	}
	
	/// <summary>
	/// Runs when native finishes a mesh job, and returns at once on a dedicated server. For full
	/// jobs it takes the oldest pending mesh data and fills slots 0 to 4: collision, render LOD0,
	/// render LOD1, shadow LOD1 and trim. It then adds the data to finishedMeshData for
	/// renderUpdate. For every job, light-only or not, it copies the lightmap into a pooled buffer
	/// and hands that to ChunkLightmapSystem.
	/// </summary>
	[AOT.MonoPInvokeCallback(typeof(_nativeCB_finishChunkMeshing))]
	public static unsafe void nativeHandler_finishChunkMeshing(
		ulong chunkId,
		int jobSubPriority,
		
		int collisionVerticeCount,
		int collisionTriangleCount,
		Vector3 collisionBoundsMin,
		Vector3 collisionBoundsMax,
		Vector3* collisionVertices,
		UInt16* collisionTriangles16,
		UInt32* collisionTriangles32,
		
		Vector3 renderBoundsMin,
		Vector3 renderBoundsMax,
		
		int renderVerticeCountLOD0,
		int renderTriangleCountLOD0,
		ChunkRenderVertex* renderVerticesLOD0,
		UInt16* renderTriangles16LOD0,
		UInt32* renderTriangles32LOD0,
		
		int shadowVerticeCountLOD0,
		int shadowTriangleCountLOD0,
		ChunkShadowVertex* shadowVerticesLOD0,
		UInt16* shadowTriangles16LOD0,
		UInt32* shadowTriangles32LOD0,
		
		int renderVerticeCountLOD1,
		int renderTriangleCountLOD1,
		ChunkRenderVertex* renderVerticesLOD1,
		UInt16* renderTriangles16LOD1,
		UInt32* renderTriangles32LOD1,
		
		int shadowVerticeCountLOD1,
		int shadowTriangleCountLOD1,
		ChunkShadowVertex* shadowVerticesLOD1,
		UInt16* shadowTriangles16LOD1,
		UInt32* shadowTriangles32LOD1,
		
		int trimVerticeCount,
		int trimTriangleCount,
		ChunkTrimVertex* trimVertices,
		UInt16* trimTriangles16,
		UInt32* trimTriangles32,
		uint lightOnly,
		byte* lightmap,
		byte* lightmap_dbg
	){
		if(GlobalStateManager.isDedicatedServer){return;}
		if(lightOnly!=1){
			RenderChunk.MeshConstructionData meshConstructionData = null;
			// Pairs with the enqueue in pushChunkForMeshGeneration; an empty queue makes Dequeue
			// throw.
			lock(singleton.pendingMeshData){meshConstructionData = singleton.pendingMeshData.Dequeue();}
			
			meshConstructionData.chunkId = chunkId;
			meshConstructionData.jobSubPriority = jobSubPriority;
			
			
			// Setting min and max turns native extents into Unity's center and size form.
			UnityEngine.Bounds collisionCubeBounds = new UnityEngine.Bounds();
			collisionCubeBounds.min = collisionBoundsMin;
			collisionCubeBounds.max = collisionBoundsMax;
			
			meshConstructionData.collisionMeshBounds = collisionCubeBounds;
			ConstructMesh<Vector3>(meshConstructionData.meshDataArray[0],COLLISION_MESH_VERTEX_BUFFER_LAYOUT,collisionCubeBounds,collisionVerticeCount,collisionTriangleCount,collisionVertices,collisionTriangles16,collisionTriangles32);
			
			UnityEngine.Bounds renderCubeBounds = new UnityEngine.Bounds();
			renderCubeBounds.min = renderBoundsMin;
			renderCubeBounds.max = renderBoundsMax;
			meshConstructionData.renderMeshBounds = renderCubeBounds;
			
			// The render, shadow and trim meshes all share the render bounds.
			ConstructMesh<ChunkRenderVertex>(meshConstructionData.meshDataArray[1],ChunkRenderVertex.VERTEX_BUFFER_LAYOUT,renderCubeBounds,renderVerticeCountLOD0,renderTriangleCountLOD0,renderVerticesLOD0,renderTriangles16LOD0,renderTriangles32LOD0);
			ConstructMesh<ChunkRenderVertex>(meshConstructionData.meshDataArray[2],ChunkRenderVertex.VERTEX_BUFFER_LAYOUT,renderCubeBounds,renderVerticeCountLOD1,renderTriangleCountLOD1,renderVerticesLOD1,renderTriangles16LOD1,renderTriangles32LOD1);
			ConstructMesh<ChunkShadowVertex>(meshConstructionData.meshDataArray[3],ChunkShadowVertex.VERTEX_BUFFER_LAYOUT,renderCubeBounds,shadowVerticeCountLOD1,shadowTriangleCountLOD1,shadowVerticesLOD1,shadowTriangles16LOD1,shadowTriangles32LOD1);
			ConstructMesh<ChunkTrimVertex>(meshConstructionData.meshDataArray[4],ChunkTrimVertex.VERTEX_BUFFER_LAYOUT,renderCubeBounds,trimVerticeCount,trimTriangleCount,trimVertices,trimTriangles16,trimTriangles32);
			
			lock(singleton.finishedMeshData){singleton.finishedMeshData.Add(meshConstructionData);}
		}

		// Takes the last pooled buffer. An empty pool grows by one fresh buffer, so the pool only
		// grows to the peak number of lightmaps in flight.
		RenderChunk.ChunkLightmapData chunkLightmapData = null;
		lock(ChunkLightmapSystem.mt_lightmapDataPool){
			if(ChunkLightmapSystem.mt_lightmapDataPool.Count==0){
				ChunkLightmapSystem.mt_lightmapDataPool.Add(new RenderChunk.ChunkLightmapData());
			}
			chunkLightmapData = ChunkLightmapSystem.mt_lightmapDataPool[ChunkLightmapSystem.mt_lightmapDataPool.Count-1];
			ChunkLightmapSystem.mt_lightmapDataPool.RemoveAt(ChunkLightmapSystem.mt_lightmapDataPool.Count-1);
		}
		
		chunkLightmapData.chunkId = chunkId;
		// Copies exactly lightmap.Length bytes, so the native buffer must be at least that long.
		System.Runtime.InteropServices.Marshal.Copy((IntPtr)lightmap,chunkLightmapData.lightmap,0,chunkLightmapData.lightmap.Length);
		
		lock(ChunkLightmapSystem.mt_finishedLightmapData){
			ChunkLightmapSystem.mt_finishedLightmapData.Add(chunkLightmapData);
		}
	
	}

	/// <summary>
	/// Creates the singleton and must run before any other static member. It sets the distances,
	/// checks that chunk ids round-trip, sizes the sliding window and its rings, and prefills a
	/// pool of render chunk objects. It then builds chunks from the savegame.
	/// </summary>
	public static void Init(CubeSavegame savegame,int renderDistance,int loadDistance){

		Debug.Log("renderDistance: "+renderDistance+", loadDistance: "+loadDistance);

		singleton = new ChunkManager();
		
		singleton.characterFrustumQ0 = Quaternion.Euler(0,45-90,0);
		singleton.characterFrustumQ1 = Quaternion.Euler(0,45-90-90,0);
		
		singleton.CHUNKS_RENDER_DISTANCE = renderDistance;
		singleton.CHUNKS_LOAD_DISTANCE = loadDistance;

		singleton.CHUNKS_ITEM_RENDER_DISTANCE = GlobalStateManager.getSettingsData().itemRenderDistance;

		
		// Round-trip check with a negative z. Packing (25,-13) and unpacking must give back the
		// same pair, which depends on the int/uint casts in both methods.
		int cx = 25, cz = -13;


		getChunkCoordsFromChunkIdx(calculateChunkIdx(cx,cz),out cx,out cz);
		if(cx!=25 || cz!=-13){
			Debug.LogError("calculateChunkIdx / getChunkCoordsFromIdx BROKEN!");
		}

		
		// Example: render distance 8 gives a 17 by 17 square, 289 render chunks.
		singleton.renderChunkCount = (singleton.CHUNKS_RENDER_DISTANCE*2+1)*(singleton.CHUNKS_RENDER_DISTANCE*2+1);
		singleton.dict_loadedRenderChunks = new Dictionary<ulong,RenderChunk>(singleton.renderChunkCount*5);
		singleton.list_renderChunkPool = new List<RenderChunk>();





		// Every slot starts as the sentinel that updateChunkSlidingWindow treats as holding no
		// chunk to remove.
		singleton.chunksSW_array = new ulong[singleton.renderChunkCount];
		for(int i=0;i<singleton.chunksSW_array.Length;i++){
			singleton.chunksSW_array[i] = 0x03FFFFFF03FFFFFFuL;
		}
		
		singleton.chunksSW_sideLength = singleton.CHUNKS_RENDER_DISTANCE*2+1;
		Shader.SetGlobalFloat("_chunksSW_sideLength",(float)singleton.chunksSW_sideLength);

		Shader.SetGlobalFloat("_chunksSW_centerWorldCoords_x",(float)singleton.chunksSW_centerWorldCoords.x);
		Shader.SetGlobalFloat("_chunksSW_centerWorldCoords_z",(float)singleton.chunksSW_centerWorldCoords.z);
		Shader.SetGlobalFloat("_chunksSW_localCenter_x",(float)singleton.chunksSW_localCenter.x);
		Shader.SetGlobalFloat("_chunksSW_localCenter_z",(float)singleton.chunksSW_localCenter.z);



		singleton.chunksSW_perSidePadding = singleton.CHUNKS_RENDER_DISTANCE;
		for(int i=0;i<singleton.chunkSW_ringArrayIndices.Length;i++){
			singleton.chunkSW_ringArrayIndices[i] = new int[512];
			singleton.chunkSW_ringArrayOffsets[i] = new v3i[512];
		}


		
		// Example for side 5 (padding 2): cell (4,1) is in ring max(|4-2|,|1-2|)=2 with offset
		// (2,0,-1). Ring 0 holds only the center.
		v3i swCenterLocalCoords = new v3i(singleton.chunksSW_perSidePadding,0,singleton.chunksSW_perSidePadding);
		for(int x=0;x<singleton.chunksSW_sideLength;x++){
			for(int z=0;z<singleton.chunksSW_sideLength;z++){
				int ringIdx = Mathf.Max(Mathf.Abs(x-swCenterLocalCoords.x),Mathf.Abs(z-swCenterLocalCoords.z));
				singleton.chunksSW_ringCount = Mathf.Max(singleton.chunksSW_ringCount,ringIdx);

				singleton.chunkSW_ringArrayIndices[ringIdx][singleton.chunkSW_ringArrayIndicesCount[ringIdx]] = singleton._getChunkSWIdx(x,z);
				singleton.chunkSW_ringArrayOffsets[ringIdx][singleton.chunkSW_ringArrayIndicesCount[ringIdx]] = new v3i(x-swCenterLocalCoords.x,0,z-swCenterLocalCoords.z);

				singleton.chunkSW_ringArrayIndicesCount[ringIdx]++;
				
			}
		}

		// Twice the render area, because unloaded render chunks return to the pool only in
		// finishedAsyncUnloadCallback. During a transition, the outgoing and incoming sets can
		// both be out of the pool.
		for(int i=0;i<singleton.renderChunkCount*2;i++){
			UnityEngine.Transform transform = null;
			GameObject go = GameObject.Instantiate(ResourceDB.resourceLinker.renderChunkPrefab,transform);
			RenderChunk renderChunk = go.GetComponent<RenderChunk>();
			singleton.list_renderChunkPool.Add(renderChunk);
		}






		// Savegame chunks are built only after the window, rings and pool above exist, passing the
		// save's game version to each Chunk.
		singleton.initFromSavegame(savegame);
		singleton.loadBalancingSection = GameRoot.World.Systems.Get<LoadBalancingSystem>().CreateSection("ChunkManager",()=>{
			//nothing needs to happen here
		});



	}
	
	/// <summary>
	/// Turns a native request into a DelayedVisualObjectSpawn. Type 1 uses the template's despawn
	/// prefab and keeps the template for its sound; type 2 uses the debris prefab and drops the
	/// template. Other types are logged and ignored. terrainBlockType stays null because this path
	/// only produces types 1 and 2.
	/// </summary>
	[AOT.MonoPInvokeCallback(typeof(_nativeCB_queueDelayedVisualObjectSpawn))]
	public static void nativeHandler_queueDelayedVisualObjectSpawn(int type,ulong botId,v3 position,Quaternion rotation,v3 scale,IOBool hasExplosionForce,float explosionForce,v3 explosionPos,float explosionRadius){
		BuildableObjectTemplate bot01 = ItemTemplateManager.getBuildableObjectTemplate(botId);
		BuildableObjectTemplate bot01_ifNotNull = null;
		GameObject gameObject = null;
		if(type==1){
			gameObject = bot01.worldDecor_despawnPrefab;
			bot01_ifNotNull = bot01;
		} else if(type==2){
			gameObject = bot01.debrisWithExplosionForcePrefab;
		} else {
			Debug.LogError("MISSING IMPLEMENTATION");
			return;
		}
		queueDelayedVisualObjectSpawn(new ChunkManager.DelayedVisualObjectSpawn(
			type,
			gameObject,
			position.toUnityV3(),
			rotation,
			scale.toUnityV3(),
			hasExplosionForce==IOBool.iotrue,
			explosionForce,
			explosionPos.toUnityV3(),
			explosionRadius,
			null,
			bot01_ifNotNull
		));
	}
	
	/// <summary>
	/// Routes type 0 to the low priority queue and every other type to high priority.
	/// </summary>
	public static void queueDelayedVisualObjectSpawn(DelayedVisualObjectSpawn delayedVisualObjectSpawn){
		if(delayedVisualObjectSpawn.type==0){//terrain sphere shatter
			singleton.queue_delayedVisualObjectSpawn_lowPriority.Enqueue(delayedVisualObjectSpawn);
		} else {//regular gameobject
			singleton.queue_delayedVisualObjectSpawn_highPriority.Enqueue(delayedVisualObjectSpawn);
		}
	}
	
	/// <summary>
	/// Spawns at most 12 objects per call, draining high priority before low, and returns once both
	/// are empty. Example: with 5 high and 20 low entries queued, one call spawns the 5 high and
	/// then 7 low.
	/// </summary>
	public static void spawnDelayedVisualObjects(){
		for(int i=0;i<12;i++){
			if(singleton.queue_delayedVisualObjectSpawn_highPriority.Count==0 && singleton.queue_delayedVisualObjectSpawn_lowPriority.Count==0){
				return;
			}
			DelayedVisualObjectSpawn d = singleton.queue_delayedVisualObjectSpawn_highPriority.Count>0 ? singleton.queue_delayedVisualObjectSpawn_highPriority.Dequeue() : singleton.queue_delayedVisualObjectSpawn_lowPriority.Dequeue();
			if(d.type==0){
				ShatterCube sc = GameObject.Instantiate(d.prefab,null,instantiateInWorldSpace:true).GetComponent<ShatterCube>();
				sc.transform.rotation = d.rotation;
				sc.Spawn(d.position,d.terrainBlockType,ShatterCubeSystem.getDespawnTime());
				if(d.hasExplosionForce){
					sc.addExplosionForce(d.explosion_force,d.explosionPos,d.explosion_radius);
				}
			} else if(d.type==1){
				FracturedObject f = GameObject.Instantiate(d.prefab,null,instantiateInWorldSpace:true).GetComponent<FracturedObject>();
				f.transform.position = d.position;
				f.transform.rotation = d.rotation;
				// Multiplies the prefab's own scale uniformly by scale.x.
				f.transform.localScale = f.transform.localScale * d.scale.x;
				if(d.hasExplosionForce){
					f.applyExplosionForce(d.explosionPos,d.explosion_force,d.explosion_radius);
				}
				if(d.bot01.worldDecor_audioClip_afterHarvesting!=null){
					AudioManager.playSoundEffectAtPosition(d.bot01.worldDecor_audioClip_afterHarvesting,d.position,1,15);
				}
			} else if(d.type==2){
				UnityEngine.Object.Instantiate(d.prefab,d.position,d.rotation,null);
			}
		}
	}

	
	/// <summary>
	/// Per-frame step of the mesh pipeline. In order, it takes finished mesh data, turns it into
	/// Mesh objects and queues physics bakes, then hands baked meshes to their render chunks. After
	/// that it marks queue entries ready and pushes up to two of them. At each stage, data for
	/// chunks that are no longer visible is disposed or destroyed instead of applied.
	/// </summary>
	public static void renderUpdate(){
		
		using(singleton.loadBalancingSection.Auto()){

			singleton.finishedMeshDataBeingProcessed.Clear();
			// The callback appends under this same lock. Snapshotting keeps the lock held only
			// while copying, and RemoveRange drops exactly the items copied.
			lock(singleton.finishedMeshData){
				int count = singleton.finishedMeshData.Count;
				for(int i=0;i<count;i++){
					singleton.finishedMeshDataBeingProcessed.Add(singleton.finishedMeshData[i]);
				}
				singleton.finishedMeshData.RemoveRange(0,count);
			}
			
			
			using(Markers.processFinishedMeshesAndQueuePhysicsBaking.Auto()){
				JobSystem jobSystem = GameRoot.World.Systems.Get<JobSystem>();
				UnityEngine.Rendering.MeshUpdateFlags meshUpdateFlags = UnityEngine.Rendering.MeshUpdateFlags.DontValidateIndices | UnityEngine.Rendering.MeshUpdateFlags.DontNotifyMeshUsers | UnityEngine.Rendering.MeshUpdateFlags.DontRecalculateBounds;
				// Held across the loop, so every enqueue finishes before a bake job can dequeue
				// under the same lock.
				lock(singleton.meshesQueuedForPhysicsBake){
					foreach(RenderChunk.MeshConstructionData meshConstructionData in singleton.finishedMeshDataBeingProcessed){
						// A chunk that unloaded after its job was pushed has its writable data
						// disposed here instead of applied.
						if(isChunkVisible(meshConstructionData.chunkId)){
							meshConstructionData.meshes = new Mesh[meshConstructionData.meshDataArray.Length];
							meshConstructionData.meshes[0] = new Mesh();//static collision mesh
							meshConstructionData.meshes[1] = new Mesh();//dynamic render mesh
							meshConstructionData.meshes[2] = new Mesh();//dynamic render mesh LOD1
							meshConstructionData.meshes[3] = new Mesh();//dynamic render shadow LOD1
							meshConstructionData.meshes[4] = new Mesh();//trim mesh
							// Applying consumes the writable data, so it is not disposed again.
							// Physics.BakeMesh takes the collision mesh's instance id.
							UnityEngine.Mesh.ApplyAndDisposeWritableMeshData(meshConstructionData.meshDataArray,meshConstructionData.meshes,meshUpdateFlags);
							meshConstructionData.collisionMeshId = meshConstructionData.meshes[0].GetInstanceID();
							
							for(int i=0;i<meshConstructionData.meshes.Length;i++){
								if(meshConstructionData.meshes[i]==null){
									Debug.LogError($"Mesh {i} is null.");
								}
							}
							
							singleton.meshesQueuedForPhysicsBake.Enqueue(meshConstructionData);
							singleton.pendingMeshesQueuedforPhysicsBakeCount++;
							// One job per enqueued item, at the highest priority. The job receives
							// no data; it dequeues the next queued mesh itself.
							jobSystem.QueueJob(JobSystem.JobType.PHYSICS_BAKE,int.MaxValue,bakePhysicsMesh);
						} else {
							meshConstructionData.meshDataArray.Dispose();
						}
					}
				}
			}
			

			singleton.meshesfinishedBakingPhysicsBeingProcessed.Clear();
			lock(singleton.meshesfinishedBakingPhysics){
				// Subtracting the collected count leaves pendingMeshesQueuedforPhysicsBakeCount
				// equal to the bakes not yet collected.
				singleton.pendingMeshesQueuedforPhysicsBakeCount -= singleton.meshesfinishedBakingPhysics.Count;
				singleton.meshesfinishedBakingPhysicsBeingProcessed.AddRange(singleton.meshesfinishedBakingPhysics);
				singleton.meshesfinishedBakingPhysics.Clear();
			}
			foreach(RenderChunk.MeshConstructionData meshConstructionData in singleton.meshesfinishedBakingPhysicsBeingProcessed){

				// Visibility is checked again because the chunk may have unloaded during baking;
				// in that case all five meshes are destroyed.
				if(isChunkVisible(meshConstructionData.chunkId)){
					RenderChunk renderChunk = tryGetRenderChunk(meshConstructionData.chunkId);
					renderChunk.refreshMesh(meshConstructionData);
				} else {
					foreach(Mesh m in meshConstructionData.meshes){
						GameObject.Destroy(m);
					}
				}
			}


			using(Markers.checkIfChunksAreReadyToBeMeshed.Auto()){
				for(int i=0;i<singleton.chunkMeshGenerationQueue.Count;i++){
					ChunkMeshGenerationQueueEntry e = singleton.chunkMeshGenerationQueue[i];
					// Native is asked once per frame about each entry that is not yet ready. Once
					// an entry is ready, its priority is fixed.
					if(e.areChunksReadyToBeMeshed==false && chunks_canPushMeshGenerationJob(e.cidx)==IOBool.iotrue){
						int jobSubPriority = 0;
						ChunkManager.getChunkCoordsFromChunkIdx(e.cidx,out int cx,out int cz);
						v3i chunkLocation = new v3i(cx*32,0,cz*32);
						v3i distanceToCenter = new v3i(singleton.chunksSW_centerWorldCoords.x*32,0,singleton.chunksSW_centerWorldCoords.z*32) - chunkLocation;
						// Priority falls linearly with world distance from the window center and
						// reaches 0 at 1024 units; full meshes get +200. Example: a chunk 3 chunks
						// off on x is 96 units away, giving (1-96/1024)*1000 = 906, or 1106 for a
						// full mesh.
						jobSubPriority = (int)((1.0f-Mathf.Clamp01((float)distanceToCenter.magnitude/(32.0f*32.0f)))*1000.0f);
						if(e.lightOnly==false){
							jobSubPriority += 200;
						}
						e.jobSubPriority = jobSubPriority;
						e.areChunksReadyToBeMeshed = true;
						singleton.chunkMeshGenerationQueue[i] = e;
					}
				}
			}
			


			using(Markers.updateChunkMeshGenerationQueue.Auto()){
				if(singleton.chunkMeshGenerationQueue.Count>0){
					// Ascending sort. Entries that are not ready get -9999, so they collect at the
					// front, and the ready entries with the highest priority end up at the end.
					singleton.chunkMeshGenerationQueue.Sort((x,y)=>{
						int jobSubPriorityX = x.areChunksReadyToBeMeshed ? x.jobSubPriority : -9999;
						int jobSubPriorityY = y.areChunksReadyToBeMeshed ? y.jobSubPriority : -9999;
						return jobSubPriorityX-jobSubPriorityY;
					});

					// Walks back from the end, pushing ready entries until two are pushed or it
					// meets an entry that is not ready. The pushed entries form the tail, so
					// RemoveRange drops exactly them.
					int maxChunksToPushForMeshing = 2;
					int counterToRemove = 0;
					for(int i=singleton.chunkMeshGenerationQueue.Count-1;i>=0;i--){
						ChunkMeshGenerationQueueEntry e = singleton.chunkMeshGenerationQueue[i];
						if(e.areChunksReadyToBeMeshed){
							using(Markers.pushChunkForMeshGeneration.Auto()){
								pushChunkForMeshGeneration(e.cidx,e.jobSubPriority,e.lightOnly ? IOBool.iotrue : IOBool.iofalse);
							}
							counterToRemove++;
							if(counterToRemove>=maxChunksToPushForMeshing){
								break;
							}
						} else {
							break;
						}
					}
					singleton.chunkMeshGenerationQueue.RemoveRange(singleton.chunkMeshGenerationQueue.Count-counterToRemove,counterToRemove);
				}
			}

		}
	}



	/// <summary>
	/// Keeps one entry per chunk id. A repeat request can upgrade a light-only entry to a full mesh
	/// but never downgrades one; a queued full request stays full when a light-only request
	/// arrives. Readiness and priority are left unchanged. FindIndex makes each call linear in the
	/// queue length.
	/// </summary>
	private static void addChunkToMeshGenerationQueue(ulong cidx,bool lightOnly){
		int offsetIdx = singleton.chunkMeshGenerationQueue.FindIndex(x=>x.cidx==cidx);
		if(offsetIdx>=0){
			ChunkMeshGenerationQueueEntry e = singleton.chunkMeshGenerationQueue[offsetIdx];
			if(e.lightOnly!=lightOnly && lightOnly==false){
				e.lightOnly = lightOnly;
				singleton.chunkMeshGenerationQueue[offsetIdx] = e;
			}
		} else {
			singleton.chunkMeshGenerationQueue.Add(new ChunkMeshGenerationQueueEntry(){
				cidx = cidx,
				lightOnly = lightOnly,
				jobSubPriority = 0,
				areChunksReadyToBeMeshed = false
			});
		}
	}

	
	/// <summary>
	/// Job body. It ignores its argument, takes the next queued mesh, bakes its collision mesh as
	/// non-convex, and adds it to the finished list under that list's lock.
	/// </summary>
	static void bakePhysicsMesh(object data){
		RenderChunk.MeshConstructionData meshConstructionData = null;
		lock(singleton.meshesQueuedForPhysicsBake){
			meshConstructionData = singleton.meshesQueuedForPhysicsBake.Dequeue();
		} 
		UnityEngine.Physics.BakeMesh(meshConstructionData.collisionMeshId,false);
		lock(singleton.meshesfinishedBakingPhysics){
			singleton.meshesfinishedBakingPhysics.Add(meshConstructionData);
		}
	}
	
	/// <summary>
	/// True when no bake is waiting to be collected and native reports no mesh jobs in flight.
	/// Entries still waiting in chunkMeshGenerationQueue are not counted.
	/// </summary>
	public static bool isDoneLoadingChunksOnGameStartup(){
		return singleton.pendingMeshesQueuedforPhysicsBakeCount==0 && ChunkManager.chunks_getMeshGenerationJobsInFlight()==0;
	}

	/// <summary>
	/// Requests generation around every character, then around the world-gen test camera if that
	/// system is enabled, then lets BuildingManager run its own check.
	/// </summary>
	public static void hostOnly_checkNewChunkCreations(){
		foreach(Character c in CharacterManager.getCharactersInWorld()){
			ChunkManager.generateNewChunksBasedOnPosition(c.position,_getChunkLoadDistance());
		}

		WorldGenTestSystem worldGenTestSystem = GameRoot.World.Systems.Get<WorldGenTestSystem>();
		if(worldGenTestSystem.getIsEnabled() && worldGenTestSystem.tryGetCameraPosition(out Vector3 camPos)){
			ChunkManager.generateNewChunksBasedOnPosition(camPos,_getChunkLoadDistance());
		}

		BuildingManager.buildingManager_hostOnly_checkNewChunkCreations();
	
	}

	/// <summary>
	/// Native may request generation around a point. On a multiplayer client this logs a warning
	/// and does nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(_nativeHandler_queueChunkGeneration))]
	public static void nativeHandler_queueChunkGeneration(v3 pos,int generationRange){
		if(GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode){
			Debug.LogWarning("nativeHandler_queueChunkGeneration: mp/client called this method!");
			return;
		}
		ChunkManager.generateNewChunksBasedOnPosition(pos.toUnityV3(),generationRange);
	}

	/// <summary>
	/// Creates every chunk in the CHUNKS_LOAD_DISTANCE square around pos immediately, by processing
	/// each event directly instead of adding it as a lockstep event. It does not check dict_chunks
	/// or the session sets.
	/// </summary>
	public static void generateNewChunksForGameStart(Vector3 pos){
		ChunkManager.convertWorldFloatCoordsToIntCoords(pos,out Vector3Int worldCoords);
		ChunkManager.getChunkCoordsFromWorldCoords(worldCoords.x,worldCoords.z,out int cx,out int cz);
			
		for(int x=cx-singleton.CHUNKS_LOAD_DISTANCE;x<=cx+singleton.CHUNKS_LOAD_DISTANCE;x++){
			for(int z=cz-singleton.CHUNKS_LOAD_DISTANCE;z<=cz+singleton.CHUNKS_LOAD_DISTANCE;z++){
				ulong c = ChunkManager.calculateChunkIdx(x,z);
				CreateChunkAsyncEvent cce = new CreateChunkAsyncEvent(c);
				cce.processEvent();
			}
		}
	}
	
	/// <summary>
	/// Queues a lockstep CreateChunkAsyncEvent for each chunk in the (2*loadDistance+1) square
	/// around pos that does not exist yet. The visited set lets each center chunk trigger this once
	/// per session. The pushed set stops overlapping squares from queuing a chunk twice. Example:
	/// loadDistance 2 checks 25 chunk ids.
	/// </summary>
	public static void generateNewChunksBasedOnPosition(Vector3 pos,int loadDistance){
		
		ChunkManager.convertWorldFloatCoordsToIntCoords(pos,out Vector3Int worldCoords);
		ChunkManager.getChunkCoordsFromWorldCoords(worldCoords.x,worldCoords.z,out int cx,out int cz);

		
		ulong centerChunkIdx = calculateChunkIdx(cx,cz);
		if(!singleton.hs_sessionOnly_chunkIdsAlreadyVisited.Add(centerChunkIdx)){return;}
			
		for(int x=cx-loadDistance;x<=cx+loadDistance;x++){
			for(int z=cz-loadDistance;z<=cz+loadDistance;z++){
				ulong c = ChunkManager.calculateChunkIdx(x,z);
				if(!singleton.dict_chunks.ContainsKey(c) && singleton.hs_sessionOnly_chunkIdsPushedForGeneration.Add(c)){
					GameRoot.addLockstepEvent(new CreateChunkAsyncEvent(c));
				}
			}
		}
	}
	/// <summary>
	/// Recenters the sliding window on chunk (cx,cz). A one-step move along a single axis is
	/// handled incrementally; any other move, including a diagonal step, rebuilds every slot.
	/// Removed and added ids then go to native and are raised as OnSlidingWindowChanged.
	/// </summary>
	private void updateChunkSlidingWindow(int cx,int cz){
		int dx = cx-chunksSW_centerWorldCoords.x;
		int dz = cz-chunksSW_centerWorldCoords.z;
		if(dx==0 && dz==0){return;}
		chunkSW_chunksAdded.Clear();
		chunkSW_chunksRemoved.Clear();
		// Rebuild path. Every slot is recomputed, and only slots whose id actually changed produce
		// removed or added entries.
		if(Mathf.Abs(dx)+Mathf.Abs(dz)>1){
			chunksSW_centerWorldCoords = new v3i(cx,0,cz);
			chunkToSlidingWindowIdx.Clear();
			

			// The result is wrapped into the range 0 to side-1, even when the center world
			// coordinate plus padding is negative.
			chunksSW_localCenter = new v3i(((chunksSW_centerWorldCoords.x+singleton.chunksSW_perSidePadding)%singleton.chunksSW_sideLength+singleton.chunksSW_sideLength)%singleton.chunksSW_sideLength,0,((chunksSW_centerWorldCoords.z+singleton.chunksSW_perSidePadding)%singleton.chunksSW_sideLength+singleton.chunksSW_sideLength)%singleton.chunksSW_sideLength);

			for(int localZ=0;localZ<chunksSW_sideLength;localZ++){
				for(int localX=0;localX<chunksSW_sideLength;localX++){
					ulong newChunkIdx = _getChunkIdxSWForLocalCoords(localX,localZ);
					int newChunkIdx_localIdx = _getChunkSWIdx(localX,localZ);
					chunkToSlidingWindowIdx[newChunkIdx] = newChunkIdx_localIdx;
					ulong oldChunkIdx = chunksSW_array[newChunkIdx_localIdx];
					if(oldChunkIdx==newChunkIdx){
						continue;
					}
					// The sentinel marks a slot that never held a chunk, so there is nothing to
					// remove.
					if(oldChunkIdx!=0x03FFFFFF03FFFFFFuL){
						chunkSW_chunksRemoved.Add(oldChunkIdx);
					}
					chunksSW_array[newChunkIdx_localIdx] = newChunkIdx;
					chunkSW_chunksAdded.Add(newChunkIdx);
				}
			}
		} else {
			// Single-step path: advance the local center, then overwrite the column on the leading
			// edge. Example with side 5 and padding 2: center x 7 at local slot 4 moves +1 to
			// local 0, loopStartX becomes 2, and slot 2 now holds world x 10, the new center plus
			// padding.
			while(dx!=0){
				int sx = (int)Mathf.Sign(dx);
				
				chunksSW_localCenter.x+=sx;
				chunksSW_localCenter.x = (chunksSW_localCenter.x+chunksSW_sideLength)%chunksSW_sideLength;

				chunksSW_centerWorldCoords.x+=sx;

				int loopStartX = chunksSW_localCenter.x+chunksSW_perSidePadding*Math.Sign(sx);
				if(loopStartX>=chunksSW_sideLength){loopStartX = loopStartX%chunksSW_sideLength;}
				if(loopStartX<0){loopStartX+=chunksSW_sideLength;}

				for(int z=0;z<chunksSW_sideLength;z++){
					// Runs once because |sx| is 1; fakex keeps the slot in range.
					for(int x=loopStartX;x<loopStartX+Mathf.Abs(sx);x++){
						int fakex = x%chunksSW_sideLength;
						ulong addChunkIdx = _getChunkIdxSWForLocalCoords(fakex,z);
						int addChunkIdxSWIdx = _getChunkSWIdx(fakex,z);
						// The slot's previous id is the chunk leaving on the trailing edge.
						ulong removeChunkIdx = chunksSW_array[addChunkIdxSWIdx];
						if(removeChunkIdx!=0x03FFFFFF03FFFFFFuL){
							chunkSW_chunksRemoved.Add(removeChunkIdx);
							chunkToSlidingWindowIdx.Remove(removeChunkIdx);
						}
						chunksSW_array[addChunkIdxSWIdx] = addChunkIdx;
						chunkSW_chunksAdded.Add(addChunkIdx);
						chunkToSlidingWindowIdx[addChunkIdx] = addChunkIdxSWIdx;
					}
				}
				dx-=sx;
			}
			// Same as the x step, but replaces a whole row along x.
			while(dz!=0){
				int sz = (int)Mathf.Sign(dz);
				
				chunksSW_localCenter.z+=sz;
				chunksSW_localCenter.z = (chunksSW_localCenter.z+chunksSW_sideLength)%chunksSW_sideLength;

				chunksSW_centerWorldCoords.z+=sz;

				int loopStartZ = chunksSW_localCenter.z+chunksSW_perSidePadding*Math.Sign(sz);
				if(loopStartZ>=chunksSW_sideLength){loopStartZ = loopStartZ%chunksSW_sideLength;}
				if(loopStartZ<0){loopStartZ+=chunksSW_sideLength;}
				for(int x=0;x<chunksSW_sideLength;x++){
					for(int z=loopStartZ;z<loopStartZ+Math.Abs(sz);z++){
						int fakez = z%chunksSW_sideLength;
						ulong addChunkIdx = _getChunkIdxSWForLocalCoords(x,fakez);
						int addChunkIdxSWIdx = _getChunkSWIdx(x,fakez);
						ulong removeChunkIdx = chunksSW_array[addChunkIdxSWIdx];
						if(removeChunkIdx!=0x03FFFFFF03FFFFFFuL){
							chunkSW_chunksRemoved.Add(removeChunkIdx);
							chunkToSlidingWindowIdx.Remove(removeChunkIdx);
						}
						chunksSW_array[addChunkIdxSWIdx] = addChunkIdx;
						chunkSW_chunksAdded.Add(addChunkIdx);
						chunkToSlidingWindowIdx[addChunkIdx] = addChunkIdxSWIdx;
					}	
				}
				dz-=sz;
			}
		}

		// Publishes the center and local center as global shader values after every change.
		Shader.SetGlobalInt("_chunksSW_centerWorldCoords_x",singleton.chunksSW_centerWorldCoords.x);
		Shader.SetGlobalInt("_chunksSW_centerWorldCoords_z",singleton.chunksSW_centerWorldCoords.z);
		Shader.SetGlobalInt("_chunksSW_localCenter_x",singleton.chunksSW_localCenter.x);
		Shader.SetGlobalInt("_chunksSW_localCenter_z",singleton.chunksSW_localCenter.z);

		// Native gets removals before additions.
		foreach(ulong removedIdx in chunkSW_chunksRemoved){
			chunkManager_removeVisibleChunk(removedIdx);
		} 
		foreach(ulong addedIdx in chunkSW_chunksAdded){
			chunkManager_addVisibleChunk(addedIdx);
		} 
		GameRoot.World.Events.Trigger<OnSlidingWindowChanged>(new OnSlidingWindowChanged(){chunksAdded = chunkSW_chunksAdded,chunksRemoved = chunkSW_chunksRemoved},false);
	}
	/// <summary>
	/// Returns the live dictionary, not a copy, and it changes on the next window update.
	/// </summary>
	public static Dictionary<ulong,int> getSlidingWindow(){
		return singleton.chunkToSlidingWindowIdx;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int _getChunkSWIdx(int localX,int localZ){
		return localX+localZ*chunksSW_sideLength;
	}
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int _getChunkSWIdx(int localX,int localZ,int sideLength){
		return localX+localZ*sideLength;
	}


	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int _getChunkSWSideLength(){
		return singleton.chunksSW_sideLength;
	}
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int _negativeModulo(int i,int m) => (i+m*1024) % m;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private ulong _getChunkIdxSWForLocalCoords(int localX,int localZ){
		int mod = _negativeModulo(chunksSW_centerWorldCoords.x,chunksSW_sideLength);
		int dx = (localX+chunksSW_sideLength-mod) % chunksSW_sideLength;
		int visualX = chunksSW_centerWorldCoords.x+(dx-chunksSW_perSidePadding);
		
		mod = _negativeModulo(chunksSW_centerWorldCoords.z,chunksSW_sideLength);
		int dz = (localZ+chunksSW_sideLength-mod) % chunksSW_sideLength;
		int visualZ = chunksSW_centerWorldCoords.z+(dz-chunksSW_perSidePadding);
		
		return calculateChunkIdx(visualX,visualZ);
	}
	/// <summary>
	/// Takes the viewer position. The sliding window and the native callback update on every call.
	/// The render set changes only when no transition is pending and either the chunk changed or
	/// isGameLoad is set. Because lastRenderChunkCenterCoordinates is not updated while changes are
	/// skipped, a move made during a transition is applied on the first call after it ends.
	/// </summary>
	public static void updateRenderChunksBasedOnPosition(Vector3 pos,bool isGameLoad=false){
		using(Markers.updateRenderChunksBasedOnCharacterPosition.Auto()){
			ChunkManager.convertWorldFloatCoordsToIntCoords(pos,out Vector3Int worldCoords);
			ChunkManager.getChunkCoordsFromWorldCoords(worldCoords.x,worldCoords.z,out int cx,out int cz);
			
			singleton.updateChunkSlidingWindow(cx,cz);
			chunkManager_slidingWindowUpdateCallback(ChunkManager.calculateChunkIdx(singleton.chunksSW_centerWorldCoords.x,singleton.chunksSW_centerWorldCoords.z));

			if(singleton.renderChunkTransitionActive){return;}

			if(singleton.lastRenderChunkCenterCoordinates.x!=cx || singleton.lastRenderChunkCenterCoordinates.z!=cz || isGameLoad){
				singleton.updateRenderChunks(cx,cz,isGameLoad);
				singleton.lastRenderChunkCenterCoordinates = new Vector3Int(cx,0,cz);
			}
		}
	}
	
	/// <summary>
	/// Builds the visible set from chunks in the render square whose centers lie within view
	/// distance plus 32 units. It then starts an async unload for assigned render chunks outside
	/// that set and an async init for new chunks, using objects from the pool. Example: render
	/// distance 8 gives radius 288; the corner chunk at offset (256,256) is dropped, while the edge
	/// chunk at (256,0) is kept.
	/// </summary>
	private void updateRenderChunks(int characterChunkX,int characterChunkZ,bool isGameLoad=false){
		renderChunkTransitionActive = true;
		visibleChunkIndices.Clear();

		int maxViewDistanceInMeters = ChunkManager.getMaxViewDistanceInMeters()+32;
		int loadRadiusSqr = maxViewDistanceInMeters*maxViewDistanceInMeters;
		Vector3 charPos = new Vector3(characterChunkX*32+16,0,characterChunkZ*32+16);
		
		for(int x=characterChunkX-singleton.CHUNKS_RENDER_DISTANCE;x<=characterChunkX+singleton.CHUNKS_RENDER_DISTANCE;x++){
			for(int z=characterChunkZ-singleton.CHUNKS_RENDER_DISTANCE;z<=characterChunkZ+singleton.CHUNKS_RENDER_DISTANCE;z++){
				Vector3 chunkPos = new Vector3(x*32+16,0,z*32+16);
				Vector3 d = chunkPos-charPos;
				if(d.sqrMagnitude>loadRadiusSqr){continue;}
				ulong c = ChunkManager.calculateChunkIdx(x,z);
				visibleChunkIndices.Add(c);
			}
		}
		
		_list_chunkIdxToLoad.Clear();
		foreach(ulong chunkIdx in visibleChunkIndices){
			if(!singleton.dict_loadedRenderChunks.ContainsKey(chunkIdx)){
				_list_chunkIdxToLoad.Add(chunkIdx);
			}
		}
		
		_list_chunksToUnload.Clear();
		foreach(KeyValuePair<ulong,RenderChunk> kv in singleton.dict_loadedRenderChunks){
			if(!visibleChunkIndices.Contains(kv.Key)){
				_list_chunksToUnload.Add(kv.Value);
			}
		}
		
		foreach(RenderChunk renderChunk in _list_chunksToUnload){
			// Removed from the map before the unload completes, so isChunkVisible turns false at
			// once and the pipeline drops any meshes that arrive late.
			singleton.dict_loadedRenderChunks.Remove(renderChunk.chunkId);
			singleton.transitionCounter++;
			renderChunk.triggerUnload();
		}
		
		foreach(ulong chunkIdx in _list_chunkIdxToLoad){
			
			// With an empty pool, that chunk stays without a render chunk until a later update.
			if(singleton.list_renderChunkPool.Count==0){
				Debug.LogError("[WARNING] Render chunk pool empty.");
			} else {
				RenderChunk rc = singleton.list_renderChunkPool[0];
				singleton.list_renderChunkPool.RemoveAt(0);
				
				singleton.transitionCounter++;
				rc.triggerInit(chunkIdx,isGameLoad);
				singleton.dict_loadedRenderChunks.Add(rc.chunkId,rc);
			}
		}
		
		// On game load the flag stays set here and is cleared only by the async callbacks.
		if(singleton.transitionCounter==0 && !isGameLoad){
			singleton.renderChunkTransitionActive = false;
		}
		
	}

	#endregion
	
	#region async loading
	
	/// <summary>
	/// Called when a render chunk's async init finishes; the last outstanding operation clears the
	/// transition flag.
	/// </summary>
	public static void finishedAsyncInitCallback(RenderChunk renderChunk){
		singleton.transitionCounter--;
		if(singleton.transitionCounter==0){
			singleton.renderChunkTransitionActive = false;
		}
	}
	
	/// <summary>
	/// Same counting as the init callback, and it also returns the object to the pool.
	/// </summary>
	public static void finishedAsyncUnloadCallback(RenderChunk renderChunk){
		singleton.list_renderChunkPool.Add(renderChunk);
		singleton.transitionCounter--;
		if(singleton.transitionCounter==0){
			singleton.renderChunkTransitionActive = false;
		}
	}
	
	#endregion
	
	#region queries
	
	public static bool isRenderChunkTransitionActive(){
		return singleton.renderChunkTransitionActive;
	}
	


	
	/// <summary>
	/// Returns the live array, not a copy.
	/// </summary>
	public static ulong[] getChunkSWArray(){
		return singleton.chunksSW_array;
	}
	
	public static v3i getChunkSW_LocalCenterCoords(){
		return singleton.chunksSW_localCenter;
	}
	
	/// <summary>
	/// The array has 512 slots, but only the first idxCount belong to the ring.
	/// </summary>
	public static v3i[] getChunkRingOffsetArray(int ringIdx,out int idxCount){
		idxCount = singleton.chunkSW_ringArrayIndicesCount[ringIdx];
		return singleton.chunkSW_ringArrayOffsets[ringIdx];
	}
	#endregion
	
	#region quick references to chunks and chunk data
	
	/// <summary>
	/// Only records ids; nothing happens until refreshDirtyChunks. Either flag can be set without
	/// the other.
	/// </summary>
	public static void flagChunkVisualsAsDirty(ulong chunkId,bool refreshMesh = true,bool refreshLighting = true){
		if(refreshMesh){
			singleton.chunksWithDirtyMeshes.Add(chunkId);
		}
		if(refreshLighting){
			singleton.chunksWithDirtyLighting.Add(chunkId);
		}
	}
	/// <summary>
	/// Scratch sets for refreshDirtyChunks, cleared at its end.
	/// </summary>
	HashSet<ulong> hs_dirtyChunks_chunksWithLightRefreshPushed = new HashSet<ulong>();
	HashSet<ulong> hs_dirtyChunks_chunksWithSurroundingsInfluence = new HashSet<ulong>();
	/// <summary>
	/// Turns dirty flags into mesh queue entries. A full remesh drops the chunk from the lighting
	/// set, since the callback copies a lightmap for full jobs too. Each dirty chunk then queues a
	/// light-only refresh once for each of its eight visible neighbours. A neighbour already queued
	/// for a full mesh stays full, because addChunkToMeshGenerationQueue never downgrades. Chunks
	/// that are not visible are not queued but still affect their neighbours.
	/// </summary>
	public static void refreshDirtyChunks(){
		foreach(ulong chunkId in singleton.chunksWithDirtyMeshes){
			if(isChunkVisible(chunkId)){
				addChunkToMeshGenerationQueue(chunkId,lightOnly:false);
			}
			singleton.hs_dirtyChunks_chunksWithSurroundingsInfluence.Add(chunkId);
			singleton.chunksWithDirtyLighting.Remove(chunkId);
		}
		singleton.chunksWithDirtyMeshes.Clear();
		foreach(ulong chunkId in singleton.chunksWithDirtyLighting){
			if(isChunkVisible(chunkId)){
				addChunkToMeshGenerationQueue(chunkId,lightOnly:true);
			}
			singleton.hs_dirtyChunks_chunksWithSurroundingsInfluence.Add(chunkId);
			singleton.hs_dirtyChunks_chunksWithLightRefreshPushed.Add(chunkId);
		}
		singleton.chunksWithDirtyLighting.Clear();
		foreach(ulong chunkId in singleton.hs_dirtyChunks_chunksWithSurroundingsInfluence){
			ChunkManager.getChunkCoordsFromChunkIdx(chunkId,out int cx,out int cz);
			for(int ix=-1;ix<=1;ix++)for(int iz=-1;iz<=1;iz++){
				if(ix==0 && iz==0){continue;}
				ulong otherChunkId = ChunkManager.calculateChunkIdx(cx+ix,cz+iz);
				if(isChunkVisible(otherChunkId) && singleton.hs_dirtyChunks_chunksWithLightRefreshPushed.Contains(otherChunkId)==false){
					addChunkToMeshGenerationQueue(otherChunkId,lightOnly:true);
					singleton.hs_dirtyChunks_chunksWithLightRefreshPushed.Add(otherChunkId);
				}
			}
		}
		singleton.hs_dirtyChunks_chunksWithSurroundingsInfluence.Clear();
		singleton.hs_dirtyChunks_chunksWithLightRefreshPushed.Clear();
	}
	
	/// <summary>
	/// Dictionary.Add throws if the chunk id is already registered.
	/// </summary>
	public static void registerNewChunk(Chunk chunk){
		singleton.dict_chunks.Add(chunk.chunkId,chunk);
	}

	public static Chunk getChunkByIdx(ulong chunkIdx){
		Chunk c;
		if(singleton.dict_chunks.TryGetValue(chunkIdx,out c)){
			return c;
		}
		return null;//keep in mind that not all chunk indexes are valid
	}
	
	public static bool tryGetChunkSlidingWindowIdx(ulong chunkId,out int slidingWindowIdx){
		return singleton.chunkToSlidingWindowIdx.TryGetValue(chunkId,out slidingWindowIdx);
	}

	public static Chunk getChunkByWorldCoords(int worldX,int worldZ){
		ChunkManager.getChunkCoordsFromWorldCoords(worldX,worldZ,out int chunkX,out int chunkZ);
		return getChunkByIdx(ChunkManager.calculateChunkIdx(chunkX,chunkZ));
	}
	
	/// <summary>
	/// Visible means a render chunk is assigned, including one still initializing. A chunk that
	/// exists but has no render chunk returns false.
	/// </summary>
	public static bool isChunkVisible(ulong chunkIdx){
		return singleton.dict_loadedRenderChunks.ContainsKey(chunkIdx);
	}
	
	public static RenderChunk tryGetRenderChunk(ulong chunkIdx){
		RenderChunk rc;
		if(singleton.dict_loadedRenderChunks.TryGetValue(chunkIdx,out rc)){
			return rc;
		}
		return null;//chunk isn't loaded
	}

	public static byte getTerrainDataForWorldCoord(Vector3Int worldPos,out Chunk c,out uint blockIdx){
		return getTerrainDataForWorldCoord(worldPos.x,worldPos.y,worldPos.z,out c,out blockIdx);
	}
	
	/// <summary>
	/// Local block coordinates are world coordinates minus the chunk origin. The chunk is used
	/// without a null check, so callers must pass coordinates of a registered chunk.
	/// </summary>
	public static byte getTerrainDataForWorldCoord(int worldX,int worldY,int worldZ,out Chunk c,out uint blockIdx){
		c = getChunkByWorldCoords(worldX,worldZ);
		blockIdx = Chunk.getTerrainArrayIdx((uint)(worldX-c.chunkX*32),(uint)worldY,(uint)(worldZ-c.chunkZ*32));
		return c.getTerrainArrayData(blockIdx);
	}
	
	#endregion
	

	#region X / Z coord system
	
	/// <summary>
	/// (int) truncates toward zero, so one is subtracted for negative inputs; -0.5 becomes 0 and
	/// then -1, the block at -1.
	/// </summary>
	public static void convertWorldFloatCoordsToIntCoords(Vector3 pos,out Vector3Int coords){
		coords = new Vector3Int();
		coords.x = (int)pos.x;
		coords.y = (int)pos.y;
		coords.z = (int)pos.z;
		
		coords.x -= (pos.x<0) ? 1 : 0;
		coords.y -= (pos.y<0) ? 1 : 0;
		coords.z -= (pos.z<0) ? 1 : 0;
	}
	
	/// <summary>
	/// Arithmetic shift by 5 divides by 32 rounding down: world x 31 is chunk 0, 32 is chunk 1, and
	/// -1 is chunk -1.
	/// </summary>
	public static void getChunkCoordsFromWorldCoords(int worldX,int worldZ,out int chunkX,out int chunkZ){
		
		chunkX = worldX>>5;
		chunkZ = worldZ>>5;
	}

	/// <summary>
	/// Example: wx -1 gives cx -1 and tx 31. ty is wy unchanged, so wy must be non-negative for the
	/// uint cast.
	/// </summary>
	public static void getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(int wx,int wy,int wz,out int cx,out int cz,out uint tx,out uint ty,out uint tz){
		getChunkCoordsFromWorldCoords(wx,wz,out cx,out cz);
		tx = (uint)(wx-cx*32);
		tz = (uint)(wz-cz*32);
		ty = (uint)wy;
	}
	
	public static void getChunkIdxAndTerrainArrayIdxFromWorldCoords(int wx,int wy,int wz,out ulong cidx,out uint tidx){
		getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(wx,wy,wz,out int cx,out int cz,out uint tx,out uint ty,out uint tz);
		cidx = calculateChunkIdx(cx,cz);
		tidx = Chunk.getTerrainArrayIdx(tx,ty,tz);
	}
	#endregion
		
	#region idx
	
	
	
	/// <summary>
	/// Packs z into the high 32 bits and x into the low 32 bits, each as its two's-complement bits,
	/// so (25,-13) keeps 25 below and the bits of -13 above. getChunkCoordsFromChunkIdx reverses
	/// this by casting each half back to int.
	/// </summary>
	public static ulong calculateChunkIdx(int chunkX,int chunkZ){
		return (0uL | (uint)chunkZ) << 32 | (uint)chunkX;
	}
	
	public static void getChunkCoordsFromChunkIdx(ulong chunkIdx,out int chunkX,out int chunkZ){
		
		chunkX = (int)(chunkIdx&0xFFFFFFFF);
		chunkZ = (int)((chunkIdx>>32)&0xFFFFFFFF);
	}
	
	/// <summary>
	/// Chunk origin times 32 plus the local coordinates decoded by Chunk.getTerrainArrayCoords.
	/// </summary>
	public static v3i getWorldCoordsFromTerrainBlockIdx(int chunkX,int chunkZ,uint terrainBlockIdx){
		uint tx,ty,tz;
		Chunk.getTerrainArrayCoords(terrainBlockIdx,out tx,out ty,out tz);
		return new v3i(
			chunkX*32+(int)tx,
			(int)ty,
			chunkZ*32+(int)tz
		);
	}
	
	#endregion

	#region
	
	public static int getAmountOfExistingChunks(){
		return singleton.dict_chunks.Count;
	}
	
	/// <summary>
	/// Applies only to render chunks currently assigned; pooled ones keep their previous settings.
	/// </summary>
	public static void SetRenderChunkRenderingEnabled(bool isEnabled,bool isShadowRenderingEnabled,bool isTrimMeshRenderingEnabled,Material material){
		foreach(KeyValuePair<ulong,RenderChunk> kv in singleton.dict_loadedRenderChunks){
			RenderChunk rc = kv.Value;
			rc.meshRenderer.enabled = isEnabled;
			rc.meshRenderer.sharedMaterial = material;

			rc.shadowMeshRenderer.enabled = isShadowRenderingEnabled;

			rc.trimMeshRenderer.enabled = isTrimMeshRenderingEnabled;
		}
	}
	#endregion

	#region
	/// <summary>
	/// Runs only for saves flagged as needing it, and not on first start. It picks each chunk with
	/// no ore patches and no reservoirs, and no buildings in it or its eight registered neighbours.
	/// For each, native adds patches using the chunk's decompressed liquid arrays and one seeded
	/// generator shared across chunks. The applied flag is then copied to the singleton.
	/// </summary>
	public static void fixMissingOrePatches(CubeSavegame saveGame){
		if(!saveGame.isFirstGameStart && saveGame.doesSaveRequireOrePatchFixup){
			Debug.Log("Applying missing ore patch fixup.");
			DeterministicRandom rng = new DeterministicRandom(GameRoot.getMapSeed());
			foreach(KeyValuePair<ulong,Chunk> kv in singleton.dict_chunks){
				ulong chunkId = kv.Key;
				Chunk chunk = kv.Value;
				if(chunks_getOrePatchCount(chunkId)<=0 && chunks_getReservoirCount(chunkId)<=0){
					ChunkManager.getChunkCoordsFromChunkIdx(chunkId,out int cx,out int cz);
					bool hasBuildingsInNineGrid = false;
					// The loop conditions end both loops once a building is found; the break only
					// leaves the inner loop.
					for(int ix=-1;ix<=1 && !hasBuildingsInNineGrid;ix++)for(int iz=-1;iz<=1 && !hasBuildingsInNineGrid;iz++){
						ulong otherChunkId = ChunkManager.calculateChunkIdx(cx+ix,cz+iz);
						if(singleton.dict_chunks.TryGetValue(otherChunkId,out Chunk otherChunk)){
							if(chunkManager_doesChunkHaveAnyBuildings(otherChunkId)==IOBool.iotrue){
								hasBuildingsInNineGrid = true;
								break;
							}
						}
					}
					if(!hasBuildingsInNineGrid && GameRoot.World.Systems.Get<LiquidSystem>().tryGetLiquidChunk(chunkId,out LiquidChunk lc)){
						lc.getDecompressedArrays(out byte[] arrayContents,out byte[] arrayAmounts);
						unsafe{
							// The arrays are pinned only for the duration of the native call.
							fixed(byte* ac = arrayContents,aa = arrayAmounts){
								chunkManager_fixMissingOrePatches(chunkId,ac,aa,(void*)(IntPtr)rng.getNativePtr());
							}
						}
					}
				}
			}
			saveGame.hasOrePatchFixupBeenApplied = true;
		}

		singleton.hasOrePatchFixupBeenApplied = saveGame.hasOrePatchFixupBeenApplied;
	}
	
	/// <summary>
	/// Appends each chunk's save data and marks the save as not needing the fixup; the applied flag
	/// carries over the singleton's state.
	/// </summary>
	public static void populateSavegame(ref CubeSavegame savegame){
		
		foreach(KeyValuePair<ulong,Chunk> kv in singleton.dict_chunks){
			Chunk c = kv.Value;
			savegame.list_chunks.Add(c.toSavegame());
		}

		savegame.doesSaveRequireOrePatchFixup = false;
		savegame.hasOrePatchFixupBeenApplied = singleton.hasOrePatchFixupBeenApplied;
	}
	
	private void initFromSavegame(CubeSavegame savegame){
		
		foreach(CubeSavegame.ChunkData chunkSave in savegame.list_chunks){
			Chunk c = new Chunk(chunkSave,(uint)savegame.gameVersion_major,(uint)savegame.gameVersion_minor,(uint)savegame.gameVersion_revision);
		}
	}
	#endregion

	#region dev visualization
	
	public static void visualize(){
	}
	
	/// <summary>
	/// Graphics.DrawMesh draws for a single frame, so these helpers must be called every frame.
	/// </summary>
	public static void visualizeChunkCorners(){
		foreach(RenderChunk renderChunk in singleton.dict_loadedRenderChunks.Values){
			UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,Matrix4x4.TRS(renderChunk.transform.position,Quaternion.identity,new Vector3(0.25f,256,0.25f)),ResourceDB.material_glow_red,0);
		}
	}
	
	public static void visualizeChunkBorders(){
		foreach(RenderChunk renderChunk in singleton.dict_loadedRenderChunks.Values){
			// Two thin walls 256 units high per chunk, one on its low-z edge and one on its low-x
			// edge, each offset 16 units to sit along the chunk's 32-unit side.
			UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,Matrix4x4.TRS(renderChunk.transform.position + new Vector3(16,0,0),Quaternion.identity,new Vector3(32,256,0.1f)),ResourceDB.material_placeholder_yellow,0);
			UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,Matrix4x4.TRS(renderChunk.transform.position + new Vector3(0,0,16),Quaternion.identity,new Vector3(0.1f,256,32)),ResourceDB.material_placeholder_yellow,0);
		}
	}
	
	public static void visualizeConveyorSegments(){
		_native_visualizeConveyorSegments();
	}
	
	#endregion
}
