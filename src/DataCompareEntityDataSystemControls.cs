/*
 * Compare-block settings of 20 bytes, serialized by MessagePack under keys 0 to 5. The four slot
 * ints come first, followed by two bytes and then two padding bytes.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 20)]
[Serializable]
public struct DataCompareEntityDataSystemControls
{
	[FieldOffset(0)]
	[Key(0)]
	public int leftSlot;
	[FieldOffset(4)]
	[Key(1)]
	public int rightSlot;
	[FieldOffset(8)]
	[Key(2)]
	public int outputSlot;
	[FieldOffset(12)]
	[Key(3)]
	public int outputSlot_value;
	[FieldOffset(16)]
	[Key(4)]
	public byte dsOperator;
	[FieldOffset(17)]
	[Key(5)]
	public byte outputType;
}
