/*
 * Keeps one R8 3D lightmap covering a square sliding window of chunks, with a 34x258x34 block per
 * window slot, and publishes it to shaders as globals. Finished per-chunk data arrives through the
 * static list mt_finishedLightmapData under a lock. Each late update, up to one item per transfer
 * texture is uploaded to a round-robin transfer texture, and its data object goes back to
 * mt_lightmapDataPool. Prebuilt command buffers then copy each transfer texture into its chunk's
 * slot on the GPU. While a game loads, updates pause and queued data is written straight into the
 * lightmap's pixels afterward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using RENMETIX;

public class ChunkLightmapSystem : RENMETIX.SystemManager.System
{
	/// <summary>
	/// A pending copy: which transfer texture carries which chunk's data to which window slot.
	/// </summary>
	private struct Transfer
	{
		public int slidingWindowIdx;

		public int transferTextureIdx;

		public Texture3D transferTexture;

		public RenderChunk.ChunkLightmapData lightmapData;
	}

    private class Markers
    {
        public static readonly RENMETIX.Profiling.ProfilerMarker fillTransferMaps = new RENMETIX.Profiling.ProfilerMarker("fillTransferMaps");

        public static readonly RENMETIX.Profiling.ProfilerMarker collectTransfers = new RENMETIX.Profiling.ProfilerMarker("collectTransfers");

        public static readonly RENMETIX.Profiling.ProfilerMarker clearCommandBuffers = new RENMETIX.Profiling.ProfilerMarker("clearCommandBuffers");

        public static readonly RENMETIX.Profiling.ProfilerMarker submitCommandBuffers = new RENMETIX.Profiling.ProfilerMarker("submitCommandBuffers");
    }

	private LoadBalancingSystem.Section loadBalancingSection;

	/// <summary>
	/// Also caps how many chunk lightmaps are uploaded per late update.
	/// </summary>
	public static int NUMBER_OF_LIGHTMAP_TRANSFER_TEXTURES = 8;

	private bool isLightmapUpdatingPaused;

	private int nextLightmapTransferTextureIdx;

	/// <summary>
	/// Static, and always read or changed under a lock on the list itself.
	/// </summary>
	public static List<RenderChunk.ChunkLightmapData> mt_finishedLightmapData = new List<RenderChunk.ChunkLightmapData>();

	public static List<RenderChunk.ChunkLightmapData> mt_lightmapDataPool = new List<RenderChunk.ChunkLightmapData>();

	private List<Transfer> lightmapTransfers = new List<Transfer>();

	private Texture3D[] transferTextures;

	private CommandBuffer[][] transferCommandBuffers;

	private List<CommandBuffer> activeCommandBuffers = new List<CommandBuffer>();

	private List<RenderChunk.ChunkLightmapData> finishedLightmapDataBeingProcessed = new List<RenderChunk.ChunkLightmapData>();

	private Vector3Int lightmapTextureSize;

	private int chunkRenderDistance;

	private Texture3D lightmap;

	public ChunkLightmapSystem(int chunkRenderDistance)
	{
		this.chunkRenderDistance = chunkRenderDistance;
		// The static list outlives instances, so leftover data is dropped here.
		mt_finishedLightmapData.Clear();
	}

	public override void OnAddedToWorld()
	{
		// Width and depth hold 2d+1 slots of 34 cells each, for render distance d. For example,
		// d=2 gives 170x258x170.
		lightmapTextureSize = new Vector3Int(34 * (chunkRenderDistance * 2 + 1), 258, 34 * (chunkRenderDistance * 2 + 1));
		lightmap = new Texture3D(lightmapTextureSize.x, lightmapTextureSize.y, lightmapTextureSize.z, TextureFormat.R8, mipChain: false);
		lightmap.filterMode = FilterMode.Point;
		lightmap.wrapMode = TextureWrapMode.Clamp;
		Shader.SetGlobalTexture("_globalOcclusionTexture", lightmap);
		Shader.SetGlobalVector("_globalLightmapStepSize", new Vector3(1f / (float)lightmapTextureSize.x, 1f / (float)lightmapTextureSize.y, 1f / (float)lightmapTextureSize.z));
		Shader.SetGlobalVector("_globalLightmapTextureSize", new Vector3(lightmapTextureSize.x, lightmapTextureSize.y, lightmapTextureSize.z));
		transferTextures = new Texture3D[NUMBER_OF_LIGHTMAP_TRANSFER_TEXTURES];
		for (int i = 0; i < transferTextures.Length; i++)
		{
			Texture3D transferTexture = new Texture3D(34, 258, 34, TextureFormat.R8, mipChain: false);
			transferTexture.filterMode = FilterMode.Bilinear;
			transferTexture.wrapMode = TextureWrapMode.Clamp;
			transferTextures[i] = transferTexture;
		}
		// Prebuilds one copy buffer per slot and transfer texture. Depth slice z goes to lightmap
		// slice z+slotZ*34 at x offset slotX*34, with slotX=j/width and slotZ=j%width. For
		// example, width 5 and j=7 give slotX 1 and slotZ 2.
		int windowWidth = chunkRenderDistance * 2 + 1;
		int slotCount = windowWidth * windowWidth;
		transferCommandBuffers = new CommandBuffer[slotCount][];
		for (int j = 0; j < transferCommandBuffers.Length; j++)
		{
			CommandBuffer[] slotCommandBuffers = new CommandBuffer[transferTextures.Length];
			for (int k = 0; k < slotCommandBuffers.Length; k++)
			{
				CommandBuffer commandBuffer = new CommandBuffer();
				commandBuffer.name = $"ChunkLightmapTransfer{k}";
				slotCommandBuffers[k] = commandBuffer;
				int slotX = j / windowWidth;
				int slotZ = j % windowWidth;
				Texture3D sourceTexture = transferTextures[k];
				for (int z = 0; z < 34; z++)
				{
					commandBuffer.CopyTexture(sourceTexture, z, 0, 0, 0, 34, 258, lightmap, z + slotZ * 34, 0, slotX * 34, 0);
				}
			}
			transferCommandBuffers[j] = slotCommandBuffers;
		}
		loadBalancingSection = base.World.Systems.Get<LoadBalancingSystem>().CreateSection("ChunkLightmapSystem", delegate
		{
		});
	}

	[EventHandler]
	private void handle(OnGameLoadStarted evt)
	{
		// Pausing lets load-time data queue up for the bulk write below.
		isLightmapUpdatingPaused = true;
	}

	[EventHandler]
	private void handle(OnGameLoadCompleted evt)
	{
		lock (mt_finishedLightmapData)
		{
			finishedLightmapDataBeingProcessed.AddRange(mt_finishedLightmapData);
			mt_finishedLightmapData.Clear();
		}
		// Source rows are 34 bytes and slices are 34*258 = 8772 bytes. Row j of slice i goes to
		// lightmap slice i+slotZ*34, row j, column slotX*34, the same layout the command buffers
		// use. Chunks with no window slot are skipped.
		Unity.Collections.NativeArray<byte> pixelData = lightmap.GetPixelData<byte>(0);
		int windowWidth = chunkRenderDistance * 2 + 1;
		foreach (RenderChunk.ChunkLightmapData lightmapData in finishedLightmapDataBeingProcessed)
		{
			if (ChunkManager.tryGetChunkSlidingWindowIdx(lightmapData.chunkId, out var idx))
			{
				int slotX = idx / windowWidth;
				int slotZ = idx % windowWidth;
				for (int i = 0; i < 34; i++)
				{
					for (int j = 0; j < 258; j++)
					{
						int sourceIndex = 8772 * i + j * 34;
						int destinationIndex = lightmapTextureSize.x * lightmapTextureSize.y * (i + slotZ * 34) + j * lightmapTextureSize.x + slotX * 34;
						int length = 34;
						Unity.Collections.NativeArray<byte>.Copy(lightmapData.lightmap, sourceIndex, pixelData, destinationIndex, length);
					}
				}
			}
		}
		// Uploads once and releases the CPU copy, so later updates go only through GPU copies.
		lightmap.Apply(updateMipmaps: false, makeNoLongerReadable: true);
		finishedLightmapDataBeingProcessed.Clear();
		isLightmapUpdatingPaused = false;
	}

	public override void OnRemovedFromWorld()
	{
		UnityEngine.Object.Destroy(lightmap);
		foreach (Texture3D transferTexture in transferTextures)
		{
			UnityEngine.Object.Destroy(transferTexture);
		}
		transferTextures = null;
	}

	[EventHandler]
	private void handle(OnLateUpdate lateUpdate)
	{
		if (isLightmapUpdatingPaused)
		{
			return;
		}
		using (loadBalancingSection.Auto())
		{
			CameraEvent evt = CameraEvent.BeforeLighting;
			Camera camera = base.World.Systems.Get<CameraFrustumSystem>().getCamera();
			lock (mt_finishedLightmapData)
			{
				finishedLightmapDataBeingProcessed.AddRange(mt_finishedLightmapData);
				mt_finishedLightmapData.Clear();
			}
			using (ChunkLightmapSystem.Markers.collectTransfers.Auto())
			{
				// Every inspected item is counted and removed, including those with no window
				// slot. The loop stops when each transfer texture has one item, leaving the rest
				// for later frames.
				int processedCount = 0;
				lightmapTransfers.Clear();
				foreach (RenderChunk.ChunkLightmapData lightmapData in finishedLightmapDataBeingProcessed)
				{
					if (ChunkManager.tryGetChunkSlidingWindowIdx(lightmapData.chunkId, out var idx))
					{
						lightmapTransfers.Add(new Transfer
						{
							transferTexture = transferTextures[nextLightmapTransferTextureIdx],
							transferTextureIdx = nextLightmapTransferTextureIdx,
							lightmapData = lightmapData,
							slidingWindowIdx = idx
						});
						nextLightmapTransferTextureIdx = (nextLightmapTransferTextureIdx + 1) % transferTextures.Length;
					}
					processedCount++;
					if (lightmapTransfers.Count >= transferTextures.Length)
					{
						break;
					}
				}
				finishedLightmapDataBeingProcessed.RemoveRange(0, processedCount);
			}
			using (ChunkLightmapSystem.Markers.fillTransferMaps.Auto())
			{
				foreach (Transfer lightmapTransfer in lightmapTransfers)
				{
					// The data is uploaded first, then the data objects are returned to the pool
					// under its lock.
					lightmapTransfer.transferTexture.GetPixelData<byte>(0).CopyFrom(lightmapTransfer.lightmapData.lightmap);
					lightmapTransfer.transferTexture.Apply(updateMipmaps: false, makeNoLongerReadable: false);
				}
				lock (mt_lightmapDataPool)
				{
					foreach (Transfer lightmapTransfer2 in lightmapTransfers)
					{
						mt_lightmapDataPool.Add(lightmapTransfer2.lightmapData);
					}
				}
			}
			using (ChunkLightmapSystem.Markers.clearCommandBuffers.Auto())
			{
				// The previous frame's copies are detached here, so each buffer stays on the
				// camera only until the next late update.
				foreach (CommandBuffer activeCommandBuffer in activeCommandBuffers)
				{
					camera.RemoveCommandBuffer(evt, activeCommandBuffer);
				}
				activeCommandBuffers.Clear();
			}
			using (ChunkLightmapSystem.Markers.submitCommandBuffers.Auto())
			{
				foreach (Transfer lightmapTransfer3 in lightmapTransfers)
				{
					int slidingWindowIdx = lightmapTransfer3.slidingWindowIdx;
					CommandBuffer commandBuffer = transferCommandBuffers[slidingWindowIdx][lightmapTransfer3.transferTextureIdx];
					camera.AddCommandBuffer(evt, commandBuffer);
					activeCommandBuffers.Add(commandBuffer);
				}
			}
		}
	}

	public override void DrawEditor(EditorGUI gui)
	{
		gui.Checkbox("Pause Lightmap Updates", ref isLightmapUpdatingPaused);
		gui.Object("Lightmap", lightmap);
		for (int i = 0; i < transferTextures.Length; i++)
		{
			gui.ObjectField($"Transfer Texture{i}:", ref transferTextures[i]);
		}
	}
}
