/// <summary>
/// Generic event with an entity id and its component of type T on stream-in.
/// </summary>
public struct OnEntityStreamedIn<T> : IEvent
{
    public ulong entityId;

    public T cmp;
}
