/*
 * Construction warehouse snapshot of 12 bytes. Its two flag bytes sit at 6 and 7 inside the area
 * other structs reserve for genericData, followed by a float at 8.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
public struct ConstructionWarehousePollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(6)]
	public byte hasReservedArea;
	[FieldOffset(7)]
	public byte isInEmptyMode;
	[FieldOffset(8)]
	public float uiProgress;
}
