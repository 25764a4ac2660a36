/*
 * Explicit 12-byte fluid record: content and capacity as floats at bytes 0 and 4, then two ushort
 * element indices at 8 and 10.
 */
using System.Runtime.InteropServices;

namespace CubeInterOp
{
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct FluidBoxPollingData
    {
        [FieldOffset(0)] public float content_l;
        [FieldOffset(4)] public float capacity_l;
        [FieldOffset(8)] public ushort elementRunningIdx;
        [FieldOffset(10)] public ushort lockedElementRunningIdx;
    }
}
