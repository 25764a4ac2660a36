/*
 * Explicit 40-byte polled event record: a 64-bit event type, followed by four 64-bit data words at
 * offsets 8, 16, 24 and 32.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct PollEventData_GenericEvent
{
    [FieldOffset(0)]
    public ulong eventType;

    [FieldOffset(8)]
    public ulong data01;

    [FieldOffset(16)]
    public ulong data02;

    [FieldOffset(24)]
    public ulong data03;

    [FieldOffset(32)]
    public ulong data04;
}
