/// <summary>
/// Event with a long chunk id and whether it came from a save file.
/// </summary>
public struct OnLongChunkAddedToSim : IEvent
{
    public ulong longChunkId;

    public bool isLoadedFromSavefile;
}
