/*
 * Dissolver snapshot of 64 bytes. The solid and elemental fuel views overlay each other at offset
 * 8, and the fluid box, item buffer, progress and state data follow from 40 on.
 */
using System.Runtime.InteropServices;
using CubeInterOp;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 64)]
public struct DissolverPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public FuelMgrSolidPollingUpdateData fuelSolidData;
	/// <summary>
	/// This field shares offset 8 with fuelSolidData, so only one of the two views is meaningful at
	/// a time. The 32-byte elemental form ends exactly where iofbData begins.
	/// </summary>
	[FieldOffset(8)]
	public FuelMgrElementalPollingUpdateData fuelElementalData;
	[FieldOffset(40)]
	public IOFluidBoxPollingData iofbData;
	[FieldOffset(48)]
	public ItemBufferPollingUpdateData ibData;
	[FieldOffset(56)]
	public float uiProgress;
	[FieldOffset(60)]
	public ushort lastDestroyedIdx;
	[FieldOffset(62)]
	public byte state;
}
