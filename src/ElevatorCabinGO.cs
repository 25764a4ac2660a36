/*
 * Drives the client-side look and sound of an elevator cabin from state held in the FoundryNative
 * library. init records the closed door positions and, only for renderMode 10, sets shader
 * clipping bounds, sizes the door colliders, wires up optional audio and spawns top and bottom
 * close-off objects. Each frame Update polls the native segment into queryData, then moves the
 * cabin, slides the doors and fades the sounds from that snapshot. Stations register through
 * linkWithStation into dict_stations, which close-off objects use for lookups. Station names and
 * heights are copied on request from native memory into the fixed stations buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class ElevatorCabinGO : BuildableObjectGO, IHasScreenPanelManager
{
	/// <summary>
	/// Satisfies IHasScreenPanelManager by exposing the serialized _screenPanelManager field.
	/// </summary>
	public ScreenPanelManager ScreenPanelManager
	{
		get
		{
			return this._screenPanelManager;
		}
	}

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		// The closed positions are captured in every render mode, before the early return, because
		// setDoorOpenState always offsets the doors from them.
		this.door1LeftClosedPosition = this.door1LeftGO.transform.localPosition;
		this.door1RightClosedPosition = this.door1RightGO.transform.localPosition;
		// The rest of init runs only when renderMode is 10, the same test Update makes, so in
		// other modes nothing below is set up.
		if (renderMode != 10)
		{
			return;
		}
		// If polling fails, the door state is left for Update to apply; the rest is set up below
		// either way.
		if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(relatedEntityId, ref this.queryData) != 0)
		{
			this.setDoorOpenState(this.queryData.doorOpenPercentage);
		}
		// One property block is shared by all moving-part renderers: _Axis is 2 for the x-facing
		// orientations and 0 for the z-facing ones.
		MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		if (this.buildOrientation == BuildingManager.BuildOrientation.xPos || this.buildOrientation == BuildingManager.BuildOrientation.xNeg)
		{
			materialPropertyBlock.SetInt("_Axis", 2);
		}
		else
		{
			materialPropertyBlock.SetInt("_Axis", 0);
		}
		// Each branch trims the aabb by 0.05 on one horizontal axis and by 0.1 on the other, and
		// drops one more unit from a side chosen by orientation; y is left as is. For xPos with x0
		// = 10 and z0 = 20, _MinBounds becomes (10.05, y0, 21.1). Any other orientation leaves
		// both bounds unset.
		if (this.buildOrientation == BuildingManager.BuildOrientation.xPos)
		{
			materialPropertyBlock.SetVector("_MinBounds", new Vector4((float)this.aabb.x0 + 0.05f, (float)this.aabb.y0, (float)this.aabb.z0 + 1f + 0.1f, 0f));
			materialPropertyBlock.SetVector("_MaxBounds", new Vector4((float)this.aabb.x1 - 0.05f, (float)this.aabb.y1, (float)this.aabb.z1 - 0.1f, 0f));
		}
		else if (this.buildOrientation == BuildingManager.BuildOrientation.zNeg)
		{
			materialPropertyBlock.SetVector("_MinBounds", new Vector4((float)this.aabb.x0 + 1f + 0.1f, (float)this.aabb.y0, (float)this.aabb.z0 + 0.05f, 0f));
			materialPropertyBlock.SetVector("_MaxBounds", new Vector4((float)this.aabb.x1 - 0.1f, (float)this.aabb.y1, (float)this.aabb.z1 - 0.05f, 0f));
		}
		else if (this.buildOrientation == BuildingManager.BuildOrientation.xNeg)
		{
			materialPropertyBlock.SetVector("_MinBounds", new Vector4((float)this.aabb.x0 + 0.05f, (float)this.aabb.y0, (float)this.aabb.z0 + 0.1f, 0f));
			materialPropertyBlock.SetVector("_MaxBounds", new Vector4((float)this.aabb.x1 - 0.05f, (float)this.aabb.y1, (float)this.aabb.z1 - 1f - 0.1f, 0f));
		}
		else if (this.buildOrientation == BuildingManager.BuildOrientation.zPos)
		{
			materialPropertyBlock.SetVector("_MinBounds", new Vector4((float)this.aabb.x0 + 0.1f, (float)this.aabb.y0, (float)this.aabb.z0 + 0.05f, 0f));
			materialPropertyBlock.SetVector("_MaxBounds", new Vector4((float)this.aabb.x1 - 1f - 0.1f, (float)this.aabb.y1, (float)this.aabb.z1 - 0.05f, 0f));
		}
		// An empty or null renderer list skips this, so the block is then applied nowhere.
		if (this.movingPartRenderers != null && this.movingPartRenderers.Length != 0)
		{
			foreach (MeshRenderer meshRenderer in this.movingPartRenderers)
			{
				meshRenderer.SetPropertyBlock(materialPropertyBlock);
			}
		}
		// Collider objects sit at plus or minus doorCenterOffsetX. A left box centred at z -0.75
		// with depth 1.5 spans z -1.5 to 0, and a right box at +0.75 spans 0 to 1.5. Centring y at
		// half the height puts each box's bottom on its origin.
		this.colliderGO_doorLeft01.transform.localPosition = new Vector3(-this.doorCenterOffsetX, 0f, 0f);
		this.box_collider_doorLeft01.center = new Vector3(0f, this.box_collider_doorLeft01.size.y / 2f, -0.75f);
		this.colliderGO_doorLeft02.transform.localPosition = new Vector3(this.doorCenterOffsetX, 0f, 0f);
		this.box_collider_doorLeft02.center = new Vector3(0f, this.box_collider_doorLeft02.size.y / 2f, -0.75f);
		this.box_collider_doorLeft01.size = new Vector3(this.box_collider_doorLeft01.size.x, this.box_collider_doorLeft01.size.y, 1.5f);
		this.box_collider_doorLeft02.size = new Vector3(this.box_collider_doorLeft01.size.x, this.box_collider_doorLeft01.size.y, 1.5f);
		this.colliderGO_doorRight01.transform.localPosition = new Vector3(-this.doorCenterOffsetX, 0f, 0f);
		this.box_collider_doorRight01.center = new Vector3(0f, this.box_collider_doorLeft01.size.y / 2f, 0.75f);
		this.colliderGO_doorRight02.transform.localPosition = new Vector3(this.doorCenterOffsetX, 0f, 0f);
		this.box_collider_doorRight02.center = new Vector3(0f, this.box_collider_doorLeft02.size.y / 2f, 0.75f);
		this.box_collider_doorRight01.size = new Vector3(this.box_collider_doorLeft01.size.x, this.box_collider_doorLeft01.size.y, 1.5f);
		this.box_collider_doorRight02.size = new Vector3(this.box_collider_doorLeft01.size.x, this.box_collider_doorLeft01.size.y, 1.5f);
		// Each sound is set up only when the template supplies its clip; a fader left null is
		// skipped in Update. The moving clip loops, while the door clips play once.
		if (template.elevatorStation_audioClip_cabinMoving != null)
		{
			this.audioSource_moving.clip = template.elevatorStation_audioClip_cabinMoving;
			this.audioSource_moving.loop = true;
			this.asf_moving = new AudioSourceFader(this.audioSource_moving, 1f, 0.5f, null, false);
		}
		if (template.elevatorStation_audioClip_doorsOpening != null)
		{
			this.audioSource_doorsOpening.clip = template.elevatorStation_audioClip_doorsOpening;
			this.audioSource_doorsOpening.loop = false;
			this.asf_doorsOpening = new AudioSourceFader(this.audioSource_doorsOpening, 1f, 1f, null, false);
		}
		if (template.elevatorStation_audioClip_doorsClosing != null)
		{
			this.audioSource_doorsClosing.clip = template.elevatorStation_audioClip_doorsClosing;
			this.audioSource_doorsClosing.loop = false;
			this.asf_doorsClosing = new AudioSourceFader(this.audioSource_doorsClosing, 1f, 1f, null, false);
		}
		if (template.elevatorStation_audioClip_bell != null)
		{
			this.audioClip_bell = template.elevatorStation_audioClip_bell;
		}
		// The cabin's own emergency exit and both close-offs are bound to this segment id. The
		// close-offs are instantiated with no parent, so cleanUp has to destroy them itself.
		this.interactible_emergencyExit_top.init(relatedEntityId, 0UL, 0UL);
		this.closeOffGO_top = UnityEngine.Object.Instantiate<GameObject>(template.elevatorStation_closeOffGO_top, null).GetComponent<ElevatorCloseOffGO>();
		this.closeOffGO_bottom = UnityEngine.Object.Instantiate<GameObject>(template.elevatorStation_closeOffGO_bottom, null).GetComponent<ElevatorCloseOffGO>();
		this.closeOffGO_top.init(relatedEntityId, this);
		this.closeOffGO_bottom.init(relatedEntityId, this);
	}

	/// <summary>
	/// Returns null when no station with this id has been linked.
	/// </summary>
	public ElevatorStationGO getElevatorStationGOByStationId(ulong stationId)
	{
		ElevatorStationGO result;
		if (this.dict_stations.TryGetValue(stationId, out result))
		{
			return result;
		}
		return null;
	}

	/// <summary>
	/// The close-offs are not children of the cabin, so they are destroyed here before base cleanup
	/// to avoid leaving them in the scene.
	/// </summary>
	public override void cleanUp()
	{
		if (this.closeOffGO_top != null)
		{
			UnityEngine.Object.Destroy(this.closeOffGO_top.gameObject);
		}
		if (this.closeOffGO_bottom != null)
		{
			UnityEngine.Object.Destroy(this.closeOffGO_bottom.gameObject);
		}
		base.cleanUp();
	}

	/// <summary>
	/// Puts the close-offs at the given world heights on the cabin's x and z and stores each one's
	/// station id. The bounds take lower first, but the station ids take upper first. This needs
	/// init to have run, because both objects are created there.
	/// </summary>
	public void refreshCloseOffPositions(int boundsLower, int boundsUpper, ulong stationIdUpper, ulong stationIdLower)
	{
		this.closeOffGO_top.transform.position = new Vector3(this.cabinObject.transform.position.x, (float)boundsUpper, this.cabinObject.transform.position.z);
		this.closeOffGO_bottom.transform.position = new Vector3(this.cabinObject.transform.position.x, (float)boundsLower, this.cabinObject.transform.position.z);
		this.closeOffGO_top.setRelatedStationId(stationIdUpper);
		this.closeOffGO_bottom.setRelatedStationId(stationIdLower);
	}

	/// <summary>
	/// Linking an id that is already present replaces the earlier entry. The native poll runs at
	/// most once per frame across these calls. If it fails, the textpad is not refreshed and the
	/// frame is not marked, so a later link in the same frame polls again.
	/// </summary>
	public void linkWithStation(ElevatorStationGO stationGO)
	{
		this.dict_stations[stationGO.relatedEntityId] = stationGO;
		stationGO.parentCabin = this;
		if (this.lastQueriedFrameCount != Time.frameCount)
		{
			if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == 0)
			{
				return;
			}
			this.lastQueriedFrameCount = Time.frameCount;
		}
		stationGO.refreshStationTextpad();
	}

	public virtual void Update()
	{
		// The cabin is not driven outside renderMode 10 or once exit to the main menu has been
		// called.
		if (this.renderMode != 10 || GameRoot.ExitToMainMenuCalled)
		{
			return;
		}
		if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == 0)
		{
			return;
		}
		this.setDoorOpenState(this.queryData.doorOpenPercentage);
		// cabinSlotPosition counts ELEVATOR_SLOTS_PER_BLOCK slots per block, so 36000 gives y = 3;
		// x and z do not change.
		base.transform.position = new Vector3(base.transform.position.x, (float)this.queryData.cabinSlotPosition / 12000f, base.transform.position.z);
		if (this.asf_moving != null)
		{
			// The moving loop needs segmentState 1 and one of: cabinState 1, cabinState 0 with
			// speed above 0, or cabinState 2 with speed above 5. Entering this branch clears
			// bellPlayedOnArrival, so the bell can sound again.
			if (this.queryData.segmentState == 1 && ((this.queryData.cabinState == 0 && this.queryData.cabinSpeed > 0) || this.queryData.cabinState == 1 || (this.queryData.cabinState == 2 && this.queryData.cabinSpeed > 5)))
			{
				this.asf_moving.renderUpdate(true, true);
				this.bellPlayedOnArrival = false;
			}
			else
			{
				this.asf_moving.renderUpdate(false, true);
			}
		}
		if (this.asf_doorsOpening != null)
		{
			// The opening sound needs cabinState 2 and the closing sound needs cabinState 0. Both
			// also need doors part-way, as set by the setDoorOpenState call earlier in this
			// Update.
			if (this.queryData.segmentState == 1 && this.queryData.cabinState == 2 && this.doorsOpeningOrClosing)
			{
				this.asf_doorsOpening.renderUpdate(true, true);
			}
			else
			{
				this.asf_doorsOpening.renderUpdate(false, true);
			}
		}
		if (this.asf_doorsClosing != null)
		{
			if (this.queryData.segmentState == 1 && this.queryData.cabinState == 0 && this.doorsOpeningOrClosing)
			{
				this.asf_doorsClosing.renderUpdate(true, true);
			}
			else
			{
				this.asf_doorsClosing.renderUpdate(false, true);
			}
		}
		// The bell plays once when cabinState is 2 and the speed is exactly 5, the value of
		// ELEVATOR_ACCELERATION_SPEED_PER_TICK. The flag blocks repeats until the moving branch
		// clears it.
		if (!this.bellPlayedOnArrival && this.queryData.segmentState == 1 && this.queryData.cabinState == 2 && this.queryData.cabinSpeed == 5)
		{
			this.audioSource_bell.PlayOneShot(this.audioClip_bell);
			this.bellPlayedOnArrival = true;
		}
	}

	/// <summary>
	/// A value of 0 leaves the doors at their closed positions; at 1 each has slid 1.5 units along
	/// z, left to negative and right to positive. The collider z scale is 1 - percentage +
	/// doorWidth / 1.5 - 1, so doorWidth 1.5 and percentage 0.25 give 0.75, and the colliders
	/// shrink as the doors open.
	/// </summary>
	public void setDoorOpenState(float percentage)
	{
		this.door1LeftGO.transform.localPosition = this.door1LeftClosedPosition + new Vector3(0f, 0f, -1.5f) * percentage;
		this.door1RightGO.transform.localPosition = this.door1RightClosedPosition + new Vector3(0f, 0f, 1.5f) * percentage;
		this.box_collider_doorLeft01.transform.localScale = new Vector3(this.box_collider_doorLeft01.transform.localScale.x, this.box_collider_doorLeft01.transform.localScale.y, 1f - percentage + (this.doorWidth / 1.5f - 1f));
		this.box_collider_doorLeft02.transform.localScale = new Vector3(this.box_collider_doorLeft02.transform.localScale.x, this.box_collider_doorLeft02.transform.localScale.y, 1f - percentage + (this.doorWidth / 1.5f - 1f));
		this.box_collider_doorRight01.transform.localScale = new Vector3(this.box_collider_doorRight01.transform.localScale.x, this.box_collider_doorRight01.transform.localScale.y, 1f - percentage + (this.doorWidth / 1.5f - 1f));
		this.box_collider_doorRight02.transform.localScale = new Vector3(this.box_collider_doorRight02.transform.localScale.x, this.box_collider_doorRight02.transform.localScale.y, 1f - percentage + (this.doorWidth / 1.5f - 1f));
		// Only values strictly between 0 and 1 count as moving; this flag gates the door sounds in
		// Update.
		if (percentage > 0f && percentage < 1f)
		{
			this.doorsOpeningOrClosing = true;
			return;
		}
		this.doorsOpeningOrClosing = false;
	}

	/// <summary>
	/// The native side writes straight into the pinned stations array and is told its length of 24.
	/// When the count is 0, the array keeps whatever it held before.
	/// </summary>
	public unsafe void refreshStationData()
	{
		this.stationCount = ElevatorCabinGO.elevatorSegmentEntity_getStationCount(this.relatedEntityId);
		if (this.stationCount == 0U)
		{
			return;
		}
		fixed (NativeElevatorStationData* stationsPtr = this.stations)
		{
			if (ElevatorCabinGO.elevatorSegmentEntity_populateStationData(this.relatedEntityId, stationsPtr, this.stations.Length) == 0)
			{
				Debug.LogError("elevatorSegmentEntity_populateStationData failed!");
			}
		}
	}

	/// <summary>
	/// Re-reads from native, then scans the first stationCount entries in order. The name is
	/// decoded as UTF-8 from stationNameLength bytes of the fixed buffer. When the id is not found,
	/// it returns false with height 0 and an empty name.
	/// </summary>
	public unsafe bool getStationDataById(ulong stationId, out int stationHeight, out string stationName)
	{
		stationHeight = 0;
		stationName = "";
		this.refreshStationData();
		for (uint num = 0U; num < this.stationCount; num += 1U)
		{
			NativeElevatorStationData nativeElevatorStationData = this.stations[(int)num];
			if (nativeElevatorStationData.entityId == stationId)
			{
				stationHeight = nativeElevatorStationData.stationHeight;
				fixed (byte* ptr = this.stations[(int)num].stationName)
				{
					byte* value = ptr;
					stationName = Encoding.UTF8.GetString(value, (int)nativeElevatorStationData.stationNameLength);
				}
				return true;
			}
		}
		return false;
	}

	public void refreshStationTextpads()
	{
		// One poll is made for all stations; if it fails, no textpad is refreshed.
		if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == 0)
		{
			return;
		}
		foreach (ElevatorStationGO elevatorStationGO in this.dict_stations.Values)
		{
			if (elevatorStationGO != null)
			{
				elevatorStationGO.refreshStationTextpad();
			}
		}
	}

	/// <summary>
	/// Callers treat a result of 0 as failure and then keep the previous queryData.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern IOBool elevatorSegmentEntity_queryPollingData(ulong entityId, ref ElevatorSegmentPollingUpdateData data);

	[DllImport("FoundryNative")]
	public static extern uint elevatorSegmentEntity_getStationCount(ulong entityId);

	/// <summary>
	/// Fills up to stationDataLength entries at the pointer; a result of 0 is logged as an error by
	/// refreshStationData.
	/// </summary>
	[DllImport("FoundryNative")]
	public unsafe static extern IOBool elevatorSegmentEntity_populateStationData(ulong entityId, NativeElevatorStationData* stationData, int stationDataLength);

	public const int NativeElevatorStationData_stationName_BUFFER_LENGTH = 64;

	public const int ELEVATOR_MAX_STATION_COUNT = 24;

	public const int ELEVATOR_ACCELERATION_SPEED_PER_TICK = 5;

	public const int ELEVATOR_SLOTS_PER_BLOCK = 12000;

	public const int STATION_NAME_MAX_LENGTH = 20;

	public ScreenPanelManager _screenPanelManager;

	[NonSerialized]
	public ElevatorSegmentPollingUpdateData queryData;

	[NonSerialized]
	public NativeElevatorStationData[] stations = new NativeElevatorStationData[24];

	[NonSerialized]
	public uint stationCount;

	public GameObject door1LeftGO;

	public GameObject door1RightGO;

	public GameObject cabinObject;

	public BoxCollider box_collider_doorLeft01;

	public BoxCollider box_collider_doorLeft02;

	public BoxCollider box_collider_doorRight01;

	public BoxCollider box_collider_doorRight02;

	public GameObject colliderGO_doorLeft01;

	public GameObject colliderGO_doorLeft02;

	public GameObject colliderGO_doorRight01;

	public GameObject colliderGO_doorRight02;

	/// <summary>
	/// Widens the door colliders through the doorWidth / 1.5 - 1 term in setDoorOpenState; at 1.5
	/// that term is zero.
	/// </summary>
	public float doorWidth;

	public float doorCenterOffsetX;

	public MeshRenderer[] movingPartRenderers = new MeshRenderer[0];

	public AudioSource audioSource_moving;

	public AudioSource audioSource_doorsOpening;

	public AudioSource audioSource_doorsClosing;

	public AudioSource audioSource_bell;

	public InertiaAnchor inertiaAnchor;

	public InteractableObject interactible_emergencyExit_top;

	private Vector3 door1LeftClosedPosition;

	private Vector3 door1RightClosedPosition;

	private AudioSourceFader asf_moving;

	private AudioSourceFader asf_doorsOpening;

	private AudioSourceFader asf_doorsClosing;

	/// <summary>
	/// True only while the last door percentage was strictly between 0 and 1.
	/// </summary>
	private bool doorsOpeningOrClosing;

	private AudioClip audioClip_bell;

	/// <summary>
	/// Set when the bell plays and cleared while the moving sound plays, limiting the bell to one
	/// play per arrival.
	/// </summary>
	private bool bellPlayedOnArrival;

	private ElevatorCloseOffGO closeOffGO_top;

	private ElevatorCloseOffGO closeOffGO_bottom;

	/// <summary>
	/// Starts at -1 so the first linkWithStation call always polls.
	/// </summary>
	private int lastQueriedFrameCount = -1;

	private Dictionary<ulong, ElevatorStationGO> dict_stations = new Dictionary<ulong, ElevatorStationGO>();
}
