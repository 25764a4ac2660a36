/*
 * 80-byte resource converter snapshot: three longs at 8, 16 and 24, a ulong module id at 32, solid
 * fuel data from 40, and a flags byte at 72.
 */
using RENMETIX;
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 80)]
public unsafe struct ResourceConverterPollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData genericData;
    [FieldOffset(8)]    public long speedBonus_modules;
    [FieldOffset(16)]   public long powerReductionBonus_adjacency;
    [FieldOffset(24)]   public long conversionRate;
    [FieldOffset(32)]   public ulong pgmModuleId;
    [FieldOffset(40)]   public FuelMgrSolidPollingUpdateData fuelMgrSolidData;
    [FieldOffset(72)]   public byte baseEntityFlags;
}
