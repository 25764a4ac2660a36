/// <summary>
/// Generic event carrying the component of type T for a created placeholder.
/// </summary>
public struct OnEntityPlaceholderCreated<T> : IEvent
{
    public T cmp;
}
