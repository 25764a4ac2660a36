/*
 * Data memory settings: three int slots packed into 12 bytes with no padding, serialized by
 * MessagePack under keys 0 to 2.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 12)]
[Serializable]
public struct DataMemoryEntityDataSystemControls
{
	[FieldOffset(0)]
	[Key(0)]
	public int inputSlot;
	[FieldOffset(4)]
	[Key(1)]
	public int resetSlot;
	[FieldOffset(8)]
	[Key(2)]
	public int outputSlot;
}
