/*
 * Builds a top-down liquid map for every chunk section touched by active regions. Regions reported
 * by OnPreprocessLiquidActiveRegions are queued and handled on the next OnLockstepPstTick. Each
 * existing terrain chunk is then scanned column by column from y=255 downward: the first liquid
 * found gives the column's type, and cells are counted as depth until terrain is reached. One
 * change per column of the section is sent to the native chunk manager, and the queue is cleared
 * afterward.
 */
using System.Collections.Generic;

public class LiquidMapUpdatingSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Per-column accumulator indexed x + z*32. A nonzero terrain value marks the column as
    /// finished.
    /// </summary>
    private struct MapCell
    {
        public byte liquidType;
        public byte liquidDepth;
        public byte terrain;
        public byte unused;
    }

    /// <summary>
    /// Passed as-is to native code; mapCell uses the same x + z*32 index.
    /// </summary>
    public struct LiquidMapChange
    {
        public int mapCell;
        public int liquidType;
        public int liquidDepth;
    }

	[System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint="chunkManager_updateLiquidMap")]
	public static extern void chunkManager_updateLiquidMap(ulong chunkId, int numMapChanges, LiquidMapChange[] mapChanges);

    /// <summary>
    /// Holds 1024 entries, one per column of a 32x32 section, so even a full section fits.
    /// </summary>
    private LiquidMapChange[] mapChanges = new LiquidMapChange[1024];
    private List<ActiveRegion> activeRegions = new List<ActiveRegion>();
    private MapCell[] mapCells = new MapCell[32*32];
    private int numMapChanges;

    [EventHandler]
    private void handle(OnPreprocessLiquidActiveRegions evt)
    {
        activeRegions.AddRange(evt.activeRegions);
    }

	[EventHandler]
	unsafe private void handle(OnLockstepPstTick evt)
	{
		if(activeRegions.Count == 0)
		{
			return;
		}

        LiquidSystem liquidSystem = World.Systems.Get<LiquidSystem>();

        foreach(ActiveRegion activeRegion in activeRegions)
        {
            foreach(ChunkSection chunk in new ChunkIterator(activeRegion.pos, activeRegion.pos + activeRegion.size))
            {
                if (LiquidSystem.LiquidSystem_doesTerrainChunkExist(chunk.chunkId) == 0) //LiquidSystem does not always load terrain chunks.
                    continue;

                byte* terrain = ChunkManager.chunkManager_getTerrainPtr(chunk.chunkId);
                LiquidChunk chunkData;
                // Reset for each chunk so that a chunk with no liquid data sends zero changes.
                numMapChanges = 0;
                if (liquidSystem.tryGetLiquidChunk(chunk.chunkId, out chunkData))
                {
                    chunkData.getDecompressedArrays(out var liquidTypes, out var liquidAmounts);

                    int numCellTypes = (chunk.sectionMax.x - chunk.sectionMin.x + 1) * (chunk.sectionMax.z - chunk.sectionMin.z + 1);

                    for (int z = chunk.sectionMin.z; z <= chunk.sectionMax.z; ++z)
                    {
                        if (numCellTypes == 0)
                            break;

                        // Scanning top-down makes the first liquid met the column's surface
                        // liquid.
                        for (int y = 255; y >= 0; --y)
                        {
                            for (int x = chunk.sectionMin.x; x <= chunk.sectionMax.x; ++x)
                            {
                                int xzIndex = x + z * 32; //32 is the size of the chunk section.

                                ref MapCell cell = ref mapCells[xzIndex];

                                // Once a column has hit terrain, the cells below it are ignored.
                                if (cell.terrain != 0)
                                    continue;

                                int cellIdx = ChunkIterator.XYZToCell(x, y, z);

                                byte currTerrain = terrain[cellIdx];
                                if (currTerrain == 0)
                                {
                                    if (cell.liquidType != 0)
                                    {
                                        // Depth counts every non-terrain cell from the first
                                        // liquid down to terrain, gaps included. Water at
                                        // y=99..97, empty at 96 and terrain at 95 gives depth 4.
                                        cell.liquidDepth += 1;
                                    }
                                    else
                                    {
                                        byte currLiquidType = liquidTypes[cellIdx];
                                        if (currLiquidType != 0)
                                        {
                                            cell.liquidType = currLiquidType;
                                            cell.liquidDepth += 1;
                                        }
                                    }
                                }
                                else
                                {
                                    // Storing the terrain value ends this column's scan.
                                    cell.terrain = currTerrain;
                                    numCellTypes--;
                                }
                            }
                        }
                    }

                    for (int z = chunk.sectionMin.z; z <= chunk.sectionMax.z; ++z)
                    {
                        for (int x = chunk.sectionMin.x; x <= chunk.sectionMax.x; ++x)
                        {
                            int mapCellIdx = x + z * 32;

                            ref MapCell mapCellToCheck = ref mapCells[mapCellIdx];
                            // Every column in the section is sent, including ones with no liquid,
                            // which go out with type 0 and depth 0.
                            mapChanges[numMapChanges++] = new LiquidMapChange {
                                mapCell = mapCellIdx,
                                liquidType = mapCellToCheck.liquidType,
                                liquidDepth = mapCellToCheck.liquidDepth
                            };

                            // The accumulator must be zeroed before the next chunk reuses it.
                            mapCells[mapCellIdx] = new MapCell();
                        }
                    }
                }

                // This is also called when the liquid chunk is missing. In that case it sends no
                // changes.
                chunkManager_updateLiquidMap(chunk.chunkId, numMapChanges, mapChanges);
            }
        }

        // Clearing here means the next tick handles only newly reported regions.
        activeRegions.Clear();
	}

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        // Shows how many regions are queued for the next tick.
        gui.Text($"Regions: {activeRegions.Count}");
    }
}
