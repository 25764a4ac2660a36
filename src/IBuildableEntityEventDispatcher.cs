/// <summary>
/// Raises lifecycle notifications for buildable entities: spawn and destroy by entity id, and
/// streaming and placeholder changes by game object.
/// </summary>
internal interface IBuildableEntityEventDispatcher
{
    void TriggerEntitySpawned(ulong entityId, bool isLoadedFromSave);

    void TriggerEntityDestroyed(ulong entityId);

    void TriggerEntityStreamedIn(BuildableObjectGO bgo);

    void TriggerEntityStreamedOut(BuildableObjectGO bgo);

    void TriggerEntityPlaceholderCreated(BuildableObjectGO bgo);

    void TriggerEntityPlaceholderDestroyed(BuildableObjectGO bgo);
}
