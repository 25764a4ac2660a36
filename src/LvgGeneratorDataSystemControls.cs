/*
 * Explicit 12-byte, MessagePack-keyed sleep-state condition for a generator: the enable flag at 0,
 * the operator byte at 1, then the left and right int slots at 4 and 8.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
public struct LvgGeneratorDataSystemControls
{
    [FieldOffset(0)]
    [Key(0)]
    public IOBool sleepStateCondition_isEnabled;

    [FieldOffset(1)]
    [Key(1)]
    public byte sleepStateCondition_dsOperator;

    [FieldOffset(4)]
    [Key(2)]
    public int sleepStateCondition_leftSlot;

    [FieldOffset(8)]
    [Key(3)]
    public int sleepStateCondition_rightSlot;
}
