/// <summary>
/// Event carrying the CubeSavegame that is being loaded.
/// </summary>
public struct OnLoadGame : IEvent
{
    public CubeSavegame save;
}
