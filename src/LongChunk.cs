/*
 * Maps regular-chunk and world coordinates to 64-bit long-chunk ids, and links a native library's
 * long-chunk lifecycle to managed world events. When LongChunkSystem is added to the world, it
 * registers three static callbacks with the native side and stores itself in a static singleton
 * that those callbacks read. The callbacks raise OnLongChunkGenerateEntities,
 * OnLongChunkEntityDestroyed and OnLongChunkAddedToSim on the world event bus. For generation,
 * event handlers fill a shared list, and each entry is then sent back to native with one register
 * call. A scanned regular chunk asks the chunk manager to create its overlapping long chunk, and a
 * unit test checks that ids round-trip for world coordinates from -100 to 100.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

public class LongChunk
{
    /// <summary>
    /// Passed by value across the native boundary, both as the return of
    /// LongChunkSystem_getEntityInLongChunkByIdx and as the argument of
    /// LongChunkSystem_registerEntity, so its unmanaged layout must match the native one;
    /// OnAddedToWorld sends Marshal.SizeOf of this struct to native for checking.
    /// </summary>
    public struct Entity
    {
        /// <summary>
        /// Pack = 4 caps field alignment at four bytes. Six Int32 fields (24 bytes), the UInt64 (8)
        /// and three Int32 (12) give 44 bytes, where 8-byte packing would pad the size to 48.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        public struct ExtraData
        {
            public Int32 posX;
            public Int32 posY;
            public Int32 posZ;

            public Int32 sizeX;
            public Int32 sizeY;
            public Int32 sizeZ;

            public UInt64 subTypeId;
            
            public Int32 miningLayerHardness; // Float
            /// <summary>
            /// Both flags are Int32 rather than bool, so each takes exactly four bytes in the
            /// marshalled layout.
            /// </summary>
            public Int32 isSurface; // IOBool
            public Int32 isFixedStartObject; // IOBool
        }
        
        public ulong regularChunkId;
        public ulong entityId;
        public FastAABB3D aabb;
        public ExtraData sharedData;
    }

    /// <summary>
    /// Scales regular-chunk coordinates by 32 into world units and then applies the 256-unit
    /// long-chunk division, so 8×8 regular chunks share one long chunk. For example, chunk x = 9
    /// becomes world 288, and 288 &gt;&gt; 8 = 1.
    /// </summary>
    public static ulong chunkIdToLongChunkId(ulong chunkId)
    {
        ChunkManager.getChunkCoordsFromChunkIdx(chunkId, out var x, out var z);
        var wX = x * 32;
        var wZ = z * 32;
        return worldCoordsToLongChunkId(wX, wZ);
    }

    public static ulong longChunkCoordsToLongChunkId(int longChunkX, int longChunkZ)
    {
        // Z goes into the high 32 bits and X into the low 32. Casting to uint first stops a
        // negative X from sign-extending over Z: x = -1, z = 2 packs to 0x00000002FFFFFFFF.
        return (((ulong) 0) | (uint) longChunkZ) << 32 | (uint) longChunkX;
    }

    public static void longChunkIdToLongChunkCoords(ulong longChunkId, out Int32 longChunkX, out Int32 longChunkZ)
    {
        // Casting the masked 32 bits back to Int32 restores the sign, so 0xFFFFFFFF becomes -1 and
        // the packing round-trips for negative coordinates.
        longChunkX = (Int32) ((longChunkId) & 0xFFFFFFFF);
        longChunkZ = (Int32) ((longChunkId >> 32) & 0xFFFFFFFF);
    }

    // This conversion function is non trivial if we use world size larger than 256
    // by not reducing it we still want to preserve symmetry around the origin.
    // So the local extents of the world is [-128..128] but the units are still world units!
    
    public static void worldCoordsToLongChunkCoords(int worldX, int worldZ, out int longChunkX, out int longChunkZ)
    {
        // An arithmetic shift floors toward negative infinity, so each long chunk is 256 world
        // units wide with no special case at zero. For example, 255 → 0, 256 → 1, -1 → -1 and -257
        // → -2.
        longChunkX = worldX >> 8;
        longChunkZ = worldZ >> 8;
    }

    public static ulong worldCoordsToLongChunkId(int worldX, int worldZ)
    {
        worldCoordsToLongChunkCoords(worldX, worldZ, out int longChunkX, out int longChunkZ);
        return longChunkCoordsToLongChunkId(longChunkX, longChunkZ);
    }
}

public class LongChunkSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Static because the native callbacks are static methods and need a way to reach the instance.
    /// It is set in OnAddedToWorld and cleared in OnRemovedFromWorld, so the callbacks dereference
    /// null if they run outside that window.
    /// </summary>
    private static LongChunkSystem singleton;

    /// <summary>
    /// Reused for every generation request and cleared before each event, so it only holds the
    /// entities of the long chunk currently being generated.
    /// </summary>
    private List<LongChunk.Entity> generatedEntities = new List<LongChunk.Entity>();

    /// <summary>
    /// The entry points below live in the native library; the callback delegates passed to the
    /// register functions are the static methods further down.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void LongChunkSystem_validateEntityStructSize(int structSize);
    
    [DllImport("FoundryNative")]
    public static extern int LongChunkSystem_getEntityCountForLongChunk(ulong longChunkId);
    [DllImport("FoundryNative")]
    public static extern LongChunk.Entity LongChunkSystem_getEntityInLongChunkByIdx(ulong longChunkId, int entityIdx);
    
    [DllImport("FoundryNative")]
    public static extern void LongChunkSystem_registerEntity(ulong longChunkId, LongChunk.Entity entity);
    [DllImport("FoundryNative")]
    public static extern void LongChunkSystem_registerLongChunkGenerateEntitiesCB(native_longChunkGenerateEntitiesCB longChunkGeneratedEntitiesCB);
    [DllImport("FoundryNative")]
    public static extern void LongChunkSystem_registerDestroyEntityCB(native_longChunkDestroyEntityCB longChunkDestroyEntityCB);
    [DllImport("FoundryNative")]
    public static extern void LongChunkSystem_registerLongChunkAddedToSimCB(native_longChunkAddedToSimCB longChunkAddedToSimCB);
    
    public override void OnAddedToWorld()
    {
        LongChunkSystem_registerLongChunkGenerateEntitiesCB(native_longChunkGenerateEntities);
        LongChunkSystem_registerLongChunkAddedToSimCB(native_longChunkAddedToSim);
        LongChunkSystem_registerDestroyEntityCB(native_longChunkDestroyEntity);
        // Lets the native side compare the marshalled Entity size with its own, which catches a
        // field or packing change made on only one side.
        LongChunkSystem_validateEntityStructSize(Marshal.SizeOf<LongChunk.Entity>());
        
        // The callbacks read singleton, so native must not call them before this assignment.
        singleton = this;
    }

    public override void OnRemovedFromWorld()
    {
        singleton = null;
    }

    [EventHandler]
    private void Handle(OnChunkScanned evt)
    {
        // Every scanned regular chunk requests the long chunk that covers it, so long chunks come
        // into being as their area is scanned.
        ChunkManager.chunks_createLongChunkThatOverlapsRegularChunk(evt.chunkId);
    }

    public delegate void native_longChunkGenerateEntitiesCB(ulong longChunkId);

    /// <summary>
    /// The attribute marks the method as a native callback for AOT builds, which only allow static
    /// methods here; that is why instance state is reached through singleton.
    /// </summary>
    [MonoPInvokeCallback(typeof(native_longChunkGenerateEntitiesCB))]
    private static void native_longChunkGenerateEntities(ulong longChunkId)
    {
        // Cleared first so entities left from the previous long chunk are not registered again.
        singleton.generatedEntities.Clear();
        singleton.World.Events.Trigger(new OnLongChunkGenerateEntities
        {
            generatedEntities = singleton.generatedEntities,
            longChunkId = longChunkId
        });

        // Anything handlers appended to the list during Trigger is registered under this
        // longChunkId; if no handler adds an entity, nothing is registered.
        foreach (var entity in singleton.generatedEntities)
        {
            LongChunkSystem_registerEntity(longChunkId, entity);
        }
    }

    public delegate void native_longChunkDestroyEntityCB(ulong longChunkId, ulong entityId);
    
    [MonoPInvokeCallback(typeof(native_longChunkDestroyEntityCB))]
    private static void native_longChunkDestroyEntity(ulong longChunkId, ulong entityId)
    {
        singleton.World.Events.Trigger(new OnLongChunkEntityDestroyed
        {
            longChunkId = longChunkId,
            entityId = entityId,
        });
    }
    
    public delegate void native_longChunkAddedToSimCB(ulong longChunkId, IOBool isLoadedFromSaveFile);

    [MonoPInvokeCallback(typeof(native_longChunkAddedToSimCB))]
    private static void native_longChunkAddedToSim(ulong longChunkId, IOBool isLoadedFromSaveFile)
    {
        // Only IOBool.iotrue becomes true; every other IOBool value becomes false.
        singleton.World.Events.Trigger(new OnLongChunkAddedToSim
        {
            longChunkId = longChunkId,
            isLoadedFromSavefile = isLoadedFromSaveFile == IOBool.iotrue
        });
    }
}

internal static class LongChunkUnitTests
{
    [UnitTest]
    public static void TestIds()
    {
        // Ids for 256x256 world
        for (var z = -100; z <= 100; ++z)
        {
            for (var x = -100; x <= 100; ++x)
            {
                var id = LongChunk.worldCoordsToLongChunkId(x, z);
                LongChunk.worldCoordsToLongChunkCoords(x, z, out var sx, out var sz);
                LongChunk.longChunkIdToLongChunkCoords(id, out var x2, out var z2);
                
                // Compares the coordinates decoded from the packed id with those computed
                // directly. Across -100..100 the only long-chunk coordinates produced are -1 and
                // 0, which exercises the sign handling of the packing.
                if (x2 != sx)
                    throw new Exception($"id={id}, x2:{x2} != x:{sx}");
                if (z2 != sz)
                    throw new Exception($"id={id}, z2:{z2} != z:{sz}");
                
            }
        }
    }
}
