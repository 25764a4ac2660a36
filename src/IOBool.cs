using System.Runtime.CompilerServices;

/// <summary>
/// A one-byte boolean for native calls, with false as 0 and true as 1, so the size stays fixed
/// across the boundary.
/// </summary>
public enum IOBool : byte
{
    iofalse,

    iotrue
}

/// <summary>
/// Reads an IOBool, or the byte of one in native polling data, as a bool.
/// </summary>
public static class IOBoolExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsTrue(this IOBool value) => value != IOBool.iofalse;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsFalse(this IOBool value) => value == IOBool.iofalse;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsTrue(this byte value) => value != (byte)IOBool.iofalse;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsFalse(this byte value) => value == (byte)IOBool.iofalse;
}
