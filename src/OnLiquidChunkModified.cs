/// <summary>
/// Event carrying the id of a modified liquid chunk.
/// </summary>
public struct OnLiquidChunkModified : IEvent
{
    public ulong chunkId;
}
