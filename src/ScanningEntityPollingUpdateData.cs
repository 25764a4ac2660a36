/*
 * 48-byte scanner snapshot: a max-range byte at 6, ulong module and chunk ids at 8 and 16, two
 * long multipliers at 24 and 32, float progress at 40, and the int range at 44.
 */
using RENMETIX;
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 48)]
public unsafe struct ScanningEntityPollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData genericData;
    [FieldOffset(6)]    public byte                 hasReachedMaxRange;
    [FieldOffset(8)]    public ulong                pgmModuleId;
    [FieldOffset(16)]   public ulong                currentChunkBeingScanned;
    [FieldOffset(24)]   public long                 scanSpeedMultiplier_fpm;
    [FieldOffset(32)]   public long                 powerCostMultiplier_fpm;
    [FieldOffset(40)]   public float                uiProgress;
    [FieldOffset(44)]   public int                  totalScanRange;
}
