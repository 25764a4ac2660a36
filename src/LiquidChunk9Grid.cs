/*
 * Gathers the liquid and terrain arrays of one chunk and its eight horizontal neighbours so that
 * samples just past the chunk's edges can read the neighbour's data. setChunkData must first
 * install the nine sets of buffers. fillGridData then copies each chunk's liquid arrays from the
 * generated-chunk dictionary and has the native LiquidSystem write terrain, recording for each
 * array how many bytes are compressed. decompressDataIfNecessary expands any compressed array in
 * place. Only after that do the sampleLiquid overloads, which index raw cells at x + z*32 +
 * y*1024, read meaningful values.
 */
using System;
using System.Collections.Generic;

public sealed class LiquidChunk9Grid
{
    private class Markers
    {
        public static readonly RENMETIX.Profiling.ProfilerMarker fillGridData = new RENMETIX.Profiling.ProfilerMarker("fillGridData");
        public static readonly RENMETIX.Profiling.ProfilerMarker decompressDataIfNecessary = new RENMETIX.Profiling.ProfilerMarker("decompressDataIfNecessary");
    }

    /// <summary>
    /// Each array has its own compressed length: 0 means the array holds raw cell data, and N &gt;
    /// 0 means its first N bytes are compressed.
    /// </summary>
    public struct ChunkData
    {
        public byte[] cellAmounts;
        public int cellAmountsCompressedLength;
        public byte[] cellContents;
        public int cellContentsCompressedLength;
        public byte[] terrain;
        public int terrainCompressedLength;

        /// <summary>
        /// Stores references to the caller's arrays and marks all three as raw. Later fills copy
        /// into these same arrays rather than replacing them.
        /// </summary>
        public void setData(byte[] liquidContents, byte[] liquidAmounts, byte[] terrain)
        {
            cellAmounts = liquidAmounts;
            cellAmountsCompressedLength = 0;
            cellContents = liquidContents;
            cellContentsCompressedLength = 0;
            this.terrain = terrain;
            terrainCompressedLength = 0;
        }

        /// <summary>
        /// Decompresses into the shared scratch buffer, then copies compressedBuffer.Length bytes
        /// back over the source array, so the caller keeps the same array reference. The scratch
        /// must be at least that long. Setting the length to 0 makes a repeat call return at once.
        /// </summary>
        private static void decompressDataIfNecessary(ZSTDCompressor compressor, byte[] compressedBuffer, ref int compressedBufferLength, byte[] decompressionBuffer)
        {
            if (compressedBufferLength == 0) return;

            compressor.decompressDCtx(decompressionBuffer, decompressionBuffer.Length, compressedBuffer, compressedBufferLength);
            Array.Copy(decompressionBuffer, compressedBuffer, compressedBuffer.Length);
            compressedBufferLength = 0;
        }

        public void decompressDataIfNecessary(ZSTDCompressor compressor, byte[] decompressionBuffer)
        {
            decompressDataIfNecessary(compressor, cellAmounts, ref cellAmountsCompressedLength, decompressionBuffer);
            decompressDataIfNecessary(compressor, cellContents, ref cellContentsCompressedLength, decompressionBuffer);
            decompressDataIfNecessary(compressor, terrain, ref terrainCompressedLength, decompressionBuffer);
        }
    }

    /// <summary>
    /// Slots follow setChunkData and fillGridData: left/right are chunk x -1/+1, near/far are chunk
    /// z -1/+1, and the corner slots combine both.
    /// </summary>
    public ChunkData center;
    public ChunkData left;
    public ChunkData right;
    public ChunkData near;
    public ChunkData far;
    public ChunkData leftNear;
    public ChunkData rightNear;
    public ChunkData leftFar;
    public ChunkData rightFar;

    /// <summary>
    /// One compressor and one scratch buffer are shared by all nine slots, which are decompressed
    /// one after another.
    /// </summary>
    private ZSTDCompressor compressor = new ZSTDCompressor();
    private byte[] decompressionBuffer;

    /// <summary>
    /// ChunkData is a struct, so these slots start with null arrays until setChunkData supplies
    /// buffers for each.
    /// </summary>
    public LiquidChunk9Grid()
    {
        center = new ChunkData();
        left = new ChunkData();
        right = new ChunkData();
        near = new ChunkData();
        far = new ChunkData();
        leftNear = new ChunkData();
        rightNear = new ChunkData();
        leftFar = new ChunkData();
        rightFar = new ChunkData();
    }

    /// <summary>
    /// Maps a neighbour offset, each axis -1..1, to its slot. For example x=1, z=-1 selects
    /// rightNear. Values outside that range match no branch and are ignored.
    /// </summary>
    public void setChunkData(int x, int z, byte[] liquidContents, byte[] liquidAmounts, byte[] terrain)
    {
        if (z == -1)
        {
            if (x == -1)
            {
                leftNear.setData(liquidContents, liquidAmounts, terrain);
            }
            else if (x == 0)
            {
                near.setData(liquidContents, liquidAmounts, terrain);
            }
            else if (x == 1)
            {
                rightNear.setData(liquidContents, liquidAmounts, terrain);
            }
        }

        if (z == 0)
        {
            if (x == -1)
            {
                left.setData(liquidContents, liquidAmounts, terrain);
            }
            else if (x == 0)
            {
                center.setData(liquidContents, liquidAmounts, terrain);
            }
            else if (x == 1)
            {
                right.setData(liquidContents, liquidAmounts, terrain);
            }
        }

        if (z == 1)
        {
            if (x == -1)
            {
                leftFar.setData(liquidContents, liquidAmounts, terrain);
            }
            else if (x == 0)
            {
                far.setData(liquidContents, liquidAmounts, terrain);
            }
            else if (x == 1)
            {
                rightFar.setData(liquidContents, liquidAmounts, terrain);
            }
        }
    }

    /// <summary>
    /// Run this after fillGridData and before sampling. Arrays whose length is already 0 are
    /// skipped.
    /// </summary>
    public void decompressDataIfNecessary()
    {
        using var marker = Markers.decompressDataIfNecessary.Auto();

        center.decompressDataIfNecessary(compressor, decompressionBuffer);
        left.decompressDataIfNecessary(compressor, decompressionBuffer);
        right.decompressDataIfNecessary(compressor, decompressionBuffer);
        near.decompressDataIfNecessary(compressor, decompressionBuffer);
        far.decompressDataIfNecessary(compressor, decompressionBuffer);
        leftNear.decompressDataIfNecessary(compressor, decompressionBuffer);
        rightNear.decompressDataIfNecessary(compressor, decompressionBuffer);
        leftFar.decompressDataIfNecessary(compressor, decompressionBuffer);
        rightFar.decompressDataIfNecessary(compressor, decompressionBuffer);
    }

    /// <summary>
    /// Decodes the chunk id to coordinates and recomputes an id for each of the nine chunks. Any of
    /// the nine missing from generatedChunks makes fillChunkData throw.
    /// </summary>
    public void fillGridData(Dictionary<ulong, LiquidChunk> generatedChunks, ulong chunkId)
    {
        using var marker = Markers.fillGridData.Auto();

        ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out var chunkX, out var chunkZ);
        fillChunkData(generatedChunks, chunkX, chunkZ, ref center);
        fillChunkData(generatedChunks, chunkX - 1, chunkZ, ref left);
        fillChunkData(generatedChunks, chunkX + 1, chunkZ, ref right);
        fillChunkData(generatedChunks, chunkX, chunkZ - 1, ref near);
        fillChunkData(generatedChunks, chunkX, chunkZ + 1, ref far);
        fillChunkData(generatedChunks, chunkX - 1, chunkZ - 1, ref leftNear);
        fillChunkData(generatedChunks, chunkX + 1, chunkZ - 1, ref rightNear);
        fillChunkData(generatedChunks, chunkX - 1, chunkZ + 1, ref leftFar);
        fillChunkData(generatedChunks, chunkX + 1, chunkZ + 1, ref rightFar);
    }

    private void fillChunkData(Dictionary<ulong, LiquidChunk> generatedChunks, int chunkX, int chunkZ, ref ChunkData chunkData)
    {
        ulong chunkId = ChunkManager.calculateChunkIdx(chunkX, chunkZ);

        if (generatedChunks.TryGetValue(chunkId, out LiquidChunk chunk))
        {
            chunk.getArrays(out byte[] chunkCellContents, out int cellContentsReserved, out byte[] chunkCellAmounts, out int cellAmountsReserved);
            // A reserved size of 0 means the source array is raw, so the whole destination length
            // is copied. Otherwise only the reserved count of compressed bytes is copied (e.g.
            // 500), and that count is stored so decompression expands it later.
            Array.Copy(chunkCellContents, chunkData.cellContents, cellContentsReserved == 0 ? chunkData.cellContents.Length : cellContentsReserved);
            chunkData.cellContentsCompressedLength = cellContentsReserved;
            Array.Copy(chunkCellAmounts, chunkData.cellAmounts, cellAmountsReserved == 0 ? chunkData.cellAmounts.Length : cellAmountsReserved);
            chunkData.cellAmountsCompressedLength = cellAmountsReserved;
        }
        else
        {
            throw new System.Exception(string.Format("Chunk does not exist:{0}", chunkId));
        }

        // The native call writes this chunk's terrain into the slot's buffer and returns its
        // occupied size. That size is stored as the compressed length and follows the same
        // 0-means-raw rule.
        var occupiedTerrainSize = LiquidSystem.LiquidSystem_fillTerrainArray(chunkId, chunkData.terrain);
        chunkData.terrainCompressedLength = occupiedTerrainSize;
    }

    /// <summary>
    /// x and z are relative to the center chunk and may run from -32 to 63; y is used unchanged.
    /// Example: x=-1, z=40 picks leftFar and becomes x=31, z=8. The flag is only ever ANDed, so a
    /// caller starting it at true learns whether every sampled cell was solid or full.
    /// </summary>
    public Liquid9Sample.Cell sampleLiquid(long x, long y, long z, ref bool isFullySurroundedByLiquidOrSolid)
    {
        ChunkData chunkData = center;

        if (x < 0)
        {
            if (z < 0)
            {
                chunkData = leftNear;
                z = 32 + z;
            }
            else if (z >= 32)
            {
                chunkData = leftFar;
                z = z - 32;
            }
            else
            {
                chunkData = left;
            }

            x = 32 + x;
        }
        else if (x >= 32)
        {
            if (z < 0)
            {
                chunkData = rightNear;
                z = 32 + z;
            }
            else if (z >= 32)
            {
                chunkData = rightFar;
                z = z - 32;
            }
            else
            {
                chunkData = right;
            }

            x = x - 32;
        }
        else
        {
            if (z < 0)
            {
                chunkData = near;
                z = 32 + z;
            }
            else if (z >= 32)
            {
                chunkData = far;
                z = z - 32;
            }
        }

        // Cells are laid out x fastest, then z, then y, with 32*32 cells per layer. For x=31, z=8,
        // y=2: 31 + 256 + 2048 = 2335.
        long idx = x + (z * 32) + (y * 32 * 32);

        Liquid9Sample.Cell cell = new Liquid9Sample.Cell {
            typeIdx = chunkData.cellContents[idx],
            amount = chunkData.cellAmounts[idx],
            isSolid = chunkData.terrain[idx] > 0
        };

        isFullySurroundedByLiquidOrSolid = isFullySurroundedByLiquidOrSolid && (cell.isSolid || cell.amount == 255);

        return cell;
    }

    /// <summary>
    /// Uses the same slot selection as the overload above, but returns only amount and solidity,
    /// with no type and no surround flag.
    /// </summary>
    public LiquidSample sampleLiquid(long x, long y, long z)
    {
        ChunkData chunkData = center;

        if (x < 0)
        {
            if (z < 0)
            {
                chunkData = leftNear;
                z = 32 + z;
            }
            else if (z >= 32)
            {
                chunkData = leftFar;
                z = z - 32;
            }
            else
            {
                chunkData = left;
            }

            x = 32 + x;
        }
        else if (x >= 32)
        {
            if (z < 0)
            {
                chunkData = rightNear;
                z = 32 + z;
            }
            else if (z >= 32)
            {
                chunkData = rightFar;
                z = z - 32;
            }
            else
            {
                chunkData = right;
            }

            x = x - 32;
        }
        else
        {
            if (z < 0)
            {
                chunkData = near;
                z = 32 + z;
            }
            else if (z >= 32)
            {
                chunkData = far;
                z = z - 32;
            }
        }

        long idx = x + (z * 32) + (y * 32 * 32);
        return new LiquidSample {
            liquidAmount = chunkData.cellAmounts[idx],
            isSolid = chunkData.terrain[idx] > 0
        };
    }
}
