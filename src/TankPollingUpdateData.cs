/*
 * 12-byte tank snapshot: a ushort element index at 6 and the content as a float at 8.
 */
using CubeInterOp;
using System;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
public unsafe struct TankPollingUpdateData
{
    [FieldOffset(0)] public GenericPollingUpdateData genericData;
    [FieldOffset(6)] public ushort content_elementIdx;
    [FieldOffset(8)] public float content_l;
}
