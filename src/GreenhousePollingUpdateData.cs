/*
 * Explicit 24-byte greenhouse polling snapshot: generic data, then error and producing bytes at 6
 * and 7, the seed's item template id at 8 and a UI progress float at 16.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct GreenhousePollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(6)]
    public byte errorState;

    /// <summary>
    /// Holds a byte flag, so read it with the byte IsTrue extension, which treats any non-zero
    /// value as true.
    /// </summary>
    [FieldOffset(7)]
    public byte isCurrentlyProducing;

    [FieldOffset(8)]
    public ulong seedItemTemplateId;

    [FieldOffset(16)]
    public float uiProgress;
}
