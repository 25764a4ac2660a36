/*
 * 40-byte construction snapshot: remaining time as a long at 8, an inventory hash at 16, entityPtr
 * as a full 64-bit ulong at 24, then level and state ints at 32 and 36.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public unsafe struct SuperBuildingConstructionUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData     genericData;
    [FieldOffset(8)]    public long                         constructionTimeRemainingMs_fpm;
    [FieldOffset(16)]   public ulong                        inventoryHash;
    [FieldOffset(24)]   public ulong                        entityPtr;
    [FieldOffset(32)]   public int                          level;
    [FieldOffset(36)]   public int                          currentState;
}
