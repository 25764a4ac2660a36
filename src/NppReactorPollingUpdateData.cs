/*
 * Explicit 16-byte reactor polling snapshot: generic data, then a 64-bit pgm module id at offset
 * 8.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct NppReactorPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public ulong pgmModuleId;
}
