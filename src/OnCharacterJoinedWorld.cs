/// <summary>
/// Event carrying the Character that joined the world.
/// </summary>
public struct OnCharacterJoinedWorld : IEvent
{
    public Character character;
}
