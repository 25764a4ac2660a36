/*
 * Eight bytes: the broadcastSolarAngle flag at 0 and the int output slot at 4, under MessagePack
 * keys 0 and 1.
 */
using System.Runtime.InteropServices;
using MessagePack;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 8)]
[MessagePackObject]
public struct SolarPanelDataSystemControls
{
    [FieldOffset(0)] [Key(0)] public IOBool broadcastSolarAngle;
    [FieldOffset(4)] [Key(1)] public int outputSlot_solarAngle;
}
