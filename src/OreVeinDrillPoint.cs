/*
 * Drill and scan points of a vein, each with a MessagePack SaveData form; Serialize and the
 * SaveData constructors copy every field one to one.
 */
using MessagePack;
using UnityEngine;

public struct OreVeinDrillPoint {
	public ulong id;
	public Vector3Int drillPointToVeinCenterDir;
	public Vector3Int drillPointTangentToVeinDir;
	public Vector3Int position;
	public int radius;

	[MessagePackObject(false)]
	public struct SaveData {
		[Key(0)] public ulong id;
		/// <summary>
		/// Saved names differ from runtime ones: drillPointToCoreDir pairs with
		/// drillPointToVeinCenterDir and veinTangentDir with drillPointTangentToVeinDir, and Key
		/// numbers, not names, identify them in saves.
		/// </summary>
		[Key(1)] public Vector3Int drillPointToCoreDir;
		[Key(2)] public Vector3Int veinTangentDir;
		[Key(3)] public Vector3Int position;
		[Key(4)] public int radius;
	}

	public SaveData Serialize() {
		return new SaveData() {
			id = id, drillPointToCoreDir = drillPointToVeinCenterDir, veinTangentDir = drillPointTangentToVeinDir, position = position, radius = radius
		};
	}

	public OreVeinDrillPoint(SaveData saveData) {
		this.id = saveData.id;
		this.drillPointToVeinCenterDir = saveData.drillPointToCoreDir;
		this.drillPointTangentToVeinDir = saveData.veinTangentDir;
		this.position = saveData.position;
		this.radius = saveData.radius;
	}
}

public struct OreVeinScanPoint {
	public ulong id;
	public Vector3Int position;

	[MessagePackObject(false)]
	public struct SaveData {
		[Key(0)] public ulong id;
		[Key(1)] public Vector3Int position;
	}

	public SaveData Serialize() {
		return new SaveData() {
			id = id, position = position
		};
	}

	public OreVeinScanPoint(SaveData saveData) {
		this.id = saveData.id;
		this.position = saveData.position;
	}
}
