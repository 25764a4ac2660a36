/*
 * Fixed 64-byte view of a boiler's polled state, laid out by explicit offsets.
 */
using System.Runtime.InteropServices;
using CubeInterOp;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 64)]
public struct BoilerPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public FuelMgrSolidPollingUpdateData fuelMgrSolidData;
	/// <summary>
	/// This field shares offset 8 with fuelMgrSolidData, so the two overlay each other and writing
	/// one overwrites the other.
	/// </summary>
	[FieldOffset(8)]
	public FuelMgrElementalPollingUpdateData fuelMgrElementalData;
	[FieldOffset(40)]
	public IOFluidBoxPollingData iofbData;
	[FieldOffset(48)]
	public CubeInterOp.FluidBoxPollingData fbData;
	[FieldOffset(60)]
	public byte state;
}
