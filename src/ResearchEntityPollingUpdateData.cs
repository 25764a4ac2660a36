/*
 * 28-byte research snapshot: a state byte at 6, ushort server counts at 8 and 10, and a uint speed
 * percent at 12.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 28)]
public unsafe struct ResearchEntityPollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData genericData;
    [FieldOffset(6)]    public byte                 state;
    [FieldOffset(8)]    public ushort               amountResearchServersTotal;
    [FieldOffset(10)]    public ushort              amountResearchServersActiveLastTick;
    [FieldOffset(12)]   public uint                 totalResearchSpeedPercent;
    /// <summary>
    /// A fixed buffer is stored inline as bytes 16 to 27 rather than as an array reference, which
    /// is why the struct is unsafe.
    /// </summary>
    [FieldOffset(16)]   public fixed byte           progress[12];
}
