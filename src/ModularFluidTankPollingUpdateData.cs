/*
 * Explicit 24-byte fluid tank polling snapshot: generic data, fluid box data at 8, and byte counts
 * of towers and tops at 20 and 21.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct ModularFluidTankPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public FluidBoxPollingData fbData;

    [FieldOffset(20)]
    public byte amountTowers;

    [FieldOffset(21)]
    public byte amountTops;
}
