/*
 * Draws markers for scanned resources of one resource type on the map tiles currently shown. When
 * a tile is shown, every chunk it covers starts in an unscanned list. Each refresh moves the
 * chunks the tracker now reports as scanned into the scanned list, then creates one pooled marker
 * for each scannable in those chunks that has no marker yet. Hiding a tile returns its markers and
 * its TileData to their pools. Enabling or disabling the layer only changes marker visibility.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;
using UnityEngine.Assertions;

public class MapLayer_ScannableResource : MapLayer
{
	protected struct ChunkData
	{
		public ulong id;
		public int   localX;
		public int   localZ;
	}

	/// <summary>
	/// A struct stored by value in tiles. Its lists and dictionary are references, so changes made
	/// to them through a copy reach the stored entry; the tile field is set before the entry is
	/// stored.
	/// </summary>
	protected struct TileData
	{
		public MapTile                            tile;
		public List<ChunkData>                    unscannedChunks;
		public List<ChunkData>                    scannedChunks;
		public Dictionary<ulong, MapOreMarker> markers;
	}

	/// <summary>
	/// A set with a single element, in the form gatherScannablesForChunk takes.
	/// </summary>
	private HashSet<HashId>                   resourceTypes;
	private SimpleObjectPool<MapOreMarker> markerPool;
	private SimpleObjectPool<TileData>        tileDataPool;

	private Dictionary<MapTile, TileData> tiles              = new Dictionary<MapTile, TileData>();
	/// <summary>
	/// A reused buffer, cleared before each chunk's gather, so no new list is made per chunk.
	/// </summary>
	private List<Scannable>               gatheredScannables = new List<Scannable>();

	public MapLayer_ScannableResource(HashId layerId, HashId resourceType, string name, MapOreMarker oreMarkerPrefab)
		: base(layerId, name)
	{
		resourceTypes = new HashSet<HashId> { resourceType };

		markerPool = new SimpleObjectPool<MapOreMarker>(() =>
		{
			return (UnityEngine.Object.Instantiate(oreMarkerPrefab)).GetComponent<MapOreMarker>();
		});

		tileDataPool = new SimpleObjectPool<TileData>(() =>
		{
			// Only the collections are created here; tile is assigned when the object is taken in
			// onShowTile.
			return new TileData {
				unscannedChunks = new List<ChunkData>(),
				scannedChunks   = new List<ChunkData>(),
				markers         = new Dictionary<ulong, MapOreMarker>(),
			};
		});
	}

	public override void OnEnable()
	{
		base.OnEnable();

		foreach (TileData tileData in tiles.Values)
		{
			foreach (MapOreMarker marker in tileData.markers.Values)
			{
				marker.gameObject.SetActive(true);
			}
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();

		foreach (TileData tileData in tiles.Values)
		{
			foreach (MapOreMarker marker in tileData.markers.Values)
			{
				marker.gameObject.SetActive(false);
			}
		}
	}

	public override void onShowTile(MapTile tile)
	{
		TileData tileData = tileDataPool.getObject();
		tileData.tile = tile;

		int numChunks = tile.chunksPerTile;
		int chunkX    = tile.lastChunkX;
		int chunkZ    = tile.lastChunkZ;

		// Covers a square of chunksPerTile by chunksPerTile chunks starting at lastChunkX and
		// lastChunkZ. Example: 4 chunks per tile starting at (8, 12) queues chunks 8..11 by
		// 12..15, with local coordinates 0..3.
		for (int z = 0; z < numChunks; ++z)
		{
			for (int x = 0; x < numChunks; ++x)
			{
				ulong id = ChunkManager.calculateChunkIdx(chunkX + x, chunkZ + z);
				tileData.unscannedChunks.Add(new ChunkData()
				{
					id     = id,
					localX = x,
					localZ = z,
				});
			}
		}

		tiles[tile] = tileData;

		// Runs a first refresh so chunks that are already scanned get their markers right away.
		onRefreshTile(tile);
	}

	public override void onRefreshTile(MapTile tile)
	{
		// The dictionary indexer throws KeyNotFoundException for a tile that is not currently
		// shown, so onShowTile must come first.
		TileData tileData = tiles[tile];

		// Find all newly scanned chunks
		ScannedChunkTrackingSystem scannedChunkTrackingSystem = GameRoot.World.Systems.Get<ScannedChunkTrackingSystem>();
		for (int i = 0; i < tileData.unscannedChunks.Count; ++i)
		{
			ChunkData chunkData = tileData.unscannedChunks[i];
			if (scannedChunkTrackingSystem.isScanned(chunkData.id))
			{
				// Swap with last and pop
				int lastIdx = tileData.unscannedChunks.Count - 1;
				// Swap-and-pop removes the chunk in constant time without keeping the order;
				// decrementing i rechecks this slot, which now holds the former last chunk.
				tileData.unscannedChunks[i] = tileData.unscannedChunks[lastIdx];
				tileData.unscannedChunks.RemoveAt(lastIdx);
				--i;

				// Add to scanned list
				tileData.scannedChunks.Add(chunkData);
			}
		}

		// Find all ores of our type in the newly scanned chunks
		ScannableTrackingSystem scannableTrackingSystem = GameRoot.World.Systems.Get<ScannableTrackingSystem>();
		// Every scanned chunk is gathered again on each refresh; the marker check below keeps
		// repeated scannables from getting a second marker.
		foreach (ChunkData chunkData in tileData.scannedChunks)
		{
			gatheredScannables.Clear();
			scannableTrackingSystem.gatherScannablesForChunk(
				chunkData.id
				, resourceTypes
				, gatheredScannables
				, ResearchSystem.getMiningHardnessLevelUnlocks()
			);

			foreach (Scannable scannable in gatheredScannables)
			{
				// Skip if we already have a marker
				if (tileData.markers.ContainsKey(scannable.id))
					continue;

				// Check unlock states
				bool isUnreachable = false;
				// A scannable is marked unreachable when it needs a mining hardness unlock the
				// tracker does not have; any other required unlock is ignored here.
				foreach (HashId unlockId in scannable.requiredUnlocks)
				{
					if (ResearchSystem.getMiningHardnessLevelUnlocks().Contains(unlockId))
					{
						if (!scannableTrackingSystem.hasUnlock(unlockId))
						{
							isUnreachable = true;
							break;
						}
					}
				}

				// Calculate resource bounds
				Vector2 resourceDims = new Vector2(
					scannable.aabbSize.x + 6f,
					scannable.aabbSize.z + 6f
				);

				// The footprint is the AABB size plus 6 on each axis. The center is the chunk's
				// start (chunk index times 32), plus the local AABB position, plus half the
				// footprint, made relative to the tile center and then shifted back 3. Example:
				// chunk 10, local x 5, size x 4 gives a width of 10 and x = 320 + 5 + 5 - 3 = 327,
				// minus the tile center.
				int   chunkStartOffsetX = (tileData.tile.lastChunkX + chunkData.localX) * 32;
				float resourceCenterX   = chunkStartOffsetX + scannable.chunkLocalAABBPos.x + resourceDims.x / 2f;
				int   chunkStartOffsetZ = (tileData.tile.lastChunkZ + chunkData.localZ) * 32;
				float resourceCenterZ   = chunkStartOffsetZ + scannable.chunkLocalAABBPos.z + resourceDims.y / 2f;

				Vector2 resourceCenter = new Vector2(resourceCenterX, resourceCenterZ) - tileData.tile.chunkCenterCoord;
				resourceCenter.x -= 3f;
				resourceCenter.y -= 3f;

				string tooltip = scannable.mapTooltipText;
				if (isUnreachable)
					tooltip = scannable.unreachableMapTooltipText;
				MapOreMarker marker = markerPool.getObject();
				// Parented without keeping the world position, so the marker is laid out relative
				// to the tile; onHideTile detaches it again before pooling.
				marker.GetComponent<RectTransform>().SetParent(tileData.tile.transform, false);
				marker.init(
					tooltip,
					scannable.mapColor,
					resourceDims,
					resourceCenter,
					lastZoomMultiplier,
					!isUnreachable
				);
				// Follows the layer's current state, so markers built while the layer is off stay
				// hidden until OnEnable activates them.
				marker.gameObject.SetActive(isEnabled);

				// Keyed by scannable id, which the skip check above relies on.
				tileData.markers[scannable.id] = marker;
			}
		}
	}

	public override void onHideTile(MapTile tile)
	{
		TileData tileData = tiles[tile];

		foreach (MapOreMarker marker in tileData.markers.Values)
		{
			// Markers are hidden and unparented before they go back to the pool, so a reused
			// marker does not appear under its old tile.
			marker.gameObject.SetActive(false);
			marker.GetComponent<RectTransform>().SetParent(null, false);
			markerPool.returnObject(marker);
		}
		tileData.markers.Clear();

		// The lists are cleared but kept, so pooled TileData reuses their storage the next time a
		// tile is shown.
		tileData.unscannedChunks.Clear();
		tileData.scannedChunks.Clear();

		tileDataPool.returnObject(tileData);
		tiles.Remove(tile);
	}

	public override void onZoomMultiplierChanged(int multiplier)
	{
		foreach (TileData tileData in tiles.Values)
		{
			foreach (MapOreMarker marker in tileData.markers.Values)
			{
				// Only markers on shown tiles are updated here; markers created later get
				// lastZoomMultiplier through init.
				marker.setZoomMultiplier(multiplier);
			}
		}
	}
}
