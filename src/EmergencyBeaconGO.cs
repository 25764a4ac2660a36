/*
 * Updates an emergency beacon's client object when its drop pod lands, and asks for a narrative
 * trigger once per object. nativePollingUpdate polls the native entity and, on success, runs
 * machineUpdates. That method reacts only when the landed flag changes: it enables the landed
 * collider, deepens colliders and bounds if a crater exists, hides the beacon and raises a flag.
 * Update then sends one lockstep unlock event if the trigger is not already set.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class EmergencyBeaconGO : BuildableObjectGO, IHasNativePollingUpdate, IHasInteractableObjectManager
{
    [DllImport("FoundryNative")]
    public static extern IOBool emergencyBeaconEntity_queryPollingData(ulong entityId, ref EmergencyBeaconPollingUpdateData data);

    private EmergencyBeaconPollingUpdateData queryData;    


    public InteractableObjectManager _interactableObjectManager;

    public GameObject go_extraColliderLanded;
    public BoxCollider boxCollider_ttc;
    public GameObject beaconObject;

    public override void init(int render_mode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        // Hidden before base initialisation; machineUpdates enables it again once a landing is
        // polled.
        go_extraColliderLanded.SetActive(false);
        base.init(render_mode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);        
    }

    public void nativePollingUpdate()
    {
        // See if native data is ready.
        if (emergencyBeaconEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
        {
            // We'll call this method again at a later point.
            return;
        }

        machineUpdates();
    }

    /// <summary>
    /// 255 never matches a polled value cast to byte, so the first successful poll is always
    /// processed.
    /// </summary>
    private byte _cache_dropPodHasLanded = 255;
    private bool sendNarrativeLockstepEvent = false;
    private bool hasSentTriggerEvent = false;
    private void machineUpdates()
    {
        if (_cache_dropPodHasLanded != (byte)queryData.dropPodHasLanded)
        {
            if (queryData.dropPodHasLanded == IOBool.iotrue)
            {
                go_extraColliderLanded.SetActive(true);
                if (queryData.hasCreatedCrater == IOBool.iotrue)
                {
                    go_extraColliderLanded.transform.localPosition = new Vector3(go_extraColliderLanded.transform.localPosition.x, go_extraColliderLanded.transform.localPosition.y - 2f, go_extraColliderLanded.transform.localPosition.z);
                    // y0 drops by 2 and wy grows by 2, so the top of the bounds stays where it
                    // was.
                    aabb.y0 -= 2;
                    aabb.wy += 2;
                    // Height +2 with the centre moved down 1 keeps the top face fixed and extends
                    // the bottom 2 lower; a box of height 4 centred at 2 becomes height 6 centred
                    // at 1.
                    boxCollider_ttc.size = new Vector3(boxCollider_ttc.size.x, boxCollider_ttc.size.y + 2f, boxCollider_ttc.size.z);
                    boxCollider_ttc.center = new Vector3(boxCollider_ttc.center.x, boxCollider_ttc.center.y - 1f, boxCollider_ttc.center.z);
                }
                beaconObject.gameObject.SetActive(false);
                sendNarrativeLockstepEvent = true;
            }
            _cache_dropPodHasLanded = (byte)queryData.dropPodHasLanded;
        }
    }

    void Update()
    {
        // hasSentTriggerEvent limits this to one event per object, even though the narrative check
        // may stay false until the event is processed.
        if (sendNarrativeLockstepEvent == true && hasSentTriggerEvent == false && NarrativeSystem.checkNarrativeTrigger(NarrativeSystem.TRIGGER_BEACON_LANDING) == false)
        {
            GameRoot.addLockstepEvent(new NarrativeSystemUnlockTriggerEvent(GameRoot.getClientCharacter().usernameHash, NarrativeSystem.TRIGGER_BEACON_LANDING, true));
            hasSentTriggerEvent = true;
        }
    }

    public InteractableObjectManager InteractableObjectManager
    {
        get
        {
            return _interactableObjectManager;
        }
    }
}
