/// <summary>
/// Raised when the compute LOD culling of the frame is complete.
/// </summary>
public struct OnComputeCullingComplete : IEvent
{
}
