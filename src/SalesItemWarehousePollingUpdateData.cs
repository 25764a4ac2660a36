/*
 * Same offsets, types and size as SalesCurrencyWarehousePollingUpdateData, so either struct's
 * bytes can be read with the same layout.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public unsafe struct SalesItemWarehousePollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData genericData;
    [FieldOffset(8)]    public ulong configuredItemTemplateId;
    [FieldOffset(16)]   public ItemBufferPollingUpdateData itemBuffer_content; //16
    [FieldOffset(24)]   public byte hasReservedArea;
}
