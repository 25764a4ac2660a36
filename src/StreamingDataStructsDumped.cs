/*
 * Defines fixed-size payload structs for streaming poll events, with handlers that apply each
 * event to scene objects. Each struct pins every field to a byte offset, so its layout matches a
 * fixed 40- or 72-byte record. The generic and track-visibility structs first pass the event to
 * StreamingSystem through queueEvent, which picks an update, creation or destruction queue. Their
 * execute methods then apply the event by looking the entity up in StreamingSystem's dictionaries.
 * The two train structs move an existing train vehicle's bogies and couplings, either from
 * absolute positions or from slot positions along track splines, and then call the vehicle's
 * top-part adjustment.
 */
using System.Runtime.InteropServices;
using C3.Profiling;
using Dreamteck.Splines;
using UnityEngine;

/// <summary>
/// Five 8-byte fields fill the 40-byte layout. eventType decides how execute reads entityId and the
/// three data words, so each data field means something different for each event type.
/// </summary>
[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct PollEventData_StreamingGenericEvent
{
	[FieldOffset(0)]
	public ulong eventType;

	[FieldOffset(8)]
	public ulong entityId;

	[FieldOffset(16)]
	public ulong data01;

	[FieldOffset(24)]
	public ulong data02;

	[FieldOffset(32)]
	public ulong data03;

	private static readonly ProfilerMarker profilerMarker = new ProfilerMarker("streamingGenericEvent");

	/// <summary>
	/// Type 10 events (rail miner spawn or despawn) run at once through the copy held in evt,
	/// instead of being queued on the entity. Every other type is queued under entityId through
	/// queueUpdateEvent.
	/// </summary>
	public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem)
	{
		if (eventType == 10L)
		{
			evt.streamingGenericEvent.execute(streamingSystem);
		}
		else
		{
			streamingSystem.queueUpdateEvent(ref evt, entityId);
		}
	}

	/// <summary>
	/// Dispatches on eventType. Most branches look entityId up in dict_buildableGOs, do nothing if
	/// it is absent, and cast the found object to the concrete type that branch expects. An
	/// eventType with no matching branch has no effect.
	/// </summary>
	public void execute(StreamingSystem streamingSystem)
	{
		using (profilerMarker.Auto())
		{
			if (eventType == 1)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value))
				{
					((DoorGO)value).refreshDoorPanelGOs((int)data01);
				}
			}
			else if (eventType == 2)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value2))
				{
					// The light is on only when data01 is exactly 1; any other value turns it off.
					value2.setLightState(data01 == 1);
				}
			}
			else if (eventType == 3)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value3))
				{
					((DroneMinerGO)value3).notifyAboutDroneTakeOff((int)data01);
				}
			}
			else if (eventType == 4)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value4))
				{
					((GeologicalScannerGO)value4).initializeScan();
				}
			}
			else if (eventType == 5)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value5))
				{
					// data02 packs three bytes in bits 16-23, 8-15 and 0-7. For data02 = 0x010203
					// this gives isLead 1, dt 2 and columnSize 3. setLinkedState receives
					// columnSize before dt, the reverse of their bit order.
					int isLead = (int)((data02 >> 16) & 0xFF);
					int dt = (int)((data02 >> 8) & 0xFF);
					int columnSize = (int)(data02 & 0xFF);
					((FreightElevatorGO)value5).setLinkedState((int)data01, isLead, columnSize, dt, data03);
				}
			}
			else if (eventType == 6)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value6))
				{
					((MinecartTracksGO)value6).setStructureType((int)data01);
				}
			}
			else if (eventType == 7)
			{
				// Acts on entityId directly, with no dict_buildableGOs lookup, so it runs even
				// when no streamed object exists for the segment.
				BuildingManager.elevatorSegment_refreshTextpads(entityId);
			}
			else if (eventType == 8)
			{
			}
			else if (eventType == 9)
			{
			}
			else if (eventType == 10)
			{
				// data01 == 1 spawns the rail miner object, passing data02 along; any other value
				// despawns it.
				if (data01 == 1)
				{
					BuildingManager.railMiner_spawnGameObject(entityId, data02);
				}
				else
				{
					BuildingManager.railMiner_deSpawnGameObject(entityId);
				}
			}
			else if (eventType == 11)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value7))
				{
					((WalkwayGO)value7).refreshRailings((byte)data01);
				}
			}
			else if (eventType == 12)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value8))
				{
					((SignGO)value8).refreshText();
				}
			}
			else if (eventType == 13)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value9))
				{
					// Only the low byte of data02 is passed; the byte cast drops its higher bits.
					value9.intraBuildingWalkwayRefresh((int)data01, (byte)data02);
				}
			}
			else if (eventType == 14)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value10))
				{
					// The flag is true only when data03 == 1, and the uint cast keeps only the low
					// 32 bits of data01. Event 15 below uses the same layout for item filters.
					value10.processElementFilterRefreshUpdate((uint)data01, data02, data03 == 1);
				}
			}
			else if (eventType == 15)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value11))
				{
					value11.processItemFilterRefreshUpdate((uint)data01, data02, data03 == 1);
				}
			}
			else if (eventType == 16)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value12))
				{
					((IHasConveyorConnectionManager)value12).ConveyorConnectionManager.setBeltConnectionType((uint)data01, data02);
				}
			}
			else if (eventType == 17)
			{
				// Event 17 only logs an error and changes nothing else.
				Debug.LogError("WORLD DECOR GROWGING TICK SYNC HAS BEEN REMOVED!");
			}
			else if (eventType == 18)
			{
				// data01 holds two 32-bit values: the low half is offZ and the high half is offY.
				// For data01 = 0x0000000500000003, offZ is 3 and offY is 5. In an unchecked
				// context, a half equal to 0xFFFFFFFF becomes -1.
				int offZ = (int)(data01 & 0xFFFFFFFFu);
				int offY = (int)((data01 >> 32) & 0xFFFFFFFFu);
				BuildingManager.elevatorSegment_refreshCloseOffPositions(entityId, offY, offZ, data02, data03);
			}
			else if (eventType == 19)
			{
				// The found object's own template is passed, together with the low 32 bits of
				// data01 and the low 16 bits of data02. Event 21 uses the same layout for regular
				// fluid boxes.
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value13))
				{
					((IHasFluidBoxManager)value13).FluidBoxManager.handleIOFluidBoxFilterControlPanelChange(value13.template, (uint)data01, (ushort)data02);
				}
			}
			else if (eventType == 20)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value14))
				{
					((EscalatorGO)value14).refreshType((uint)data01);
				}
			}
			else if (eventType == 21)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value15))
				{
					((IHasFluidBoxManager)value15).FluidBoxManager.handleRegularFluidBoxFilterControlPanelChange(value15.template, (uint)data01, (ushort)data02);
				}
			}
			else if (eventType == 22)
			{
				// Each channel is the low byte of its data word divided by 255, so data01 = 255
				// gives red 1.0 and 128 gives about 0.502. Alpha is left at Color's default of 1.
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value16))
				{
					((IHasColorManager)value16).ColorManager.updateColor(value16, new Color((float)(byte)data01 / 255f, (float)(byte)data02 / 255f, (float)(byte)data03 / 255f));
				}
			}
			else if (eventType == 23)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value17))
				{
					// Modular buildings of type Base use the base manager interface, and every
					// other type uses the module one. Both receive data01 == 1 and data02 == 1 as
					// their two flags.
					if (value17.template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base)
					{
						((IHasModularEntityBaseManager)value17).ModularEntityUnderConstructionHelper.setConstructionState(value17, data01 == 1, data02 == 1);
					}
					else
					{
						((IHasModularEntityModuleManager)value17).ModularEntityUnderConstructionHelper.setConstructionState(value17, data01 == 1, data02 == 1);
					}
				}
			}
			else if (eventType == 24)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value18))
				{
					((DataCableGO)value18).updateVariant((byte)data01);
				}
			}
			else if (eventType == 25)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value19))
				{
					// Both connector arguments are the low bytes of data01 and data02.
					value19.refreshDataCabelConnectors((byte)data01, (byte)data02);
				}
			}
			else if (eventType == 26)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value20))
				{
					((DataSourceGO)value20).refreshGOs((int)data01);
				}
			}
			else if (eventType == 27)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value21))
				{
					((DataProcessorGO)value21).refreshOperatorMaterial((byte)data01);
				}
			}
			else if (eventType == 28)
			{
				if (streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value22))
				{
					((DataCompareGO)value22).refreshOperatorMaterial((byte)data01);
				}
			}
			else if (eventType == 29 && streamingSystem.dict_buildableGOs.TryGetValue(entityId, out var value23))
			{
				((DataMemoryGO)value23).setMemoryState(data01 == 1);
			}
		}
	}
}

/// <summary>
/// anchoredPos fills bytes 16-27, since orientationY starts at 28. visibilityState at byte 32
/// leaves the rest of the 40 bytes as padding.
/// </summary>
[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct PollEventData_TrainTrackVisibility
{
	[FieldOffset(0)]
	public ulong entityId;

	[FieldOffset(8)]
	public ulong templateId;

	[MarshalAs(UnmanagedType.Struct)]
	[FieldOffset(16)]
	public v3i anchoredPos;

	[FieldOffset(28)]
	public uint orientationY;

	[FieldOffset(32)]
	public byte visibilityState;

	private static readonly ProfilerMarker profilerMarker = new ProfilerMarker("trainTrackVisibility");

	/// <summary>
	/// A visibilityState of 1 queues a creation at anchoredPos, converted to Vector3. Any other
	/// value queues a destruction keyed only by entityId.
	/// </summary>
	public void queueEvent(ref PollEvent evt, StreamingSystem streamingSystem)
	{
		if (visibilityState == 1)
		{
			streamingSystem.queueCreationEvent(ref evt, entityId, (Vector3)anchoredPos);
		}
		else
		{
			streamingSystem.queueDestructionEvent(ref evt, entityId);
		}
	}

	/// <summary>
	/// Creation instantiates the template's prefab and registers it in dict_trainTracks.
	/// Dictionary.Add throws if entityId is already present, so a second creation for the same id,
	/// with no destruction in between, fails. Destruction does nothing when the id is unknown.
	/// </summary>
	public void execute(StreamingSystem streamingSystem)
	{
		using (profilerMarker.Auto())
		{
			if (visibilityState == 1)
			{
				TrainTrackTemplate trainTrackTemplate = ItemTemplateManager.getTrainTrackTemplate(templateId);
				// An unknown templateId logs and returns before anything is instantiated or
				// registered.
				if (trainTrackTemplate == null)
				{
					Debug.LogError("PollEventData_TrainTrackVisibility: invalid ttt");
					return;
				}
				TrainTracksGO component = UnityEngine.Object.Instantiate(trainTrackTemplate.prefab).GetComponent<TrainTracksGO>();
				// orientationY indexes orientationVariants, so it must lie within that array's
				// range.
				component.init(entityId, trainTrackTemplate, anchoredPos, orientationY);
				// The position is the anchored grid position plus the variant's highlighter mesh
				// offset. The rotation below is a pure yaw by the variant's eulerY.
				component.transform.position = anchoredPos.ToUnityV3() + trainTrackTemplate.orientationVariants[orientationY].highlighterMeshOffset;
				component.transform.rotation = Quaternion.Euler(0f, trainTrackTemplate.orientationVariants[orientationY].eulerY, 0f);
				streamingSystem.dict_trainTracks.Add(entityId, component);
			}
			else if (streamingSystem.dict_trainTracks.TryGetValue(entityId, out var value))
			{
				streamingSystem.dict_trainTracks.Remove(entityId);
				UnityEngine.Object.Destroy(value.gameObject);
			}
		}
	}
}

/// <summary>
/// bogiePos01 and bogiePos02 take 12 bytes each (16-27 and 28-39), and the two rotations take 16
/// bytes each, filling all 72 bytes.
/// </summary>
[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 72)]
public struct PollEventData_TrainVehiclePositionUpdate
{
	[FieldOffset(0)]
	public ulong trainId;

	[FieldOffset(8)]
	public ulong vehicleId;

	[MarshalAs(UnmanagedType.Struct)]
	[FieldOffset(16)]
	public v3 bogiePos01;

	[MarshalAs(UnmanagedType.Struct)]
	[FieldOffset(28)]
	public v3 bogiePos02;

	[MarshalAs(UnmanagedType.Struct)]
	[FieldOffset(40)]
	public Quaternion bogieRot01;

	[MarshalAs(UnmanagedType.Struct)]
	[FieldOffset(56)]
	public Quaternion bogieRot02;

	private static readonly ProfilerMarker profilerMarker = new ProfilerMarker("trainVehiclePositionUpdate");

	/// <summary>
	/// Writes absolute world positions and rotations onto the vehicle's two bogies. If
	/// TrainRenderSystem has no vehicle with that id, the method only logs a warning.
	/// </summary>
	public void execute()
	{
		TrainVehicleGO trainVehicleById = TrainRenderSystem.getTrainVehicleById(vehicleId);
		if (trainVehicleById == null)
		{
			Debug.LogWarning("PollEventData_TrainVehiclePositionUpdate.execute: vehicle not found, " + vehicleId);
		}
		else
		{
			trainVehicleById.bogiesGO[0].transform.position = bogiePos01.toUnityV3();
			trainVehicleById.bogiesGO[0].transform.rotation = bogieRot01;
			trainVehicleById.bogiesGO[1].transform.position = bogiePos02.toUnityV3();
			trainVehicleById.bogiesGO[1].transform.rotation = bogieRot02;
			// Runs only after both bogies have their new transforms, and only when the vehicle was
			// found.
			trainVehicleById.adjustTopPartPositionAfterBogieMovement();
		}
	}
}

/// <summary>
/// Places bogies and couplings by slot position on track entities, not by world coordinates. The
/// four int slots start at byte 48 and bogiePositionFlags sits at 64, with the bytes up to 72 left
/// as padding.
/// </summary>
[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 72)]
public struct PollEventData_TrainVehiclePositionUpdateSlotBased
{
	[FieldOffset(0)]
	public ulong trainId;

	[FieldOffset(8)]
	public ulong vehicleId;

	[FieldOffset(16)]
	public ulong bogie01TrackEntityId;

	[FieldOffset(24)]
	public ulong bogie02TrackEntityId;

	[FieldOffset(32)]
	public ulong coupling01TrackEntityId;

	[FieldOffset(40)]
	public ulong coupling02TrackEntityId;

	[FieldOffset(48)]
	public int bogieSlotPos01;

	[FieldOffset(52)]
	public int bogieSlotPos02;

	[FieldOffset(56)]
	public int couplingSlotPos01;

	[FieldOffset(60)]
	public int couplingSlotPos02;

	[FieldOffset(64)]
	public byte bogiePositionFlags;
		
	private static readonly ProfilerMarker profilerMarker = new ProfilerMarker("trainVehiclePositionUpdateSlotBased");

	/// <summary>
	/// Each of the four parts is placed on its own. If a track is not found, that part stays where
	/// it was, but the top part is still adjusted at the end.
	/// </summary>
	public void execute()
	{
		TrainVehicleGO trainVehicleById = TrainRenderSystem.getTrainVehicleById(vehicleId);
		if (trainVehicleById == null)
		{
			Debug.LogWarning("PollEventData_TrainVehiclePositionUpdate.execute: vehicle not found, " + vehicleId);
			return;
		}
		// Bit 0 reverses bogie 0 and bit 1 reverses bogie 1. Bit 2, read here, decides which
		// coupling faces along the spline.
		bool flag = (bogiePositionFlags & 4) == 4;
		TrainTracksGO trainTrackGOByEntityId = StreamingSystem.getTrainTrackGOByEntityId(bogie01TrackEntityId);
		if (trainTrackGOByEntityId != null)
		{
			// The slot position divided by the template's slotWidth gives the spline fraction. For
			// example, slot 5 on a track 10 slots wide evaluates the spline at 0.5.
			float percent = (float)bogieSlotPos01 / (float)trainTrackGOByEntityId.template.slotWidth;
			bool flag2 = (bogiePositionFlags & 1) == 1;
			SplineSample splineSample = trainTrackGOByEntityId.splineComputer.Evaluate((double)percent);
			// Looking along the negated forward of the sample gives the same spline point facing
			// backwards. This rotation is used when the bogie's flag bit is set.
			Quaternion quaternion = Quaternion.LookRotation(splineSample.rotation * Vector3.forward * -1f);
			// Bogies sit 0.5 units above the spline; the couplings below sit 1.5 units above it.
			trainVehicleById.bogiesGO[0].transform.position = splineSample.position + new Vector3(0f, 0.5f, 0f);
			trainVehicleById.bogiesGO[0].transform.rotation = (flag2 ? quaternion : splineSample.rotation);
		}
		TrainTracksGO trainTrackGOByEntityId2 = StreamingSystem.getTrainTrackGOByEntityId(bogie02TrackEntityId);
		if (trainTrackGOByEntityId2 != null)
		{
			float percent2 = (float)bogieSlotPos02 / (float)trainTrackGOByEntityId2.template.slotWidth;
			bool flag3 = (bogiePositionFlags & 2) == 2;
			SplineSample splineSample2 = trainTrackGOByEntityId2.splineComputer.Evaluate((double)percent2);
			Quaternion quaternion2 = Quaternion.LookRotation(splineSample2.rotation * Vector3.forward * -1f);
			trainVehicleById.bogiesGO[1].transform.position = splineSample2.position + new Vector3(0f, 0.5f, 0f);
			trainVehicleById.bogiesGO[1].transform.rotation = (flag3 ? quaternion2 : splineSample2.rotation);
		}
		TrainTracksGO trainTracksGO = null;
		// When the coupling is on the same track as its bogie, the track object already fetched is
		// reused. That object is null if the track was not found.
		trainTracksGO = ((coupling01TrackEntityId != bogie01TrackEntityId) ? StreamingSystem.getTrainTrackGOByEntityId(coupling01TrackEntityId) : trainTrackGOByEntityId);
		if (trainTracksGO != null)
		{
			float percent3 = (float)couplingSlotPos01 / (float)trainTracksGO.template.slotWidth;
			SplineSample splineSample3 = trainTracksGO.splineComputer.Evaluate((double)percent3);
			Quaternion quaternion3 = Quaternion.LookRotation(splineSample3.rotation * Vector3.forward * -1f);
			trainVehicleById.couplingsGO[0].transform.position = splineSample3.position + new Vector3(0f, 1.5f, 0f);
			// With bit 2 set, coupling 0 faces along the spline and coupling 1 faces backwards;
			// with bit 2 clear, the two swap. Either way the couplings face opposite ways.
			trainVehicleById.couplingsGO[0].transform.rotation = (flag ? splineSample3.rotation : quaternion3);
		}
		TrainTracksGO trainTracksGO2 = null;
		trainTracksGO2 = ((coupling02TrackEntityId != bogie02TrackEntityId) ? StreamingSystem.getTrainTrackGOByEntityId(coupling02TrackEntityId) : trainTrackGOByEntityId2);
		if (trainTracksGO2 != null)
		{
			float percent4 = (float)couplingSlotPos02 / (float)trainTracksGO2.template.slotWidth;
			SplineSample splineSample4 = trainTracksGO2.splineComputer.Evaluate((double)percent4);
			Quaternion quaternion4 = Quaternion.LookRotation(splineSample4.rotation * Vector3.forward * -1f);
			trainVehicleById.couplingsGO[1].transform.position = splineSample4.position + new Vector3(0f, 1.5f, 0f);
			trainVehicleById.couplingsGO[1].transform.rotation = (flag ? quaternion4 : splineSample4.rotation);
		}
		// Runs after all four placements, however many of them actually happened.
		trainVehicleById.adjustTopPartPositionAfterBogieMovement();
	}
}
