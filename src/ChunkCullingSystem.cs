/*
 * Each late update, tests every registered chunk against the camera frustum and the
 * reflection-probe range, picks an LOD and trim-mesh state from its camera distance, and pushes
 * only the changes to each RenderChunk and the chunk manager. The chunks dictionary caches each
 * chunk's last applied state. The test pass only compares against that cache and records
 * differences in four change dictionaries. Later passes apply those differences and write the
 * cache back. Distance thresholds come from the ChunkCullingTuning asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChunkCullingSystem : RENMETIX.SystemManager.System
{
	private class Markers
	{
		public static readonly RENMETIX.Profiling.ProfilerMarker planeTests = new RENMETIX.Profiling.ProfilerMarker("planeTests");

		public static readonly RENMETIX.Profiling.ProfilerMarker notifySim = new RENMETIX.Profiling.ProfilerMarker("notifySim");

		public static readonly RENMETIX.Profiling.ProfilerMarker updateLods = new RENMETIX.Profiling.ProfilerMarker("updateLods");

		public static readonly RENMETIX.Profiling.ProfilerMarker updateReflectionProxyVisibility = new RENMETIX.Profiling.ProfilerMarker("updateReflectionProxyVisibility");

		public static readonly RENMETIX.Profiling.ProfilerMarker updateTrimMeshVisibility = new RENMETIX.Profiling.ProfilerMarker("updateTrimMeshVisibility");

		public static readonly RENMETIX.Profiling.ProfilerMarker updateFrustumPlaneVariations = new RENMETIX.Profiling.ProfilerMarker("updateFrustumPlaneVariations");
	}

	/// <summary>
	/// Holds the last state applied to a chunk, so that each frame only differences are sent.
	/// </summary>
	public struct ChunkCullingInfo
	{
		public ulong chunkId;

		public Vector3 center;

		/// <summary>
		/// 0 is picked for the nearest chunks; 3 is picked for the farthest chunks and for culled
		/// ones.
		/// </summary>
		public int lodLevel;

		public bool isVisible;

		public bool isTrimMeshVisible;

		public bool isReflectionProxyVisible;
	}

	private ChunkCullingResults cullingResults;

	private ChunkCullingTuning tuning;

	/// <summary>
	/// These change sets are cleared at the start of each late update and filled during the test
	/// pass.
	/// </summary>
	private Dictionary<RenderChunk, int> lodChanges = new Dictionary<RenderChunk, int>();

	private Dictionary<RenderChunk, ChunkCullingInfo> chunks = new Dictionary<RenderChunk, ChunkCullingInfo>();

	private Dictionary<RenderChunk, bool> chunkVisibilityChanges = new Dictionary<RenderChunk, bool>();

	private Dictionary<RenderChunk, bool> chunkTrimMeshVisibilityChanges = new Dictionary<RenderChunk, bool>();

	private Dictionary<RenderChunk, bool> chunkReflectionProxyVisibilityChanges = new Dictionary<RenderChunk, bool>();

	/// <summary>
	/// Editor toggles: turning one off hides chunks at that LOD but leaves their LOD and
	/// visible-list entry unchanged.
	/// </summary>
	private bool enableLod0 = true;

	private bool enableLod1 = true;

	private bool enableLod2 = true;

	private bool enableLod3 = true;

	public ChunkCullingSystem()
	{
		cullingResults.visibleChunks = new List<ulong>();
	}

	public override void OnAddedToWorld()
	{
		tuning = UnityEngine.Resources.Load<ChunkCullingTuning>("ChunkCullingTuning");
	}

	/// <summary>
	/// Throws on a duplicate. The center sits in the middle of the 32x32 footprint at height 128;
	/// for example, chunk coords (2, -1) give (80, 128, -16).
	/// </summary>
	public void registerChunk(RenderChunk chunk)
	{
		if (chunks.ContainsKey(chunk))
		{
			throw new Exception("Adding a chunk that has already been registered.");
		}
		ChunkManager.getChunkCoordsFromChunkIdx(chunk.chunkId, out var x, out var y);
		chunks[chunk] = new ChunkCullingInfo
		{
			chunkId = chunk.chunkId,
			center = new Vector3(x * 32 + 16, 128f, y * 32 + 16),
			isVisible = false,
			isReflectionProxyVisible = false,
			lodLevel = 0
		};
	}

	/// <summary>
	/// Throws for an unknown chunk. If the chunk was last reported visible, the chunk manager is
	/// told it left the frustum so that flag is not left set.
	/// </summary>
	public void UnregisterChunk(RenderChunk chunk)
	{
		if (!chunks.TryGetValue(chunk, out var info))
		{
			throw new Exception("Attempted to remove a chunk that has not been registered.");
		}
		chunks.Remove(chunk);
		if (info.isVisible)
		{
			ChunkManager.chunkManager_setIfChunkIsWithinCameraFrustum(chunk.chunkId, IOBool.iofalse);
		}
	}

	[EventHandler]
	private void handle(OnLateUpdate evt)
	{
		CameraFrustumSystem cameraFrustumSystem = base.World.Systems.Get<CameraFrustumSystem>();
		Vector3 position = cameraFrustumSystem.getCamera().transform.position;
		Vector2 cameraPosition = new Vector2(position.x, position.z);
		UnityEngine.Plane[] frustumPlanes = cameraFrustumSystem.GetFrustumPlanes();
		cullingResults.visibleChunks.Clear();
		cullingResults.cameraPosition = position;
		chunkVisibilityChanges.Clear();
		chunkTrimMeshVisibilityChanges.Clear();
		chunkReflectionProxyVisibilityChanges.Clear();
		int terrainQuality = GlobalStateManager.getSettingsData().terrainQuality;
		// Quality 1 uses the true distance, and any other value doubles it, which pushes chunks
		// toward coarser LODs. At quality 0, LOD 0 is never picked.
		float distanceScale = ((terrainQuality == 1) ? 1f : 2f);
		using (ChunkCullingSystem.Markers.planeTests.Auto())
		{
			lodChanges.Clear();
			EnvironmentSystem environmentSystem = base.World.Systems.Get<EnvironmentSystem>();
			float reflectionProxyMaxDistance = environmentSystem.getReflectionProbeFarPlane();
			Vector3 reflectionProbePosition = environmentSystem.getReflectionProbePosition();
			int halfChunkSize = 32 / 2;
			// The thresholds are squared so they can be compared with squared distances.
			float trimMeshDistanceSq = tuning.trimMeshDistance * tuning.trimMeshDistance;
			float lod1DistanceSq = tuning.lod1Distance * tuning.lod1Distance;
			float lod2DistanceSq = tuning.lod2Distance * tuning.lod2Distance;
			float lod3DistanceSq = tuning.lod3Distance * tuning.lod3Distance;
			// Half-size of a chunk box: 16 across the footprint and 128 in height around the 128
			// center set in registerChunk.
			Vector3 chunkExtents = new Vector3(32 / 2, 128f, 32 / 2);
			bool isVisible;
			int lodLevel;
			bool isTrimMeshVisible;
			foreach (KeyValuePair<RenderChunk, ChunkCullingInfo> chunk in chunks)
			{
				isVisible = true;
				Vector3 center = chunk.Value.center;
				for (int i = 0; i < frustumPlanes.Length; i++)
				{
					UnityEngine.Plane plane = frustumPlanes[i];
					// Box-versus-plane test. The box's reach along the normal is |n|·extents; a
					// center further than that on the negative side means the whole box is
					// outside. For example, with normal (0,0,1) the reach is 16, so a distance of
					// -20 culls the chunk and -10 keeps it.
					float distanceToPoint = plane.GetDistanceToPoint(center);
					Vector3 normal = plane.normal;
					normal.x = Mathf.Abs(normal.x);
					normal.y = Mathf.Abs(normal.y);
					normal.z = Mathf.Abs(normal.z);
					float projectedRadius = Vector3.Dot(normal, chunkExtents);
					if (distanceToPoint < 0f - projectedRadius)
					{
						isVisible = false;
						break;
					}
				}
				// Checks whether the chunk's XZ square overlaps a square of half-width
				// reflectionProxyMaxDistance around the probe. It does not depend on the frustum
				// result.
				bool isOutsideReflectionProxy = center.x - halfChunkSize > reflectionProbePosition.x + reflectionProxyMaxDistance || center.x + halfChunkSize < reflectionProbePosition.x - reflectionProxyMaxDistance || center.z - halfChunkSize > reflectionProbePosition.z + reflectionProxyMaxDistance || center.z + halfChunkSize < reflectionProbePosition.z - reflectionProxyMaxDistance;
				if (!isOutsideReflectionProxy != chunk.Value.isReflectionProxyVisible)
				{
					chunkReflectionProxyVisibilityChanges[chunk.Key] = !isOutsideReflectionProxy;
				}
				// Culled chunks fall back to LOD 3 with no trim mesh.
				lodLevel = 3;
				isTrimMeshVisible = false;
				if (isVisible)
				{
					// The chunk is added before the LOD toggles apply, so the list holds every
					// chunk that passed the frustum test.
					cullingResults.visibleChunks.Add(chunk.Value.chunkId);
					Vector2 chunkPosition = new Vector2(center.x, center.z);
					// Squared, scaled XZ distance. A chunk 30 units away at quality 1 gives 900,
					// which is below 45² (LOD 0) and below 32² (trim mesh shown). At quality 2 it
					// gives 3600, so LOD 1 and no trim mesh.
					float sqrDistance = ((cameraPosition - chunkPosition) * distanceScale).sqrMagnitude;
					if (sqrDistance < lod1DistanceSq && terrainQuality > 0)
					{
						lodLevel = 0;
						isVisible = isVisible && enableLod0;
					}
					else if (sqrDistance < lod2DistanceSq)
					{
						lodLevel = 1;
						isVisible = isVisible && enableLod1;
					}
					else if (sqrDistance < lod3DistanceSq)
					{
						lodLevel = 2;
						isVisible = isVisible && enableLod2;
					}
					else
					{
						isVisible = isVisible && enableLod3;
					}
					isTrimMeshVisible = sqrDistance < trimMeshDistanceSq;
				}
				if (isVisible != chunk.Value.isVisible)
				{
					chunkVisibilityChanges[chunk.Key] = isVisible;
				}
				if (chunk.Value.isTrimMeshVisible != isTrimMeshVisible)
				{
					chunkTrimMeshVisibilityChanges[chunk.Key] = isTrimMeshVisible;
				}
				if (lodLevel != chunk.Value.lodLevel)
				{
					lodChanges[chunk.Key] = lodLevel;
				}
			}
		}
		using (ChunkCullingSystem.Markers.notifySim.Auto())
		{
			// Each pass copies the cached struct, updates it and stores it back before notifying
			// the chunk. The visibility pass also reports the frustum state to the chunk manager.
			foreach (KeyValuePair<RenderChunk, bool> chunkVisibilityChange in chunkVisibilityChanges)
			{
				RenderChunk renderChunk = chunkVisibilityChange.Key;
				bool visible = chunkVisibilityChange.Value;
				ChunkCullingInfo visibilityInfo = chunks[chunkVisibilityChange.Key];
				visibilityInfo.isVisible = visible;
				chunks[chunkVisibilityChange.Key] = visibilityInfo;
				renderChunk.SetIsVisible(visible);
				ChunkManager.chunkManager_setIfChunkIsWithinCameraFrustum(renderChunk.chunkId, chunkVisibilityChange.Value ? IOBool.iotrue : IOBool.iofalse);
			}
		}
		using (ChunkCullingSystem.Markers.updateTrimMeshVisibility.Auto())
		{
			foreach (KeyValuePair<RenderChunk, bool> chunkTrimMeshVisibilityChange in chunkTrimMeshVisibilityChanges)
			{
				ChunkCullingInfo trimMeshInfo = chunks[chunkTrimMeshVisibilityChange.Key];
				trimMeshInfo.isTrimMeshVisible = chunkTrimMeshVisibilityChange.Value;
				chunks[chunkTrimMeshVisibilityChange.Key] = trimMeshInfo;
				chunkTrimMeshVisibilityChange.Key.SetIsTrimMeshVisible(chunkTrimMeshVisibilityChange.Value);
			}
		}
		using (ChunkCullingSystem.Markers.updateReflectionProxyVisibility.Auto())
		{
			foreach (KeyValuePair<RenderChunk, bool> chunkReflectionProxyVisibilityChange in chunkReflectionProxyVisibilityChanges)
			{
				ChunkCullingInfo reflectionProxyInfo = chunks[chunkReflectionProxyVisibilityChange.Key];
				reflectionProxyInfo.isReflectionProxyVisible = chunkReflectionProxyVisibilityChange.Value;
				chunks[chunkReflectionProxyVisibilityChange.Key] = reflectionProxyInfo;
				chunkReflectionProxyVisibilityChange.Key.SetIsReflectionProxyVisible(chunkReflectionProxyVisibilityChange.Value);
			}
		}
		using (ChunkCullingSystem.Markers.updateLods.Auto())
		{
			foreach (KeyValuePair<RenderChunk, int> lodChange in lodChanges)
			{
				RenderChunk lodChunk = lodChange.Key;
				int newLodLevel = lodChange.Value;
				ChunkCullingInfo lodInfo = chunks[lodChunk];
				lodInfo.lodLevel = newLodLevel;
				chunks[lodChunk] = lodInfo;
				lodChunk.applyLOD(newLodLevel);
			}
		}
	}

	/// <summary>
	/// Returns the live cache, not a copy.
	/// </summary>
	public Dictionary<RenderChunk, ChunkCullingInfo> getChunks()
	{
		return chunks;
	}

	public override void DrawEditor(RENMETIX.EditorGUI gui)
	{
		gui.Object(tuning);
		gui.Text($"Total Chunks:{chunks.Count}");
		gui.Text($"Visible Chunks:{cullingResults.visibleChunks.Count}");
		gui.Checkbox("Lod0:", ref enableLod0);
		gui.Checkbox("Lod1:", ref enableLod1);
		gui.Checkbox("Lod2:", ref enableLod2);
		gui.Checkbox("Lod3:", ref enableLod3);
	}
}
