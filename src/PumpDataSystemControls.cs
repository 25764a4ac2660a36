/*
 * Same first four fields, offsets and keys as ProducerDataSystemControls, but it ends at byte 12
 * and has no pulse flag.
 */
using System.Runtime.InteropServices;
using MessagePack;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
[MessagePackObject]
public struct PumpDataSystemControls
{
    [FieldOffset(0)] [Key(0)] public IOBool sleepStateCondition_isEnabled;
    [FieldOffset(1)] [Key(1)] public byte dsOperator;
    
    [FieldOffset(4)] [Key(2)] public int leftSlot;
    [FieldOffset(8)] [Key(3)] public int rightSlot;
}
