/*
 * Holds the liquid system's shared data types and its two lockstep events. LiquidSample describes
 * one cell. ActiveRegion is a box that can grow to cover another box. LiquidSystemSaveData keeps
 * chunk saves keyed by id, next to the active regions. Each event stores a cell position plus a
 * contents byte and an amount byte, and when processed it passes them to the LiquidSystem found
 * through GameRoot.World.Systems.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using RENMETIX;
using RENMETIX.Profiling;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

public struct LiquidSample
{
    public float liquidAmount;
    public bool isSolid;

    /// <summary>
    /// A cell counts as blocked when it is solid or holds exactly 255.
    /// </summary>
    public bool isSolidOrFull() => this.isSolid || this.liquidAmount == 255f;
}

[MessagePackObject]
public struct ActiveRegion
{
    [Key(0)]
    public Vector3Int pos;
    [Key(1)]
    public Vector3Int size;

    /// <summary>
    /// Grows this region in place to the box spanning both. With pos (0,0,0) size (4,4,4) and
    /// region pos (5,0,0) size (2,4,4), newStart is (0,0,0) and newSize is (7,4,4); these become
    /// this region's extent and the call returns true.
    /// </summary>
    public bool TryCombineWith(in ActiveRegion region)
    {
        Vector3Int newStart = Vector3Int.Min(region.pos, pos);
        Vector3Int newSize = (Vector3Int.Max(region.pos + region.size, pos + size) - newStart);
        Vector3Int maxInitialSize = Vector3Int.Max(size, newSize);
        const int threshold = 2;
        if (newSize.x - maxInitialSize.x > threshold) return false;
        if (newSize.y - maxInitialSize.y > threshold) return false;
        if (newSize.z - maxInitialSize.z > threshold) return false;
        
        this.pos = newStart;
        this.size = newSize;
        return true;
    }
}

[MessagePackObject]
public class LiquidSystemSaveData
{
    public const int SAVE_DATA_VERSION = 3;

    [Key(0)]
    public int saveDataVersion = SAVE_DATA_VERSION;

    [Key(1)]
    public Dictionary<ulong, LiquidChunkSaveData> chunks = new Dictionary<ulong, LiquidChunkSaveData>();

    [Key(2)]
    public ActiveRegion[] activeRegions;
}

/// <summary>
/// The Key numbers x, y, z, contents, amount give the element order of the serialized array.
/// </summary>
[MessagePackObject]
public class SetLiquidCellEvent : GameRoot.LockstepEvent
{

    [Key(0)]
    public int x;

    [Key(1)]
    public int y;

    [Key(2)]
    public int z;

    [Key(3)]
    public byte contents;

    [Key(4)]
    public byte amount;

    public SetLiquidCellEvent(int x, int y, int z, byte contents, byte amount)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.contents = contents;
        this.amount = amount;
    }

    public override void processEvent()
    {
        GameRoot.World.Systems.Get<LiquidSystem>().setLiquidCell(this.x, this.y, this.z, this.contents, this.amount);
    }
}

[MessagePackObject]
public class LiquidFloodFillEvent : GameRoot.LockstepEvent
{

    [Key(0)]
    public int x;

    [Key(1)]
    public int y;

    [Key(2)]
    public int z;

    [Key(3)]
    public byte contents;

    [Key(4)]
    public byte amount;

    public LiquidFloodFillEvent(int x, int y, int z, byte contents, byte amount)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.contents = contents;
        this.amount = amount;
    }

    public override void processEvent()
    {
        GameRoot.World.Systems.Get<LiquidSystem>().startFloodFill(this.x, this.y, this.z, this.contents, this.amount);
    }
}
