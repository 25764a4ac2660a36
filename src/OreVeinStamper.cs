/*
 * Writes an ore vein into the terrain bytes of one chunk. OreVeinStampingSystem loads the tuning,
 * keeps a pool of OreVeinStamper objects and passes each request to a pooled stamper;
 * debugStampOreVein walks the chunks inside the vein's visual bounds and fetches native terrain
 * pointers and decompressed liquid arrays for each. The stamper first copies the chunk's terrain
 * and builds a noise-based surface height map. It then stamps the outer layer segment by segment
 * between consecutive control points, and carves the drill points with mineable and core blocks.
 * The per-cell yield data gathered while carving is handed to native code last. A stamper keeps
 * per-call scratch buffers in its fields, so each call takes its own stamper from the pool and
 * returns it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Profiling;
using System.Runtime.InteropServices;
using RENMETIX;
using Debug = UnityEngine.Debug;

public sealed class OreVeinStampingSystem : SystemManager.System
{
   /// <summary>
   /// Native entry point that records extra data for one block of a chunk, addressed by raw
   /// pointer: a type byte, the vein id and the ore yield left. stampOreVein calls it once for each
   /// cell it collected.
   /// </summary>
   [DllImport("FoundryNative")]
   public static extern void oreVeinSystem_setAdditionalBlockDataByPtr(IntPtr chunkPtr, uint blockIdx, byte type, ulong relatedId, int oreYieldLeft);

   TerrainBlockType moundTerrainBlockType;
   /// <summary>
   /// The pool creates stampers on demand with the shared tuning, and each stamper owns its own
   /// scratch buffers.
   /// </summary>
   SimpleObjectPoolMT<OreVeinStamper> stamperPool;
   OreVeinTuning tuning;

   public override void OnAddedToWorld()
   {
      // The tuning has to be loaded first, because both the pool factory and the mound lookup
      // below read it.
      tuning = Resources.Load<OreVeinTuning>("OreVeinTuning");

      stamperPool = new SimpleObjectPoolMT<OreVeinStamper>(() =>
      {
         return new OreVeinStamper(tuning);
      });

      // The mound block type is resolved once here from the tuning's identifier and passed to
      // every stamp call.
      moundTerrainBlockType = AssetManager.getAsset<TerrainBlockType>(tuning.moundTerrainBlockType);

   }

   /// <summary>
   /// Stamps a vein into every chunk in its visual bounds that has both a liquid chunk and terrain
   /// data, and marks visuals as dirty. Chunks missing either are skipped.
   /// </summary>
   public unsafe void debugStampOreVein(OreVein oreVein)
   {
      oreVein.getOreVeinVisualDetails(out var min, out var max, out var coreTerrainId, out var mineableTerrainId, out var outerLayerTerrainId);

      LiquidSystem liquidSystem = World.Systems.Get<LiquidSystem>();

      foreach (var chunk in new ChunkIterator(min, max))
      {
         // A liquid chunk is required because stamping clears liquid from the cells it fills.
         if (!liquidSystem.tryGetLiquidChunk(chunk.chunkId, out var liquidChunk))
            continue;
         byte* terrain = ChunkManager.chunkManager_getTerrainPtr(chunk.chunkId);
         IntPtr targetChunkPtr = ChunkManager.chunkManager_getChunkPtr(chunk.chunkId);
         // A null terrain pointer means there are no terrain bytes to write for this chunk.
         if ((IntPtr)terrain == ((IntPtr)(void*)null))
            continue;
         liquidChunk.getDecompressedArrays(out byte[] liquidTypeArray, out byte[] liquidAmountArray);
         // Pins the managed liquid arrays so the raw pointers stay valid for the whole stamp. The
         // stamp writes straight into these decompressed arrays.
         fixed (byte* liquidTypePtr = liquidTypeArray)
         fixed (byte* liquidAmountPtr = liquidAmountArray)
         {
            stampOreVein(oreVein, chunk.chunkId, terrain, targetChunkPtr, liquidTypePtr, liquidAmountPtr, markChunksAsDirty: true);
         }
      }
   }

   /// <summary>
   /// Takes a stamper from the pool, stamps one chunk with it and returns it, so the scratch
   /// buffers are not shared between calls.
   /// </summary>
   public unsafe void stampOreVein(OreVein oreVein, ulong targetChunkId, byte* targetTerrain, IntPtr targetChunkPtr, byte* liquidTypeArray, byte* liquidAmountArray, bool markChunksAsDirty)
   {
      var stamper = stamperPool.getObject();
      stamper.stampOreVein(oreVein, targetChunkId, targetTerrain, targetChunkPtr, liquidTypeArray, liquidAmountArray, moundTerrainBlockType, markChunksAsDirty);
      stamperPool.returnObject(stamper);

   }
}

public sealed class OreVeinStamper
{
   class Markers
   {
      public static readonly ProfilerMarker stampVein = new ProfilerMarker("stampVein");
      public static readonly ProfilerMarker setupNoise = new ProfilerMarker("setupNoise");
      public static readonly ProfilerMarker decompressTerrain = new ProfilerMarker("decompressTerrain");
      public static readonly ProfilerMarker calcNoise = new ProfilerMarker("calcNoise");
      public static readonly ProfilerMarker stampDrillPoints = new ProfilerMarker("stampDrillPoints");
      public static readonly ProfilerMarker markChunksAsDirty = new ProfilerMarker("markChunksAsDirty");
   }

   /// <summary>
   /// Sentinel chunk id. Passed as the target, it makes the chunk filters in stampSegment and
   /// stampDrillPoint accept every chunk, and stampDrillPoint then records no additional block
   /// data.
   /// </summary>
   const ulong invalidChunkId = 288230371923853311ul;

   OreVeinTuning tuning;
   NoiseGenerator surfaceNoiseGenerator;
   /// <summary>
   /// Copy of the target chunk's terrain taken before any writes, one byte per cell (32*32*256 =
   /// 262144). stampDrillPoint uses it to put back cells it should not change.
   /// </summary>
   byte[] previousTerrainData = new byte[32 * 32 * 256];

   /// <summary>
   /// Maps chunk-local cell index to pending native block data. It is cleared at the start of each
   /// stampOreVein. When two drill points hit the same cell, the indexer keeps the last write.
   /// </summary>
   Dictionary<int, AdditionalBlockData> additionalBlockData = new Dictionary<int, AdditionalBlockData>();
   /// <summary>
   /// Surface height for each column of the target chunk, indexed x + z*32 in chunk-local
   /// coordinates.
   /// </summary>
   int[] surfaceHeightMap = new int[32 * 32];

   public OreVeinStamper(OreVeinTuning tuning) {
      this.tuning = tuning;
      // The seed given here is replaced for each vein in stampOreVein.
      surfaceNoiseGenerator = new NoiseGenerator(1337, tuning.surfaceNoiseSettings);
   }
   /// <summary>
   /// Pending per-cell data: type 2 marks a mineable cell and 3 a core cell, as set in
   /// stampDrillPoint.
   /// </summary>
   struct AdditionalBlockData
   {
      public byte type;
      public int oreAmountPerCell;
   }
   unsafe void stampDrillPoint(OreVein oreVein, Vector3Int drillPointCellPos, Vector3Int veinCenter, int drillPointRadius, Vector3Int drillPointToCenterDir, Vector3Int veinTangentDir, Vector2Int drillSize, byte mineableTerrainId, byte coreTerrainId, ulong targetChunkId, byte* terrain, IntPtr targetChunkPtr, byte* liquidTypeArray, byte* liquidAmountArray, bool markChunksAsDirty)
   {
      // The drill box spans drillSize.x cells across the tangent and drillSize.y cells upward.
      // With integer division, width 5 gives -2..2 and width 4 gives -1..2.
      Vector3Int tangentStart = (-veinTangentDir) * (drillSize.x - 1) / 2;
      Vector3Int tangentEnd = veinTangentDir * drillSize.x / 2 + new Vector3Int(0, drillSize.y - 1, 0);
      // Moves the box start along the drill direction to the vein center's coordinate. Example:
      // drill x=10, center x=4, dir (-1,0,0) gives |(-6)*-1|=6, times dir = -6, so start x = 4.
      Vector3Int centerOffsetFromDrillPoint = new Vector3Int(Math.Abs((veinCenter.x - drillPointCellPos.x) * drillPointToCenterDir.x),
                                                             0,
                                                             Math.Abs((veinCenter.z - drillPointCellPos.z) * drillPointToCenterDir.z)) * drillPointToCenterDir;
      Vector3Int start = drillPointCellPos + tangentStart + centerOffsetFromDrillPoint;
      // The far end of the box reaches 20 cells past the drill point, away from the vein center.
      Vector3Int end = drillPointCellPos + tangentEnd - 20 * drillPointToCenterDir;
      Vector3Int min = Vector3Int.Min(start, end);
      Vector3Int max = Vector3Int.Max(start, end);

      foreach (var chunk in new ChunkIterator(min, max))
      {
         // Unless the sentinel is given, only the target chunk is touched, because cell indices
         // and previousTerrainData are local to that chunk.
         if (chunk.chunkId != targetChunkId && targetChunkId != invalidChunkId)
            continue;
         for (int chunkY = chunk.sectionMin.y; chunkY <= chunk.sectionMax.y; chunkY++)
         for (int chunkZ = chunk.sectionMin.z; chunkZ <= chunk.sectionMax.z; chunkZ++)
            for (int chunkX = chunk.sectionMin.x; chunkX <= chunk.sectionMax.x; chunkX++)
            {
               int cellIdx = ChunkIterator.XYZToCell(chunkX, chunkY, chunkZ);
               // Y is used unchanged, since a chunk covers the full column height.
               Vector3Int cellWorldPos = new Vector3Int(chunkX + chunk.chunkWorldMin.x, chunkY, chunkZ + chunk.chunkWorldMin.z);
               Vector3Int cell = veinCenter - cellWorldPos;
               // Signed distance from the center toward the drill side, along the drill direction.
               // Example: center x=4, dir (-1,0,0), cell x=12 gives (4-12)*-1 = 8, and the center
               // itself gives 0.
               int distanceFromCenter = cell.x * drillPointToCenterDir.x + cell.z * drillPointToCenterDir.z;
               if (liquidTypeArray != null && liquidAmountArray != null)
               {
                  // Liquid is cleared from every cell in the box, whether it ends up as ore or is
                  // restored.
                  if (liquidAmountArray[cellIdx] != 0 && liquidTypeArray[cellIdx] != 0)
                  {
                     liquidTypeArray[cellIdx] = 0;
                     liquidAmountArray[cellIdx] = 0;
                  }
               }
               // Cells past the drill radius get their pre-stamp byte back, which undoes
               // outer-layer bytes that stampSegment wrote there. With radius 6, drill x=10 and
               // center x=4, cells x=4..10 become ore and x=11..30 are restored.
               if (distanceFromCenter > drillPointRadius)
               {
                  // When the debug flag is set, these cells are emptied instead of restored.
                  bool emptySpace = AppCFG.enable_ore_vein_debugging_empty_space;
                  if (emptySpace)
                     terrain[cellIdx] = 0;
                  else
                     terrain[cellIdx] = previousTerrainData[cellIdx];
                  continue;
               }
               byte blockType = mineableTerrainId;
               // Yield data is only collected for a concrete chunk, because it is keyed by
               // chunk-local cell index.
               if (targetChunkId != invalidChunkId)
               {
                  int oreVaryety = 0;
                  if(oreVein.template.mineableBlockType.oreVeinMineable_yieldVariety_withModifier > 0)
                  {
                     // Deterministic variety taken from the chunk id and cell index, reduced
                     // modulo the variety so it lies in 0..variety-1. The same cell always gets
                     // the same value.
                     oreVaryety = (int)((ulong)(((long)targetChunkId + cellIdx) ^ ((long)(targetChunkId * 9342699101ul) * cellIdx)) % (ulong)oreVein.template.mineableBlockType.oreVeinMineable_yieldVariety_withModifier);
                  }

                  // Cells strictly inside coreRadius become core blocks with type 3. All other
                  // cells within the drill radius are mineable with type 2.
                  bool isCore = distanceFromCenter < tuning.coreRadius;
                  byte blockTypeAddData = 2;
                  if(isCore)
                  {
                     blockTypeAddData = 3;
                     blockType = coreTerrainId;
                  }

                  // Yield is the average plus the variety, clamped to at least 1. Example: average
                  // 10 with variety 3 gives 13, and average 0 with variety 0 gives 1.
                  additionalBlockData[cellIdx] = new AdditionalBlockData()
                  {
                     type = blockTypeAddData,
                     oreAmountPerCell = Mathf.Max(1, oreVein.template.mineableBlockType.oreVeinMineable_averageYield_withModifier + oreVaryety)
                  };
               }
               // With the sentinel target, the cell gets the mineable id but no yield data.
               terrain[cellIdx] = blockType;
            }
      }
   }

   /// <summary>
   /// Fills the tapered shaft between two control points with terrainId. It writes only cells at or
   /// below the surface and within the radius interpolated by height, and clears their liquid. Both
   /// liquid pointers are written without a null check.
   /// </summary>
   public unsafe void stampSegment(OreVeinControlPoint start, OreVeinControlPoint end, byte terrainId, ulong targetChunkId, byte* terrain, byte* liquidTypeArray, byte* liquidAmountArray, bool markChunksAsDirty, bool isInWater, byte moundTerrainId)
   {
      // The larger of the two radii bounds the shaft horizontally. The debug flag also widens the
      // box by the empty-space margin, so that margin can be cleared.
      int borderLeft = Math.Max(start.radius, end.radius);
      int clearDistance = borderLeft;
      if(AppCFG.enable_ore_vein_debugging_empty_space)
      {
         clearDistance += tuning.emptySpaceArroundVein;
      }

      // Cells between the radius and stampRadius are emptied only in debug mode and otherwise left
      // alone.
      int stampRadius = borderLeft + tuning.emptySpaceArroundVein;
      int stampSqRadius = stampRadius * stampRadius;
      Vector3Int min = Vector3Int.Min(start.worldPos, end.worldPos) - new Vector3Int(clearDistance, 0, clearDistance);
      Vector3Int max = Vector3Int.Max(start.worldPos, end.worldPos) + new Vector3Int(clearDistance, 0, clearDistance);

      Vector3 diff = end.worldPos - start.worldPos;

      foreach (var chunk in new ChunkIterator(min, max))
      {
         if (chunk.chunkId != targetChunkId && targetChunkId != invalidChunkId)
            continue;
         // Fill interior
         for (int cellY = chunk.sectionMax.y; cellY >= chunk.sectionMin.y; cellY--)
            for (int cellZ = chunk.sectionMin.z; cellZ <= chunk.sectionMax.z; cellZ++)               
               for (int cellX = chunk.sectionMin.x; cellX <= chunk.sectionMax.x; cellX++)
               {
                  int cellIdx = ChunkIterator.XYZToCell(cellX, cellY, cellZ);
                  var cellPos = chunk.cellPosToWorldPos(cellX, cellY, cellZ);
                  // Integer linear interpolation by height. Example: radius 4 at y=100 and 8 at
                  // y=60 give 4 + 4*(-20)/(-40) = 6 at y=80. The two points must differ in height,
                  // because this line and the one below divide by that difference.
                  var radius = start.radius + (end.radius - start.radius) * (cellY - start.worldPos.y) / (end.worldPos.y - start.worldPos.y);
                  var radiusSqr = radius * radius;
                  // stampOreVein fills surfaceHeightMap for the same chunk before it calls this
                  // method.
                  if (cellY > surfaceHeightMap[cellX + cellZ * 32]) // Only stamp cells at or below the surface
                     continue;
                  // Fraction of the way from start to end at this height. currPos is the shaft
                  // axis point at that height. With the example above, y=80 gives 0.5.
                  var dist = (float)(cellY - start.worldPos.y) / ((float)end.worldPos.y - (float)start.worldPos.y);
                  Vector3 currPos = start.worldPos + dist * diff;
                  Vector2 distVec = new Vector2((float)(currPos.x - cellPos.x), (float)(currPos.z - cellPos.z));
                  // Only the horizontal distance counts, and it is compared with the squared radii
                  // to avoid a square root.
                  var distSqr = distVec.sqrMagnitude;
                  if (distSqr > stampSqRadius)
                     continue;
                  if (distSqr > radiusSqr)
                  {
                     bool emptySpace = AppCFG.enable_ore_vein_debugging_empty_space;
                     if (emptySpace)
                     {
                        terrain[cellIdx] = 0;
                        liquidTypeArray[cellIdx] = 0;
                        liquidAmountArray[cellIdx] = 0;
                     }
                     continue;
                  }
                  terrain[cellIdx] = terrainId;
                  liquidTypeArray[cellIdx] = 0;
                  liquidAmountArray[cellIdx] = 0;
               }
      }
      if (markChunksAsDirty)
      {
         using (Markers.markChunksAsDirty.Auto()) // Mark around vein as dirty
         {
            // The dirty region reaches one cell past the stamped box on each horizontal side, so
            // chunks that touch the edge also refresh.
            foreach (var chunk in new ChunkIterator(min - new Vector3Int(1, 0, 1), max + new Vector3Int(1, 0, 1)))
               ChunkManager.flagChunkVisualsAsDirty(chunk.chunkId, true, true);
         }
      }

   }

   public unsafe void stampOreVein(OreVein oreVein, ulong targetChunkId, byte* terrain, IntPtr targetChunkPtr, byte* liquidTypeArray, byte* liquidAmountArray, TerrainBlockType moundTerrainBlockType, bool markChunksAsDirty)
   {
      // Stampers are reused from the pool, so data left over from the previous vein must go.
      additionalBlockData.Clear();
      // Seeds from the map seed plus the vein id, so each vein gets its own surface that comes out
      // the same on every run.
      surfaceNoiseGenerator.setSeed((int)GameRoot.getMapSeed() + (int)oreVein.id);
      ChunkManager.getChunkCoordsFromChunkIdx(targetChunkId, out int chunkX, out int chunkZ);
      Vector2Int chunkMinXZ = new Vector2Int(chunkX * 32, chunkZ * 32);
      for (int z = 0; z < 32; z++)
      {
         for (int x = 0; x < 32; x++)
         {
            var noiseRange = tuning.surfaceNoiseScale;
            // The column height is the vein's y minus the scaled noise and noiseRange. Example:
            // vein y 120, scale 4 and noise -1 give 120 - 3 = 117.
            var noiseVal = surfaceNoiseGenerator.getScaledNoise(chunkMinXZ.x + x, chunkMinXZ.y + z, (int)noiseRange);
            noiseVal += noiseRange;
            surfaceHeightMap[x + z * 32] = oreVein.worldCellPos.y - noiseVal;
         }
      }
      oreVein.getOreVeinVisualDetails(out var min, out var max, out var coreTerrainId, out var mineableTerrainId, out var outerLayerTerrainId);

      // Copies the terrain before any writes for stampDrillPoint to restore from. The pointer must
      // cover all 262144 bytes.
      Marshal.Copy((IntPtr)terrain, previousTerrainData, 0, previousTerrainData.Length);
      // Maps the mound block type's id to its terrain byte through the lookup table.
      byte moundTerrainId = (byte)GameRoot.TerrainIdxLookupTable.getKeyByValue(moundTerrainBlockType.id);
      foreach (var chunk in new ChunkIterator(min, max))
      {
         // The iterator only tells whether the vein bounds reach the target chunk. If they do not,
         // no segments are stamped. N control points give N-1 segments.
         if (chunk.chunkId != targetChunkId)
            continue;
         for (int controlPointIdx = 0; controlPointIdx < oreVein.controlPoints.Length - 1; controlPointIdx++)
         {
            stampSegment(oreVein.controlPoints[controlPointIdx], oreVein.controlPoints[controlPointIdx + 1], outerLayerTerrainId, chunk.chunkId, terrain, liquidTypeArray, liquidAmountArray, markChunksAsDirty, oreVein.isInWater, moundTerrainId);
         }
      }

      foreach (var drillPoint in oreVein.drillPoints)
      {
         OreVeinSpawningSystem.getCorePosAndOuterRadiusFromWorldY(oreVein.controlPoints, drillPoint.position.y + tuning.drillSize.y, out var veinCenterTopDrillEnd, out var _);
         // Vein center at the drill point's height, taken from the control points.
         OreVeinSpawningSystem.getCorePosAndOuterRadiusFromWorldY(oreVein.controlPoints, drillPoint.position.y, out var veinCenter, out var _);
         // Drill points run after the segments, so their ore and restored cells overwrite the
         // outer layer.
         stampDrillPoint(oreVein, drillPoint.position, veinCenter, drillPoint.radius, drillPoint.drillPointToVeinCenterDir,
            drillPoint.drillPointTangentToVeinDir, tuning.drillSize, mineableTerrainId, coreTerrainId, targetChunkId, terrain, targetChunkPtr, liquidTypeArray, liquidAmountArray, markChunksAsDirty);
      }
      // Pending block data is sent to native code only after all cells are final.
      foreach (var kvp in additionalBlockData)
      {
         var blockIdx = (uint)kvp.Key;
         var blockData = kvp.Value;
         OreVeinStampingSystem.oreVeinSystem_setAdditionalBlockDataByPtr(targetChunkPtr, blockIdx, blockData.type, oreVein.id, blockData.oreAmountPerCell);
      }
      if (markChunksAsDirty)
      {
         using (Markers.markChunksAsDirty.Auto()) // Mark around vein as dirty
         {
            // Widens the bounds by 32 world units, one chunk, on each side before converting them
            // to chunk coordinates.
            ChunkManager.getChunkCoordsFromWorldCoords(min.x - 32, min.z - 32, out var minChunkX, out var minChunkZ);
            ChunkManager.getChunkCoordsFromWorldCoords(max.x + 32, max.z + 32, out var maxChunkX, out var maxChunkZ);
            for (int z = minChunkZ; z <= maxChunkZ; z++)
               for (int x = minChunkX; x <= maxChunkX; x++)
                  ChunkManager.flagChunkVisualsAsDirty(ChunkManager.calculateChunkIdx(x, z), true, true);
         }
      }
   }
}
