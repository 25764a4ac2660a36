/*
 * Elemental fuel manager data of 32 bytes: two power longs and input and output fluid boxes of 8
 * bytes each. Its size lets it overlay the solid variant within 8 to 40 in the boiler and
 * dissolver structs.
 */
using System.Runtime.InteropServices;
using CubeInterOp;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct FuelMgrElementalPollingUpdateData
{
	[FieldOffset(0)]
	public long fuelMgr_pregeneratedPower;
	[FieldOffset(8)]
	public long fuelMgr_lastBurntItemKJ;
	[FieldOffset(16)]
	public IOFluidBoxPollingData inputIOFB;
	[FieldOffset(24)]
	public IOFluidBoxPollingData outputIOFB;
}
