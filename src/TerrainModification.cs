/*
 * Two terrain records: an explicit 16-byte modification with a chunk, a block index and a terrain
 * type byte at 12, plus a plain chunk-and-cell pair.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size=16)]
public struct TerrainModification
{
    [FieldOffset(0)] public ulong chunkId;
    [FieldOffset(8)] public uint blockIdx;
    [FieldOffset(12)] public byte terrainType;
}

internal struct TerrainRemovalPlaceholder
{
    public ulong chunkId;
    public uint cell;
}
