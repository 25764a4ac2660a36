/// <summary>
/// Event marking that loading has completed, with a flag for the first game start.
/// </summary>
public struct OnGameLoadCompleted : IEvent
{
    public bool isFirstGameStart;
}
