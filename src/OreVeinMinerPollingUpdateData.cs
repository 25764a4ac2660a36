/*
 * Explicit 40-byte ore vein miner polling snapshot: rail and mining-area lengths, step and error
 * bytes, a mining-fluid shortage byte, the ore vein template id, and the ore mined in the last
 * minute.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct OreVeinMinerPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public int emptySlotsInFrontOfRailMiner;

    [FieldOffset(12)]
    public byte miningStepState;

    [FieldOffset(13)]
    public byte errorState;

    [FieldOffset(14)]
    public short reservedMiningAreaLength;

    [FieldOffset(16)]
    public int totalRailSlotLength;

    [FieldOffset(20)]
    public byte coreMiningModeLacksMiningFluid;

    /// <summary>
    /// Bytes 21–23 are left unused, so this ulong starts on the 8-byte boundary at 24.
    /// </summary>
    [FieldOffset(24)]
    public ulong oreVeinTemplateId;

    [FieldOffset(32)]
    public int oreMinedLastMinute;
}
