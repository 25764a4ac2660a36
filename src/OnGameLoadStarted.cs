/// <summary>
/// Event marking that loading has started, with a flag for the first game start.
/// </summary>
public struct OnGameLoadStarted : IEvent
{
    public bool isFirstGameStart;
}
