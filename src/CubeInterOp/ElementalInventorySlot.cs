/*
 * Explicit 24-byte slot: long amount and maximum at bytes 0 and 8, then two ushort template
 * indices at 16 and 18, so bytes 20 to 23 have no field.
 */
using System.Runtime.InteropServices;

namespace CubeInterOp
{
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public struct ElementalInventorySlot
    {
        [FieldOffset(0)] public long amount_l;
        [FieldOffset(8)] public long maxAmount_l;
        [FieldOffset(16)] public ushort elementTemplateRunningIdx;
        [FieldOffset(18)] public ushort lockedTemplateRunningIdx;
    }
}
