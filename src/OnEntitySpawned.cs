/// <summary>
/// Generic spawn event with the id, the template, a shared component of type T, and a save-load
/// flag.
/// </summary>
public struct OnEntitySpawned<T> : IEvent
{
    public ulong entityId;

    public BuildableObjectTemplate entityTemplate;

    public T sharedCmp;

    public bool isLoadedFromSave;
}
