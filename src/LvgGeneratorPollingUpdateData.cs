/*
 * Explicit 56-byte generator polling snapshot: generic data, power distributed per tick, the fuel
 * manager data from offset 16, and a UI progress float at 48.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 56)]
public struct LvgGeneratorPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public long distributedPowerPerTick;

    [FieldOffset(16)]
    public FuelMgrSolidPollingUpdateData fuelMgrSolidData;

    /// <summary>
    /// Shares offset 16 with fuelMgrSolidData, so the two fields are overlapping views of the same
    /// bytes and writing either one changes the other. The 32-byte solid view ends at 48, where
    /// uiProgress begins.
    /// </summary>
    [FieldOffset(16)]
    public FuelMgrElementalPollingUpdateData fuelMgrElementalData;

    [FieldOffset(48)]
    public float uiProgress;
}
