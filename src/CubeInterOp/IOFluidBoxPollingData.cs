/*
 * Trimmed 8-byte form of FluidBoxPollingData: float content at byte 0 and one ushort element index
 * at 4, with no capacity.
 */
using System.Runtime.InteropServices;

namespace CubeInterOp
{
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct IOFluidBoxPollingData
    {
        [FieldOffset(0)] public float content_l;
        [FieldOffset(4)] public ushort elementRunningIdx;
    }
}
