/*
 * Keeps a chunk's liquid type and amount arrays either raw in pooled 262144-byte buffers or as
 * exact-size compressed copies. It also records the tick at which each decompressed chunk was last
 * accessed. decompress expands the arrays and stamps the chunk, while compress shrinks them and
 * hands the raw buffers back to the pools. updateCompressionQueue advances the tick by one per
 * call and compresses at most one chunk idle for 10 or more ticks, through that chunk's own
 * compress.
 */
using System;
using System.Collections.Generic;

public class LiquidChunkCompressor
{
    /// <summary>
    /// A size above 0 marks the array as compressed. It is replaced with a pooled raw buffer and
    /// its size reset to 0. The chunk is stamped even when nothing needed expanding, which delays
    /// its next compression.
    /// </summary>
    public void decompress(ulong chunkId, ref byte[] liquidContentArray, ref int liquidContentArrayCompressionSize, ref byte[] liquidAmountArray, ref int liquidAmountArrayCompressionSize)
    {
        if (liquidContentArrayCompressionSize > 0)
        {
            compressor.decompressDCtx(compressionBuffer, compressionBuffer.Length, liquidContentArray, liquidContentArrayCompressionSize);
            liquidContentArray = liquidContentArrayPool.getObject();
            Array.Copy(compressionBuffer, liquidContentArray, liquidContentArray.Length);
            liquidContentArrayCompressionSize = 0;
        }

        if (liquidAmountArrayCompressionSize > 0)
        {
            compressor.decompressDCtx(compressionBuffer, compressionBuffer.Length, liquidAmountArray, liquidAmountArrayCompressionSize);
            liquidAmountArray = liquidAmountArrayPool.getObject();
            Array.Copy(compressionBuffer, liquidAmountArray, liquidAmountArray.Length);
            liquidAmountArrayCompressionSize = 0;
        }

        decompressedChunksLastAccessedTick[chunkId] = currentTick;
    }

    /// <summary>
    /// Throws if either array is already compressed. Each result array is sized exactly to its
    /// compressed length.
    /// </summary>
    public void compress(ref byte[] liquidContentArray, ref int liquidContentArrayCompressedSize, ref byte[] liquidAmountArray, ref int liquidAmountArrayCompressedSize)
    {
        if (liquidAmountArrayCompressedSize > 0)
        {
            throw new System.Exception("Chunk already compressed.");
        }

        if (liquidContentArrayCompressedSize > 0)
        {
            throw new System.Exception("Chunk already compressed.");
        }

        liquidContentArrayCompressedSize = compressor.compressCCtx(compressionBuffer,
            compressionBuffer.Length, liquidContentArray, liquidContentArray.Length);
        // The raw buffer goes back to the pool before the reference is replaced, so any other
        // holder of the old array may see it reused.
        liquidContentArrayPool.returnObject(liquidContentArray);
        liquidContentArray = new byte[liquidContentArrayCompressedSize];
        Array.Copy(compressionBuffer, liquidContentArray, liquidContentArrayCompressedSize);

        liquidAmountArrayCompressedSize = compressor.compressCCtx(compressionBuffer,
            compressionBuffer.Length, liquidAmountArray, liquidAmountArray.Length);
        liquidAmountArrayPool.returnObject(liquidAmountArray);
        liquidAmountArray = new byte[liquidAmountArrayCompressedSize];
        Array.Copy(compressionBuffer, liquidAmountArray, liquidAmountArrayCompressedSize);
    }

    private SimpleObjectPool<byte[]> liquidContentArrayPool = new SimpleObjectPool<byte[]>(() => new byte[262144]);
    private SimpleObjectPool<byte[]> liquidAmountArrayPool = new SimpleObjectPool<byte[]>(() => new byte[262144]);
    private Dictionary<ulong, uint> decompressedChunksLastAccessedTick = new Dictionary<ulong, uint>();

    /// <summary>
    /// Sized by compressBound for a 262144-byte input, so even the worst-case compressed output
    /// fits.
    /// </summary>
    private byte[] compressionBuffer = new byte[ZSTDCompressor.compressBound(262144)];
    private ZSTDCompressor compressor = new ZSTDCompressor();
    private uint currentTick;

    public void updateCompressionQueue(Dictionary<ulong, LiquidChunk> chunks)
    {
        // This constant marks "no chunk chosen" and is compared again after the loop.
        ulong chunkIdToCompress = 288230371923853311ul;

        foreach (var pair in decompressedChunksLastAccessedTick)
        {
            // Unsigned subtraction. Chunks accessed fewer than 10 ticks ago are skipped, and the
            // last eligible entry in enumeration order is the one picked.
            if (currentTick - pair.Value < 10u)
                continue;
            chunkIdToCompress = pair.Key;
        }

        if (chunkIdToCompress != 288230371923853311ul)
        {
            // The entry is removed after the loop because changing a Dictionary while enumerating
            // it throws.
            chunks[chunkIdToCompress].compress();
            decompressedChunksLastAccessedTick.Remove(chunkIdToCompress);
        }

        currentTick++;
    }

    public void clearCompressionQueue()
    {
        decompressedChunksLastAccessedTick.Clear();
    }
}
