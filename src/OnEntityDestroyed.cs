/// <summary>
/// Generic event with the entity id, its template and a shared component of type T.
/// </summary>
public struct OnEntityDestroyed<T> : IEvent
{
    public ulong entityId;

    public BuildableObjectTemplate entityTemplate;

    public T sharedCmp;
}
