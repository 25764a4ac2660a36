/// <summary>
/// Raised before the map layers are initialized.
/// </summary>
public struct OnMapPreInit : IEvent
{
}
