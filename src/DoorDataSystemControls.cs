/*
 * Door override condition settings of 12 bytes, serialized by MessagePack under keys 0 to 3. Bytes
 * 2 and 3 stay empty so leftSlot is aligned.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 12)]
[Serializable]
public struct DoorDataSystemControls
{
	[FieldOffset(0)]
	[Key(0)]
	public IOBool overrideIsEnabled;
	[FieldOffset(1)]
	[Key(1)]
	public byte dsOperator;
	[FieldOffset(4)]
	[Key(2)]
	public int leftSlot;
	[FieldOffset(8)]
	[Key(3)]
	public int rightSlot;
}
