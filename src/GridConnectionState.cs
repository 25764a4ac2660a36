/// <summary>
/// Whether an entity is connected to a power pole grid or an energy grid, as the native library
/// reports it.
/// </summary>
public enum GridConnectionState : byte
{
    Off,
}
