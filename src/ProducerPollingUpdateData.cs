/*
 * A 56-byte producer snapshot. fuelMgrSolidData and fuelMgrElementalData both start at byte 24 and
 * share those bytes. Writing one overwrites the other, so only the last one written reads back
 * meaningfully.
 */
using CubeInterOp;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 56)]
public unsafe struct ProducerPollingUpdateData
{
    [FieldOffset(0)]    public GenericPollingUpdateData genericData;
    [FieldOffset(8)]    public ulong craftingRecipeId;
    [FieldOffset(16)]   public int currentState;
    [FieldOffset(20)]   public float uiProgress;
    [FieldOffset(24)]   public FuelMgrSolidPollingUpdateData fuelMgrSolidData;
    [FieldOffset(24)]   public FuelMgrElementalPollingUpdateData fuelMgrElementalData;
}
