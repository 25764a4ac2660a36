/*
 * 32-byte warehouse snapshot: the configured item template id at 8, item buffer data from 16, and
 * a reserved-area byte at 24.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public unsafe struct SalesCurrencyWarehousePollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData genericData;
    [FieldOffset(8)]    public ulong configuredItemTemplateId;
    [FieldOffset(16)]   public ItemBufferPollingUpdateData itemBuffer_content; //16
    [FieldOffset(24)]   public byte hasReservedArea;
}
