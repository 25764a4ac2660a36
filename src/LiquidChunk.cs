using System;
using UnityEngine;

/// <summary>
/// The liquid of one chunk: per cell a liquid type index (contents) and an amount from 0 to 255
/// (255 is a full cell). A cell is x + z * length + y * length * length. The arrays may be held
/// compressed (a compressed size above 0); getDecompressedArrays expands them through the
/// compressor first.
/// </summary>
public class LiquidChunk
{
    public const int length = 32;
    public const int height = 256;
    public const int numCells = length * length * height;

    public ulong chunkId;

    private byte[] cellContents;
    private int cellContentsCompressedSize;
    private byte[] cellAmounts;
    private int cellAmountsCompressedSize;
    private LiquidChunkCompressor compressor;

    [ThreadStatic] private static byte[] terrainBuffer;
    [ThreadStatic] private static byte[][] terrainArrays;
    [ThreadStatic] private static ZSTDCompressor terrainDecompressor;

    public LiquidChunk(ulong chunkId, byte[] cellAmounts, int cellAmountsCompressedSize, byte[] cellContents, int cellContentsCompressedSize, LiquidChunkCompressor compressor)
    {
        this.chunkId = chunkId;
        this.cellAmounts = cellAmounts;
        this.cellAmountsCompressedSize = cellAmountsCompressedSize;
        this.cellContents = cellContents;
        this.cellContentsCompressedSize = cellContentsCompressedSize;
        this.compressor = compressor;
    }

    public void setCompressor(LiquidChunkCompressor compressor)
    {
        this.compressor = compressor;
    }

    public bool isCompressed()
    {
        return cellContentsCompressedSize > 0 || cellAmountsCompressedSize > 0;
    }

    public void compress()
    {
        compressor.compress(ref cellContents, ref cellContentsCompressedSize, ref cellAmounts, ref cellAmountsCompressedSize);
    }

    /// <summary>
    /// The arrays as they are held; a reserved size above 0 means that array is compressed and
    /// only its first bytes count.
    /// </summary>
    public void getArrays(out byte[] contents, out int contentsReserved, out byte[] amounts, out int amountsReserved)
    {
        contents = cellContents;
        contentsReserved = cellContentsCompressedSize;
        amounts = cellAmounts;
        amountsReserved = cellAmountsCompressedSize;
    }

    public void getDecompressedArrays(out byte[] contents, out byte[] amounts)
    {
        if (isCompressed())
        {
            compressor.decompress(chunkId, ref cellContents, ref cellContentsCompressedSize, ref cellAmounts, ref cellAmountsCompressedSize);
        }
        contents = cellContents;
        amounts = cellAmounts;
    }

    /// <summary>
    /// Writes one cell directly, x, y and z in chunk cells.
    /// </summary>
    public void setLiquidCell(int x, int y, int z, byte liquidType, byte liquidAmount)
    {
        getDecompressedArrays(out var contents, out var amounts);
        int idx = x + z * length + y * length * length;
        contents[idx] = liquidAmount > 0 ? liquidType : (byte)0;
        amounts[idx] = liquidAmount;
    }

    public LiquidChunkSaveData serialize()
    {
        return new LiquidChunkSaveData
        {
            chunkId = chunkId,
            cellContentsArray = cellContents,
            cellAmountsArray = cellAmounts,
            cellContentsCompressedSize = cellContentsCompressedSize,
            cellAmountsCompressedSize = cellAmountsCompressedSize,
        };
    }

    /// <summary>
    /// Copies the cells from start (inclusive) to end (exclusive) of the arrays that simulate
    /// wrote into this chunk's own arrays.
    /// </summary>
    public void copyNewSimulatedDataToOriginalArray(Vector3Int start, Vector3Int end, byte[] newAmounts, byte[] newContents)
    {
        getDecompressedArrays(out var contents, out var amounts);
        for (int y = start.y; y < end.y; y++)
        {
            for (int z = start.z; z < end.z; z++)
            {
                int idx = start.x + z * length + y * length * length;
                int count = end.x - start.x;
                Array.Copy(newAmounts, idx, amounts, idx, count);
                Array.Copy(newContents, idx, contents, idx, count);
            }
        }
    }

    /// <summary>
    /// One step of the liquid over the region from pos to pos + size (chunk cells), written to
    /// newAmounts and newContents; this chunk's arrays stay as they are, so every chunk of a tick
    /// reads the same starting state. Liquid first falls into the cell below as far as it has
    /// room, then liquid that rests on something spreads a fifth of its surplus to each lower
    /// horizontal neighbour. Every transfer is worked out from the starting state alone, the same
    /// way from both of its cells, so liquid is neither made nor lost. Solid terrain takes no
    /// liquid, nor does a cell of another liquid; cells outside the region, or in a neighbour
    /// chunk that is not given, are treated as walls. The cells that changed lie from partialMin
    /// (inclusive) to partialMax (exclusive); partialMax is below partialMin when none changed.
    /// </summary>
    public void simulate(Vector3Int pos, Vector3Int size, Vector3Int chunkSize,
        LiquidChunk negXChunk, LiquidChunk xChunk, LiquidChunk negZChunk, LiquidChunk zChunk,
        byte[] newAmounts, byte[] newContents,
        out Vector3Int partialMin, out Vector3Int partialMax, out bool anyRegionsActive)
    {
        var view = new View(this, negXChunk, xChunk, negZChunk, zChunk, pos, size, chunkSize);

        partialMin = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
        partialMax = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
        anyRegionsActive = false;

        int x0 = Math.Max(pos.x, 0), x1 = Math.Min(pos.x + size.x, chunkSize.x);
        int y0 = Math.Max(pos.y, 0), y1 = Math.Min(pos.y + size.y, chunkSize.y);
        int z0 = Math.Max(pos.z, 0), z1 = Math.Min(pos.z + size.z, chunkSize.z);
        for (int y = y0; y < y1; y++)
        {
            for (int z = z0; z < z1; z++)
            {
                for (int x = x0; x < x1; x++)
                {
                    int idx = x + z * length + y * length * length;
                    int oldAmount = view.amount(x, y, z);
                    byte type = view.type(x, y, z);

                    int amount = view.afterFall(x, y, z, ref type);
                    amount -= view.spread(x, y, z, x - 1, z) + view.spread(x, y, z, x + 1, z) + view.spread(x, y, z, x, z - 1) + view.spread(x, y, z, x, z + 1);
                    amount += view.spreadInto(x, y, z, x - 1, z, ref type) + view.spreadInto(x, y, z, x + 1, z, ref type) + view.spreadInto(x, y, z, x, z - 1, ref type) + view.spreadInto(x, y, z, x, z + 1, ref type);

                    newAmounts[idx] = (byte)amount;
                    newContents[idx] = amount > 0 ? type : (byte)0;

                    if (amount != oldAmount || newContents[idx] != view.type(x, y, z))
                    {
                        anyRegionsActive = true;
                        partialMin = Vector3Int.Min(partialMin, new Vector3Int(x, y, z));
                        partialMax = Vector3Int.Max(partialMax, new Vector3Int(x + 1, y + 1, z + 1));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the starting state around the simulated region, across the borders of this chunk.
    /// </summary>
    private struct View
    {
        private readonly LiquidChunk[] chunks; // center, -x, +x, -z, +z
        private readonly byte[][] contents;
        private readonly byte[][] amounts;
        private readonly byte[][] terrain;
        private readonly Vector3Int min;
        private readonly Vector3Int max;
        private readonly int chunkHeight;

        public View(LiquidChunk center, LiquidChunk negX, LiquidChunk posX, LiquidChunk negZ, LiquidChunk posZ, Vector3Int pos, Vector3Int size, Vector3Int chunkSize)
        {
            chunks = new[] { center, negX, posX, negZ, posZ };
            contents = new byte[5][];
            amounts = new byte[5][];
            terrain = new byte[5][];
            for (int i = 0; i < 5; i++)
            {
                if (chunks[i] == null)
                {
                    continue;
                }
                chunks[i].getDecompressedArrays(out contents[i], out amounts[i]);
                terrain[i] = fetchTerrain(chunks[i].chunkId, i);
            }
            min = pos;
            max = pos + size;
            chunkHeight = chunkSize.y;
        }

        /// <summary>
        /// Which of the five chunks holds a cell, and its index there; -1 when it is not readable.
        /// </summary>
        private int locate(int x, int y, int z, out int idx)
        {
            idx = 0;
            if (y < 0 || y >= chunkHeight || y < min.y || y >= max.y)
            {
                return -1;
            }
            int chunk = 0;
            if (x < 0) { chunk = 1; x += length; }
            else if (x >= length) { chunk = 2; x -= length; }
            else if (z < 0) { chunk = 3; z += length; }
            else if (z >= length) { chunk = 4; z -= length; }
            if (chunk == 0 && (x < min.x || x >= max.x || z < min.z || z >= max.z))
            {
                return -1;
            }
            if (x < 0 || x >= length || z < 0 || z >= length || chunks[chunk] == null)
            {
                return -1;
            }
            idx = x + z * length + y * length * length;
            return chunk;
        }

        public int amount(int x, int y, int z)
        {
            int c = locate(x, y, z, out int idx);
            return c < 0 ? 0 : amounts[c][idx];
        }

        public byte type(int x, int y, int z)
        {
            int c = locate(x, y, z, out int idx);
            return c < 0 ? (byte)0 : contents[c][idx];
        }

        private bool open(int x, int y, int z)
        {
            int c = locate(x, y, z, out int idx);
            return c >= 0 && (terrain[c] == null || terrain[c][idx] == 0);
        }

        /// <summary>
        /// Whether liquid of the given type may enter the cell: it is open and holds the same
        /// liquid, or it is empty and the liquid is the lowest-typed one among the cells that can
        /// feed it (above and beside it), so an empty cell takes one type only. Both sides of a
        /// transfer work this out from the same cells.
        /// </summary>
        private bool accepts(int x, int y, int z, byte liquid)
        {
            if (!open(x, y, z))
            {
                return false;
            }
            if (amount(x, y, z) > 0)
            {
                return type(x, y, z) == liquid;
            }
            int lowest = int.MaxValue;
            lowest = lowestType(x, y + 1, z, lowest);
            lowest = lowestType(x - 1, y, z, lowest);
            lowest = lowestType(x + 1, y, z, lowest);
            lowest = lowestType(x, y, z - 1, lowest);
            lowest = lowestType(x, y, z + 1, lowest);
            return liquid == lowest;
        }

        private int lowestType(int x, int y, int z, int lowest)
        {
            return amount(x, y, z) > 0 ? Math.Min(lowest, type(x, y, z)) : lowest;
        }

        /// <summary>
        /// How much falls from the cell into the one below.
        /// </summary>
        private int fall(int x, int y, int z)
        {
            int a = amount(x, y, z);
            if (a == 0 || !accepts(x, y - 1, z, type(x, y, z)))
            {
                return 0;
            }
            return Math.Min(a, 255 - amount(x, y - 1, z));
        }

        /// <summary>
        /// The cell's amount after falling: less what falls out, plus what falls in from above.
        /// </summary>
        public int afterFall(int x, int y, int z, ref byte liquid)
        {
            int fromAbove = fall(x, y + 1, z);
            if (fromAbove > 0 && amount(x, y, z) == 0)
            {
                liquid = type(x, y + 1, z);
            }
            return amount(x, y, z) - fall(x, y, z) + fromAbove;
        }

        private int level(int x, int y, int z)
        {
            byte ignored = 0;
            return open(x, y, z) ? afterFall(x, y, z, ref ignored) : 0;
        }

        /// <summary>
        /// Whether the cell's liquid rests: it is on the floor or on a full or closed cell.
        /// </summary>
        private bool rests(int x, int y, int z)
        {
            return y == 0 || !open(x, y - 1, z) || level(x, y - 1, z) == 255;
        }

        /// <summary>
        /// How much the cell (x, y, z) gives to its horizontal neighbour (nx, y, nz); only liquid
        /// that was there at the start of the step and rests spreads.
        /// </summary>
        public int spread(int x, int y, int z, int nx, int nz)
        {
            if (amount(x, y, z) == 0 || !open(x, y, z) || !rests(x, y, z) || !accepts(nx, y, nz, type(x, y, z)))
            {
                return 0;
            }
            return Math.Max(0, level(x, y, z) - level(nx, y, nz)) / 5;
        }

        /// <summary>
        /// How much the neighbour (nx, y, nz) gives to the cell (x, y, z); an empty cell takes the
        /// type of the liquid that enters it.
        /// </summary>
        public int spreadInto(int x, int y, int z, int nx, int nz, ref byte liquid)
        {
            int flow = spread(nx, y, nz, x, z);
            if (flow > 0 && amount(x, y, z) == 0)
            {
                liquid = type(nx, y, nz);
            }
            return flow;
        }
    }

    /// <summary>
    /// The terrain of a chunk from the native library, one byte per cell, 0 for open cells. Each
    /// thread keeps one array per neighbour slot, reused from call to call.
    /// </summary>
    private static byte[] fetchTerrain(ulong chunkId, int slot)
    {
        if (terrainBuffer == null)
        {
            terrainBuffer = new byte[ZSTDCompressor.compressBound(numCells)];
            terrainArrays = new byte[5][];
            terrainDecompressor = new ZSTDCompressor();
        }
        if (terrainArrays[slot] == null)
        {
            terrainArrays[slot] = new byte[numCells];
        }
        var terrain = terrainArrays[slot];
        int compressedSize = LiquidSystem.LiquidSystem_fillTerrainArray(chunkId, terrainBuffer);
        if (compressedSize > 0)
        {
            terrainDecompressor.decompressDCtx(terrain, terrain.Length, terrainBuffer, compressedSize);
        }
        else
        {
            Array.Copy(terrainBuffer, terrain, numCells);
        }
        return terrain;
    }
}
