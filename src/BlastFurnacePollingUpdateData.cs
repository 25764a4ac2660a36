/*
 * Fixed 176-byte snapshot of a blast furnace's polled state, with each field pinned to an explicit
 * offset. The struct must be unsafe because it holds four-slot fixed buffers.
 */
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 176)]
public unsafe struct BlastFurnacePollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	[FieldOffset(8)]
	public ulong modeTemplateId;
	[FieldOffset(16)]
	public long speedBonusFromTowers;
	[FieldOffset(24)]
	public long hotAirConsumptionIncreaseFromTowers;
	[FieldOffset(32)]
	public long temperature;
	[FieldOffset(40)]
	public float amountContent;
	[FieldOffset(44)]
	public float amountContentMax;
	/// <summary>
	/// Each four-slot buffer of 4-byte values spans 16 bytes, so the buffers fill 48 to 112 back to
	/// back. Resizing any of them means shifting every later offset.
	/// </summary>
	[FieldOffset(48)]
	public fixed int hopper_itemCounts[4];
	[FieldOffset(64)]
	public fixed int hopper_maxItemCounts[4];
	[FieldOffset(80)]
	public fixed float outputBuffer_content[4];
	[FieldOffset(96)]
	public fixed float outputBuffer_contentMax[4];
	[FieldOffset(112)]
	public long stats_hotAirConsumedLastTick;
	[FieldOffset(120)]
	public long stats_speedModifier;
	[FieldOffset(128)]
	public long stats_wasteGasBurnedLastTick;
	[FieldOffset(136)]
	public long stats_wasteGasDrainedLastTick;
	[FieldOffset(144)]
	public long shutdown_slagBuffer;
	[FieldOffset(152)]
	public long shutdown_slagBufferTotal;
	[FieldOffset(160)]
	public int shutdownTimer_ticksLeft;
	[FieldOffset(164)]
	public int shutdownTimer_ticksTotal;
	/// <summary>
	/// The three flag bytes end at 171, and the bytes up to the declared size of 176 stay unused.
	/// </summary>
	[FieldOffset(168)]
	public byte shutdownProcedureActive;
	[FieldOffset(169)]
	public byte baseEntityFlags;
	[FieldOffset(170)]
	public byte stats_flags;
}
