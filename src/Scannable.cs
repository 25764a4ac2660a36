/*
 * Describes one scannable target: ids, map and indicator text, colours and icon, a chunk-local box
 * with its size, its type, the unlocks it requires and its terrain type.
 */
using UnityEngine;
using RENMETIX;

public struct Scannable
{
	public ulong id;
	public ulong chunkId;
	public string mapTooltipText;
	public string unreachableMapTooltipText;
	public Color mapColor;
	public string indicatorText;
	public Color indicatorColor;
	public Sprite indicatorIcon;
	public Vector3Int chunkLocalAABBPos; //chunkLocal AABB
	public Vector3Int aabbSize;
	public HashId type;
	public HashId[] requiredUnlocks;
	public TerrainBlockType terrainBlockType;
}
