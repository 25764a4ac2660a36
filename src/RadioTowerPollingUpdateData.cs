/*
 * 16-byte radio tower snapshot: state and a power satisfaction percentage as bytes at 6 and 7,
 * then a ulong module id at 8.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct RadioTowerPollingUpdateData
{
    [FieldOffset(0)] public GenericPollingUpdateData genericData;
    [FieldOffset(6)] public byte state;
    [FieldOffset(7)] public byte powerSatisfactionPercentage;
    [FieldOffset(8)] public ulong pgmModuleId;
}
