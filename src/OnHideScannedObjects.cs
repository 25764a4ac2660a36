/// <summary>
/// Asks the scanning systems to hide what the scanner revealed (indicators, meshes, screen entries).
/// </summary>
public struct OnHideScannedObjects : IEvent
{
}
