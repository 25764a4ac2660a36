using System.Runtime.InteropServices;

/// <summary>
/// An ore vein's id: the world x and z of its column packed into one ulong.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct OreVeinId
{
    [FieldOffset(0)] public int x;
    [FieldOffset(4)] public int z;
    [FieldOffset(0)] public ulong packedValue;
}
