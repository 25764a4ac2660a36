/*
 * A control point is a world cell and a radius in blocks; SaveData is its MessagePack form, and
 * both constructors and Serialize copy the two fields directly.
 */
using MessagePack;
using UnityEngine;

public struct OreVeinControlPoint {
	public Vector3Int worldPos;
	public int radius; // expressed in blocks

	[MessagePackObject(false)]
	public struct SaveData {
		[Key(0)] public Vector3Int worldPos;
		[Key(1)] public int radius;
	}

	public OreVeinControlPoint(SaveData saveData) {
		radius = saveData.radius;
		worldPos = saveData.worldPos;
	}

	public OreVeinControlPoint(Vector3Int worldPos, int radius) {
		this.worldPos = worldPos;
		this.radius = radius;
	}

	public SaveData Serialize() {
		return new SaveData() {
			radius = radius, worldPos = worldPos
		};
	}
}
