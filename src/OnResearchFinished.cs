/// <summary>
/// Event carrying the ResearchTemplate that was finished.
/// </summary>
public struct OnResearchFinished : IEvent
{
    public ResearchTemplate research;
}
