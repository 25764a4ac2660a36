/*
 * Burner generator snapshot of 80 bytes. Unlike the boiler, its solid fuel data (16 to 48) and
 * elemental fuel data (48 to 80) sit side by side rather than overlapping.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 80)]
public struct BurnerGeneratorPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public long distributedPowerPerTick;
	[FieldOffset(16)]
	public FuelMgrSolidPollingUpdateData fuelMgrSolidData;
	[FieldOffset(48)]
	public FuelMgrElementalPollingUpdateData fuelMgrElementalData;
}
