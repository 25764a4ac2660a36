/*
 * Turns queued liquid chunk ids into mesh data on worker jobs. queueChunk records a chunk in a
 * pending list. processMeshes runs on the load and late-update events; it waits until the chunk
 * and its eight neighbours have generated liquid, copies their liquid and terrain arrays into
 * allocator buffers, and queues one low-priority job per chunk. Each job (processNextMesh) takes
 * one in-progress item, decompresses its buffers, fills the 3x3 grid, meshes it and adds the
 * result to a locked finished list that getFinishedChunks drains. The in-progress queue, the
 * finished list, the mesher pool and a chunks-in-progress counter are shared between the main
 * thread and the jobs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RENMETIX;
using C3.Profiling;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Rendering;
using Unity.Mathematics;

/// <summary>
/// Copies of the liquid content, liquid amount and terrain arrays for one chunk, any of which may
/// still be compressed.
/// </summary>
public struct ChunkBlock
{
  /// <summary>
  /// A buffer taken from the block allocator. blockCompressedSize is 0 when block already holds raw
  /// data, and otherwise holds the number of compressed bytes in it.
  /// </summary>
  public struct Block
  {
    public int blockCompressedSize;
    public byte[] block;

    public void decompressIfNecessary(BlockAllocator<byte> blockAllocator, ZSTDCompressor compressor)
    {
      // Compressed data is expanded into a fresh 64*64*64 (262144 byte) buffer, and the compressed
      // buffer goes back to the allocator. Resetting the size to 0 makes a second call do nothing.
      if (blockCompressedSize > 0)
      {
        var newBlock = blockAllocator.allocate(64 * 64 * 64);

        compressor.decompressDCtx(newBlock, newBlock.Length, block, blockCompressedSize);
        blockAllocator.free(block);

        block = newBlock;
        blockCompressedSize = 0;
      }
    }
  }

  public Block liquidAmountBlock;
  public Block liquidContentBlock;
  public Block terrainBlock;

  /// <summary>
  /// Block is a struct, so callers must store this ChunkBlock back where they got it, or the
  /// swapped buffers are lost.
  /// </summary>
  public void decompressIfNecessary(BlockAllocator<byte> blockAllocator, ZSTDCompressor compressor)
  {
    liquidAmountBlock.decompressIfNecessary(blockAllocator, compressor);
    liquidContentBlock.decompressIfNecessary(blockAllocator, compressor);
    terrainBlock.decompressIfNecessary(blockAllocator, compressor);
  }
}

/// <summary>
/// Pooled work item handed from processMeshes to one job: the queued chunk, its freshly allocated
/// writable mesh data, and the nine ChunkBlocks keyed by chunk id.
/// </summary>
public sealed class InProgressLiquidChunk
{
  public QueuedLiquidChunk queuedChunk;
  public LiquidChunk9Grid grid = new LiquidChunk9Grid();
  public Mesh.MeshDataArray meshDataArray;
  public Dictionary<ulong, ChunkBlock> chunkBlocks = new Dictionary<ulong, ChunkBlock>();
}

/// <summary>
/// Result of one meshing job. updateTick is the tick at which the chunk was queued, and whoever
/// takes meshDataArray must apply or dispose it.
/// </summary>
public sealed class FinishedLiquidChunk
{
  public ulong chunkId;
  public int updateTick;
  public Mesh.MeshDataArray meshDataArray;
  public Bounds bounds;
  public bool requiresPrepass;
}

public sealed class LiquidMeshingSystem : SystemManager.System
{
  /// <summary>
  /// Incremented on the main thread when a chunk is queued and decremented by the job that finishes
  /// it, so both sides use Interlocked.
  /// </summary>
  private int numberOfChunksInProgress;

  /// <summary>
  /// Cached delegate, so queuing a job does not create a new one each time; the system itself is
  /// passed as the job's state.
  /// </summary>
  private Action<object> processMeshAsyncCallbackCB = processMeshAsyncCallback;

  /// <summary>
  /// Used only from the main-thread paths shown, so it has no lock, unlike the queue and list
  /// shared with jobs.
  /// </summary>
  private List<QueuedLiquidChunk> pendingQueuedChunks = new List<QueuedLiquidChunk>();
  private Queue<InProgressLiquidChunk> inProgressChunks = new Queue<InProgressLiquidChunk>();

  private SimpleObjectPoolMT<InProgressLiquidChunk> inProgressLiquidChunkPool = new SimpleObjectPoolMT<InProgressLiquidChunk>(() => new InProgressLiquidChunk());
  private Queue<LiquidMesher> freeMeshers = new Queue<LiquidMesher>();

  private List<FinishedLiquidChunk> finishedChunks = new List<FinishedLiquidChunk>();

  private LiquidTuning tuning;
  private BlockAllocator<byte> chunkBlockAllocator;

  /// <summary>
  /// Caps how many ready chunks processMeshes hands to jobs per call; the rest stay pending for
  /// later calls.
  /// </summary>
  private int maxNumberOfMeshesToPushPerFrame = 8;
  /// <summary>
  /// Advanced once per processMeshes call and stamped into each queued chunk, which lets the
  /// renderer tell older meshes from newer ones.
  /// </summary>
  private int currentUpdateTick;

  private static class Markers
  {
    public static readonly ProfilerMarker queueChunk = new ProfilerMarker("queueChunk");
    public static readonly ProfilerMarker fillGridData = new ProfilerMarker("fillGridData");
    public static readonly ProfilerMarker gatherChunksReadyForMeshing = new ProfilerMarker("gatherChunksReadyForMeshing");
    public static readonly ProfilerMarker sortPendingChunks = new ProfilerMarker("moveReadyChunksIntoTheMeshingQueue");
    public static readonly ProfilerMarker gatherChunkData = new ProfilerMarker("gatherChunkData");
    public static readonly ProfilerMarker queueChunks = new ProfilerMarker("queueChunks");
    public static readonly ProfilerMarker queueJobs = new ProfilerMarker("queueJobs");
    
  }

  public override void OnAddedToWorld()
  {
    tuning = Resources.Load<LiquidTuning>("LiquidTuning");
    // Two preset buffer sizes, 64*64*4 (16384) and 64*64*64 (262144) bytes, with eight of each
    // preallocated.
    chunkBlockAllocator = new BlockAllocator<byte>(new BlockAllocator<byte>.BlockDetails[]
    {
      new BlockAllocator<byte>.BlockDetails { blockSize = 64 * 64 * 4, numberOfPreallocatedBlocks = 8 },
      new BlockAllocator<byte>.BlockDetails { blockSize = 64 * 64 * 64, numberOfPreallocatedBlocks = 8 },
    });
  }

  /// <summary>
  /// Only records the request; nothing is copied until processMeshes finds the chunk and its
  /// neighbours generated. Queuing the same id twice adds two entries. The world origin is the
  /// chunk coordinates times 32, so chunk (3, -2) starts at (96, -64).
  /// </summary>
  public void queueChunk(ulong chunkId)
  {
    Interlocked.Increment(ref numberOfChunksInProgress);
    using (LiquidMeshingSystem.Markers.queueChunk.Auto())
    {
      ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out var chunkX, out var chunkZ);
      var qcd = new QueuedLiquidChunk
      {
        chunkId = chunkId,
        updateTick = currentUpdateTick,
        isReadyForMeshing = false,
        worldX = chunkX * 32,
        worldZ = chunkZ * 32,
      };
      pendingQueuedChunks.Add(qcd);
    }
  }

  /// <summary>
  /// Runs on a job worker. It is static so the delegate can be created once and reach the system
  /// through the state object.
  /// </summary>
  private static void processMeshAsyncCallback(object data)
  {
    var thisObj = (LiquidMeshingSystem)data;

    thisObj.processNextMesh();
  }

  /// <summary>
  /// Each queued job dequeues one item, matching the one item processMeshes enqueued before queuing
  /// it.
  /// </summary>
  private void processNextMesh()
  {
    InProgressLiquidChunk qcd = null;
    lock (inProgressChunks)
    {
      qcd = inProgressChunks.Dequeue();
    }

    // Meshers are pooled and each is used by one job at a time; the mesher's own compressor does
    // the decompression.
    var mesher = getNewMesher();

    ChunkManager.getChunkCoordsFromChunkIdx(qcd.queuedChunk.chunkId, out var chunkX, out var chunkZ);
    for (var y = -1; y <= 1; y++)
    {
      for (var x = -1; x <= 1; x++)
      {
        // Walks the same 3x3 neighbourhood that processMeshes filled, so every dictionary lookup
        // finds an entry.
        var chunkId = ChunkManager.calculateChunkIdx(chunkX + x, chunkZ + y);
        var chunkBlocks = qcd.chunkBlocks[chunkId];
        chunkBlocks.decompressIfNecessary(chunkBlockAllocator, mesher.compressor);
        qcd.grid.setChunkData(x, y,
          chunkBlocks.liquidContentBlock.block,
          chunkBlocks.liquidAmountBlock.block,
          chunkBlocks.terrainBlock.block);
        // Writes the struct back so the loop below frees the decompressed buffers, not the
        // compressed ones that were already freed.
        qcd.chunkBlocks[chunkId] = chunkBlocks;
      }
    }

    // The mesh data array allocated on the main thread is filled here and passed on inside the
    // finished chunk.
    var finishedChunk = mesher.mesh(qcd.queuedChunk.chunkId, qcd.grid, null,
      qcd.queuedChunk.worldX, qcd.queuedChunk.worldZ, qcd.meshDataArray);

    finishedChunk.updateTick = qcd.queuedChunk.updateTick;
    lock (finishedChunks)
      finishedChunks.Add(finishedChunk);

    // All nine chunks' buffers go back to the allocator, and the dictionary is emptied before the
    // item returns to the pool for reuse.
    foreach (var csmd in qcd.chunkBlocks)
    {
      chunkBlockAllocator.free(csmd.Value.liquidContentBlock.block);
      chunkBlockAllocator.free(csmd.Value.liquidAmountBlock.block);
      chunkBlockAllocator.free(csmd.Value.terrainBlock.block);
    }
    qcd.chunkBlocks.Clear();

    inProgressLiquidChunkPool.returnObject(qcd);
    freeMesher(mesher);
    Interlocked.Decrement(ref numberOfChunksInProgress);
  }

  private LiquidMesher getNewMesher()
  {
    lock (freeMeshers)
    {
      if (freeMeshers.Count == 0)
      {
        return new LiquidMesher(tuning);
      }
      return freeMeshers.Dequeue();
    }
  }

  private void freeMesher(LiquidMesher mesher)
  {
    lock (freeMeshers)
    {
      freeMeshers.Enqueue(mesher);
    }
  }

  [EventHandler]
  void handle(OnGameLoadUpdate _)
  {
    processMeshes();
  }

  [EventHandler]
  void handle(OnLateUpdate _)
  {
    processMeshes();
  }

  /// <summary>
  /// A chunk is ready only when liquid for itself and all eight neighbours has been generated.
  /// Terrain for the center still being unavailable at that point is treated as an error.
  /// </summary>
  private bool areAllNeighbourChunksReadyForMeshing(ulong centerChunkId, Dictionary<ulong, LiquidChunk> chunks)
  {
    if (!chunks.TryGetValue(centerChunkId, out var centerChunk))
    {
      return false;
    }

    ChunkManager.getChunkCoordsFromChunkIdx(centerChunkId, out var centerChunkX, out var centerChunkZ);

    for (var y = -1; y <= 1; y++)
    {
      for (var x = -1; x <= 1; x++)
      {
        var chunkId = ChunkManager.calculateChunkIdx(centerChunkX + x, centerChunkZ + y);
        if (!chunks.TryGetValue(chunkId, out var chunk))
        {
          return false;
        }
      }
    }

    var chunkGenerated = ChunkManager.chunks_canPushMeshGenerationJob(centerChunkId);
    if (chunkGenerated == 0)
    {
      //we should never hit this
      throw new Exception("Liquid chunks seem to be available yet terrain chunks are not.");
    }

    return true;
  }

  /// <summary>
  /// Each call marks pending chunks as ready, moves the ready ones to the tail of the list, takes
  /// up to maxNumberOfMeshesToPushPerFrame of them from the tail, snapshots their data and queues
  /// one job for each.
  /// </summary>
  public void processMeshes()
  {
    var iterationCount = 0;
    var liquidChunks = World.Systems.Get<LiquidSystem>().getGeneratedChunks();

    using (LiquidMeshingSystem.Markers.gatherChunksReadyForMeshing.Auto())
    {
      for (var i = 0; i < pendingQueuedChunks.Count; i++)
      {
        var pqd = pendingQueuedChunks[i];
        // Readiness is sticky: once it is true, it is not checked again.
        if (!pqd.isReadyForMeshing)
        {
          pqd.isReadyForMeshing = areAllNeighbourChunksReadyForMeshing(pqd.chunkId, liquidChunks);
          // QueuedLiquidChunk is written back because the local pqd is a separate copy.
          pendingQueuedChunks[i] = pqd;
        }

        if (pqd.isReadyForMeshing)
        {
          iterationCount++;
        }
      }
    }

    if (iterationCount > 0)
    {
      using (LiquidMeshingSystem.Markers.sortPendingChunks.Auto())
      {
        // Ready chunks compare higher, so they gather at the end of the list. With 20 pending, 11
        // ready and a cap of 8, the 8 taken are at indices 12 to 19.
        pendingQueuedChunks.Sort((x, y) =>
        {
          var xx = x.isReadyForMeshing ? 1 : 0;
          var yy = y.isReadyForMeshing ? 1 : 0;
          return xx - yy;
        });
      }
      
      iterationCount = Math.Min(iterationCount, maxNumberOfMeshesToPushPerFrame);

      using (LiquidMeshingSystem.Markers.queueChunks.Auto())
      {
        // The queue stays locked until every item for this call has been filled.
        lock (inProgressChunks)
        {
          for (var i = 0; i < iterationCount; i++)
          {
            using (LiquidMeshingSystem.Markers.gatherChunkData.Auto())
            {
              var qcd = pendingQueuedChunks[pendingQueuedChunks.Count - iterationCount + i];
              var ipqd = inProgressLiquidChunkPool.getObject();
              ipqd.queuedChunk = qcd;
              // One writable mesh data per chunk; the job fills it, and the renderer or
              // OnRemovedFromWorld later disposes it.
              ipqd.meshDataArray = Mesh.AllocateWritableMeshData(1);

              ChunkManager.getChunkCoordsFromChunkIdx(qcd.chunkId, out var centerChunkX, out var centerChunkZ);

              for (var y = -1; y <= 1; y++)
              {
                for (var x = -1; x <= 1; x++)
                {
                  var chunkId = ChunkManager.calculateChunkIdx(centerChunkX + x, centerChunkZ + y);

                  var chunkBlocks = new ChunkBlock();
                  if (liquidChunks.TryGetValue(chunkId, out var chunk))
                  {
                    chunk.getArrays(out var data, out var sizeOfData, out var amounts, out var sizeOfAmounts);
                    // A size of 0 means the array is uncompressed and is copied whole. Otherwise
                    // only the first sizeOfData compressed bytes are copied, and the size is
                    // recorded so the job will decompress them.
                    var arraySizeToCopy = sizeOfData == 0 ? data.Length : sizeOfData;
                    chunkBlocks.liquidContentBlock.block = chunkBlockAllocator.allocate(arraySizeToCopy);
                    Array.Copy(data, chunkBlocks.liquidContentBlock.block, arraySizeToCopy);
                    chunkBlocks.liquidContentBlock.blockCompressedSize = sizeOfData;

                    arraySizeToCopy = sizeOfAmounts == 0 ? amounts.Length : sizeOfAmounts;
                    chunkBlocks.liquidAmountBlock.block = chunkBlockAllocator.allocate(arraySizeToCopy);
                    Array.Copy(amounts, chunkBlocks.liquidAmountBlock.block, arraySizeToCopy);
                    chunkBlocks.liquidAmountBlock.blockCompressedSize = sizeOfAmounts;
                  }
                  else
                  {
                    // Readiness was already confirmed for all nine chunks, so a missing one here
                    // is an error.
                    throw new Exception($"Chunk does not exist:{chunkId}");
                  }
                  
                  var terrainCompressedSize = LiquidSystem.LiquidSystem_getChunkCompressedSize(chunkId);
                  
                  // Uncompressed terrain needs the full 262144 bytes (64*64*64), while compressed
                  // terrain needs only its compressed size.
                  var arraySize = terrainCompressedSize == 0 ? 262144 : terrainCompressedSize;
                  chunkBlocks.terrainBlock.block = chunkBlockAllocator.allocate(arraySize);
                  LiquidSystem.LiquidSystem_fillTerrainArray(chunkId, chunkBlocks.terrainBlock.block);
                  chunkBlocks.terrainBlock.blockCompressedSize = terrainCompressedSize;
                  ipqd.chunkBlocks[chunkId] = chunkBlocks;
                }
              }

              inProgressChunks.Enqueue(ipqd);
            }
          }
        }

        // Removes, from the tail, exactly the entries just copied.
        pendingQueuedChunks.RemoveRange(pendingQueuedChunks.Count - iterationCount, iterationCount);      

        using (LiquidMeshingSystem.Markers.queueJobs.Auto())
        {
          var jobSystem = World.Systems.Get<JobSystem>();
          // Jobs are queued only after their items are in the queue and the lock is released, so
          // each job finds an item to dequeue.
          for (var i = 0; i < iterationCount; i++)
          {
            jobSystem.QueueJob((uint)JobPriorities.low, 0, processMeshAsyncCallbackCB, this);
          }
        }
      }
    }
    currentUpdateTick++;
  }

  /// <summary>
  /// Moves every finished chunk into the caller's list and empties the shared one; the caller then
  /// owns each meshDataArray.
  /// </summary>
  public void getFinishedChunks(List<FinishedLiquidChunk> outFinishedChunks)
  {
    lock(finishedChunks)
    {
      outFinishedChunks.AddRange(finishedChunks);
      finishedChunks.Clear();
    }
  }

  /// <summary>
  /// Disposes the mesh data of items no job has picked up yet and of results nobody has collected.
  /// </summary>
  public override void OnRemovedFromWorld()
  {
    lock (inProgressChunks)
    {
      foreach (var chunk in inProgressChunks)
      {
        chunk.meshDataArray.Dispose();
      }
      inProgressChunks.Clear();
    }

    lock (finishedChunks)
    {
      foreach (var chunk in finishedChunks)
      {
        chunk.meshDataArray.Dispose();
      }
      finishedChunks.Clear();
    }
  }
}
