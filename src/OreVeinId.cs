using System.Runtime.InteropServices;

/// <summary>
/// World x and z share the eight bytes of packedValue, so one ulong holds an ore vein's id.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct OreVeinId
{
	[FieldOffset(0)]
	public ulong packedValue;

	[FieldOffset(0)]
	public int x;

	[FieldOffset(4)]
	public int z;
}
