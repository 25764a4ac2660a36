/*
 * Shows the ore patches and reservoirs found by a scan. Each show event destroys the previous
 * meshes and gathers matching scannables from every chunk section in scan range. It then meshes
 * each scannable's world-space box for its single terrain type into a mesh of its own. Each late
 * update draws the non-empty meshes, and a hide event destroys them. OnAddedToWorld must run
 * first, since it loads the tuning and sets the resource types the gather uses.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

public sealed class OrePatchAndReservoirScanMeshingSystem : RENMETIX.SystemManager.System {
	private OrePatchScanningTuning tuning;
	private List<OrePatchScanInfo> orePatchScanInfos = new List<OrePatchScanInfo>();
	List<Scannable> scannables = new List<Scannable>();

	HashSet<HashId> resourceTypes = new HashSet<HashId>();

	public override void OnAddedToWorld() {
		tuning = Resources.Load<OrePatchScanningTuning>("OrePatchScanningTuning");
		resourceTypes = new HashSet<HashId>(new HashId[] { ScannableRegistrationSystem.RESOURCE_TYPE_ORE_PATCH, ScannableRegistrationSystem.RESOURCE_TYPE_RESERVOIR });
	}

	[EventHandler]
	void handle(OnShowScannedObjects evt) {
		// Meshes from an earlier scan are destroyed before their infos are dropped.
		foreach (OrePatchScanInfo oldScanInfo in orePatchScanInfos) {
			UnityEngine.Object.Destroy(oldScanInfo.meshes[0]);
		}
		orePatchScanInfos.Clear();
		ScannableTrackingSystem scannableTrackingSystem = World.Systems.Get<ScannableTrackingSystem>();
		// Cleared before gathering so the list holds only this scan's results.
		scannables.Clear();
		foreach (ChunkSection chunkSection in new ChunkIterator(evt.scanStartPosition, evt.scanDistance)) {
			scannableTrackingSystem.gatherScannablesForChunk(chunkSection.chunkId, resourceTypes, scannables);
		}

		foreach (Scannable scannable in scannables) {
			LookupTable terrainIdxLookup = GameRoot.TerrainIdxLookupTable;
			OrePatchScanInfo orePatchScanInfo = new OrePatchScanInfo() { meshes = new Mesh[1], terrainTypes = new byte[1] };
			orePatchScanInfo.meshes[0] = new Mesh();
			orePatchScanInfo.meshes[0].name = "OrePatchScanningMesh";
			// The terrain block id is turned into its lookup-table key and stored as a byte, the
			// element type of the terrain array passed to the mesher.
			orePatchScanInfo.terrainTypes[0] = (byte)terrainIdxLookup.getKeyByValue(scannable.terrainBlockType.id);
			orePatchScanInfos.Add(orePatchScanInfo);

			Vector3Int minPos = scannable.chunkLocalAABBPos;
			ChunkManager.getChunkCoordsFromChunkIdx(scannable.chunkId, out int x, out int z);
			// Chunk coordinates times 32 turn the chunk-local box into world cells; chunk (2, 3)
			// with local min (5, 10, 7) gives (69, 10, 103).
			minPos += new Vector3Int(x * 32, 0, z * 32);
			Vector3Int maxPos = minPos + scannable.aabbSize;
			World.Systems.Get<TerrainSimpleMeshingSystem>().mesh(minPos, maxPos, orePatchScanInfo.meshes, orePatchScanInfo.terrainTypes);
		}
	}

	[EventHandler]
	void handle(OnHideScannedObjects _) {
		foreach (OrePatchScanInfo orePatchScanInfo in orePatchScanInfos) {
			UnityEngine.Object.Destroy(orePatchScanInfo.meshes[0]);
		}
		orePatchScanInfos.Clear();
	}

	[EventHandler]
	void handle(OnLateUpdate _) {
		if (orePatchScanInfos.Count == 0) {
			return;
		}

		foreach (OrePatchScanInfo orePatchScanInfo in orePatchScanInfos) {
			Mesh mesh = orePatchScanInfo.meshes[0];

			// An empty first submesh means nothing was meshed for this scannable, so no draws are
			// issued for it.
			if (mesh.GetIndexCount(0) > 0) {
				// Graphics.DrawMesh lasts one frame, so all three passes are resubmitted every
				// late update, prepasses first.
				UnityEngine.Graphics.DrawMesh(mesh, Matrix4x4.identity, tuning.scanPrepass0Material, 0);
				UnityEngine.Graphics.DrawMesh(mesh, Matrix4x4.identity, tuning.scanPrepass1Material, 0);
				UnityEngine.Graphics.DrawMesh(mesh, Matrix4x4.identity, tuning.scanMaterial, 0);
			}
		}
	}

	public override void DrawEditor(EditorGUI gui) {
		gui.Object(tuning);
		gui.Text($"Visible Ore Patches: {orePatchScanInfos.Count}");
	}
}
