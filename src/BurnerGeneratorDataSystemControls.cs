/*
 * Sleep-state condition settings for a burner generator, 12 bytes in memory and serialized by
 * MessagePack under integer keys 0 to 3. Renumbering a Key breaks existing serialized data.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
[StructLayout(LayoutKind.Explicit, Size = 12)]
[Serializable]
public struct BurnerGeneratorDataSystemControls
{
	[FieldOffset(0)]
	[Key(0)]
	public IOBool sleepStateCondition_isEnabled;
	[FieldOffset(1)]
	[Key(1)]
	public byte sleepStateCondition_dsOperator;
	[FieldOffset(4)]
	[Key(2)]
	public int sleepStateCondition_leftSlot;
	[FieldOffset(8)]
	[Key(3)]
	public int sleepStateCondition_rightSlot;
}
