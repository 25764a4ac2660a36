/*
 * Explicit 80-byte elevator station record: the entity id, the station height, and a 64-byte
 * inline name buffer with its length.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 80)]
public unsafe struct NativeElevatorStationData
{
    [FieldOffset(0)]
    public ulong entityId;

    [FieldOffset(8)]
    public int stationHeight;

    [FieldOffset(12)]
    public fixed byte stationName[64];

    /// <summary>
    /// Sits at 76 = 12 + 64, directly after the name buffer.
    /// </summary>
    [FieldOffset(76)]
    public int stationNameLength;
}
