/*
 * Explicit 6-byte pipe intake polling snapshot that holds only the generic polling data.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 6)]
public struct PipeIntakePollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;
}
