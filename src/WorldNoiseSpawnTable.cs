/*
 * Picks which prefabs to scatter on a cell and batches them for drawing. refresh seeds the random
 * source, reuses or creates one renderer per spawnable, and builds a weighted lookup table. spawn
 * then rolls chance, prefab, rotation, scale and offset for each item and hands the placement to
 * that prefab's renderer. render draws every renderer that is current.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class WorldNoiseSpawnTable
{
	public void refresh(
		int percentPerTile,
		int minScalePercent,
		int maxScalePercent, 
		int numberOfItemsPerCell,
		WorldNoiseSpawnable[] spawnables,
		ulong seed,
		bool enableShadows)
	{
		// Setup stuff.
		random.setSeed(seed);
		this.numberOfItemsPerCell = numberOfItemsPerCell;
		this.percentPerTile = percentPerTile;
		this.enableShadows = enableShadows;
		
		// Create / reuse spawnable renderers.
		newRenderers.Clear();
		// For example, spawn ratios 3 and 1 give 4.
		int numPossibilities = 0; // "Sum of all spawnRatios"
		foreach (WorldNoiseSpawnable worldNoiseSpawnable in spawnables)
		{
			WorldNoiseSpawnableRenderer renderer2;
			// Renderers are keyed by the spawnable instance, so a spawnable that stays in the list
			// keeps its renderer and arrays across refreshes.
			if (!renderers.TryGetValue(worldNoiseSpawnable, out renderer2))
			{
				renderer2 = new WorldNoiseSpawnableRenderer();
				renderers[worldNoiseSpawnable] = renderer2;
			}
			newRenderers[worldNoiseSpawnable] = renderer2;
			renderer2.refresh(worldNoiseSpawnable, enableShadows, minScalePercent, maxScalePercent);
			numPossibilities += renderer2.spawnRatio;
		}
		
		// Swap current with discarded data because we don't want to create new dictionaries all the time.
		Dictionary<WorldNoiseSpawnable, WorldNoiseSpawnableRenderer> tmp = newRenderers;
		// After the swap, renderers holds only the spawnables passed in this call; the other
		// dictionary is emptied at the start of the next refresh.
		newRenderers = renderers;
		renderers = tmp;
		
		// Each renderer appears spawnRatio times. With ratios 3 and 1 the table is [A, A, A, B],
		// so a uniform index picks A three times in four.
		if (rendererLookupTable.Length != numPossibilities)
		{
			rendererLookupTable = new WorldNoiseSpawnableRenderer[numPossibilities];
		}
		int rendererLookupIndex = 0;
		foreach (WorldNoiseSpawnable worldNoiseSpawnable in spawnables)
		{
			WorldNoiseSpawnableRenderer spawnableRenderer = renderers[worldNoiseSpawnable];
			for (int i = 0; i < spawnableRenderer.spawnRatio; i++)
			{
				rendererLookupTable[rendererLookupIndex] = spawnableRenderer;
				rendererLookupIndex++;
			}
		}
	}
	
	public void spawn(int x, int z)
	{
		// No spawnables, or all ratios zero, leaves the table empty and nothing spawns.
		if (rendererLookupTable.Length == 0)
		{
			return;
		}
		
		for (int i = 0; i < numberOfItemsPerCell; i++)
		{
			// The first failed chance roll ends the cell, so later items can only spawn if every
			// earlier one did.
			if (random.range(0, 999) > percentPerTile)
			{
				// Bailout.
				return;
			}
			
			// Which renderer should be used.
			int rendererIndex = random.range(0, rendererLookupTable.Length - 1);
			WorldNoiseSpawnableRenderer renderer = rendererLookupTable[rendererIndex];
			
			int rotation = random.range(0, 360);
			int scale = random.range(renderer.minScalePercent, renderer.maxScalePercent);
			
			// Offsets are random.range(-4, 4) divided by 10, so an item moves at most 0.4 units
			// from the cell corner on each axis.
			float posOffsetX = random.range(-4, 4) / 10f;
			float posOffsetZ = random.range(-4, 4) / 10f;
			
			renderer.spawn(x + posOffsetX, z + posOffsetZ, rotation, scale);
		}
	}
	
	public void render()
	{
		foreach (KeyValuePair<WorldNoiseSpawnable, WorldNoiseSpawnableRenderer> kvp in renderers)
		{
			kvp.Value.render();
		}
	}

	/// <summary>
	/// Reseeded in refresh, so the same seed and the same order of spawn calls give the same
	/// placement.
	/// </summary>
	private DeterministicRandom random = new DeterministicRandom(0);
	private Dictionary<WorldNoiseSpawnable, WorldNoiseSpawnableRenderer> newRenderers = new System.Collections.Generic.Dictionary<WorldNoiseSpawnable, WorldNoiseSpawnableRenderer>();
	private Dictionary<WorldNoiseSpawnable, WorldNoiseSpawnableRenderer> renderers = new System.Collections.Generic.Dictionary<WorldNoiseSpawnable, WorldNoiseSpawnableRenderer>();
	private WorldNoiseSpawnableRenderer[] rendererLookupTable = new WorldNoiseSpawnableRenderer[0];
	private int percentPerTile;
	private int numberOfItemsPerCell;
	private bool enableShadows;
}
