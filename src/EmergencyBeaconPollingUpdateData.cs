/*
 * Emergency beacon snapshot of 16 bytes. Three one-byte IOBool flags fill 12 to 14, leaving byte
 * 15 unused.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct EmergencyBeaconPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public int lastVoxelWithDestruction;
	[FieldOffset(12)]
	public IOBool beaconHasBeenActivated;
	[FieldOffset(13)]
	public IOBool dropPodHasLanded;
	[FieldOffset(14)]
	public IOBool hasCreatedCrater;
}
