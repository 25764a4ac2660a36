/// <summary>
/// Generic event with an entity id and its component of type T on stream-out.
/// </summary>
public struct OnEntityStreamedOut<T> : IEvent
{
    public ulong entityId;

    public T cmp;
}
