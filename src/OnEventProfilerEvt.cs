/// <summary>
/// An empty event that the event profiling system raises in bulk to measure dispatch.
/// </summary>
public struct OnEventProfilerEvt : IEvent
{
}
