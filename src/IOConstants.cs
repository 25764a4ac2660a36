/// <summary>
/// The byte values of true and false as the native library reports them.
/// </summary>
public static class IOConstants
{
    public const byte FALSE = 0;
    public const byte TRUE = 1;
}
