/*
 * Data processing settings of 24 bytes: an operation over left and right slots written to an
 * output slot, plus a sleep condition, serialized by MessagePack under keys 0 to 7.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 24)]
[Serializable]
public struct DataProcessingEntityDataSystemControls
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
	public byte dsOperator;
	[FieldOffset(13)]
	[Key(4)]
	public IOBool sleepStateCondition_isEnabled;
	[FieldOffset(14)]
	[Key(5)]
	public byte sleepStateCondition_dsOperator;
	/// <summary>
	/// Byte 15 is left empty so this int starts aligned at 16.
	/// </summary>
	[FieldOffset(16)]
	[Key(6)]
	public int sleepStateCondition_leftSlot;
	[FieldOffset(20)]
	[Key(7)]
	public int sleepStateCondition_rightSlot;
}
