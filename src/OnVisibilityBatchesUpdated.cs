/// <summary>
/// Raised after the visibility batches have been updated for the frame; renderers draw on it.
/// </summary>
public struct OnVisibilityBatchesUpdated : IEvent
{
}
