/// <summary>
/// Event carrying the Character that left, along with a uint rpcId.
/// </summary>
public struct OnCharacterLeftWorld : IEvent
{
    public Character character;

    public uint rpcId;
}
