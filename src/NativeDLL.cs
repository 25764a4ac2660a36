/// <summary>
/// The name of the game's native library, as the DllImport lines name it.
/// </summary>
public static class NativeDLL
{
    public const string DLL_NAME = "FoundryNative";
}
