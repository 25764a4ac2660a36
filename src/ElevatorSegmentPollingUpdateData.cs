/*
 * Elevator segment snapshot of 48 bytes with no generic header. Cabin motion and door data come
 * first, then a run of state and error bytes, then bounds and a station counter.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct ElevatorSegmentPollingUpdateData
{
	[FieldOffset(0)]
	public ulong cabin_lastStationTargetId;
	[FieldOffset(8)]
	public int cabinSpeed;
	[FieldOffset(12)]
	public int cabinSlotPosition;
	[FieldOffset(16)]
	public int cabinSlotTargetPosition;
	[FieldOffset(20)]
	public float doorOpenPercentage;
	[FieldOffset(24)]
	public ulong stationEntity_cabinTargetId;
	[FieldOffset(32)]
	public byte segmentState;
	[FieldOffset(33)]
	public byte cabinState;
	[FieldOffset(34)]
	public byte constructionModeState;
	[FieldOffset(35)]
	public byte cabin_lastMoveWasConstructionOverride;
	[FieldOffset(36)]
	public byte constructionMode_buildLowerErrorState;
	[FieldOffset(37)]
	public byte constructionMode_buildUpperErrorState;
	/// <summary>
	/// The detail bytes run upper then lower, the reverse of the 36 and 37 pair, so index them by
	/// name and not by pattern.
	/// </summary>
	[FieldOffset(38)]
	public byte constructionMode_buildUpperErrorState_detail;
	[FieldOffset(39)]
	public byte constructionMode_buildLowerErrorState_detail;
	[FieldOffset(40)]
	public byte bounds_upper;
	[FieldOffset(41)]
	public byte bounds_lower;
	/// <summary>
	/// Bytes 42 and 43 are padding that keeps this uint aligned at 44.
	/// </summary>
	[FieldOffset(44)]
	public uint stationUpdateCounter;
}
