/// <summary>
/// Event carrying the camera's new underwater state.
/// </summary>
public struct OnCameraIsUnderwaterChanged : IEvent
{
    public bool isUnderwater;
}
