/*
 * Plays block-shattering effects from a fixed ring of pre-instantiated cubes. Spawn requests are
 * queued with the block's centre position. On late update, each request whose render chunk still
 * exists reuses the next cube in the ring. The despawn time given to each cube comes from the
 * shattering speed setting, and no requests are queued while shattering is off in settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Profiling;
using RENMETIX;

public class ShatterCubeSystem : RENMETIX.SystemManager.System {
	/// <summary>
	/// Ring size: once 32 cubes are in use, the next spawn reuses the oldest cube.
	/// </summary>
	private const int PooledCubeCount = 32;

	private int nextShatterCube = 0;
	/// <summary>
	/// Moves the block's integer corner to its centre, e.g. block (3,0,7) spawns at (3.5,0.5,7.5).
	/// </summary>
	private Vector3 spawnOffset = new Vector3(0.5f, 0.5f, 0.5f);
	private Transform poolContainer;
	private static ShatterCubeSystem instance = null;

	protected ShatterCube[] shatterCubePool;

	private List<PendingSpawn> pendingSpawns = new List<PendingSpawn>();

	private struct PendingSpawn {
		public ulong chunkId;
		public Vector3 worldPos;
		public TerrainBlockType terrainBlockType;
	}

	/// <summary>
	/// Builds the pool under a single container object and stores this as the static instance.
	/// </summary>
	public ShatterCubeSystem(ShatterCube shatterCubePrefab) {
		poolContainer = new GameObject("ShatterCubePool").transform;
		shatterCubePool = new ShatterCube[PooledCubeCount];
		for (int i = 0; i < PooledCubeCount; i++) {
			var newShatterCube = Object.Instantiate(shatterCubePrefab);
			newShatterCube.InitializePrefab(poolContainer);
			shatterCubePool[i] = newShatterCube;
		}

		instance = this;
	}

	public void SpawnShatterCube(ulong chunkId, v3i worldPos, TerrainBlockType tbt) {
		if (GlobalStateManager.getSettingsData().terrain_block_shattering == 0) {
			return;
		}

		pendingSpawns.Add(new PendingSpawn {
			chunkId = chunkId,
			worldPos = (Vector3)worldPos + spawnOffset,
			terrainBlockType = tbt,
		});
	}

	[EventHandler]
	private void handle(OnLateUpdate _) {
		using (Markers.spawnCubes.Auto()) {
			float despawnTime = getDespawnTime();

			foreach (PendingSpawn pendingSpawn in pendingSpawns) {
				RenderChunk chunk = ChunkManager.tryGetRenderChunk(pendingSpawn.chunkId);
				// A request whose chunk is no longer loaded is skipped, and the Clear below drops
				// it for good.
				if (chunk == null) {
					continue;
				}

				shatterCubePool[nextShatterCube].Spawn(pendingSpawn.worldPos, pendingSpawn.terrainBlockType, despawnTime);
				// Wraps the cursor, e.g. after cube 31 the next spawn uses cube 0.
				nextShatterCube = (nextShatterCube + 1) % PooledCubeCount;
			}

			pendingSpawns.Clear();
		}
	}

	private static class Markers {
		public static readonly ProfilerMarker spawnCubes = new ProfilerMarker("spawnCubes");
		public static readonly ProfilerMarker updateActiveCubes = new ProfilerMarker("updateActiveCubes");
	}

	// how long before shattered block actually despawns
	public static float getDespawnTime() {
		float DespawnTime = 0.01f;
		int speedSetting = GlobalStateManager.getSettingsData().terrain_block_shattering_speed;
		switch (speedSetting) {
			case 0:
				DespawnTime = 0.01f;
				break;
			case 1:
				DespawnTime = 0.005f;
				break;
			case 2:
				DespawnTime = 0.001f;
				break;
		}
		return DespawnTime;
	}
}
