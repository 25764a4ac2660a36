/// <summary>
/// Holds two spawn tables for one WorldNoiseLayer: index 0 for entities and index 1 for vegetation.
/// refresh must run before spawn so each table has its weights, seed and renderers. render then
/// draws whatever the spawn calls have gathered.
/// </summary>
public sealed class WorldNoiseSpawnLayer
{
	private WorldNoiseSpawnTable[] spawnTables = new WorldNoiseSpawnTable[2];
	
	public WorldNoiseSpawnLayer()
	{
		for (int i = 0; i < spawnTables.Length; i++)
		{
			spawnTables[i] = new WorldNoiseSpawnTable();
		}
	}
	
	public void refresh(WorldNoiseLayer layer, ulong seed)
	{
		spawnTables[0].refresh(
			percentPerTile: layer.entityPercentPerTile,
			minScalePercent: layer.entityMinScalePercent,
			maxScalePercent: layer.entityMaxScalePercent,
			numberOfItemsPerCell: layer.numberOfEntitiesPerCell,
			spawnables: layer.entities,
			seed: seed,
			enableShadows: true // Entities should always just enable their shadows.
		);
		
		// Each table has its own DeterministicRandom, so both tables, seeded alike, start from the
		// same sequence of rolls.
		spawnTables[1].refresh(
			percentPerTile: layer.vegetationPercentPerTile,
			minScalePercent: layer.vegetationMinScalePercent,
			maxScalePercent: layer.vegetationMaxScalePercent,
			numberOfItemsPerCell: layer.numberOfVegetationPerCell,
			spawnables: layer.vegetation,
			seed: seed,
			enableShadows: layer.enableVegetationShadows
		);
	}
	
	public void render()
	{
		foreach (WorldNoiseSpawnTable spawnTable in spawnTables)
		{
			spawnTable.render();
		}
	}
	
	public void spawn(int x, int z, bool isEntity)
	{
		if (isEntity)
		{
			spawnTables[0].spawn(x, z);
		}
		else
		{
			spawnTables[1].spawn(x, z);
		}
	}
}
