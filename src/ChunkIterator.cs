/*
 * Walks a world-space box chunk by chunk, then cell by cell. ChunkIterator turns either a box or a
 * centre and radius into world bounds, and hands out a ChunkEnumerator. The enumerator visits
 * every chunk column the box touches, with x fastest, then z. Each ChunkSection clips the box to
 * one chunk in local cell coordinates. Its ChunkSectionEnumerator walks those cells with x
 * fastest, then z, then y, the same order as the terrain index.
 */
using System;
using UnityEngine;

public struct ChunkEnumerator
{
    private Vector3Int minWorldCellPos;
    private Vector3Int maxWorldCellPos;
    private int currentChunkX, currentChunkZ;
    private int minChunkX, minChunkZ;
    private int maxChunkX, maxChunkZ;

    public ChunkEnumerator(Vector3Int minWorldCellPos, Vector3Int maxWorldCellPos)
    {
        this.minWorldCellPos = minWorldCellPos;
        this.maxWorldCellPos = maxWorldCellPos;
        ChunkManager.getChunkCoordsFromWorldCoords(minWorldCellPos.x, minWorldCellPos.z, out minChunkX, out minChunkZ);
        ChunkManager.getChunkCoordsFromWorldCoords(maxWorldCellPos.x, maxWorldCellPos.z, out maxChunkX, out maxChunkZ);
        // Starts one chunk before the first, because foreach calls MoveNext before reading
        // Current.
        currentChunkX = minChunkX-1;
        currentChunkZ = minChunkZ;
    }

    public ChunkSection Current
    {
        get
        {
            // chunkMax is one past the last cell in x and z; chunk X = 1 covers world x 32 to 63,
            // with chunkMax.x = 64.
            var chunkMin = new Vector3Int(currentChunkX * 32, 0, currentChunkZ * 32);
            var chunkMax = new Vector3Int((currentChunkX+1) * 32, 255, (currentChunkZ+1) * 32);
            // Clips the box to local cells: for chunk X = 1, world x 40..100 becomes local 8..31,
            // and y is kept within 1 to 255.
            var sectionMin = Vector3Int.Max(minWorldCellPos - chunkMin, new Vector3Int(0, 1, 0));
            var sectionMax = Vector3Int.Min(maxWorldCellPos - chunkMin, new Vector3Int(31, 255, 31));
            
            return new ChunkSection()
            {
                chunkId = ChunkManager.calculateChunkIdx(currentChunkX, currentChunkZ),
                chunkWorldMin = chunkMin,
                chunkWorldMax = chunkMax,
                sectionMin = sectionMin,
                sectionMax = sectionMax,
            };
        }
    }

    private bool moveNextOnce()
    {
        currentChunkX++;
        // Past the last column the walk wraps to minChunkX on the next z row; stepping past
        // maxChunkZ ends it.
        if (currentChunkX > maxChunkX)
        {
            currentChunkX = minChunkX;
            currentChunkZ++;
            if (currentChunkZ > maxChunkZ)
                return false;
        }
        return true;
    }
    
    public bool MoveNext()
    {
        return moveNextOnce();
    }
}

public struct ChunkSection
{
    public ulong chunkId;
    public Vector3Int chunkWorldMin;
    public Vector3Int chunkWorldMax;
    
    public Vector3Int sectionMin;
    public Vector3Int sectionMax;
    
    public Vector3Int cellPosToWorldPos(int cellX, int cellY, int cellZ)
    {
        return new Vector3Int(cellX + chunkWorldMin.x,
                cellY, 
                cellZ + chunkWorldMin.z);
    }
    public ChunkSectionEnumerator GetEnumerator()
    {
        return new ChunkSectionEnumerator(sectionMin, sectionMax);
    }

}

public struct ChunkIterator
{
    Vector3Int minWorldPos;
    Vector3Int maxWorldPos;

    public ChunkIterator(Vector3Int minWorldPos, Vector3Int maxWorldPos)
    {
        this.minWorldPos = minWorldPos;
        this.maxWorldPos = maxWorldPos;
    }

    public ChunkIterator(Vector3 worldPos, float radius)
    {
        // The int casts truncate toward zero; x and z are not clamped, while y is held to 1..255.
        // Centre (10.5, 3, 0) with radius 5 gives min (5, 1, -5) and max (15, 8, 5).
        this.minWorldPos = new Vector3Int((int)(worldPos.x - radius), Math.Max((int)(worldPos.y - radius), 1), (int)(worldPos.z - radius));
        this.maxWorldPos = new Vector3Int((int)(worldPos.x + radius), Math.Min((int)(worldPos.y + radius), 256 - 1), (int)(worldPos.z + radius));
    }

    public ChunkIterator(Vector3Int worldPos, int radius, ulong targetChunkId = Chunk.INVALID_CHUNK_IDX)
    {
        this.minWorldPos = new Vector3Int((int)(worldPos.x - radius), Math.Max((int)(worldPos.y - radius), 1), (int)(worldPos.z - radius));
        this.maxWorldPos = new Vector3Int((int)(worldPos.x + radius), Math.Min((int)(worldPos.y + radius), 256 - 1), (int)(worldPos.z + radius));
    }

    public ChunkEnumerator GetEnumerator()
    {
        return new ChunkEnumerator(minWorldPos, maxWorldPos);
    }

    public static int XYZToCell(int x, int y, int z)
    {
        // Uses the same layout as Chunk.getTerrainArrayIdx: x + z*32 + y*1024.
        return x + (y * Chunk.CHUNKSIZE_XZ * Chunk.CHUNKSIZE_XZ) + (z * Chunk.CHUNKSIZE_XZ);
    }
}

public struct ChunkCell
{
    public int x;
    public int y;
    public int z;

    public int cell
    {
        get
        {
            // The flat terrain index of this local cell; x=3, y=2, z=1 gives 2083.
            return x + (y * Chunk.CHUNKSIZE_XZ * Chunk.CHUNKSIZE_XZ) + (z * Chunk.CHUNKSIZE_XZ);
        }
    }
}

public struct ChunkSectionEnumerator
{
    private Vector3Int current;
    private Vector3Int min, max;

    public ChunkSectionEnumerator(Vector3Int min, Vector3Int max)
    {
        this.min = min;
        this.max = max;
        // x starts one below min so the first MoveNext lands on min.
        current = new Vector3Int(min.x - 1, min.y, min.z);
    }

    public ChunkCell Current 
    {
        get
        {
            return new ChunkCell()
            {
                x = current.x,
                y = current.y,
                z = current.z
            };
        }
    }

    public bool MoveNext()
    {
        current.x++;
        // x wraps into z and z wraps into y, and the walk ends once y passes max.y, so y is the
        // slowest axis.
        if (current.x > max.x)
        {
            current.x = min.x;
            current.z++;
            if (current.z > max.z)
            {
                current.z = min.z;
                current.y++;
                if (current.y > max.y)
                    return false;
            }
        }
        return true;
    }
}
