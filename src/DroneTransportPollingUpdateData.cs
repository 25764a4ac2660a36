/*
 * Drone transport snapshot of 64 bytes covering route state, name and destination hashes, load
 * conditions, charge levels and elemental cargo.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 64)]
public struct DroneTransportPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	/// <summary>
	/// State bytes sit at 6 and 7, so this relies on genericData ending by byte 6.
	/// </summary>
	[FieldOffset(6)]
	public byte state;
	[FieldOffset(7)]
	public byte targetState;
	[FieldOffset(8)]
	public ulong nameHash;
	[FieldOffset(16)]
	public ulong destinationHash;
	[FieldOffset(24)]
	public float travelDistanceLeft;
	[FieldOffset(28)]
	public uint loadCondition_seconds;
	[FieldOffset(32)]
	public uint ticksSinceDockedAtStartStation;
	/// <summary>
	/// The four load-condition and fill-rate bytes pack 36 to 39, which lets the charge longs start
	/// aligned at 40.
	/// </summary>
	[FieldOffset(36)]
	public byte loadConditionFlags;
	[FieldOffset(37)]
	public byte loadCondition_fillRatePercentage;
	[FieldOffset(38)]
	public byte loadCondition_comparisonType;
	[FieldOffset(39)]
	public byte inventoryFillRate;
	[FieldOffset(40)]
	public long currentCharge_kj_fpm;
	[FieldOffset(48)]
	public long requiredCharge_kj_fpm;
	/// <summary>
	/// The running index and the litre amount together fill the last 8 bytes, ending exactly at 64.
	/// </summary>
	[FieldOffset(56)]
	public int elementalContent_runningIdx;
	[FieldOffset(60)]
	public float elementalContent_l;
}
