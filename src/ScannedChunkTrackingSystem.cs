/*
 * Tracks which chunks have been scanned as a set of chunk ids, filled by lockstep scan events,
 * native code and editor debug inputs, and carried in saved games. ScanLockstepEvent holds a scan
 * center and radius and hands itself to this system when processed. Each chunk the ChunkIterator
 * yields is marked scanned, and only the first marking of a chunk raises OnChunkScanned. Native
 * code reaches the same set through two static callbacks registered in OnAddedToWorld, which go
 * through the static singleton.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using MessagePack;
using UnityEngine;

[MessagePackObject]
public class ScanLockstepEvent : GameRoot.LockstepEvent
{
    /// <summary>
    /// The MessagePack keys fix each field's position in the serialized event.
    /// </summary>
    [Key(0)]
    public Vector3Int scanCenter;

    [Key(1)]
    public int scanRadius;

    public override void processEvent()
    {
        GameRoot.World.Systems.Get<ScannedChunkTrackingSystem>().processLockstepScanEvent(this);
    }
}

public class ScannedChunkTrackingSystem : RENMETIX.SystemManager.System
{
    [MessagePackObject]
    public class SaveData
    {
        /// <summary>
        /// Written into each save; on load, a save whose version differs from this value is
        /// ignored.
        /// </summary>
        public const int SAVE_DATA_VERSION = 1;

        [Key(0)]
        public int saveDataVersion = SAVE_DATA_VERSION;

        [Key(1)]
        public HashSet<ulong> scannedChunks;
    }

    public override void OnAddedToWorld()
    {
        singleton = this;

        // Both callbacks are static and go through singleton, so it is assigned before they are
        // registered.
        ScanningSystem_registerIsChunkScannedCB(native_isChunkScanned);
        ScanningSystem_registerScanChunkCB(native_scanChunk);
    }

    public override void OnRemovedFromWorld()
    {
        singleton = null;
    }

    [DllImport("FoundryNative")]
    public static extern void ScanningSystem_registerIsChunkScannedCB(isChunkScannedCB tryGetLiquidCellContentsCB);

    [DllImport("FoundryNative")]
    public static extern void ScanningSystem_registerScanChunkCB(scanChunkCB tryGetLiquidCellContentsCB);

    public void processLockstepScanEvent(ScanLockstepEvent evt)
    {
        foreach (var chunkSection in new ChunkIterator(evt.scanCenter, evt.scanRadius))
        {
            scanChunk(chunkSection.chunkId);
        }
    }

    public void scanChunk(ulong chunkId)
    {
        // HashSet.Add returns false for a chunk already in the set, so OnChunkScanned fires once
        // per chunk.
        if (scannedChunks.Add(chunkId))
        {
            World.Events.Trigger(new OnChunkScanned() { chunkId = chunkId });
        }
    }

    [EventHandler]
    void handle(OnSaveGame evt)
    {
        // Stores a copy, so scans made after saving do not change the saved set.
        evt.save.scanningSystemSaveData = new SaveData
        {
            scannedChunks = new HashSet<ulong>(scannedChunks)
        };
    }

    [EventHandler]
    void handle(OnLoadGame evt)
    {
        var saveData = evt.save.scanningSystemSaveData;

        if (saveData == null)
        {
            return;
        }

        // On a null or mismatched save the current set is kept rather than cleared.
        if (saveData.saveDataVersion != SaveData.SAVE_DATA_VERSION)
        {
            return;
        }

        scannedChunks = new HashSet<ulong>(saveData.scannedChunks);
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Checkbox("Auto Scan All Chunks:", ref autoScanAllChunks);

        // Changing either coordinate scans the chunk at the current X and Z pair.
        if (gui.Int("Debug Scan ChunkX: ", ref debugScanChunkX))
        {
            DebugScanChunk();
        }

        if (gui.Int("Debug Scan ChunkZ: ", ref debugScanChunkZ))
        {
            DebugScanChunk();
        }
    }

    void DebugScanChunk()
    {
        ulong chunkId = ChunkManager.calculateChunkIdx(debugScanChunkX, debugScanChunkZ);
        scanChunk(chunkId);
    }

    public bool isScanned(ulong chunkId)
    {
        // Makes every chunk read as scanned without adding anything to the set.
        if (autoScanAllChunks)
        {
            return true;
        }

        return scannedChunks.Contains(chunkId);
    }

    [AOT.MonoPInvokeCallback(typeof(isChunkScannedCB))]
    static IOBool native_isChunkScanned(ulong regularChunkId)
    {
        if (!singleton.isScanned(regularChunkId))
        {
            return IOBool.iofalse;
        }
        return IOBool.iotrue;
    }

    [AOT.MonoPInvokeCallback(typeof(scanChunkCB))]
    static void native_scanChunk(ulong regularChunkId)
    {
        singleton.scanChunk(regularChunkId);
    }

    public delegate IOBool isChunkScannedCB(ulong chunkId);
    public delegate void scanChunkCB(ulong chunkId);

    HashSet<ulong> scannedChunks = new HashSet<ulong>();

    int debugScanChunkX;
    int debugScanChunkZ;

    static ScannedChunkTrackingSystem singleton;

    bool autoScanAllChunks;
}
