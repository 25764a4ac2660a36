/*
 * Elevator station snapshot of 28 bytes. It holds segmentState and cabinState as ints, where the
 * segment struct stores them as bytes, so copying between the two needs a conversion.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 28)]
public struct ElevatorStationPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public float doorOpenPercentage;
	[FieldOffset(12)]
	public int segmentState;
	[FieldOffset(16)]
	public int cabinState;
	[FieldOffset(20)]
	public int stationHeight;
	[FieldOffset(24)]
	public byte anyNonInternalPowerlineConnections;
}
