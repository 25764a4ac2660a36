/*
 * Construction drone port snapshot packed into 40 bytes by explicit offsets.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct ConstructionDronePortPollingUpdateData
{
	[FieldOffset(0)]
	public GenericPollingUpdateData genericData;
	/// <summary>
	/// Placed at byte 6, so this relies on genericData ending by then, although other structs leave
	/// it 8 bytes.
	/// </summary>
	[FieldOffset(6)]
	public byte droneUiState;
	[FieldOffset(7)]
	public byte flags;
	[FieldOffset(8)]
	public ulong currentConstructionTargetId;
	[FieldOffset(16)]
	public long energySpentOnConstruction_kj_fpm;
	/// <summary>
	/// A Unity Vector3 is three floats, so it spans 24 to 36 and uiProgress follows at 36.
	/// </summary>
	[FieldOffset(24)]
	public Vector3 droneShipPos;
	[FieldOffset(36)]
	public float uiProgress;
}
