/// <summary>
/// The flags of a data cable connector's indicator state, as the native data system reports them.
/// </summary>
public static class DataSystemManager
{
    public const byte INDICATOR_STATE_FLAG_NOT_ENOUGH_ENERGY = 1 << 0;
    public const byte INDICATOR_STATE_FLAG_DOWNSTREAM_FULL = 1 << 1;
}
