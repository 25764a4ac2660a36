/*
 * One step of a drone path: a 12-byte v3i origin, an orientation byte and a command byte, padded
 * to 16.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct DronePathInstruction
{
	[FieldOffset(0)]
	public v3i originPosition;
	[FieldOffset(12)]
	public byte originOrientation;
	[FieldOffset(13)]
	public byte command;
}
