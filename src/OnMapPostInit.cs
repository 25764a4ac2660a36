/// <summary>
/// Raised after the map layers are initialized.
/// </summary>
public struct OnMapPostInit : IEvent
{
}
