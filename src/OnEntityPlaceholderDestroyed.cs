/// <summary>
/// Generic event carrying the component of type T for a destroyed placeholder.
/// </summary>
public struct OnEntityPlaceholderDestroyed<T> : IEvent
{
    public T cmp;
}
