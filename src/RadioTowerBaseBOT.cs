/// <summary>
/// The radio tower's power state in its polling data, as the native library reports it.
/// </summary>
public static class RadioTowerBaseBOT
{
    public enum State : byte
    {
        PowerDry,
        PowerGood,
        PowerStrained,
    }
}
