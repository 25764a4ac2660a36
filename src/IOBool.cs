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
