/*
 * Drone miner snapshot of 168 bytes: header data, an item buffer, a navigation-area position and
 * eight fixed drone slots.
 */
using System.Runtime.InteropServices;
using CubeInterOp;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 168)]
public struct DroneMinerPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public int yieldLastMinute;
	[FieldOffset(12)]
	public int messageState;
	[FieldOffset(16)]
	public ItemBufferPollingUpdateData itemBufferSlot;
	/// <summary>
	/// A v3i occupies 24 to 36, and bytes 36 to 39 are padding.
	/// </summary>
	[FieldOffset(24)]
	public v3i navAreaWorldPos;
	/// <summary>
	/// The eight drone slots use a 16-byte stride that matches DronePollingUpdateData's size, so 40
	/// + 8 × 16 = 168 exactly fills the struct. Adding a slot means enlarging Size.
	/// </summary>
	[FieldOffset(40)]
	public DronePollingUpdateData droneData00;
	[FieldOffset(56)]
	public DronePollingUpdateData droneData01;
	[FieldOffset(72)]
	public DronePollingUpdateData droneData02;
	[FieldOffset(88)]
	public DronePollingUpdateData droneData03;
	[FieldOffset(104)]
	public DronePollingUpdateData droneData04;
	[FieldOffset(120)]
	public DronePollingUpdateData droneData05;
	[FieldOffset(136)]
	public DronePollingUpdateData droneData06;
	[FieldOffset(152)]
	public DronePollingUpdateData droneData07;
}
