/*
 * Assets that describe one ground layer: a ground texture and its tiling, plus two weighted prefab
 * lists, entities and vegetation, each with a scale range, spawn chance and per-cell count.
 */
using UnityEngine;

[System.Serializable]
public sealed class WorldNoiseSpawnable
{
	public GameObject prefab;
	public int spawnRatio; // Goes from 1 to "Sum of all spawnable spawnRatios"
}

[CreateAssetMenu(fileName = "WorldNoiseLayer", menuName = "FOUNDRY/World Noise/WorldNoiseLayer")]
public sealed class WorldNoiseLayer : ScriptableObject
{
	public Texture2D _GroundTex;
	public float _GroundTexTiling = 2f;
	
	public int entityMinScalePercent;
	public int entityMaxScalePercent;
	
	/// <summary>
	/// Compared against a random roll in WorldNoiseSpawnTable.spawn for each item; a higher value
	/// spawns more.
	/// </summary>
	public int entityPercentPerTile = 10;
	public int numberOfEntitiesPerCell = 1;
	public WorldNoiseSpawnable[] entities = new WorldNoiseSpawnable[0];
	
	public int vegetationMinScalePercent;
	public int vegetationMaxScalePercent;
	
	public int vegetationPercentPerTile = 100;
	public int numberOfVegetationPerCell = 1;
	public WorldNoiseSpawnable[] vegetation = new WorldNoiseSpawnable[0];
	
	public bool enableVegetationShadows = true;
}
