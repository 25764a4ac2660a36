/*
 * Holds two pumpjack structs: control settings with fixed offsets and MessagePack keys, and a
 * 32-byte polling snapshot. The controls repeat the pump layout and add broadcastCurrentOutputRate
 * at byte 12, key 4.
 */
using CubeInterOp;
using MessagePack;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
[MessagePackObject]
public unsafe struct PumpjackDataSystemControls
{
    [FieldOffset    (0)] [Key(0)] public IOBool sleepStateCondition_isEnabled;
    [FieldOffset    (1)] [Key(1)] public byte dsOperator;

    [FieldOffset(4)] [Key(2)] public int leftSlot;
    [FieldOffset(8)] [Key(3)] public int rightSlot;
    
    [FieldOffset(12)] [Key(4)] public IOBool broadcastCurrentOutputRate;
}

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public unsafe struct PumpjackPollingUpdateData
{
    [FieldOffset    (0)] public GenericPollingUpdateData    genericData;
    [FieldOffset    (8)] public int                         drillDepth;
    [FieldOffset    (12)] public int                        currentState;
    /// <summary>
    /// A single ulong holding the reservoir output's element template, placed at 16 so it stays
    /// 8-byte aligned after the int at 12.
    /// </summary>
    [FieldOffset    (16)] public ulong                      elementTemplate_reservoirOutputId;
    /// <summary>
    /// Takes the last 8 bytes, 24 to 31, filling the declared Size of 32.
    /// </summary>
    [FieldOffset    (24)] public IOFluidBoxPollingData          ioFluidBoxPollingData;
}
