/// <summary>
/// Event carrying the DesyncHasher used to build a desync hash.
/// </summary>
public struct OnGenerateDesyncHash : IEvent
{
    public DesyncHasher hasher;
}
