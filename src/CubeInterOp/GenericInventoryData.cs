/*
 * Three uints packed into 12 bytes: a category lock at 0, the slot count at 4 and an update
 * counter at 8.
 */
using System.Runtime.InteropServices;

namespace CubeInterOp
{
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct GenericInventoryData
    {
        [FieldOffset(0)] public uint categoryLock;
        [FieldOffset(4)] public uint slotCount;
        [FieldOffset(8)] public uint updateCounter;
    }
}
