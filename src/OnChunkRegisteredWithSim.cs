/// <summary>
/// Simulation event with a chunk id and whether the chunk came from a save file.
/// </summary>
public struct OnChunkRegisteredWithSim : IEvent
{
    public ulong chunkId;

    public bool isLoadedFromSaveFile;
}
