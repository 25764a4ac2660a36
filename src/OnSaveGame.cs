/// <summary>
/// Event carrying the CubeSavegame that is being saved.
/// </summary>
public struct OnSaveGame : IEvent
{
    public CubeSavegame save;
}
