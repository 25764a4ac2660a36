/*
 * Checks the chunk coordinate math: world block coordinates go to a chunk id plus an index inside
 * the chunk and back again, and negative chunk coordinates pack into a 64-bit id that resolves to
 * the expected long chunk.
 */
using UnityEngine;
using Xunit;

public class CoordinateTests
{
	[Fact]
	public void WorldBlockToChunkIdAndBack()
	{
		foreach (var (wx, wy, wz) in new[] { (31, 255, 32), (-1, 17, -33) })
			worldBlockToChunkIdAndBack(wx, wy, wz);
	}

	static void worldBlockToChunkIdAndBack(int wx, int wy, int wz)
	{
		ChunkManager.getChunkIdxAndTerrainArrayIdxFromWorldCoords(wx, wy, wz, out ulong chunkId, out uint blockIdx);
		ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out int cx, out int cz);
		// The shift floors for negatives, so x -1 falls in chunk -1 and z -33 in chunk -2.
		Assert.Equal((wx >> 5, wz >> 5), (cx, cz));
		Assert.Equal(new v3i(wx, wy, wz), ChunkManager.getWorldCoordsFromTerrainBlockIdx(cx, cz, blockIdx));
		// 32 * 32 * 256 = 262144 cells in a chunk.
		Assert.True(blockIdx < 32 * 32 * 256);
	}

	[Fact]
	public void NegativeChunksPackAndFindTheirLongChunk()
	{
		// The expected id holds z, -13 as 0xFFFFFFF3, in the upper 32 bits and x, 25 as 0x19, in
		// the lower.
		Assert.Equal(0xFFFFFFF300000019UL, ChunkManager.calculateChunkIdx(25, -13));
		Assert.Equal(LongChunk.longChunkCoordsToLongChunkId(-1, 0), LongChunk.chunkIdToLongChunkId(ChunkManager.calculateChunkIdx(-1, 7)));
		// Negative chunk -9 is expected in long chunk -2, not -1.
		Assert.Equal(LongChunk.longChunkCoordsToLongChunkId(1, -2), LongChunk.chunkIdToLongChunkId(ChunkManager.calculateChunkIdx(9, -9)));
	}
}
