/// <summary>
/// Event with placeholder and chunk ids, plus the uint values tx, ty and tz.
/// </summary>
public struct OnCreateTerrainRemovePlaceholder : IEvent
{
    public ulong placeholderId;

    public ulong chunkId;

    public uint tx;

    public uint ty;

    public uint tz;
}
