/*
 * Explicit 96-byte polling snapshot of a minecart depot and its rail miner. It holds the output
 * inventory's id and data, then the rail-miner and input inventories, each with data and one slot,
 * then state ints, a transition timer and single-byte flags.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 96)]
public struct MinecartDepotPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public ulong inventoryId_output;

    [FieldOffset(16)]
    public GenericInventoryData inventoryData_output;

    [FieldOffset(28)]
    public GenericInventoryData inventoryData_railMiner;

    [FieldOffset(40)]
    public CubeInventorySlot inventorySlot_railMiner;

    [FieldOffset(52)]
    public GenericInventoryData inventoryData_input;

    [FieldOffset(64)]
    public CubeInventorySlot inventorySlot_input;

    [FieldOffset(76)]
    public int connectedTrackSegmentSlotLength;

    [FieldOffset(80)]
    public int depotState;

    [FieldOffset(84)]
    public int railMinerState;

    /// <summary>
    /// The byte fields from offset 88 onward are packed with no gaps. The last one, at 95, ends
    /// exactly at the 96-byte size.
    /// </summary>
    [FieldOffset(88)]
    public byte transitionInProgress;

    [FieldOffset(89)]
    public byte railMinerVisualState;

    [FieldOffset(90)]
    public ushort railMinerTransitionTimer;

    [FieldOffset(92)]
    public byte railMiner_isDrilling;

    [FieldOffset(93)]
    public byte railMiner_internalInventoryFull;

    [FieldOffset(94)]
    public byte transitionState;

    [FieldOffset(95)]
    public byte missingTracks;
}
