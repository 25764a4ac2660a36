/*
 * Each late update after the game has loaded, this system keeps an audio emitter at the camera and
 * sets its volume from how much exposed liquid is near the camera. A nine-chunk grid is filled
 * from the liquid system's generated chunks around the camera's chunk. Liquid cells inside a
 * sphere of maxDistance whose cell directly above holds no liquid are then counted. That count,
 * scaled by numberOfLiquidCellsForMaxVolume and maxVolume, becomes the target volume, which is
 * zero while the camera is underwater, and the AudioSource volume eases toward it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RENMETIX.Profiling;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LiquidSoundSystem : RENMETIX.SystemManager.System 
{
	private class Markers
	{
		public static readonly ProfilerMarker iterateCells = new ProfilerMarker("iterateCells");
	}
	
	private int maxDistance;
	private int numberOfLiquidCellsForMaxVolume;
	private float maxVolume;
	private float targetVolume;
	private float volumeLerpSpeed;
	
	private LiquidChunk9Grid grid;
	
	private int liquidCellCount;
	
	private GameObject emitter;
	private bool isGameLoadComplete;
	
	private bool isUnderwater;

	[EventHandler]
	private void handle(OnCameraIsUnderwaterChanged evt)
	{
		isUnderwater = evt.isUnderwater;
	}
	
	[EventHandler]
	private void handle(OnGameLoadCompleted a)
	{
		isGameLoadComplete = true;
	}


	[EventHandler]
	private void handle(OnLateUpdate a)
	{
		if (!isGameLoadComplete) return;
		
		Vector3 playerPosition = this.World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;
		this.emitter.transform.position = playerPosition;
		
		ChunkManager.convertWorldFloatCoordsToIntCoords(playerPosition, out Vector3Int playerPositionInt);
		ChunkManager.getChunkCoordsFromWorldCoords(playerPositionInt.x, playerPositionInt.z, out int chunkPositionX, out int chunkPositionZ);
		ulong centreChunkIdx = ChunkManager.calculateChunkIdx(chunkPositionX, chunkPositionZ);
		Dictionary<ulong, LiquidChunk> chunks = this.World.Systems.Get<LiquidSystem>().getGeneratedChunks();
		
		this.grid.fillGridData(chunks, centreChunkIdx);
		this.grid.decompressDataIfNecessary();
		
		// The box reaches maxDistance in every direction from the integer camera position, with y
		// kept within 0..255.
		var minPos = new Vector3Int(
			playerPositionInt.x - this.maxDistance,
			Math.Max(playerPositionInt.y - this.maxDistance, 0),
			playerPositionInt.z - this.maxDistance);
		Vector3Int maxPos = new Vector3Int(
			playerPositionInt.x + this.maxDistance,
			Math.Min(playerPositionInt.y + this.maxDistance, 255),
			playerPositionInt.z + this.maxDistance);
		float maxDistanceSqr = (float) this.maxDistance * this.maxDistance;
		
		using (Markers.iterateCells.Auto())
		{
			liquidCellCount = 0;

			for (int y = minPos.y; y <= maxPos.y; y++)
			{
				for (int z = minPos.z; z <= maxPos.z; z++)
				{
					for (int x = minPos.x; x <= maxPos.x; x++)
					{
						Vector3 cellCorner = new Vector3(x, y, z);
						Vector3 cellPos = cellCorner + new Vector3(0.5f, 0.5f, 0.5f);
						// The sphere test uses the cell centre, so a cell counts only if its
						// centre lies within maxDistance.
						if ((playerPosition - cellPos).sqrMagnitude > maxDistanceSqr) continue;
						// Coordinates become relative to the centre chunk's origin at 32 cells per
						// chunk, so cells in neighbouring chunks get x or z below 0 or at 32 and
						// above.
						Vector3Int cellPosInt = new Vector3Int(x, y, z) - new Vector3Int(chunkPositionX * 32, 0, chunkPositionZ * 32);
						if (grid.sampleLiquid(cellPosInt.x, cellPosInt.y, cellPosInt.z).liquidAmount != 0 && cellPosInt.y < 255)
						{
							// Only surface cells count: a liquid cell with liquid directly above
							// it is skipped.
							if (!(grid.sampleLiquid(cellPosInt.x, cellPosInt.y + 1, cellPosInt.z).liquidAmount > 0))
								this.liquidCellCount++;
						}
					}
				}
			}
		}

		if (this.isUnderwater)
		{
			this.targetVolume = 0;
		}
		else
		{
			// For example, 50 cells with numberOfLiquidCellsForMaxVolume 100 and maxVolume 0.8
			// give a target of 0.4.
			this.targetVolume = (float) this.liquidCellCount / this.numberOfLiquidCellsForMaxVolume * this.maxVolume;
		}
		
		AudioSource source = emitter.GetComponent<AudioSource>();
		// Each frame closes a fraction deltaTime * volumeLerpSpeed of the gap; at 0.016 s and
		// speed 5 that is 8% per frame.
		source.volume = Mathf.Lerp(source.volume, targetVolume, Time.deltaTime * volumeLerpSpeed);
	}
}
