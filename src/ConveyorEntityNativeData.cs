/*
 * Conveyor geometry filled by the native library through conveyorEntity_queryNativeData. That call
 * writes into the struct passed by ref for an entity id and returns an IOBool.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct ConveyorEntityNativeData
{
	/// <summary>
	/// Three v3i positions at a 12-byte stride fill 0 to 36, ahead of the two flag bytes.
	/// </summary>
	[FieldOffset(0)]
	public v3i outputOriginPos;
	[FieldOffset(12)]
	public v3i outputTargetPos;
	[FieldOffset(24)]
	public v3i inputOriginAfterRotation;
	[FieldOffset(36)]
	public byte hasEntityLoader;
	[FieldOffset(37)]
	public byte isCurve;
	[DllImport("FoundryNative")]
	public static extern IOBool conveyorEntity_queryNativeData(ulong entityId, ref ConveyorEntityNativeData data);
}
