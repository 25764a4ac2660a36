/*
 * Drives the client-side look of an elevator station from state polled out of the native entity.
 * The door meshes, the collider boxes and the door sounds all follow that state. init records the
 * closed door positions, applies the door state if native data is already available, gives the
 * moving parts a shared material bounds block, lays out the four door colliders and creates audio
 * faders for whichever clips the template supplies. Each Update re-polls, fades the door sounds,
 * links once to the parent cabin when the building manager can resolve it, and hands the door
 * percentage to setDoorOpenState. refreshStationTextpad needs that cabin link first, because it
 * reads the cabin's polled state.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class ElevatorStationGO : BuildableObjectGO, IHasInteractableObjectManager
{
    /// <summary>
    /// Buffer that the native query fills in both init and Update; doorOpenPercentage, segmentState
    /// and cabinState are read from it after a successful query.
    /// </summary>
    private ElevatorStationPollingUpdateData queryData;

    public Textpad[] textpads;
    public GameObject door1UpperGO;
    public GameObject door1LowerGO;

    public BoxCollider box_collider_doorUpper01;
    public BoxCollider box_collider_doorUpper02;
    public BoxCollider box_collider_doorLower01;
    public BoxCollider box_collider_doorLower02;

    public GameObject colliderGO_doorUpper01;
    public GameObject colliderGO_doorUpper02;
    public GameObject colliderGO_doorLower01;
    public GameObject colliderGO_doorLower02;

    public AudioSource audioSource_doorsOpening;
    public AudioSource audioSource_doorsClosing;

    public ElevatorCabinGO parentCabin;
    /// <summary>
    /// Id used by Update to look up parentCabin. Nothing happens with it until the lookup succeeds,
    /// and the lookup is retried every polled frame until then.
    /// </summary>
    [NonSerialized] public ulong parentCabinId;
    public MeshRenderer[] movingPartRenderers = new MeshRenderer[0];

    /// <summary>
    /// Local positions of the doors when fully closed; setDoorOpenState adds its offsets to these,
    /// so they must be captured before the first call.
    /// </summary>
    private Vector3 door1UpperClosedPosition;
    private Vector3 door1LowerClosedPosition;

    private AudioSourceFader asf_doorsOpening;
    private AudioSourceFader asf_doorsClosing;

    /// <summary>
    /// True only while the last applied percentage was strictly between 0 and 1; Update uses it to
    /// choose whether the door sounds should play.
    /// </summary>
    private bool doorsOpeningOrClosing;

    [DllImport("FoundryNative")]
    public static extern IOBool elevatorStationEntity_queryPollingData(ulong entityId, ref ElevatorStationPollingUpdateData data);

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        // Store initial positions.
        door1UpperClosedPosition = door1UpperGO.transform.localPosition;
        door1LowerClosedPosition = door1LowerGO.transform.localPosition;

        if (renderMode == 10)
        {
            // See if native data is ready.
            if (elevatorStationEntity_queryPollingData(relatedEntityId, ref queryData) != IOBool.iofalse)
            {
                // If native data is not ready, the door state is left for Update to apply; the
                // material bounds, collider layout and audio faders are still set up below.
                setDoorOpenState(queryData.doorOpenPercentage);
            }

            // Set the world bounds for the material of the doors.
            MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
            propertyBlock.SetInt("_Axis", 1);
            // Bounds are inset by 0.05 on x and z but not on y; for example, an aabb with x0 = 10
            // gives a _MinBounds x of 10.05.
            propertyBlock.SetVector("_MinBounds", new Vector4(aabb.x0 + 0.05f, aabb.y0, aabb.z0 + 0.05f, 0f));
            propertyBlock.SetVector("_MaxBounds", new Vector4(aabb.x1 - 0.05f, aabb.y1, aabb.z1 - 0.05f, 0f));
            // All renderers share the one property block, so each gets the same axis and bounds.
            if (movingPartRenderers != null && movingPartRenderers.Length > 0)
            {
                foreach (MeshRenderer mr in movingPartRenderers)
                {
                    mr.SetPropertyBlock(propertyBlock);
                }
            }                         

            // Set collider positions.
            colliderGO_doorUpper01.transform.localPosition = new Vector3(0f, box_collider_doorUpper01.size.y, 0f);
            box_collider_doorUpper01.center = new Vector3(-2.36f, box_collider_doorUpper01.size.y / 2, 0f);
            colliderGO_doorUpper02.transform.localPosition = new Vector3(0f, box_collider_doorUpper02.size.y, 0f);
            box_collider_doorUpper02.center = new Vector3(2.36f, box_collider_doorUpper02.size.y / 2, 0f);

            colliderGO_doorLower01.transform.localPosition = new Vector3(0f, box_collider_doorLower01.size.y, 0f);
            box_collider_doorLower01.center = new Vector3(-2.36f, -box_collider_doorLower01.size.y / 2, 0f);
            colliderGO_doorLower02.transform.localPosition = new Vector3(0f, box_collider_doorLower02.size.y, 0f);
            box_collider_doorLower02.center = new Vector3(2.36f, -box_collider_doorLower02.size.y / 2, 0f);

            // Setup audio sources.
            if (template.elevatorStation_audioClip_doorsOpening != null)
            {
                audioSource_doorsOpening.clip = template.elevatorStation_audioClip_doorsOpening;
                audioSource_doorsOpening.loop = false;
                asf_doorsOpening = new AudioSourceFader(audioSource_doorsOpening, 1f, 1f);
            }

            if (template.elevatorStation_audioClip_doorsClosing != null)
            {
                audioSource_doorsClosing.clip = template.elevatorStation_audioClip_doorsClosing;
                audioSource_doorsClosing.loop = false;
                asf_doorsClosing = new AudioSourceFader(audioSource_doorsClosing, 1f, 1f);
            }
        }
    }

    public virtual void Update()
    {
        // Polling stops once an exit to the main menu has been requested.
        if (renderMode == 10 && GameRoot.ExitToMainMenuCalled == false)
        {
            // See if native data is ready.
            if (elevatorStationEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
            {
                // We'll call this method again at a later point.
                return;
            }

            // Handle audio fading.
            if (asf_doorsOpening != null)
            {
                // The opening sound is driven with true only while segmentState is 1, cabinState
                // is 2 and the doors are mid-travel. doorsOpeningOrClosing still holds the
                // previous frame's value here, because setDoorOpenState runs at the end of Update.
                if (queryData.segmentState == 1 && queryData.cabinState == 2 && doorsOpeningOrClosing)
                {
                    asf_doorsOpening.renderUpdate(true, true);
                }
                else
                {
                    asf_doorsOpening.renderUpdate(false, true);
                }
            }

            if (asf_doorsClosing != null)
            {
                // Same test as above for the closing sound, but keyed on cabinState 0.
                if (queryData.segmentState == 1 && queryData.cabinState == 0 && doorsOpeningOrClosing)
                {
                    asf_doorsClosing.renderUpdate(true, true);
                }
                else
                {
                    asf_doorsClosing.renderUpdate(false, true);
                }
            }

            // See if the parent cabin reference has been obtained.
            if (parentCabin == null && BuildingManager.tryGetElevatorCabin(parentCabinId, out parentCabin))
            {
                // Attempt to link the parent and child.
                parentCabin.linkWithStation(this);
            }

            // Set the percentage.
            setDoorOpenState(queryData.doorOpenPercentage);
        }
    }

    /// <summary>
    /// Starts at float.MaxValue, so the first call applies any other value; after that, an exactly
    /// equal percentage skips all transform writes.
    /// </summary>
    float cachedDoorOpenPercentage = float.MaxValue;
    public void setDoorOpenState(float percentage)
    {
        if (cachedDoorOpenPercentage == percentage) return;
        cachedDoorOpenPercentage = percentage;

        // Calculate intermediary positions.
        door1UpperGO.transform.localPosition = door1UpperClosedPosition + (new Vector3(0f, 1.2f, 0f) * percentage);
        door1LowerGO.transform.localPosition = door1LowerClosedPosition + (new Vector3(0f, -1.55f, 0f) * percentage);

        // Collider y scale is 1 - percentage: 1 when closed, 0.5 halfway, and 0 when fully open,
        // which leaves the door colliders with no height.
        colliderGO_doorUpper01.transform.localScale = new Vector3(colliderGO_doorUpper01.transform.localScale.x, 1f-percentage, colliderGO_doorUpper01.transform.localScale.z);
        colliderGO_doorUpper02.transform.localScale = new Vector3(colliderGO_doorUpper02.transform.localScale.x, 1f - percentage, colliderGO_doorUpper02.transform.localScale.z);
        colliderGO_doorLower01.transform.localScale = new Vector3(colliderGO_doorLower01.transform.localScale.x, 1f - percentage, colliderGO_doorLower01.transform.localScale.z);
        colliderGO_doorLower02.transform.localScale = new Vector3(colliderGO_doorLower02.transform.localScale.x, 1f - percentage, colliderGO_doorLower02.transform.localScale.z);

        // Handle audio tracking.
        if (percentage > 0f && percentage < 1f)
        {
            doorsOpeningOrClosing = true;
        }
        else
        {
            doorsOpeningOrClosing = false;
        }
    }

    public void refreshStationTextpad()
    {
        // Get the destination or current station name.
        if (parentCabin.queryData.segmentState == 1)
        {
            // Get the moving destination and let the user know we're going there.
            string stationName = "N/A";
            int stationIndex;
            string fetchedStationName;
            if (parentCabin.getStationDataById(parentCabin.queryData.stationEntity_cabinTargetId, out stationIndex, out fetchedStationName)) stationName = fetchedStationName;
            setTextpadText(PoMgr._po("ELEVATOR_STATION_GOING_TO_STATION", "Going to {0}", new object[] { stationName }));
        }
        else if (parentCabin.queryData.segmentState == 2)
        {
            // Let the user know it's under construction.
            setTextpadText(PoMgr._po("ELEVATOR_STATION_UNDER_CONSTRUCTION", "Under construction."));
        }
        else
        {
            // Otherwise, the player should now be informed of the station we are currently at.
            string stationName = "N/A";
            int stationIndex;
            string fetchedStationName;
            if (parentCabin.getStationDataById(parentCabin.queryData.cabin_lastStationTargetId, out stationIndex, out fetchedStationName)) stationName = fetchedStationName;
            setTextpadText(PoMgr._po("ELEVATOR_STATION_AT_STATION", "At {0}", new object[] { stationName }));
        }
    }

    /// <summary>
    /// Every textpad gets the same string in white, with 0 as the third argument.
    /// </summary>
    public void setTextpadText(string text)
    {
        foreach (Textpad textpad in textpads)
        {
            textpad.setText(text, Color.white, 0f);
        }
    }


    public InteractableObjectManager _interactableObjectManager;
    public InteractableObjectManager InteractableObjectManager
    {
        get
        {
            return _interactableObjectManager;
        }
    }
}
