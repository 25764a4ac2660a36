/*
 * Declared Size is 7: genericData starts at byte 0 and the data-system disable byte sits at offset
 * 6.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 7)]
public unsafe struct PumpPollingUpdateData
{
    [FieldOffset (0)]   public GenericPollingUpdateData genericData;
    [FieldOffset (6)]   public byte isDisabledByDataSystem;
}
