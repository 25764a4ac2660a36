/*
 * Fracking tower snapshot of 48 bytes with module and ore-vein ids, a fluid box, drill count,
 * status bytes and throughput figures.
 */
using System.Runtime.InteropServices;
using CubeInterOp;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct FrackingTowerPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public ulong pgmModuleId;
	/// <summary>
	/// This field spans 16 to 24, so the polled fluid box data must fit in 8 bytes.
	/// </summary>
	[FieldOffset(16)]
	public IOFluidBoxPollingData iofbData;
	[FieldOffset(24)]
	public uint amountPlacedDrills;
	[FieldOffset(28)]
	public byte hasIOFBData;
	[FieldOffset(29)]
	public byte status;
	/// <summary>
	/// Byte 31 is padding that lets the floats start aligned at 32.
	/// </summary>
	[FieldOffset(30)]
	public byte drillState;
	[FieldOffset(32)]
	public float usedMiningFluidLastTick;
	[FieldOffset(36)]
	public float maxThroughputPerMin;
	[FieldOffset(40)]
	public ulong oreVeinTemplateId;
}
