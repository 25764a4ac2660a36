/*
 * Explicit 12-byte slot: two ushort template indices at bytes 0 and 2, a uint item count at 4 and
 * isLocked at 8.
 */
using System.Runtime.InteropServices;

namespace CubeInterOp
{
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct CubeInventorySlot
    {
        [FieldOffset(0)] public ushort lockedTemplateRunningIdx;
        [FieldOffset(2)] public ushort itemTemplateRunningIdx;
        [FieldOffset(4)] public uint itemCount;
        [FieldOffset(8)] public IOBool isLocked;
    }
}
