/*
 * Lets a developer pick one terrain cell, move it with keys, mark it with a spawned visualizer and
 * send it to the chunk manager and both liquid systems. Ctrl+Shift+F3 raycasts from the main
 * camera against the Terrain layer. The hit point, or a nudged cell center, goes through
 * setDebugCellWorldPosition, which snaps it and calls refreshDebugCell. The flag and cell center
 * are saved and loaded, and the cell is sent again after loading completes.
 */
using System;
using MessagePack;
using UnityEngine;
using RENMETIX;

public class ChunkCellDebugSystem : RENMETIX.SystemManager.System
{
	/// <summary>
	/// Uses MessagePack integer keys, so changing key numbers stops older saves from reading back
	/// into these fields.
	/// </summary>
	[MessagePack.MessagePackObject(false)]
	public class SaveData
	{
		[MessagePack.KeyAttribute(0)]
		public bool isDebugCellSet;

		[MessagePack.KeyAttribute(1)]
		public UnityEngine.Vector3 cellCenter;
	}

	private bool isDebugCellSet;

	private UnityEngine.Vector3 cellCenter;

	private UnityEngine.GameObject visualizer;

	[EventHandler]
	private void handle(OnLateUpdate evt)
	{
		if (DebugInput.GetKeyDown(KeyCode.F3) && DebugInput.GetKey(KeyCode.LeftControl) && DebugInput.GetKey(KeyCode.LeftShift))
		{
			int mask = LayerMask.GetMask("Terrain");
			Camera camera = Camera.main;
			if (Physics.Raycast(new Ray(camera.transform.position, camera.transform.forward), out var hitInfo, float.MaxValue, mask))
			{
				// Only a collider that carries a RenderChunk counts; any other Terrain-layer hit
				// just logs.
				if (hitInfo.collider.TryGetComponent<RenderChunk>(out var _))
				{
					setDebugCellWorldPosition(hitInfo.point);
				}
				else
				{
					UnityEngine.Debug.Log("Missed!");
				}
			}
		}
		// The visualizer follows the flag: it is spawned from the Resources prefab when first
		// needed, moved to the cell center every frame, and destroyed when the flag is false.
		if (isDebugCellSet)
		{
			if (visualizer == null)
			{
				visualizer = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("ChunkDebugCellVisualizer"));
			}
			visualizer.transform.position = cellCenter;
		}
		else if (visualizer != null)
		{
			UnityEngine.Object.Destroy(visualizer);
			visualizer = null;
		}
		// Each nudge goes back through setDebugCellWorldPosition, so the cell is snapped again and
		// refreshed.
		if (isDebugCellSet)
		{
			if (DebugInput.GetKeyDown(KeyCode.LeftArrow))
			{
				setDebugCellWorldPosition(cellCenter + new UnityEngine.Vector3(-1f, 0f, 0f));
			}
			if (DebugInput.GetKeyDown(KeyCode.RightArrow))
			{
				setDebugCellWorldPosition(cellCenter + new UnityEngine.Vector3(1f, 0f, 0f));
			}
			if (DebugInput.GetKeyDown(KeyCode.DownArrow))
			{
				setDebugCellWorldPosition(cellCenter + new UnityEngine.Vector3(0f, 0f, -1f));
			}
			if (DebugInput.GetKeyDown(KeyCode.UpArrow))
			{
				setDebugCellWorldPosition(cellCenter + new UnityEngine.Vector3(0f, 0f, 1f));
			}
			if (DebugInput.GetKeyDown(KeyCode.PageUp))
			{
				setDebugCellWorldPosition(cellCenter + new UnityEngine.Vector3(0f, 1f, 0f));
			}
			if (DebugInput.GetKeyDown(KeyCode.PageDown))
			{
				setDebugCellWorldPosition(cellCenter + new UnityEngine.Vector3(0f, -1f, 0f));
			}
		}
	}

	/// <summary>
	/// Snaps a position to the center of its unit cell: each axis is truncated toward zero, then
	/// shifted half a unit in the direction of its sign. For example, 3.7 gives 3.5 and -2.3 gives
	/// -2.5. Nudges stay on centers: 3.5+1 snaps to 4.5, and 0.5-1 snaps to -0.5.
	/// </summary>
	public void setDebugCellWorldPosition(UnityEngine.Vector3 worldPos)
	{
		cellCenter = new UnityEngine.Vector3((int)worldPos.x, (int)worldPos.y, (int)worldPos.z) + new UnityEngine.Vector3(0.5f * Mathf.Sign(worldPos.x), 0.5f * Mathf.Sign(worldPos.y), 0.5f * Mathf.Sign(worldPos.z));
		isDebugCellSet = true;
		refreshDebugCell();
	}

	/// <summary>
	/// Maps the cell center to a chunk id and an index into that chunk's terrain byte array. It
	/// marks that cell in the chunk manager, flags the chunk's visuals dirty and passes the same
	/// pair to both liquid systems.
	/// </summary>
	private unsafe void refreshDebugCell()
	{
		ChunkManager.convertWorldFloatCoordsToIntCoords(cellCenter, out var intCoords);
		ChunkManager.getChunkIdxAndTerrainArrayIdxFromWorldCoords(intCoords.x, intCoords.y, intCoords.z, out var chunkId, out var terrainArrayIdx);
		ChunkManager.chunkManager_setDebugChunkCell(chunkId, terrainArrayIdx);
		ChunkManager.flagChunkVisualsAsDirty(chunkId, true, true);
		base.World.Systems.Get<LiquidSystem>().setDebugCell(chunkId, (int)terrainArrayIdx);
		base.World.Systems.Get<LiquidRenderSystem>().setDebugCell(chunkId, (int)terrainArrayIdx);
		// These defaults are logged when the chunk has no terrain pointer or its byte has no block
		// template.
		byte terrainId = byte.MaxValue;
		string terrainIdentifier = "Invalid";
		byte* ptr = ChunkManager.chunkManager_getTerrainPtr(chunkId);
		if (ptr != null)
		{
			terrainId = ptr[terrainArrayIdx];
			TerrainBlockType terrainBlockType = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainId);
			if (terrainBlockType != null)
			{
				terrainIdentifier = terrainBlockType.identifier;
			}
		}
		UnityEngine.Debug.Log($"Set Debug Cell: Pos={cellCenter}, Cell={terrainArrayIdx}, Chunk={chunkId}, TerrainId={terrainId}, TerrainIdentifier={terrainIdentifier}");
	}

	[EventHandler]
	private void handle(OnSaveGame evt)
	{
		evt.save.chunkCellDebugSystemSaveData = new SaveData
		{
			isDebugCellSet = isDebugCellSet,
			cellCenter = cellCenter
		};
	}

	[EventHandler]
	private void handle(OnLoadGame evt)
	{
		SaveData saveData = evt.save.chunkCellDebugSystemSaveData;
		// A save without this data leaves the current state as it is.
		if (saveData != null)
		{
			isDebugCellSet = saveData.isDebugCellSet;
			cellCenter = saveData.cellCenter;
		}
	}

	[EventHandler]
	private void handle(OnGameLoadCompleted evt)
	{
		// OnLoadGame only restores the fields, so the cell is sent out again here.
		if (isDebugCellSet)
		{
			refreshDebugCell();
		}
	}
}
