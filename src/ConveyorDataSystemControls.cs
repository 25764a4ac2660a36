/*
 * Conveyor data-system controls: a sleep condition and a pulse option in 16 bytes, serialized by
 * MessagePack under keys 0 to 4. Keys must stay stable for stored data.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 16)]
[Serializable]
public struct ConveyorDataSystemControls
{
	[FieldOffset(0)]
	[Key(0)]
	public IOBool sleepStateCondition_isEnabled;
	[FieldOffset(1)]
	[Key(1)]
	public byte dsOperator;
	[FieldOffset(4)]
	[Key(2)]
	public int leftSlot;
	[FieldOffset(8)]
	[Key(3)]
	public int rightSlot;
	[FieldOffset(12)]
	[Key(4)]
	public IOBool pulsePassingItems;
}
