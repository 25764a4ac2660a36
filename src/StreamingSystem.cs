/*
 * Buffers visibility and visual-update events per entity and replays them a few at a time each
 * frame, nearest chunks first, while also holding the lookup tables for spawned building,
 * powerline, track, dropped item and growing decor objects. registerEvent hands each incoming
 * event to its payload's queueEvent along with this instance. queueCreationEvent, queueUpdateEvent
 * and queueDestructionEvent move an entity through PendingCreation, Created and PendingDestruction
 * and mark its chunk dirty. renderUpdate, run every frame after setStreamingCenter, sorts dirty
 * chunks by distance to the center, then executes the queued events of one entity per chunk until
 * its count and time budget run out. It then ticks growing world decor. Every static entry point
 * goes through the singleton, so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using C3.Profiling;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;
using Stopwatch = System.Diagnostics.Stopwatch;

// needs to call set streaming center once per frame
public class StreamingSystem {
	/// <summary>
	/// Profiler markers; each is opened with Auto() in a using scope, so the sampled region ends
	/// when that scope ends.
	/// </summary>
	private static class Markers {
		public static readonly ProfilerMarker queueCreationEvent = new("queueCreationEvent");
		public static readonly ProfilerMarker queueDestructionEvent = new("queueDestructionEvent");
		public static readonly ProfilerMarker queueUpdateEvent = new("queueUpdateEvent");
		public static readonly ProfilerMarker registerEvent = new("registerEvent");
		public static readonly ProfilerMarker renderUpdate = new("StreamingSystem.renderUpdate");
		public static readonly ProfilerMarker gatherDirtyChunks = new("gatherDirtyChunks");
		public static readonly ProfilerMarker sortDirtyChunks = new("sortDirtyChunks");
		public static readonly ProfilerMarker processEvents = new("processEvents");
		public static readonly ProfilerMarker growWorldDecor = new("growWorldDecor");
	}

	/// <summary>
	/// Lifecycle of a streamed entity: its queued events wait in PendingCreation until renderUpdate
	/// runs them and sets Created. A PendingDestruction entry is dropped from tracking once its
	/// destruction event has run.
	/// </summary>
	public enum StreamingState : int {
		PendingCreation = 0,
		Created = 1,
		PendingDestruction = 2
	}

	/// <summary>
	/// Per-entity record. Because this is a struct, any change to streamingState must be written
	/// back into entityToStreamingInfo, while eventQueue is a shared list that can be appended to
	/// in place.
	/// </summary>
	public struct StreamingInfo {
		public List<PollEvent> eventQueue;
		public ulong chunkId;
		public StreamingState streamingState;
	}

	/// <summary>
	/// Copies of this struct share the same HashSet, so streamingChunks, dirtyChunks and the
	/// per-frame chunksToProcess all see one set of dirty entities per chunk.
	/// </summary>
	private struct StreamingChunk {
		public HashSet<ulong> dirtyEntities;
	}

	/// <summary>
	/// Snapshot of one dirty chunk for the current frame, holding squared distance so that sorting
	/// needs no square root.
	/// </summary>
	private struct StreamingChunkToProcess {
		public HashSet<ulong> dirtyEntities;
		public float distanceSq;
		public ulong chunkId;
	}


	static StreamingSystem singleton = null;
	/// <summary>
	/// Ground-plane position (world x and z) that renderUpdate measures chunk distance from.
	/// </summary>
	Vector2 streamingCenter;


	LoadBalancingSystem.Section loadBalancingSection;
	internal Dictionary<ulong, BuildableObjectGO> dict_buildableGOs = new();
	internal QuadtreeArray<BuildableObjectGO> qt_buildableGOs = new();
	internal Dictionary<ulong, PowerLineGO> dict_powerlines = new();
	internal Dictionary<ulong, TrainTracksGO> dict_trainTracks = new();
	internal Dictionary<ulong, DroppedItemGO> dict_droppedItemGOs = new();
	internal Dictionary<ulong, WorldDecorMineAbleGO> dict_growingWorldDecorGOs = new();

	/// <summary>
	/// Cleared event lists handed back by destroyed or cancelled entities; queueCreationEvent
	/// reuses them instead of allocating a new list per entity.
	/// </summary>
	List<List<PollEvent>> eventQueuePool = new();
	/// <summary>
	/// One entry per entity that has been queued and not yet fully destroyed or cancelled.
	/// </summary>
	Dictionary<ulong, StreamingInfo> entityToStreamingInfo = new();
	/// <summary>
	/// Rebuilt from dirtyChunks at the start of every renderUpdate.
	/// </summary>
	List<StreamingChunkToProcess> chunksToProcess = new();
	/// <summary>
	/// Chunks are added here by queueCreationEvent and not removed by this class; the Created and
	/// PendingDestruction paths look chunks up here by id.
	/// </summary>
	Dictionary<ulong, StreamingChunk> streamingChunks = new();
	/// <summary>
	/// Chunks that still hold entities with unexecuted events; an empty dictionary is what
	/// hasProcessedAllEvents reports as done.
	/// </summary>
	Dictionary<ulong, StreamingChunk> dirtyChunks = new();

	bool enableSteamingSystem = true;
	Stopwatch stopwatch = new();


	/// <summary>
	/// Entities handled beyond the per-frame cap because time budget remained; reset at the start
	/// of every renderUpdate and shown in the editor panel.
	/// </summary>
	int extraEntitiesProcessed = 0;

	public static void Init() {
		singleton = new StreamingSystem();
	}

	public static void Destroy() {
		singleton = null;
	}

	public static bool isInitialized() {
		return singleton != null;
	}

	public static bool hasProcessedAllEvents() {
		return singleton.dirtyChunks.Count == 0;
	}

	/// <summary>
	/// Only x and z are kept; the height is ignored for chunk distance.
	/// </summary>
	public static void setStreamingCenter(Vector3 pos) {
		singleton.streamingCenter = new Vector2(pos.x, pos.z);
	}


	/// <summary>
	/// Keeps the id dictionary and the quadtree in step; Dictionary.Add throws if this entity id is
	/// already registered.
	/// </summary>
	internal void registerBuildableGO(BuildableObjectGO buildableObjectGO) {
		dict_buildableGOs.Add(buildableObjectGO.relatedEntityId, buildableObjectGO);
		qt_buildableGOs.insert(buildableObjectGO);
	}

	internal void deRegisterBuildableGO(BuildableObjectGO buildableObjectGO) {
		dict_buildableGOs.Remove(buildableObjectGO.relatedEntityId);
		qt_buildableGOs.removeObject(buildableObjectGO);
	}

	[DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "buildingManager_populatePowerlineRenderPoints")]
	public static unsafe extern IOBool buildingManager_populatePowerlineRenderPoints(ulong entityId, void* renderPointOutArray, int renderPointOutArraySize, ref int renderPointsWritten);

	public static BuildableObjectGO getBuildableObjectGOByEntityId(ulong entityId) {
		if (singleton.dict_buildableGOs.TryGetValue(entityId, out BuildableObjectGO buildableObjectGO)) {
			return buildableObjectGO;
		} else {
			return null;
		}
	}


	public static QuadtreeArray<BuildableObjectGO> getBuildableObjectGOQuadtreeArray() {
		return singleton.qt_buildableGOs;
	}


	/// <summary>
	/// Acts only when the building object is inactive, so an already visible building is not
	/// registered at the polling system a second time.
	/// </summary>
	public static void showHiddenBuildingAfterPlaceholderFinish(ulong entityId) {
		if (singleton.dict_buildableGOs.TryGetValue(entityId, out BuildableObjectGO buildableObjectGO) && !buildableObjectGO.gameObject.activeSelf) {
			buildableObjectGO.gameObject.SetActive(true);
			BuildingManager.registerBuildableGOAtPollingSystem(buildableObjectGO);
		}
	}

	public static Dictionary<ulong, BuildableObjectGO> getBuildableObjectTable() {
		return singleton.dict_buildableGOs;
	}


	public static TrainTracksGO getTrainTrackGOByEntityId(ulong entityId) {
		if (singleton.dict_trainTracks.TryGetValue(entityId, out TrainTracksGO trainTracksGO)) {
			return trainTracksGO;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Add throws on a duplicate entity id; renderUpdate removes the entry once its frame update
	/// returns true.
	/// </summary>
	public static void registerGrowingWorldDecorGO(WorldDecorMineAbleGO wdgo) {
		singleton.dict_growingWorldDecorGOs.Add(wdgo.relatedEntityId, wdgo);
	}

	public static void deRegisterGrowingWorldDecorGO(ulong entityId) {
		singleton.dict_growingWorldDecorGOs.Remove(entityId);
	}


	/// <summary>
	/// An unknown entity gets a pooled queue holding this event and goes PendingCreation in the
	/// chunk containing pos. A PendingDestruction entity is revived as Created, with its queued
	/// destruction discarded. A Created or PendingCreation entity ignores the event.
	/// </summary>
	public void queueCreationEvent(ref PollEvent evt, UInt64 entityId, Vector3 pos) {
		using var _ = Markers.queueCreationEvent.Auto();

		if (entityToStreamingInfo.TryGetValue(entityId, out StreamingInfo streamingInfo)) {
			//it should be impossible to receive this event for an entity which is created.
			if (streamingInfo.streamingState == StreamingState.Created) {
				return;
			}

			if (streamingInfo.streamingState == StreamingState.PendingCreation) {
				return;
			}

			if (streamingInfo.streamingState == StreamingState.PendingDestruction) {
				// With the destruction event dropped, renderUpdate will run no events for this
				// entity, and it stays Created.
				streamingInfo.eventQueue.Clear();
				streamingInfo.streamingState = StreamingState.Created;
				entityToStreamingInfo[entityId] = streamingInfo;

				if (streamingChunks.TryGetValue(streamingInfo.chunkId, out var chunk)) {
					chunk.dirtyEntities.Add(entityId);
					dirtyChunks[streamingInfo.chunkId] = chunk;
				} else {
					throw new Exception($"Missing chunk {streamingInfo.chunkId}");
				}

				return;
			}
		} else {
			//create all the collections we need to track things
			ChunkManager.getChunkCoordsFromWorldCoords((int)pos.x, (int)pos.z, out int cx, out int cz);
			UInt64 chunkId = ChunkManager.calculateChunkIdx(cx, cz);

			if (!streamingChunks.TryGetValue(chunkId, out StreamingChunk chunk)) {
				chunk = new StreamingChunk() {
					dirtyEntities = new HashSet<ulong>()
				};
				streamingChunks[chunkId] = chunk;
			}

			//enqueue here since the chunk is needed
			dirtyChunks[chunkId] = chunk;

			if (!chunk.dirtyEntities.Add(entityId)) {
				throw new Exception($"Entity {entityId} already exists in chunk.");
			}

			List<PollEvent> eventQueue = null;

			// Reuse the last pooled list when one is available; lists are cleared before they are
			// returned to the pool.
			if (eventQueuePool.Count == 0) {
				eventQueue = new();
			} else {
				int listIdx = eventQueuePool.Count - 1;
				eventQueue = eventQueuePool[listIdx];
				eventQueuePool.RemoveAt(listIdx);
			}

			eventQueue.Add(evt);

			//enqueue entity in state
			entityToStreamingInfo[entityId] = new StreamingInfo() {
				eventQueue = eventQueue,
				chunkId = chunkId,
				streamingState = StreamingState.PendingCreation
			};

		}
	}

	/// <summary>
	/// A PendingCreation entity has never been shown, so its events are dropped and it leaves
	/// tracking at once. A Created entity gets its queue replaced by just this event and goes
	/// PendingDestruction. Unknown or already PendingDestruction entities ignore the event.
	/// </summary>
	public void queueDestructionEvent(ref PollEvent evt, UInt64 entityId) {
		using var _ = Markers.queueDestructionEvent.Auto();

		if (singleton.entityToStreamingInfo.TryGetValue(entityId, out StreamingInfo streamingInfo)) {
			var events = streamingInfo.eventQueue;
			var chunkId = streamingInfo.chunkId;
			var chunk = singleton.streamingChunks[chunkId];
			//if it's pending creation, remove all the events from the queue, unmark chunk as dirty
			//and remove entity from list of dirty entities

			if (streamingInfo.streamingState == StreamingState.PendingCreation) {
				bool removed = chunk.dirtyEntities.Remove(entityId);
				if (!removed) {
					throw new Exception($"Attempted to remove missing entity {entityId}");
				}

				// Drop the chunk from dirtyChunks when this was its last pending entity, so
				// renderUpdate never picks up an empty set.
				if (chunk.dirtyEntities.Count <= 0) {
					singleton.dirtyChunks.Remove(streamingInfo.chunkId);
				}

				events.Clear();
				eventQueuePool.Add(events);
				singleton.entityToStreamingInfo.Remove(entityId);

				return;
			}

			//if it's created, mark chunk dirty, add event, set state to pending destruction
			if (streamingInfo.streamingState == StreamingState.Created) {
				// Pending update events are discarded; only the destruction still needs to run.
				events.Clear();
				events.Add(evt);
				chunk.dirtyEntities.Add(entityId);
				dirtyChunks[chunkId] = chunk;

				streamingInfo.streamingState = StreamingState.PendingDestruction;
				singleton.entityToStreamingInfo[entityId] = streamingInfo;
				return;
			}

			if (streamingInfo.streamingState == StreamingState.PendingDestruction) {
				return;
			}
		}
	}


	public void queueUpdateEvent(ref PollEvent evt, UInt64 entityId) {
		using var _ = Markers.queueUpdateEvent.Auto();

		//event means it exists
		//if it's pending creation, we can append the update it to the queue
		//if it's created, queue the event, mark dirty
		//if it's pending destruction, ignore the event since an update makes no sense

		if (singleton.entityToStreamingInfo.TryGetValue(entityId, out StreamingInfo streamingInfo)) {

			if (streamingInfo.streamingState == StreamingState.PendingCreation) {
				// The list is shared with the dictionary entry, so appending needs no write-back,
				// and the chunk is already dirty from the creation.
				streamingInfo.eventQueue.Add(evt);
				return;
			}

			if (streamingInfo.streamingState == StreamingState.Created) {
				streamingInfo.eventQueue.Add(evt);
				// Re-adding the entity to the dirty set and re-inserting the chunk lets
				// renderUpdate pick it up again after it was already processed.
				var chunk = streamingChunks[streamingInfo.chunkId];
				chunk.dirtyEntities.Add(entityId);
				dirtyChunks[streamingInfo.chunkId] = chunk;
				return;
			}

			if (streamingInfo.streamingState == StreamingState.PendingDestruction) {
				return;
			}
		}
	}



	/// <summary>
	/// Dispatches on eventType to the matching payload's queueEvent, passing this system; an
	/// unknown type throws.
	/// </summary>
	private void queueEvent(ref PollEvent evt) {
		switch (evt.eventType) {
			case PollEventType.MachineVisibility: evt.machineVisibility.queueEvent(ref evt, this); break;
			case PollEventType.PowerlineVisibility: evt.powerlineVisibility.queueEvent(ref evt, this); break;
			case PollEventType.LoaderVisuaslUpdate: evt.loaderVisualUpdate.queueEvent(ref evt, this); break;
			case PollEventType.PipeLoaderVisualUpdate: evt.pipeLoaderVisualUpdate.queueEvent(ref evt, this); break;
			case PollEventType.ConveyorVisualUpdate: evt.conveyorVisualUpdate.queueEvent(ref evt, this); break;
			case PollEventType.ConveyorBalancerVisualUpdate: evt.conveyorBalancerVisualUpdate.queueEvent(ref evt, this); break;
			case PollEventType.DroppedItemVisibility: evt.droppedItemVisibility.queueEvent(ref evt, this); break;
			case PollEventType.GenericEvent: evt.streamingGenericEvent.queueEvent(ref evt, this); break;
			case PollEventType.ElevatorSegmentVisibility: evt.elevatorSegmentVisibility.queueEvent(ref evt, this); break;
			case PollEventType.TrainTrackVisibility: evt.trainTrackVisibility.queueEvent(ref evt, this); break;

			default: throw new Exception($"Streaming system: invalid eventType -> {evt.eventType}");
		}
	}



	/// <summary>
	/// Per-frame entity cap at a 30 fps frame time; it can be edited from the editor panel.
	/// </summary>
	public static int ENTITIES_TO_PROCESS_PER_FRAME = 20;
	/// <summary>
	/// Scratch list reused across frames to collect decor ids, because the dictionary cannot be
	/// modified while its values are being enumerated.
	/// </summary>
	static List<ulong> list_worldDecorToRemove = new List<ulong>(100);
	/// <summary>
	/// Per-frame driver; when isLoadingLevel is true, frame-time scaling is skipped and the full
	/// cap applies.
	/// </summary>
	public static void renderUpdate(bool isLoadingLevel)
	{
		if (!singleton.enableSteamingSystem)
			return;

		// The load-balancing section is created lazily, on the first frame that gets past the
		// enable check.
		if (singleton.loadBalancingSection == null)
			singleton.loadBalancingSection = GameRoot.World.Systems.Get<LoadBalancingSystem>().CreateSection("StreamingSystem", () => { });

		using (singleton.loadBalancingSection.Auto())
		{
			singleton.extraEntitiesProcessed = 0;
			using var _ = Markers.renderUpdate.Auto();

			//record (chunk, entities, distance to player)[] <- make a streaming structure
			//sort chunks based on euclidean distance
			//for each chunk, in ascending order of distance
			//  pop dirty entity out of list
			//  process eventQueue
			//end when elapsed time exceeds allocated amount for frame

			//calculate distance to player
			using (Markers.gatherDirtyChunks.Auto())
			{
				singleton.chunksToProcess.Clear();
				// Distance is measured from the chunk coordinates scaled by 32 to the streaming
				// center.
				foreach (var dirtyChunk in singleton.dirtyChunks)
				{
					ChunkManager.getChunkCoordsFromChunkIdx(dirtyChunk.Key, out int cx, out int cz);

					float wx = cx * 32;
					float wz = cz * 32;

					singleton.chunksToProcess.Add(new StreamingChunkToProcess() {
						dirtyEntities = dirtyChunk.Value.dirtyEntities,
						distanceSq = (singleton.streamingCenter - new Vector2(wx, wz)).sqrMagnitude,
						chunkId = dirtyChunk.Key
					});
				}
			}

			using (Markers.sortDirtyChunks.Auto())
			{
				// Sorts by ascending squared distance, so the nearest dirty chunk is served first.
				singleton.chunksToProcess.Sort((StreamingChunkToProcess x, StreamingChunkToProcess y) => { return x.distanceSq.CompareTo(y.distanceSq); });
			}

			using (Markers.processEvents.Auto())
			{
				var max = ENTITIES_TO_PROCESS_PER_FRAME;
				if (!isLoadingLevel)
				{
					float delta = Time.smoothDeltaTime;
					if (delta > 0) // Avoid divide by zero, just in case.
					{
						// Scale the cap by the frame time relative to 1/30 s, then clamp it to
						// between 1 and the cap. With a cap of 20, a 1/60 s frame gives (20 ×
						// 0.0167) / 0.0333 = 10, while a 1/15 s frame gives 40, which is clamped
						// to 20.
						var targetDelta = (1f / 30f);
						max = (int)((ENTITIES_TO_PROCESS_PER_FRAME * delta) / targetDelta);
						max = Math.Min(Math.Max(max, 1), ENTITIES_TO_PROCESS_PER_FRAME);
					}
				}

				var medianFrametime = GameRoot.World.Systems.Get<LoadBalancingSystem>().GetMedianFrametime();

				// We don't want to blow frame budget so it's key to know how long this executed for.
				var fraction = 0.15f;
				// The budget is 15% of the median frame time; for example, a 16 ms median allows
				// about 2.4 ms of work past the cap.
				var timeBudget = medianFrametime * fraction;

				singleton.stopwatch.Restart();

				// Each chunk contributes at most one entity per frame, so a crowded chunk cannot
				// starve the others; its remaining entities wait for later frames.
				foreach (var chunk in singleton.chunksToProcess)
				{
					ulong entityId = 0;

					// Takes whichever element the set enumerates first; HashSet order carries no
					// meaning here.
					foreach (var dirtyEntity in chunk.dirtyEntities)
					{

						entityId = dirtyEntity;
						break;
					}

					// The set is shared with streamingChunks and dirtyChunks, so this one removal
					// marks the entity clean in all of them.
					chunk.dirtyEntities.Remove(entityId);

					//remove from dirty chunks
					if (chunk.dirtyEntities.Count == 0)
					{
						singleton.dirtyChunks.Remove(chunk.chunkId);
					}


					if (singleton.entityToStreamingInfo.TryGetValue(entityId, out StreamingInfo streamingInfo))
					{
						// Events run in the order they were queued, for example a creation
						// followed by its updates.
						for (int i = 0; i < streamingInfo.eventQueue.Count; i++)
						{
							PollEvent evt = streamingInfo.eventQueue[i];
							executeEvent(ref evt);
						}

						streamingInfo.eventQueue.Clear();

						// Write-back is needed because StreamingInfo is a struct.
						if (streamingInfo.streamingState == StreamingState.PendingCreation)
						{
							streamingInfo.streamingState = StreamingState.Created;
							singleton.entityToStreamingInfo[entityId] = streamingInfo;

						}
						else if (streamingInfo.streamingState == StreamingState.Created)
						{
							//unreachable
						}
						else if (streamingInfo.streamingState == StreamingState.PendingDestruction)
						{
							// The list was cleared just above, so it goes straight back into the
							// pool.
							singleton.eventQueuePool.Add(streamingInfo.eventQueue);
							singleton.entityToStreamingInfo.Remove(entityId);
						}

					}
					else
					{
						throw new System.Exception($"Could not find streaming info for entity {entityId}");
					}


					// Once the cap reaches zero, each further entity is allowed only while the
					// stopwatch is under the time budget; the check happens after each entity has
					// been processed.
					max = Math.Max(max - 1, 0);
					if (max == 0)
					{
						if (singleton.stopwatch.ElapsedMillisecondsFloat() < timeBudget)
						{
							singleton.extraEntitiesProcessed++;
						}
						else
						{
							break;
						}
					}
				}
			}
			using (Markers.growWorldDecor.Auto())
			{
				// A true return from frameUpdateGrowingWorldDecor marks a decor object as
				// finished; removal waits for the next loop because the dictionary cannot change
				// during enumeration.
				foreach (var wdgo in singleton.dict_growingWorldDecorGOs.Values)
				{
					if (wdgo.frameUpdateGrowingWorldDecor())
					{
						list_worldDecorToRemove.Add(wdgo.relatedEntityId);
					}
				}

				foreach (var entityId in list_worldDecorToRemove)
				{
					deRegisterGrowingWorldDecorGO(entityId);
				}
				list_worldDecorToRemove.Clear();
			}
		}

	}

	/// <summary>
	/// Runs one queued event against the singleton; unlike queueEvent, an unknown type is logged
	/// rather than thrown, so the rest of the entity's queue still runs.
	/// </summary>
	public static void executeEvent(ref PollEvent evt) {
		switch (evt.eventType) {
			case PollEventType.MachineVisibility: evt.machineVisibility.execute(singleton); break;
			case PollEventType.PowerlineVisibility: evt.powerlineVisibility.execute(singleton); break;
			case PollEventType.LoaderVisuaslUpdate: evt.loaderVisualUpdate.execute(singleton); break;
			case PollEventType.PipeLoaderVisualUpdate: evt.pipeLoaderVisualUpdate.execute(singleton); break;
			case PollEventType.ConveyorVisualUpdate: evt.conveyorVisualUpdate.execute(singleton); break;
			case PollEventType.ConveyorBalancerVisualUpdate: evt.conveyorBalancerVisualUpdate.execute(singleton); break;
			case PollEventType.DroppedItemVisibility: evt.droppedItemVisibility.execute(singleton); break;
			case PollEventType.GenericEvent: evt.streamingGenericEvent.execute(singleton); break;
			case PollEventType.ElevatorSegmentVisibility: evt.elevatorSegmentVisibility.execute(singleton); break;
			case PollEventType.TrainTrackVisibility: evt.trainTrackVisibility.execute(singleton); break;

			default: Debug.LogError($"Streaming system: invalid eventType -> {evt.eventType}"); break;
		}
	}

	/// <summary>
	/// Entry point for incoming events; it needs Init to have run, since it goes through the
	/// singleton.
	/// </summary>
	public static void registerEvent(ref PollEvent evt) {
		using var _ = Markers.registerEvent.Auto();
		singleton.queueEvent(ref evt);
	}


	//this doesn't remove the building from these collections
	//or start the "chunk"-lifetime of all the associated entities
	//for example this function doesn't mark all associated entities as pending creation
	//
	//in exchange, these are much cheaper to register / deregister
	public static void hideForDemolishPlaceholder(UInt64 entityId) {

		if (!singleton.dict_buildableGOs.TryGetValue(entityId, out BuildableObjectGO buildableObjectGO)) {
			return;
		}

		// Only toggles activity and polling registration; showHiddenBuildingAfterPlaceholderFinish
		// and reenableForInvalidDemolishPlaceholder turn both back on.
		buildableObjectGO.gameObject.SetActive(false);
		BuildingManager.deRegisterBuildableGOAtPollingSystem(buildableObjectGO);
	}

	/// <summary>
	/// Reverses hideForDemolishPlaceholder; unknown ids are ignored.
	/// </summary>
	public static void reenableForInvalidDemolishPlaceholder(UInt64 entityId) {

		if (!singleton.dict_buildableGOs.TryGetValue(entityId, out BuildableObjectGO buildableObjectGO)) {
			return;
		}

		buildableObjectGO.gameObject.SetActive(true);
		BuildingManager.registerBuildableGOAtPollingSystem(buildableObjectGO);
	}

	public static void drawEditor(EditorGUI gui) {
		// Returns early when not initialized, so the editor panel can be drawn at any time.
		if (singleton == null) return;
		singleton.DrawEditorInternal(gui);
	}
	private void DrawEditorInternal(EditorGUI gui) {
		gui.Text($"Entities: {entityToStreamingInfo.Count}");
		gui.Text($"Dirty Chunks: {dirtyChunks.Count}");
		// These controls change the live per-frame cap and can switch renderUpdate off entirely.
		gui.Int($"Entities Per Frame:", ref ENTITIES_TO_PROCESS_PER_FRAME);
		gui.Text($"Extra Entities Processed: {extraEntitiesProcessed}");
		gui.Checkbox($"Enable Streaming System", ref enableSteamingSystem);

		foreach (var kvp in dirtyChunks) {
			gui.Text($"Chunk {kvp.Key}: {kvp.Value.dirtyEntities.Count}");
		}
	}
}
