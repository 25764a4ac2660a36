/*
 * Defines the fixed-layout event payloads that native code writes for the streaming system; their
 * field offsets and sizes have to match the native structs byte for byte. Each payload works in
 * two steps. queueEvent files the event with StreamingSystem as a creation, destruction or update
 * keyed by an id, and creations also carry a position. execute later applies the event to
 * GameObjects or to other systems. Visual update events find an existing buildable object and pass
 * the event to it, while visibility events spawn, despawn or re-create objects.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using static UnityEngine.GraphicsBuffer;

using static ChunkManager;
using System.Runtime;
using System.Security.Cryptography;
using System;
using Rewired.UI.ControlMapper;
using Unity.Mathematics;
using Unity.Profiling;

// MUST MATCH STRUCT LAYOUT IN NATIVE POLLING SYSTEM EVENT UPDATE!
// MUST MATCH STRUCT LAYOUT IN NATIVE POLLING SYSTEM EVENT UPDATE!
// MUST MATCH STRUCT LAYOUT IN NATIVE POLLING SYSTEM EVENT UPDATE!

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 56)]
public struct PollEventData_DroppedItemVisibility {
    /// <summary>
    /// Offsets follow the native struct; changing any field needs the same change on the native
    /// side and in the Size above.
    /// </summary>
    [FieldOffset(0)]
    public ulong entityId;
    [FieldOffset(8)]
    public ulong chunkId;
    [FieldOffset(16)]
    public ulong itemTemplateId;
    /// <summary>
    /// Positions are fixed point with 10000 units per world unit: posX = 25000 becomes 2.5.
    /// </summary>
    [FieldOffset(24)]
    public long posX;
    [FieldOffset(32)]
    public long posY;
    [FieldOffset(40)]
    public long posZ;
    [FieldOffset(48)]
    public uint itemCount;
    /// <summary>
    /// 0 destroys, 1 creates and 2 refreshes the tooltip; any other value throws in both queueEvent
    /// and execute.
    /// </summary>
    [FieldOffset(52)]
    public byte visibilityState;

    /// <summary>
    /// Profiles execute; the marker is static, so all events of this type share it.
    /// </summary>
    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("droppedItemVisibility");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        // queueEvent and execute must agree on the state codes: queueEvent picks the queue, and
        // execute picks the action.
        if(visibilityState == 0) {
            streamingSystem.queueDestructionEvent(ref evt, entityId);
        } else if(visibilityState == 1) {
            // The queue position is scaled down by 10000, the same as in execute.
            streamingSystem.queueCreationEvent(ref evt, entityId, new Vector3(posX / 10000f, posY / 10000f, posZ / 10000f));
        } else if(visibilityState == 2) {
            streamingSystem.queueUpdateEvent(ref evt, entityId);
        } else {
            throw new System.Exception($"Unhandled visibility state {visibilityState}");
        }
    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        if(this.visibilityState == 1) {
            Transform t = null;
            // The object is created with no parent.
            var go = GameObject.Instantiate(ResourceDB.droppedItem, t).GetComponent<DroppedItemGO>();
            // Uses the same scaling as the queued position, so the object appears where it was
            // queued.
            go.transform.position = new Vector3(posX / 10000f, posY / 10000f, posZ / 10000f);
            go.init(entityId, chunkId, ItemTemplateManager.getItemTemplate(itemTemplateId), (int)itemCount);

            // Dictionary.Add throws if a dropped item with this entityId is already registered.
            streamingSystem.dict_droppedItemGOs.Add(entityId, go);
        } else if(visibilityState == 0) {
            // A destroy or refresh for an entity with no registered object does nothing.
            if(streamingSystem.dict_droppedItemGOs.TryGetValue(entityId, out var go)) {
                streamingSystem.dict_droppedItemGOs.Remove(entityId);
                GameObject.Destroy(go.gameObject);
            }
        } else if(visibilityState == 2) { // refresh
            if(streamingSystem.dict_droppedItemGOs.TryGetValue(entityId, out var go)) {
                go.refreshTooltip(ItemTemplateManager.getItemTemplate(itemTemplateId), (uint)itemCount);
            }
        } else {
            throw new System.Exception($"Unhandled visibility state {visibilityState}");
        }
    }
}

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct PollEventData_ConveyorBalancerVisualUpdate {
    [FieldOffset(0)]
    public ulong entityId;
    /// <summary>
    /// Three single bytes sit at offsets 8 to 10; the rest of the 16 bytes is padding up to the
    /// native size.
    /// </summary>
    [FieldOffset(8)]
    public byte inputPriority;
    [FieldOffset(9)]
    public byte outputPriority;
    [FieldOffset(10)]
    public byte isSpawn;
    static readonly Unity.Profiling.ProfilerMarker profilerMarker = new Unity.Profiling.ProfilerMarker("conveyorBalancerVisualUpdate");
    /// <summary>
    /// Only updates are queued, so the balancer's object must already exist when execute runs.
    /// </summary>
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        streamingSystem.queueUpdateEvent(ref evt, entityId);
     }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        // A missing object is logged and skipped; an object of another type makes the cast below
        // throw.
        if(streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var _parentGO) == false) {
            Debug.LogError($"BuildingManager.processSystemMsg_structEvent(): unable to find machine gameObject for entityID {entityId}");
            return;
        }
        var firType = ((ConveyorBalancerGO)_parentGO);
        firType.visualUpdate(this);
    }
}
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct PollEventData_ConveyorVisualUpdate {
    [FieldOffset(0)]
    public ulong entityId;
    /// <summary>
    /// conveyorType and slopeModelType are adjacent bytes at 8 and 9, and both are passed to
    /// setGameObjectType.
    /// </summary>
    [FieldOffset(8)]
    public byte conveyorType;
    [FieldOffset(9)]
    public byte slopeModelType;

    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("conveyorVisualUpdate");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        streamingSystem.queueUpdateEvent(ref evt, entityId);
    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        // Same lookup rule as the balancer: a missing object is logged and skipped, and a
        // non-conveyor object makes the cast throw.
        if(streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var _parentGO) == false) {
            Debug.LogError($"BuildingManager.processSystemMsg_structEvent(): unable to find machine gameObject for entityID {entityId}");
            return;
        }
        var con = ((ConveyorGO)_parentGO);
        con.setGameObjectType(conveyorType, slopeModelType);
    }
}
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct PollEventData_LoaderVisualUpdate {
    [FieldOffset(0)]
    public ulong entityId;
    /// <summary>
    /// The whole event, filterItemTemplate included, is passed to LoaderGO.visualUpdate.
    /// </summary>
    [FieldOffset(8)]
    public ulong filterItemTemplate;
    [FieldOffset(16)]
    public byte loaderType;
    [FieldOffset(17)]
    public sbyte state;
    [FieldOffset(18)]
    public byte isInput;

    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("loaderVisualUpdate");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        streamingSystem.queueUpdateEvent(ref evt, entityId);
    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        if(streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var _parentGO) == false) {
            Debug.LogError($"BuildingManager.processSystemMsg_structEvent(): unable to find machine gameObject for entityID {entityId}");
            return;
        }
        var firType = ((LoaderGO)_parentGO);
        firType.visualUpdate(this);
    }
}
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct PollEventData_PipeLoaderVisualUpdate {
    [FieldOffset(0)]
    public ulong entityId;
    [FieldOffset(8)]
    public ulong filterElementTemplateId;
    [FieldOffset(16)]
    public sbyte state;
    [FieldOffset(17)]
    public byte isInput;

    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("pipeLoaderVisualUpdate");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        streamingSystem.queueUpdateEvent(ref evt, entityId);

    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        // Missing objects are logged and skipped; the cast expects a PipeLoaderGO.
        if(streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var _parentGO) == false) {
            Debug.LogError($"BuildingManager.processSystemMsg_structEvent(): unable to find machine gameObject for entityID {entityId}");
            return;
        }
        var firType = ((PipeLoaderGO)_parentGO);
        firType.visualUpdate(this);
    }
}
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct PollEventData_PowerlineVisibility {
    [FieldOffset(0)]
    public ulong entityId;
    [FieldOffset(8)]
    public int renderPointCount;
    /// <summary>
    /// relatedEntityAnchor fills offsets 12 to 23, which is why visibilityState sits at 24.
    /// </summary>
    [FieldOffset(12)]
    [MarshalAs(UnmanagedType.Struct)]
    public v3i relatedEntityAnchor;
    [FieldOffset(24)]
    public byte visibilityState;

    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("powerLineVisibility");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        // Only 1 creates; any other visibilityState value is treated as destruction, both here and
        // in execute.
        if(visibilityState == 1) {
            streamingSystem.queueCreationEvent(ref evt, entityId, (Vector3)relatedEntityAnchor);
        } else {
            streamingSystem.queueDestructionEvent(ref evt, entityId);
        }
    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        if(visibilityState == 1) {
            // Power lines are handed to PowerLineStreamingSystem by entity id rather than tracked
            // in a StreamingSystem dictionary.
            GameRoot.World.Systems.Get<PowerLineStreamingSystem>().RegisterPowerLine(entityId, relatedEntityAnchor, renderPointCount);
        } else {
            GameRoot.World.Systems.Get<PowerLineStreamingSystem>().UnregisterPowerLine(entityId);
        }

    }
}
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct PollEventData_ElevatorSegmentVisibility {
    /// <summary>
    /// The segment id serves as the queue key in place of an entity id.
    /// </summary>
    [FieldOffset(0)]
    public ulong segmentId;
    [FieldOffset(8)]
    public int posX;
    [FieldOffset(12)]
    public int posZ;
    [FieldOffset(16)]
    public int wx;
    [FieldOffset(20)]
    public int wz;
    /// <summary>
    /// An index into GameRoot's running index table of buildable objects, not a template id.
    /// </summary>
    [FieldOffset(24)]
    public int botStationTemplateRunningIdx;
    [FieldOffset(28)]
    public int cabinSlotPosition;

    [FieldOffset(32)]
    public byte segmentOrientation;
    [FieldOffset(33)]
    public byte visibilityState;

    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("elevatorSegmentVisibility");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        if(visibilityState == 1) {
            // The queue position uses the segment's x and z, with y fixed at 0.
            streamingSystem.queueCreationEvent(ref evt, segmentId, new Vector3(posX, 0, posZ));
        } else {
            streamingSystem.queueDestructionEvent(ref evt, segmentId);
        }
    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        if(visibilityState == 1) {
            // The bot station template is resolved from its running index when execute runs.
            BuildingManager.elevatorSegment_spawnGameObjects(segmentId, GameRoot.RunningIdxTable_buildableObjects_all.getDataByRunningIdx(botStationTemplateRunningIdx), posX, posZ, wx, wz, (int)cabinSlotPosition, segmentOrientation);
        } else {
            BuildingManager.elevatorSegment_deSpawnGameObjects((uint)segmentId);
        }
    }
}
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 72)]
public struct PollEventData_MachineVisibility {
    [FieldOffset(0)]
    public ulong entityId;
    [FieldOffset(8)]
    public ulong buildableObjectTemplateId;
    [FieldOffset(16), MarshalAs(UnmanagedType.Struct)]
    public v3i pos;
    [FieldOffset(28)]
    public int placeholderId;

    /// <summary>
    /// The Quaternion takes 16 bytes, 32 to 47, so the single-byte fields start at 48.
    /// </summary>
    [FieldOffset(32), MarshalAs(UnmanagedType.Struct)]
    public Quaternion buildingOrientationUnlocked;
    [FieldOffset(48)]
    public byte buildingOrientationY;
    [FieldOffset(49)]
    public byte itemMode;
    /// <summary>
    /// Each IOBool field takes one byte here.
    /// </summary>
    [FieldOffset(50)]
    public IOBool isRefreshEvent;
    [FieldOffset(51)]
    public IOBool visibilityState;
    /// <summary>
    /// The additionalData fields travel with the whole event into
    /// BuildingManager.spawnBuildableGameObject.
    /// </summary>
    [FieldOffset(52)]
    public uint additionalData01;
    [FieldOffset(56)]
    public ulong additionalData02;
    [FieldOffset(64)]
    public uint additionalData03;
    [FieldOffset(68)]
    public byte additionalData04;

    /// <summary>
    /// The colour bytes fill 69 to 71, ending exactly at the 72-byte Size.
    /// </summary>
    [FieldOffset(69)]
    public byte objectColor_r;
    [FieldOffset(70)]
    public byte objectColor_g;
    [FieldOffset(71)]
    public byte objectColor_b;

    static readonly RENMETIX.Profiling.ProfilerMarker profilerMarker = new RENMETIX.Profiling.ProfilerMarker("machineVisibility");
    public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem) {
        // A refresh takes priority over visibilityState, so a refresh never streams an entity in
        // or out; it is queued as an update of the spawned object.
        if(isRefreshEvent == IOBool.iotrue) {
            streamingSystem.queueUpdateEvent(ref evt, entityId);
        } else if(visibilityState == IOBool.iotrue) {
            streamingSystem.queueCreationEvent(ref evt, entityId, (Vector3)this.pos);
        } else {
            streamingSystem.queueDestructionEvent(ref evt, entityId);
        }
    }
    public void execute(StreamingSystem streamingSystem) {
        using var _ = profilerMarker.Auto();
        // A refresh with visibilityState false goes to the else branch and only removes any
        // existing object.
        if(visibilityState == IOBool.iotrue) {
            // A refresh replaces the spawned object with one built from the fresh data.
            if(isRefreshEvent == IOBool.iotrue && streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var oldGO)) {
                // The old object is deregistered before it is despawned, and the new one is then
                // spawned and registered, so the dictionary never holds two objects for one
                // entity.
                streamingSystem.deRegisterBuildableGO(oldGO);
                BuildingManager.despawnBuildableGameObject(oldGO);
            }
            // spawnBuildableGameObject receives the whole event, and its result is registered with
            // the streaming system.
            var bgo = BuildingManager.spawnBuildableGameObject(this);
            streamingSystem.registerBuildableGO(bgo);
        } else {
            // Nothing happens if the entity has no registered object.
            if(streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var bgo)) {
                streamingSystem.deRegisterBuildableGO(bgo);
                BuildingManager.despawnBuildableGameObject(bgo);
            }
        }
    }
}
