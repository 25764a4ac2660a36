/*
 * Declared 7 bytes: genericData from byte 0 and one short-circuit message byte at 6.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 7)]
public unsafe struct TransformerPollingUpdateData
{
    [FieldOffset(0)] public GenericPollingUpdateData genericData;
    [FieldOffset(6)] public byte showShortCircuitMessage;
}
