/*
 * 24-byte transformer controls with MessagePack keys 0 to 7: the shared sleep-condition fields
 * fill bytes 0 to 11, and two broadcast flags sit side by side at 12 and 13.
 */
using System.Runtime.InteropServices;
using MessagePack;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 24)]
[MessagePackObject]
public struct TransformerDataSystemControls
{
    [FieldOffset(0)] [Key(0)] public IOBool sleepStateCondition_isEnabled;
    [FieldOffset(1)] [Key(1)] public byte dsOperator;

    [FieldOffset(4)] [Key(2)] public int leftSlot;
    [FieldOffset(8)] [Key(3)] public int rightSlot;
    [FieldOffset(12)] [Key(4)] public IOBool hvgStatisfactionBroadcastEnabled;
    [FieldOffset(13)] [Key(5)] public IOBool lvgStatisfactionBroadcastEnabled;
    /// <summary>
    /// Byte 16 keeps this int 4-byte aligned after the two flags, and outputSlot_lvg follows at 20
    /// to end at 24.
    /// </summary>
    [FieldOffset(16)] [Key(6)] public int outputSlot_hvg;
    [FieldOffset(20)] [Key(7)] public int outputSlot_lvg;
}
