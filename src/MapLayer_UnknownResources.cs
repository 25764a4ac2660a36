/*
 * Shows a map marker on each scanned chunk that still holds resources the player's current mining
 * hardness unlocks cannot reveal. Showing a tile queues all its chunks as unscanned; each refresh
 * moves newly scanned chunks across and adds or removes markers so that a marker exists exactly
 * when a scanned chunk still has such resources. Markers and per-tile records are pooled and
 * returned when a tile hides. Enabling or disabling the layer toggles every live marker and a
 * global shader float.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapLayer_UnknownResources : MapLayer
{
	/// <summary>
	/// Identifies one chunk by its global id and by its column and row offset inside the owning
	/// tile.
	/// </summary>
	protected struct ChunkData
	{
		public ulong id;

		public int localX;

		public int localZ;
	}

	/// <summary>
	/// The lists and dictionary are created once per pooled instance and cleared on hide, so a
	/// reused record starts empty.
	/// </summary>
	protected struct TileData
	{
		public MapTile tile;

		public List<ChunkData> unscannedChunks;

		public List<ChunkData> scannedChunks;

		public Dictionary<ulong, MapOreMarker> markers;
	}

	private SimpleObjectPool<MapOreMarker> markerPool;

	private SimpleObjectPool<TileData> tileDataPool;

	private Dictionary<MapTile, TileData> tiles = new Dictionary<MapTile, TileData>();

	private int shaderConstantPropertyId;

	public MapLayer_UnknownResources(RENMETIX.HashId layerId, string name, string shaderConstantId, MapOreMarker oreMarkerPrefab)
		: base(layerId, name)
	{
		markerPool = new SimpleObjectPool<MapOreMarker>(() => Object.Instantiate(oreMarkerPrefab).GetComponent<MapOreMarker>());
		tileDataPool = new SimpleObjectPool<TileData>(() => new TileData
		{
			unscannedChunks = new List<ChunkData>(),
			scannedChunks = new List<ChunkData>(),
			markers = new Dictionary<ulong, MapOreMarker>()
		});
		shaderConstantPropertyId = Shader.PropertyToID(shaderConstantId);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		foreach (TileData value in tiles.Values)
		{
			foreach (MapOreMarker marker in value.markers.Values)
			{
				marker.gameObject.SetActive(value: true);
			}
		}
		Shader.SetGlobalFloat(shaderConstantPropertyId, 1f);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		foreach (TileData value in tiles.Values)
		{
			foreach (MapOreMarker marker in value.markers.Values)
			{
				marker.gameObject.SetActive(value: false);
			}
		}
		Shader.SetGlobalFloat(shaderConstantPropertyId, 0f);
	}

	public override void onShowTile(MapTile tile)
	{
		TileData tileData = tileDataPool.getObject();
		tileData.tile = tile;
		int chunksPerTile = tile.chunksPerTile;
		int lastChunkX = tile.lastChunkX;
		int lastChunkZ = tile.lastChunkZ;
		for (int i = 0; i < chunksPerTile; i++)
		{
			for (int j = 0; j < chunksPerTile; j++)
			{
				// Chunks are numbered from the tile's lastChunkX/lastChunkZ corner; with
				// chunksPerTile 4 this queues 16 chunks.
				ulong chunkId = ChunkManager.calculateChunkIdx(lastChunkX + j, lastChunkZ + i);
				tileData.unscannedChunks.Add(new ChunkData
				{
					id = chunkId,
					localX = j,
					localZ = i
				});
			}
		}
		// The record must be stored before refreshing, because onRefreshTile looks the tile up in
		// this dictionary.
		tiles[tile] = tileData;
		onRefreshTile(tile);
	}

	public override void onRefreshTile(MapTile tile)
	{
		TileData tileData = tiles[tile];
		ScannedChunkTrackingSystem scannedChunkTrackingSystem = GameRoot.World.Systems.Get<ScannedChunkTrackingSystem>();
		for (int i = 0; i < tileData.unscannedChunks.Count; i++)
		{
			ChunkData chunkData = tileData.unscannedChunks[i];
			// Swap-remove: the last entry replaces slot i and i is stepped back so that entry is
			// tested too; list order is not kept.
			if (scannedChunkTrackingSystem.isScanned(chunkData.id))
			{
				int index = tileData.unscannedChunks.Count - 1;
				tileData.unscannedChunks[i] = tileData.unscannedChunks[index];
				tileData.unscannedChunks.RemoveAt(index);
				i--;
				tileData.scannedChunks.Add(chunkData);
			}
		}
		ScannableTrackingSystem scannableTrackingSystem = GameRoot.World.Systems.Get<ScannableTrackingSystem>();
		foreach (ChunkData scannedChunk in tileData.scannedChunks)
		{
			// Scanned chunks are rechecked on every refresh, so a marker can disappear once the
			// mining hardness unlocks change.
			bool hasUnscannedResources = scannableTrackingSystem.doesChunkHaveUnscannedResources(scannedChunk.id, ResearchSystem.getMiningHardnessLevelUnlocks());
			bool hasMarker = tileData.markers.ContainsKey(scannedChunk.id);
			// Nothing changes when the marker state already matches the resource state.
			if (hasUnscannedResources == hasMarker)
			{
				continue;
			}
			if (hasMarker)
			{
				MapOreMarker mapOreMarker = tileData.markers[scannedChunk.id];
				tileData.markers.Remove(scannedChunk.id);
				mapOreMarker.gameObject.SetActive(value: false);
				mapOreMarker.GetComponent<RectTransform>().SetParent(null, worldPositionStays: false);
				markerPool.returnObject(mapOreMarker);
				continue;
			}
			Vector2 markerSize = new Vector2(32f, 32f);
			// Centre of the chunk relative to the tile: with lastChunkX 10 and localX 2, x is
			// 12*32 + 16 = 400 minus chunkCenterCoord.x, then minus 3 below.
			Vector2 pos = new Vector2((tileData.tile.lastChunkX + scannedChunk.localX) * 32 + markerSize.x / 2f, (tileData.tile.lastChunkZ + scannedChunk.localZ) * 32 + markerSize.y / 2f) - tileData.tile.chunkCenterCoord;
			pos.x -= 3f;
			pos.y -= 3f;
			string tooltipText = PoMgr._po("MAP_UNKNOWN_RESOURCE_TOOLTIP", "<u><b>Unknown Resources</b></u>\n\n<i>Continue your research to reveal unknown resources.</i>");
			MapOreMarker newMarker = markerPool.getObject();
			newMarker.GetComponent<RectTransform>().SetParent(tileData.tile.transform, worldPositionStays: false);
			newMarker.init(tooltipText, new Color(0f, 0f, 0f, 0f), markerSize, pos, lastZoomMultiplier, isReachable: true);
			newMarker.uiImage_oreColor.color = new Color(0f, 0f, 0f, 0f);
			// A marker created while the layer is disabled starts hidden and is shown by OnEnable.
			newMarker.gameObject.SetActive(isEnabled);
			tileData.markers[scannedChunk.id] = newMarker;
		}
	}

	public override void onHideTile(MapTile tile)
	{
		// The tile must have been shown; otherwise the dictionary indexer throws.
		TileData tileData = tiles[tile];
		foreach (MapOreMarker value in tileData.markers.Values)
		{
			value.gameObject.SetActive(value: false);
			// Markers are detached from the tile before pooling so that they do not stay parented
			// to a tile that is hidden.
			value.GetComponent<RectTransform>().SetParent(null, worldPositionStays: false);
			markerPool.returnObject(value);
		}
		tileData.markers.Clear();
		tileData.unscannedChunks.Clear();
		tileData.scannedChunks.Clear();
		tileDataPool.returnObject(tileData);
		tiles.Remove(tile);
	}

	public override void onZoomMultiplierChanged(int multiplier)
	{
		foreach (TileData value in tiles.Values)
		{
			foreach (MapOreMarker marker in value.markers.Values)
			{
				marker.setZoomMultiplier(multiplier);
			}
		}
	}
}
