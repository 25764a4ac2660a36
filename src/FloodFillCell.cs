/*
 * Flood fill cell holding a grid position plus contents, amount and a distance limit.
 */
using UnityEngine;

internal struct FloodFillCell
{
	public Vector3Int pos;
	public byte contents;
	public byte amount;
	public int maxFloodFillDistance;
}
