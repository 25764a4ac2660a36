using UnityEngine;
using RENMETIX;
using C3.Profiling;
using Unity.Collections;

/// <summary>
/// Component instance for chunk game objects. After instantiating a Chunk MonoBehaviour through Chunk.init(),
/// the share of the rendering work between the RenderChunk & the Chunk instance must be done manually. There isn't a 100%
/// strict definition of the responsibilities, but it's something along the lines of the Chunk being responsible for making
/// changes to all voxel data & onces those changes are finished, the RenderChunk is updated to match the changes.
/// </summary>
public class RenderChunk : MonoBehaviour
{
	/// <summary>
	/// Fixed when a chunk wakes: Awake and OnDestroy both read it, so changing it while chunks are
	/// alive means textures are created and destroyed unevenly.
	/// </summary>
	public static bool ENABLE_CHUNK_LIGHTMAP_DEBUGGING = false;

	private struct LOD
	{
		public Mesh renderMesh;
		public Mesh shadowMesh;
		public Mesh trimMesh;
	}

	/// <summary>
	/// Detail levels are selected through applyLOD and are valid from 0 to 3.
	/// </summary>
	private const int LOD_COUNT = 4;

	/// <summary>
	/// This is the "no chunk" marker; triggerUnload resets the id to it.
	/// </summary>
	public ulong chunkId = 288230371923853311;

	private LOD[] lods = new LOD[LOD_COUNT];
	private Material material;
	private Material trimMaterial;

	public MeshRenderer meshRenderer;
	public MeshFilter meshFilter;
	public MeshCollider meshCollider;

	public MeshRenderer shadowMeshRenderer;
	public MeshFilter shadowMeshFilter;

	public MeshRenderer trimMeshRenderer;
	public MeshFilter trimMeshFilter;

	public MeshRenderer reflectionProxyMeshRenderer;
	public MeshFilter reflectionProxyMeshFilter;

	public Texture3D texture3d_lightmap;
	public Texture3D texture3d_lightmap_dbg;
	public Texture3D texture3d_lightmap_dbgNative;

	[HideInInspector]
	public bool isInitialized = false;

	private int lodLevel = 0;
	private Mesh[] meshes;

	public static class Markers
	{
		public static readonly ProfilerMarker updateLightMap = new ProfilerMarker("updateLightMap");
		public static readonly ProfilerMarker refreshMesh = new ProfilerMarker("refreshMesh");
	}

	/// <summary>
	/// Flat index into a 34 x 258 x 34 lightmap with x varying fastest. For example, (1,1,1) gives
	/// 1 + 34 + 8772 = 8807.
	/// </summary>
	uint _getChunkLMArrayIdx(uint _x, uint _y, uint _z)
	{
		return _x + _y * 34u + _z * 258u * 34u;
	}

	private void Awake()
	{
		this.material = ResourceDB.resourceLinker.material_txarray_terrain_ingame;
      		this.trimMaterial = ResourceDB.resourceLinker.material_txarray_terrain_ingame_trim;

		meshRenderer.sharedMaterial = material;
		shadowMeshRenderer.sharedMaterial = ResourceDB.resourceLinker.material_txarray_terrain_ingame_shadow;
		trimMeshRenderer.sharedMaterial = trimMaterial;
		reflectionProxyMeshRenderer.sharedMaterial = ResourceDB.resourceLinker.material_txarray_terrain_ingame_reflection_proxy;

		// Binds the shared chunk property block, so material settings must be finalized into it
		// for them to take effect.
		applyPropertyBlock(ResourceDB.chunkPropertyBlock);

		if (ENABLE_CHUNK_LIGHTMAP_DEBUGGING)
		{
			texture3d_lightmap = new Texture3D(34, 258, 34, TextureFormat.R8, false)
			{
				filterMode = FilterMode.Bilinear,
				wrapMode = TextureWrapMode.Clamp
			};
			texture3d_lightmap_dbg = new Texture3D(64, 258, 64, TextureFormat.R8, false)
			{
				filterMode = FilterMode.Point // lightmap debug should be pixel perfect 
			};

			texture3d_lightmap_dbgNative = new Texture3D(34, 258, 34, TextureFormat.R8, false)
			{
				filterMode = FilterMode.Bilinear,
				wrapMode = TextureWrapMode.Clamp
			};
		}
	}

	private void OnDestroy()
	{
		if (ENABLE_CHUNK_LIGHTMAP_DEBUGGING)
		{
			Destroy(texture3d_lightmap);
			Destroy(texture3d_lightmap_dbg);
			Destroy(texture3d_lightmap_dbgNative);
		}

		if (meshFilter.sharedMesh != null)
		{
			Destroy(meshFilter.sharedMesh);
			meshFilter.sharedMesh = null;
		}

		if (meshCollider.sharedMesh != null)
		{
			Destroy(meshCollider.sharedMesh);
			meshCollider.sharedMesh = null;
		}
	}

	/// <summary>
	/// Use this method to bind any material property blocks to existing rendering & shadow meshes. 
	/// </summary>
	/// <param name="propertyBlock"></param>
	public void applyPropertyBlock(MaterialPropertyBlock propertyBlock)
	{
		trimMeshRenderer.SetPropertyBlock(propertyBlock);
		meshRenderer.SetPropertyBlock(propertyBlock);
		reflectionProxyMeshRenderer.SetPropertyBlock(propertyBlock);
	}

	/// <summary>
	/// The level must lie in 0..3. Meshes assigned since the last refreshMesh stay in place until
	/// that method replaces them.
	/// </summary>
	public void applyLOD(int lodLevel)
	{
		this.lodLevel = lodLevel;
		var lod = lods[lodLevel];
		shadowMeshFilter.sharedMesh = lod.shadowMesh;
		meshFilter.sharedMesh = lod.renderMesh;
		trimMeshFilter.sharedMesh = lod.trimMesh;
	}

	public class MeshConstructionData
	{
		// Pool all data, since it has to be passed through multiple processes for construction & then application
		// to various renderers.
		public Bounds collisionMeshBounds;
		public Bounds renderMeshBounds;

		public ulong chunkId;
		public int jobSubPriority;

		// Since you cannot create meshes from the main thread. We have to create a
		// separate set of meshes for these render chunks. The meshes can have many
		// configurations, see RenderChunkFactory for more implementation details. 
		// But we typically make these meshes:
		// - a single collision mesh that has no double-sided face configuration
		// - a single render mesh that has double-sided face configurations for vertices dedicated to x & y & z facing quads
		public Mesh[] meshes; // size 5, index 0 = collision mesh
		public int collisionMeshId;
		public Mesh.MeshDataArray meshDataArray;
	}

	public class ChunkLightmapData
	{
		public ulong chunkId;
		/// <summary>
		/// Sized 34 * 34 * 258, matching the index layout of _getChunkLMArrayIdx.
		/// </summary>
		public byte[] lightmap = new byte[34 * 34 * 258];
	}

	/// <summary>
	/// Apply data to the RenderChunk Monobehaviour instance. 
	/// </summary>
	public void refreshMesh(MeshConstructionData meshConstructionData)
	{
		Markers.refreshMesh.Begin();

		// Sized from the first call only, so later calls must pass the same number of meshes.
		if (meshes == null)
		{
			meshes = new Mesh[meshConstructionData.meshes.Length];
		}
		
		for (var i = 0; i < meshConstructionData.meshes.Length; ++i)
		{
			// A null entry is logged but not skipped, so setting bounds on it just below will
			// throw.
			if (meshConstructionData.meshes[i] == null)
			{
				Debug.LogError(string.Format("Mesh {0} is null.", i));
			}
		}

		// Expected order: 0 = collision, 1 = lod0, 2 = lod1, 3 = shadow, 4 = trim.
		var collisionMesh = meshConstructionData.meshes[0];

		var lod0Mesh = meshConstructionData.meshes[1];
		var lod1Mesh = meshConstructionData.meshes[2];
		var shadowMesh = meshConstructionData.meshes[3];

		var trimMesh = meshConstructionData.meshes[4];


		collisionMesh.bounds = meshConstructionData.collisionMeshBounds;
		lod0Mesh.bounds = meshConstructionData.renderMeshBounds;
		lod1Mesh.bounds = meshConstructionData.renderMeshBounds;
		shadowMesh.bounds = meshConstructionData.renderMeshBounds;
		trimMesh.bounds = meshConstructionData.renderMeshBounds;

		// Levels 0 to 2 share the full render mesh. Levels 2 and 3 cast shadows from the collision
		// mesh, and level 3 has no trim.
		lods[0].shadowMesh = shadowMesh;
		lods[0].renderMesh = lod0Mesh;
		lods[0].trimMesh = trimMesh;

		lods[1].shadowMesh = shadowMesh;
		lods[1].renderMesh = lod0Mesh;
		lods[1].trimMesh = trimMesh;

		lods[2].shadowMesh = collisionMesh;
		lods[2].renderMesh = lod0Mesh;
		lods[2].trimMesh = trimMesh;

		lods[3].shadowMesh = collisionMesh;
		lods[3].renderMesh = lod1Mesh;
		lods[3].trimMesh = null;

		meshCollider.sharedMesh = collisionMesh;

		// Reapplies the current level so the filters point at the new meshes before the old ones
		// are destroyed below.
		applyLOD(lodLevel);

		reflectionProxyMeshFilter.sharedMesh = lod1Mesh;

		// Old meshes are destroyed only after nothing refers to them any more, and ownership of
		// the new ones passes to this component.
		for (var i = 0; i < meshes.Length; ++i)
		{
			var oldMesh = meshes[i];
			if (oldMesh != null)
			{
				Destroy(oldMesh);
			}
			meshes[i] = meshConstructionData.meshes[i];
		}

		Markers.refreshMesh.End();
	}

	/// <summary>
	/// Initialize this RenderChunk for use in the environment. This implies that the Chunk was spawned with RenderChunkFactory
	/// initialize it to correct state for rendering & making changes to voxel data as well as the rendering.
	/// </summary>
	/// <param name="chunkId"></param>
	/// <param name="isGameLoad"></param>
	public void triggerInit(ulong chunkId, bool isGameLoad)
	{
		this.chunkId = chunkId;
		int baseX, baseZ;
		ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out baseX, out baseZ);

		// Trigger mesh generation if possible
		if (isGameLoad && ChunkManager.chunks_canPushMeshGenerationJob(chunkId) == IOBool.iotrue)
		{
			ChunkManager.pushChunkForMeshGeneration(chunkId, 0, IOBool.iofalse);
		}
		else
		{
			ChunkManager.flagChunkVisualsAsDirty(chunkId, true, true);
		}

		// Renderers stay hidden until meshes arrive. The culling system registered below controls
		// visibility after that.
		SetIsVisible(false);
		SetIsTrimMeshVisible(false);
		SetIsReflectionProxyVisible(false);
		shadowMeshRenderer.enabled = true;

		// Chunks are 32 units wide on x and z and sit at height 0.
		var worldPosition = new Vector3Int(baseX * 32, 0, baseZ * 32);
		transform.position = worldPosition;

		GameRoot.World.Systems.Get<ChunkCullingSystem>().registerChunk(this);

		// Show/Init Dynamite
		var chunkInfo = ChunkManager.getChunkByIdx(chunkId);
		if (chunkInfo != null)
		{
			foreach (var dynamiteEntityKVP in chunkInfo.dict_dynamiteEntities)
			{
				dynamiteEntityKVP.Value.spawnDynamiteGO();
			}
		}

		// Set before the callback, so ChunkManager sees the chunk as initialized.
		isInitialized = true;
		ChunkManager.finishedAsyncInitCallback(this);
	}

	public void triggerUnload()
	{
		isInitialized = false;

		GameRoot.World.Systems.Get<ChunkCullingSystem>().UnregisterChunk(this);

		//Unload Mesh
		meshFilter.sharedMesh = null;
		trimMeshFilter.sharedMesh = null;
		shadowMeshFilter.sharedMesh = null;
		meshCollider.sharedMesh = null;

		// LOD is a struct, so each copy has to be written back. trimMesh is not cleared here.
		for (var i = 0; i < lods.Length; ++i)
		{
			var lod = lods[i];
			lod.renderMesh = null;
			lod.shadowMesh = null;
			lods[i] = lod;
		}
		
		if (meshes != null)
		{
			for (var i = 0; i < meshes.Length; ++i)
			{
				Destroy(meshes[i]);
				meshes[i] = null;	
			}
		}
		
		SetIsVisible(false);
		SetIsTrimMeshVisible(false);
		SetIsReflectionProxyVisible(false);
		shadowMeshRenderer.enabled = false;

		//Hide/Destroy dynamite gos
		Chunk chunk = ChunkManager.getChunkByIdx(this.chunkId);
		if (chunk != null)
		{
			foreach (var dynamiteEntityKVP in chunk.dict_dynamiteEntities)
			{
				dynamiteEntityKVP.Value.despawnDynamiteGO();
			}
		}

		lodLevel = 0;
		// Resets to the "no chunk" marker so a pooled instance keeps no stale id.
		chunkId = 288230371923853311;
		ChunkManager.finishedAsyncUnloadCallback(this);
	}

	public void SetIsVisible(bool isVisible)
	{
		meshRenderer.enabled = isVisible;
		trimMeshRenderer.enabled = isVisible;
	}
	
	public void SetIsReflectionProxyVisible(bool isVisible)
	{
		reflectionProxyMeshRenderer.enabled = isVisible;
	}

	public void SetIsTrimMeshVisible(bool isVisible)
	{
		trimMeshRenderer.enabled = isVisible;
	}

}
