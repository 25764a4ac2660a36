/// <summary>
/// Event carrying the id of the chunk that was scanned.
/// </summary>
public struct OnChunkScanned : IEvent
{
    public ulong chunkId;
}
