/*
 * Meshes and draws the ore veins found by a scan, one chunk section at a time. A show event
 * gathers ore vein scannables in range and finds each spawned vein. It fills a reusable pool of
 * slots with every section covering the vein's bounds, its terrain types and its squared camera
 * distance, then sorts the pool nearest first. Each late update draws the slots already meshed and
 * meshes one more, so nearer sections appear first. Hiding only resets the counters and keeps the
 * meshes for reuse; removal from the world destroys them.
 */
using System;
using RENMETIX;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine;

public sealed class OreVeinScanMeshingSystem : RENMETIX.SystemManager.System {
	private struct VeinChunk {
		public ChunkSection chunkSection;
		public Mesh[] meshes;
		public byte[] terrainTypes;
		public float distanceFromCameraSq;
	}
	private List<VeinChunk> veinChunks = new List<VeinChunk>();
	private List<Scannable> scannables = new List<Scannable>();
	/// <summary>
	/// numMeshedChunks never exceeds numVisibleChunks, which never exceeds the pool size; slots
	/// past numVisibleChunks hold stale data.
	/// </summary>
	private int numVisibleChunks = 0;
	private int numMeshedChunks = 0;
	private OreVeinTuning tuning;
	private HashSet<HashId> resourceTypes;

	public override void OnAddedToWorld() {
		tuning = Resources.Load<OreVeinTuning>("OreVeinTuning");
		resourceTypes = new HashSet<HashId>(new[] { ScannableRegistrationSystem.RESOURCE_TYPE_ORE_VEIN });
	}

	public override void OnRemovedFromWorld() {
		foreach (var chunk in veinChunks) {
			foreach (var mesh in chunk.meshes) {
				UnityEngine.Object.Destroy(mesh);
			}
		}
	}

	[EventHandler]
	private void handle(OnShowScannedObjects evt) {
		ScannableTrackingSystem scannableTrackingSystem = World.Systems.Get<ScannableTrackingSystem>();
		scannables.Clear();
		foreach (ChunkSection chunkSection in new ChunkIterator(evt.scanStartPosition, evt.scanDistance)) {
			scannableTrackingSystem.gatherScannablesForChunk(chunkSection.chunkId, resourceTypes, scannables);
		}

		Dictionary<ulong, OreVein> oreVeins = World.Systems.Get<OreVeinSpawningSystem>().GetSpawnedOreVeins();

		numVisibleChunks = 0;
		numMeshedChunks = 0;
		var cameraPos = World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;
		foreach (var scannable in scannables) {
			// The dictionary indexer throws if a scannable's id is not among the spawned veins.
			OreVein oreVein = oreVeins[scannable.id];
			oreVein.getOreVeinVisualDetails(minWorldCellPos: out var minWorldCellPos, maxWorldCellPos: out var maxWorldCellPos, out var coreTerrainId, out var mineableTerrainId, out var outerLayerTerrainId);
			var chunkEnumerator = new ChunkIterator(minWorldCellPos, maxWorldCellPos).GetEnumerator();
			while (chunkEnumerator.MoveNext()) {
				ChunkSection chunkSection = chunkEnumerator.Current;
				// The pool grows only once every slot is in use, so meshes from earlier scans are
				// reused.
				if (numVisibleChunks == veinChunks.Count) {
					var veinChunk = default(VeinChunk);
					veinChunk.meshes = new Mesh[2];
					veinChunk.meshes[0] = new Mesh();
					veinChunk.meshes[0].name = "Mineable";
					veinChunk.meshes[1] = new Mesh();
					veinChunk.meshes[1].name = "OuterLayer";
					veinChunk.terrainTypes = new byte[2];
					this.veinChunks.Add(veinChunk);
				}
				// Section centre in world space by integer division: chunk min (64, 0, 32) and
				// section (0, 0, 0) to (31, 63, 31) give (79, 31, 47).
				var chunkCenter = chunkSection.chunkWorldMin + (chunkSection.sectionMin + chunkSection.sectionMax) / 2;
				// VeinChunk is a struct, so this copy is changed and then written back into the
				// list.
				var vein = veinChunks[numVisibleChunks];
				vein.chunkSection = chunkSection;
				vein.terrainTypes[0] = mineableTerrainId;
				vein.terrainTypes[1] =  outerLayerTerrainId;
				vein.distanceFromCameraSq = (chunkCenter - cameraPos).sqrMagnitude;
				veinChunks[numVisibleChunks++] = vein;
			}
		}

		// Unused slots get the largest distance so the sort puts them after every visible section.
		for (int i = numVisibleChunks; i < veinChunks.Count; ++i) {
			var vein = veinChunks[i];
			vein.distanceFromCameraSq = float.MaxValue;
			veinChunks[i] = vein;
		}
		veinChunks.Sort(CompareVeinChunks);
	}

	private static int CompareVeinChunks(VeinChunk a, VeinChunk b) {
		if (a.distanceFromCameraSq < b.distanceFromCameraSq) {
			return -1;
		}

		if (a.distanceFromCameraSq > b.distanceFromCameraSq) {
			return 1;
		}

		return 0;
	}
	
	[EventHandler]
	void handle(OnHideScannedObjects _) {
		numVisibleChunks = 0;
		numMeshedChunks = 0;
	}

	private void RenderMesh(Mesh mesh, Material material) {
		if (mesh.GetIndexCount(0) > 0) {
			Graphics.DrawMesh(mesh, Matrix4x4.identity, tuning.scanPrepass0Material, 0);
			Graphics.DrawMesh(mesh, Matrix4x4.identity, tuning.scanPrepass1Material, 0);
			Graphics.DrawMesh(mesh, Matrix4x4.identity, material, 0);
		}
	}

	[EventHandler]
	void handle(OnLateUpdate _) {
		for (int i = 0; i < numMeshedChunks; ++i) {
			VeinChunk vein = veinChunks[i];
			if (tuning.drawMineableMesh) {
				RenderMesh(vein.meshes[0], tuning.mineableScanMaterial);
			}
			if (tuning.drawOuterLayerMesh) {
				RenderMesh(vein.meshes[1], tuning.outerLayerScanMaterial);
			}
		}
		// Meshing only one section per frame spreads the work; ten visible sections are all meshed
		// after ten late updates.
		if (numMeshedChunks < numVisibleChunks) {
			VeinChunk vein = veinChunks[numMeshedChunks++];
			World.Systems.Get<TerrainSimpleMeshingSystem>().mesh(vein.chunkSection, vein.meshes, vein.terrainTypes);
		}
	}

	public override void DrawEditor(EditorGUI gui) {
		gui.Text($"Meshed Chunks: {numMeshedChunks}");
		gui.Text($"Visible Chunks: {numVisibleChunks}");

		for (int i = 0; i < numMeshedChunks; ++i) {
			gui.Object(veinChunks[i].meshes[0]);
			gui.Object(veinChunks[i].meshes[1]);
		}
	}
}
