/*
 * Explicit offsets fix a 16-byte memory layout, and the integer Key attributes separately fix the
 * MessagePack field order, so moving a field means updating both attributes.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
[MessagePackObject]
public struct ProducerDataSystemControls
{
    [FieldOffset(0)] [Key(0)] public IOBool sleepStateCondition_isEnabled;

    [FieldOffset(1)] [Key(1)] public byte dsOperator;
    
    [FieldOffset(4)] [Key(2)] public int leftSlot;
    [FieldOffset(8)] [Key(3)] public int rightSlot;
    [FieldOffset(12)] [Key(4)] public IOBool itemsProducedPulseEnabled;
}
