using MessagePack;

/// <summary>
/// A liquid chunk as saved: its arrays as they stand, compressed when the size is above 0.
/// </summary>
[MessagePackObject]
public class LiquidChunkSaveData
{
    [Key(0)] public ulong chunkId;
    [Key(1)] public byte[] cellContentsArray;
    [Key(2)] public byte[] cellAmountsArray;
    [Key(3)] public int cellContentsCompressedSize;
    [Key(4)] public int cellAmountsCompressedSize;
}
