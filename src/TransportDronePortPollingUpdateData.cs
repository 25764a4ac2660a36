/*
 * 10-byte drone port snapshot: three byte-sized drone counts at 6, 7 and 8, each limited to 0
 * through 255, and a take-off path flag at 9.
 */
using System;
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 10)]
public unsafe struct TransportDronePortPollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData     genericData;
    [FieldOffset(6)]    public byte                         dronesAvailable;
    [FieldOffset(7)]    public byte                         dronesWithTask;
    [FieldOffset(8)]    public byte                         dronesWaitingForInventoryEmpty;
    [FieldOffset(9)]    public byte                         hasTakeOffPathCleared;
}
