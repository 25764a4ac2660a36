/*
 * 32-byte solar panel snapshot: two long power values at 8 and 16, a float UI fill rate at 24, and
 * a blocked-path byte at 28, leaving bytes 29 to 31 without a field.
 */
using UnityEngine;
using CubeInterOp;
using System.Runtime.InteropServices;
using RENMETIX;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public unsafe struct SolarPanelPollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData     genericData;
    [FieldOffset(8)]    public long                         totalOutputPerSecond_fpm;
    [FieldOffset(16)]   public long                         distributedPowerPerTick;
    [FieldOffset(24)]   public float                        fillRateForUI;
    [FieldOffset(28)]   public byte                         isPathToSunBlocked;
}
