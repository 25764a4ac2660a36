/*
 * Represents one 32-by-32 column of the world, 256 cells tall, whose block data lives in
 * ChunkManager and is read through the chunk's id. Constructing a chunk, either fresh or from a
 * savegame, registers it with ChunkManager; the savegame path sets the id and coordinates before
 * registering. The chunk also holds its dynamite entities, which toSavegame writes into ChunkData,
 * and a table of entities polled on each native update. Static helpers convert between x, y, z
 * cell coordinates and the flat terrain index, with x varying fastest, then z, then y.
 */
using System;
using System.Runtime.InteropServices;
using RENMETIX;
using UnityEngine;
using System.Collections.Generic;
using static CubeSavegame;
using Unity.Mathematics;

public class Chunk
{
    public const ulong INVALID_CHUNK_IDX = 0x03FFFFFF_03FFFFFFUL;

    public const int CHUNKSIZE_XZ = 32;
    public const int CHUNK_XZ_SHIFT_FACTOR=5; // to extract x,z from flattened chunk coords
    /// <summary>
    /// 32 &lt;&lt; 3 makes the column 256 cells tall, which puts sea level at 128.
    /// </summary>
    public const int CHUNKSIZE_Y = CHUNKSIZE_XZ << 3;
    public const int CHUNK_Y_SEA_LEVEL = CHUNKSIZE_Y >> 1;
    /// <summary>
    /// 32 * 32 * 256 = 262144 entries, one per cell.
    /// </summary>
    public const int TERRAIN_ARRAY_SIZE = CHUNKSIZE_XZ * CHUNKSIZE_XZ * CHUNKSIZE_Y;

    public ulong chunkId;
    public int chunkX, chunkZ;

    public Dictionary<ulong, DynamiteEntity> dict_dynamiteEntities = new Dictionary<ulong, DynamiteEntity>(); 
    
    private Dictionary<ulong, IHasNativePollingUpdate> nativePollingEntities = new();

    /// <summary>
    /// Coordinates are derived from the id before registering, so the chunk is complete when
    /// ChunkManager receives it.
    /// </summary>
    public Chunk(ulong chunkId)
    {                

        this.chunkId = chunkId;
        ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out chunkX, out chunkZ);
        ChunkManager.Markers.registerNewChunk.Begin();
        ChunkManager.registerNewChunk(this);
        
        ChunkManager.Markers.registerNewChunk.End();
    }

    public Chunk(ChunkData data, uint versionMajor, uint versionMinor, uint versionRevision)
    {
        initFromSavegame(data, versionMajor, versionMinor, versionRevision);
        ChunkManager.registerNewChunk(this);
    }

    /// <summary>
    /// abd is filled by the native call; a zero result is reported as false and any other value as
    /// true.
    /// </summary>
    public bool getAdditionalBlockDataForBlockIdx_readOnly(uint blockIdx, ref AdditionalBlockData abd)
    {
        var bt = ChunkManager.chunks_getAdditionalBlockData(chunkId, blockIdx, ref abd);
        if (bt == 0)
            return false;

        return true;
    }

    public byte getTerrainArrayData(uint x, uint y, uint z)
    {
        return getTerrainArrayData(getTerrainArrayIdx(x, y, z));
    }
    
    public byte getTerrainArrayData(uint idx)
    {
        return ChunkManager.chunks_getTerrainData(chunkId, idx);
    }

    public byte getBuildingPartArrayData(uint idx, out ulong bpEntityId)
    {
        // Zeroed before the call, so it holds 0 unless the call writes it.
        bpEntityId = 0;
        return ChunkManager.chunks_getBuildingPartBlock(chunkId, idx, ref bpEntityId);
    }        

    public static uint getTerrainArrayIdx(uint x, uint y, uint z)
    {
        // Example: x=3, y=2, z=1 gives 3 + 1*32 + 2*1024 = 2083. Inputs must stay within x, z < 32
        // and y < 256, or the index lands on another cell.
        return x + z * (uint)CHUNKSIZE_XZ + y * (uint)CHUNKSIZE_XZ * (uint)CHUNKSIZE_XZ; 
    }

    public static void getTerrainArrayCoords(uint idx, out uint x, out uint y, out uint z)
    {
        // Inverse of getTerrainArrayIdx: 2083 gives y = 2083/1024 = 2, z = (2083%1024)/32 = 35/32
        // = 1, and x = 2083%32 = 3.
        y = idx / (uint)(CHUNKSIZE_XZ * CHUNKSIZE_XZ);
        z = (idx % (CHUNKSIZE_XZ * CHUNKSIZE_XZ)) / (uint)CHUNKSIZE_XZ;
        x = idx % (uint)CHUNKSIZE_XZ;
    }

    public void registerIHasNativePollingEntity(ulong id, IHasNativePollingUpdate ihnp, BuildableObjectTemplate buildableObjectTemplate)
    {
        // Dictionary.Add throws if the id is already registered; Remove on an unknown id does
        // nothing.
        nativePollingEntities.Add(id, ihnp);
    }

    public void deRegisterIHasNativePollingEntity(ulong id, BuildableObjectTemplate buildableObjectTemplate)
    {
        nativePollingEntities.Remove(id);
    }

    public void updateNativePollingStates()
    {
        using var _ = ChunkManager.Markers.updateNativePollingStates.Auto();
        
        // Entities must not register or deregister inside nativePollingUpdate, since changing a
        // dictionary while it is enumerated throws.
        foreach (var kvp in nativePollingEntities)
        {
            kvp.Value.nativePollingUpdate();
        }
    }

    public override int GetHashCode()
    {
        // Reduces the id modulo 1000273, so distinct ids can share a hash.
        return (int)(chunkId % 1000273);
    }

    #region savegameLoadingAndStoring

    public void initFromSavegame(ChunkData data, uint versionMajor, uint versionMinor, uint versionRevision)
    {
        // The save stores the id as long; it is cast back to ulong, matching the cast in
        // toSavegame.
        chunkId = (ulong)data.id;
        chunkX = data.x;
        chunkZ = data.z;

        foreach (var dynamiteData in data.list_dynamites)
        {
            // Each saved dynamite is rebuilt with this chunk passed as its owner.
            var de = new DynamiteEntity(dynamiteData, this);
        }
    }

    public ChunkData toSavegame()
    {
        var cd = new ChunkData();
        cd.id = (long)chunkId;
        cd.x = chunkX;
        cd.z = chunkZ;

        // Only dynamites present in dict_dynamiteEntities are saved.
        foreach (var dynamite in dict_dynamiteEntities.Values)
        {
            cd.list_dynamites.Add(dynamite.toSavegame());
        }

        return cd;
    }
    #endregion

    /// <summary>
    /// Fixed offsets pin the layout to four uints in 16 bytes.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct VegetationDecorData
    {
        [FieldOffset(0)] public uint templateId32;
        [FieldOffset(4)] public uint id;
        [FieldOffset(8)] public uint data;
        [FieldOffset(12)] public uint variationNum;

        public uint getTerrainArrayIdx()
        {
            // Keeps the low 24 bits of data as the terrain index; the 262144 cells need only 18
            // bits, so every index fits.
            return data & 0b11111111_11111111_11111111;
        }
    }

    /// <summary>
    /// Nine ints fill offsets 0 to 35, then four bytes stay empty so the ulong _nextPtr starts at
    /// the 8-byte-aligned offset 40, for 48 bytes in all.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct InternalAABB3D
    {
        [FieldOffset(0)] public int x0;
        [FieldOffset(4)] public int y0;
        [FieldOffset(8)] public int z0;
        [FieldOffset(12)] public int wx;
        [FieldOffset(16)] public int wy;
        [FieldOffset(20)] public int wz;
        [FieldOffset(24)] public int x1;
        [FieldOffset(28)] public int y1;
        [FieldOffset(32)] public int z1;

        // DO NOT REMOVE (C++ External Struct alignment)
        [FieldOffset(40)] public ulong _nextPtr;
        
        
        /// <summary>
        /// Divides by 2.0f so odd widths keep the half: x0 = 4 with wx = 3 gives 5.5.
        /// </summary>
        public v3 getCenter()
        {
            return new v3(
                x0 + (wx / 2.0f),
                y0 + (wy / 2.0f),
                z0 + (wz / 2.0f)
            );
        }
    }
    
    /// <summary>
    /// The kinds of AdditionalBlockData.type, as the native library reports them; 0 is no extra
    /// data.
    /// </summary>
    public static class AdditionalBlockDataTypes
    {
        public const byte RawMineable = 1;
        public const byte Reservoir = 2;
        public const byte OreVein = 3;
        public const byte OreVein_requiresFracking = 4;
    }

    [Serializable]
    public struct AdditionalBlockData
    {
        public byte type;
        public ulong relatedId;
        public int oreYieldLeft;
    }

    [System.Serializable]
    public struct ReservoirData
    {
        public ulong id;
        public ulong reservoirTypeId;
        public Int64 contentLeft;
        public Vector3Int aabbSize;
        public Vector3Int aabbPos;
        public byte miningHardnessLayer;
    }

}
