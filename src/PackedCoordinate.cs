/*
 * Packs four coordinates into one 64-bit value by overlaying four 16-bit fields on a long. Each
 * int is truncated to 16 bits, so 70000 becomes 4464, and the field order inside the long follows
 * the platform's byte order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct PackedCoordinate
{
    
    [FieldOffset(0)]
    public long packedValue;
    
    
    [FieldOffset(0)]
    public short x;
    
    
    [FieldOffset(2)]
    public short y;
    
    
    [FieldOffset(4)]
    public short z;
    
    
    [FieldOffset(6)]
    public short n;

    public static long pack(int x, int y, int z, int n)
    {
        PackedCoordinate packedCoordinate = new PackedCoordinate();
        packedCoordinate.x = (short) x;
        packedCoordinate.y = (short) y;
        packedCoordinate.z = (short) z;
        packedCoordinate.n = (short) n;
        return packedCoordinate.packedValue;
    }
}
