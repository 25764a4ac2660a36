/*
 * Explicit 32-byte layout of a solid-fuel manager's polling snapshot. It holds the fuel and
 * residual item buffer slots at 0 and 8, then two 64-bit counters at 16 and 24: pregenerated power
 * and the last burnt item's KJ value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct FuelMgrSolidPollingUpdateData
{
    [FieldOffset(0)]
    public ItemBufferPollingUpdateData itemBufferSlot_fuel;

    [FieldOffset(8)]
    public ItemBufferPollingUpdateData itemBufferSlot_residual;

    [FieldOffset(16)]
    public long fuelMgr_pregeneratedPower;

    [FieldOffset(24)]
    public long fuelMgr_lastBurntItemKJ;
}
