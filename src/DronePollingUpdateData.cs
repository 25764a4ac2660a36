/*
 * Per-drone state in 16 bytes, with bytes 14 and 15 unused. The size must stay 16 to match the
 * stride in DroneMinerPollingUpdateData.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct DronePollingUpdateData
{
	[FieldOffset(0)]
	public long storedCharge_fpm;
	[FieldOffset(8)]
	public ushort itemRunningIdx;
	[FieldOffset(10)]
	public ushort itemCount;
	[FieldOffset(12)]
	public byte operationState;
	[FieldOffset(13)]
	public byte currentlyNoPathAvailable;
}
