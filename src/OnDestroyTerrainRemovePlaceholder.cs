/// <summary>
/// Event carrying the id of the terrain-remove placeholder being destroyed.
/// </summary>
public struct OnDestroyTerrainRemovePlaceholder : IEvent
{
    public ulong placeholderId;
}
