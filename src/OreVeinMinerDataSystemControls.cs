/*
 * Explicit 16-byte, MessagePack-keyed miner controls: the shared sleep-state condition layout at
 * 0–11, plus a flag at 12 for broadcasting the ore mined in the last minute.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack;

[Serializable]
[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct OreVeinMinerDataSystemControls
{
    [FieldOffset(0)]
    [Key(0)]
    public IOBool sleepStateCondition_isEnabled;

    [FieldOffset(1)]
    [Key(1)]
    public byte dsOperator;

    [FieldOffset(4)]
    [Key(2)]
    public int leftSlot;

    [FieldOffset(8)]
    [Key(3)]
    public int rightSlot;

    [FieldOffset(12)]
    [Key(4)]
    public IOBool broadcastOreMinedLastMinute;
}
