/*
 * Drains rendering events from native code each frame and walks the streamed chunk window on game
 * ticks. renderUpdate pins a 500-slot buffer and lets native code fill it. Visibility events are
 * then queued in StreamingSystem, train position events run at once, and generic events go to
 * handleEvent_genericEvent. tickUpdate asks one chunk per call to refresh its native polling
 * states, alternating between the inner 3x3 block and the outer rings. PollingManager holds the
 * processed-event count and must be created by Init before renderUpdate runs.
 */
using MessagePack;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using System.Runtime.InteropServices;
using Unity.Profiling;
using C3.Profiling;

// polling event system: replaces "TickUpdate()" monobehaviour garbage

public class PollingSystem {
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern uint pollingManager_pollEvents(PollEvent* eventOut, int eventOutCapacity);

    /// <summary>
    /// Reused every frame; its length caps how many events one poll can return.
    /// </summary>
    static PollEvent[] eventsOut = new PollEvent[500];
    static class Markers {
        public static readonly RENMETIX.Profiling.ProfilerMarker renderUpdate = new RENMETIX.Profiling.ProfilerMarker("PollingSystem.renderUpdate");
    }
    public unsafe static void renderUpdate() {
        using var _ = Markers.renderUpdate.Auto();
        PollingSystem.PollingManager.singleton.amountOfProcessedEventsLastUpdate = 0;
        // fixed pins the array so the garbage collector cannot move it while native code writes
        // into it.
        fixed(PollEvent* eventOut = eventsOut) {
            uint amountOfReceivedEvents = pollingManager_pollEvents(eventOut, eventsOut.Length);
            // A dedicated server still drains the events and records their count, but dispatches
            // none of them.
            if(amountOfReceivedEvents > 0 && (GlobalStateManager.isDedicatedServer == false)) {
                for(int i = 0; i < amountOfReceivedEvents; i++) {
                    PollEvent e = eventsOut[i];
                    switch(e.eventType) {
                        case (int)POLL_EVENT_TYPE.START:
                        case (int)POLL_EVENT_TYPE.START_INSTANCED_BATCH_RENDERING:
                        case (int)POLL_EVENT_TYPE.BUILDING_VISIBILITY:
                        case (int)POLL_EVENT_TYPE.GO_COUNTER_VISIBILITY:
                        case (int)POLL_EVENT_TYPE.LOADER_VISIBILITY:
                        case (int)POLL_EVENT_TYPE.PIPE_LOADER_VISIBILITY:
                        case (int)POLL_EVENT_TYPE.ELEVATOR_SEGMENT_VISIBILITY:
                        case (int)POLL_EVENT_TYPE.DROPPED_ITEM_VISIBILITY:
                        case (int)POLL_EVENT_TYPE.POWER_LINE_VISIBILITY:
                            StreamingSystem.registerEvent(ref e);
                            break;
                        case (int)POLL_EVENT_TYPE.TRAIN_VEHICLE_POSITION:
                            e.trainVehiclePositionUpdate.execute();
                            break;
                        case (int)POLL_EVENT_TYPE.TRAIN_VEHICLE_SLOT_POSITION:
                            e.trainVehiclePositionUpdateSlotBased.execute();
                            break;
                        case (int)POLL_EVENT_TYPE.GENERIC_EVENT:
                            handleEvent_genericEvent(e.genericEvent);
                            break;
                        default:
                            Debug.LogError("polling event system: invalid eventType -> " + e.eventType);
                            break;
                    }

                }
            }
            PollingSystem.PollingManager.singleton.amountOfProcessedEventsLastUpdate = (int)amountOfReceivedEvents;
        }
    }

    public static void handleEvent_genericEvent(PollEventData_GenericEvent evt) {
        if(evt.eventType == (ulong)POLL_EVENT_DATA_GENERIC_EVENT_TYPE.HC_QUANTITY_CHANGE) {
            CharacterManager.reloadMaxAmountCraftableFromNative(evt.data01);
        } else if(evt.eventType == (ulong)POLL_EVENT_DATA_GENERIC_EVENT_TYPE.TRAIN_RENDERER_VISIBILITY) {
            // Only data02 == 1 means visible; any other value is treated as hidden.
            TrainRenderSystem.singleton.visibilityEventCB(evt.data01, evt.data02 == 1 ? true : false);
        } else if(evt.eventType == (ulong)POLL_EVENT_DATA_GENERIC_EVENT_TYPE.TRAIN_RENDERER_VEHICLE_VISIBILITY) {
            TrainRenderSystem.singleton.vehicleVisibilityEventCB(evt);
        } else if(evt.eventType == (ulong)POLL_EVENT_DATA_GENERIC_EVENT_TYPE.TRAIN_RENDERER_VEHICLE_COUPLING_STATE_REFRESH) {
            TrainRenderSystem.singleton.vehicleCouplingStateRefreshEventCB(evt);
        }
    }



    /// <summary>
    /// Tick which runs in the update method of <see cref="StreamingSystem"/>
    /// </summary>

    static int chunkItrIdx_inner3x3 = 0;
    static int chunkItrIdx_outer = 0;
    public static void tickUpdate(ulong tickId) {
        // Even ticks handle the inner 3x3 block and odd ticks the outer rings, one chunk per call.
        if(tickId % 2 == 0) { // 30 Hz
            var _chunkRingOffsetArray = ChunkManager.getChunkRingOffsetArray(0, out _);
            var chunkRingOffsetArray_r1 = ChunkManager.getChunkRingOffsetArray(1, out _);

            var lastInnerIdx = chunkItrIdx_inner3x3;
            v3i[] workingArray = null;
            int correctedLastIdx = 0;
            // Slot 0 is the centre chunk from ring 0, and slots 1 to 8 map to ring 1 entries 0 to
            // 7. For example, chunkItrIdx_inner3x3 = 3 reads ring 1 entry 2.
            if(lastInnerIdx == 0) {
                workingArray = _chunkRingOffsetArray;
            } else {
                correctedLastIdx = lastInnerIdx - 1;
                workingArray = chunkRingOffsetArray_r1;
            }

            v3i relPos = ChunkManager.getChunkSW_LocalCenterCoords() + workingArray[correctedLastIdx];
            // Both coordinates are wrapped by the window side length before the lookup, so offsets
            // past either edge map back into the array.
            relPos.x = ChunkManager._negativeModulo(relPos.x, ChunkManager._getChunkSWSideLength());
            relPos.z = ChunkManager._negativeModulo(relPos.z, ChunkManager._getChunkSWSideLength());
            var chunk = ChunkManager.getChunkByIdx(ChunkManager.getChunkSWArray()[ChunkManager._getChunkSWIdx(relPos.x, relPos.z, ChunkManager._getChunkSWSideLength())]);
            // A slot with no loaded chunk is skipped, but the index still advances.
            if(chunk != null) {
                chunk.updateNativePollingStates();
            }

            chunkItrIdx_inner3x3 += 1;
            chunkItrIdx_inner3x3 %= 9;



        } else { // 15 Hz
            // amt counts the cells of a (side-1) by (side-1) square minus the inner 9. It must be
            // positive for the modulo at the end, so the side length must be at least 5.
            int amt = (ChunkManager._getChunkSWSideLength() - 1) * (ChunkManager._getChunkSWSideLength() - 1);
            amt -= 9;

            int itr = chunkItrIdx_outer;
            int k = 2;
            int c = 16;

            // Ring k has (2k+1)^2 - (2k-1)^2 = 8k cells, starting at 16 for ring 2; whole rings
            // are subtracted until itr falls inside one. For example, chunkItrIdx_outer = 20:
            // subtracting 16 leaves 4, and ring 3 has 24 cells, so the result is entry 4 of ring
            // 3.
            while(itr >= c) {
                itr -= c;
                k++;
                c = (k * 2 + 1) * (k * 2 + 1) - ((k - 1) * 2 + 1) * ((k - 1) * 2 + 1);
            }

            v3i[] workingArray = ChunkManager.getChunkRingOffsetArray(k, out int amtIgnored);

            var relPos = ChunkManager.getChunkSW_LocalCenterCoords() + workingArray[itr];
            relPos.x = ChunkManager._negativeModulo(relPos.x, ChunkManager._getChunkSWSideLength());
            relPos.z = ChunkManager._negativeModulo(relPos.z, ChunkManager._getChunkSWSideLength());
            var chunk = ChunkManager.getChunkByIdx(ChunkManager.getChunkSWArray()[ChunkManager._getChunkSWIdx(relPos.x, relPos.z, ChunkManager._getChunkSWSideLength())]);
            if(chunk != null) {
                chunk.updateNativePollingStates();
            }
            chunkItrIdx_outer += 1;
            chunkItrIdx_outer %= amt;
        }
    }

    public class PollingManager {
        internal static PollingManager singleton;

        internal int amountOfProcessedEventsLastUpdate = 0;

        /// <summary>
        /// Must run before renderUpdate or getEventStats, since both use the singleton.
        /// </summary>
        public static void Init() { // Called by GameRoot
            PollingManager.singleton = new PollingManager();
        }
        public static void Destroy() {
            PollingManager.singleton = null;
        }

        public static void getEventStats(out int eventProcessedLastUpdate) {
            eventProcessedLastUpdate = singleton.amountOfProcessedEventsLastUpdate;
        }
    }
}
