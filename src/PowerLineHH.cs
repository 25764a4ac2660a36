/*
 * Drives a handheld tool, for the local client's own character only, that links objects supporting
 * high-voltage cables and places new poles along the way. Each frame it raycasts from the
 * character. If the hit object accepts cable connections, the frame either offers it as the origin
 * or checks a cable from the stored origin to it, using native calls for capacity, distance and
 * path. A Shift+Action press on a valid target queues a lockstep connect or disconnect event.
 * Otherwise it shows a ghost pole, validates it and builds it; the built pole's id, read back from
 * clientData.lastBuiltPoleId, becomes the next origin. selectionState, clickedPole1EntityId and
 * waitForEntityToBeBuilt carry the selection between frames, reset() clears them, and cached
 * connector highlights are re-queried about every half second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

public class PowerLineHH : HandheldGameObject
{
    /// <summary>
    /// Reach in world units for both raycasts below, the connection-target raycast and the
    /// snap-mode construction raycast.
    /// </summary>
    const float POWER_LINE_INTERACT_MAX_RANGE = 20;
    RaycastHit[] raycastHits = new RaycastHit[32];
    /// <summary>
    /// Stays NO_POLE_SELECTED until the transition at the top of _updateBehavoir sees an origin id;
    /// reset() is the only place that sets it back.
    /// </summary>
    eSelectionState selectionState = eSelectionState.NO_POLE_SELECTED;
    /// <summary>
    /// Entity id of the origin object; 0 means no origin. The transition at the start of each
    /// update only reads this id, so a Shift+Action press takes effect as a state change on the
    /// following frame.
    /// </summary>
    public ulong clickedPole1EntityId = 0;
    /// <summary>
    /// Entity id of the connectable object under the crosshair, or 0. The origin highlight check
    /// near the top of the update reads it before this frame's raycast rewrites it, so it holds the
    /// previous frame's target there.
    /// </summary>
    ulong currentRaycastTargetEntityId;
    /// <summary>
    /// Set after a build request. While it is true, the state only changes once
    /// clientData.lastBuiltPoleId turns non-zero, and that id then becomes the origin.
    /// </summary>
    bool waitForEntityToBeBuilt;
    Matrix4x4 clickedPole1Matrix;
    Matrix4x4 placedholderPoleMatrix;
    Vector3 clickedPole1HighlighterCenter = Vector3.zero;
    Vector3 clickedPole1HighlighterSize = Vector3.zero;
    /// <summary>
    /// Bob speed factor; each frame it moves to m*0.97+0.06, whose fixed point is 2 (2*0.97+0.06 =
    /// 2), so any other value drifts back to 2.
    /// </summary>
    float bobMultiplier = 2f;
    float bobTimer;
    /// <summary>
    /// Starts above the 0.5 s refresh threshold so the first update runs the connector query at
    /// once; reset() sets it back to 10 for the same reason.
    /// </summary>
    float timer_powerConnectorHighlighting = 10;
    /// <summary>
    /// Two-step selection: no origin yet, or an origin stored in clickedPole1EntityId.
    /// </summary>
    private enum eSelectionState
    {
        NO_POLE_SELECTED,
        FIRST_POLE_SELECTED
    }

    /// <summary>
    /// _updateBehavoir returns early under the same two conditions, so these buffers exist whenever
    /// it gets past its guards.
    /// </summary>
    public void Start()
    {
        if (relatedCharacter.sessionOnly_isClientCharacter == false || isClientCharacterEquip == false)
        {
            return;
        }

        // 512 block cells for the native spline validator; its Length is passed as the capacity on
        // every call.
        v3iArrayOut = new v3i[512];
        // The connector-highlight caches hold 1023 entries each; the refresh loop stops filling a
        // list once its count reaches this length.
        array_connectorMatrices_everythingButFullPoles = new Matrix4x4[1023];
        array_connectorMatrices_fullPoles = new Matrix4x4[1023];
        array_connector_buildable_go_fullPoles = new BuildableObjectGO[1023];
        array_connector_buildable_go_everythingButFullPoles = new BuildableObjectGO[1023];
        _list_mapRefresh_result = new();
        // Empty GameObject placed each frame at the ghost pole's base and rotated with it;
        // PlacementHelperGrid is instantiated against it.
        placementHelperGO = new GameObject("PowerLineHHPlaceholderHelper");
    }

    /// <summary>
    /// The render-point buffer uses Allocator.Persistent and must be disposed by hand. IsCreated
    /// guards against a buffer never created, because DrawPowerLinePreview creates it on first use,
    /// and against one already disposed by unequip().
    /// </summary>
    public void OnDestroy()
    {
        if (powerlineRenderPointQueryArray.IsCreated)
        {
            powerlineRenderPointQueryArray.Dispose();
        }
        if (helperGrid != null)
        {
            Destroy(helperGrid.gameObject);
        }
    }

    /// <summary>
    /// Validates the block path of a cable between two anchors. Callers treat iotrue as a clear
    /// path; on iofalse they walk v3iArrayOut from 0 up to firstInvalidBlockIdx and highlight the
    /// block at that index. An entity id of 0 is passed when the second end is only a planned
    /// position.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative")] public static extern IOBool buildingManager_powerlineHandheld_generateSplineAndValidate(v3i e1, v3i e2, ulong entityId01, ulong entityId02, ref int firstInvalidBlockIdx, v3i[] v3iArrayOut, int v3iArrayOutSize, ref int v3iAmountWritten);
    /// <summary>
    /// Fills the raw buffer with render points for a cable between two anchors and reports how many
    /// it wrote; DrawPowerLinePreview clamps that count to the buffer length.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative")] public static unsafe extern IOBool buildingManager_powerlineHandheld_generateSplinePreview(v3 e1, v3 e2, void* renderPointOutArray, int renderPointOutArraySize, ref int renderPointsWritten);
    /// <summary>
    /// Callers take connectedPowerlineCount minus internalPowerlineCounter as the used connections.
    /// They compare it with poleGrid_maxConnections minus poleGrid_reservedConnections.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative")] public static extern IOBool buildingManager_powerlineHandheld_getPgmConnectionData(ulong entityId, ref int connectedPowerlineCount, ref int internalPowerlineCounter);
    /// <summary>
    /// iotrue when the two entities already share a cable. The connect path refuses on iotrue and
    /// the disconnect path refuses on iofalse.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative")] public static extern IOBool buildingManager_powerlineHandheld_checkIfAlreadyConnected(ulong entityId01, ulong entityId02);
    [System.Runtime.InteropServices.DllImport("FoundryNative")] public static extern IOBool buildingManager_powerlineDemolish_getLineAnchors(ulong powerlineEntityId, ref v3i e1_lineAnchor, ref v3i e2_lineAnchor);
    /// <summary>
    /// iofalse means the pair is out of range; the outputs give the smaller of the two ranges, the
    /// squared distance for the message, and the anchor cells used for the spline and preview.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative")] public static extern IOBool buildingManager_powerlineHandheld_checkDistance(ulong entityId01, ulong entityId02, ref long smallerConnectionRange, ref long distanceSquared, ref v3i e1_lineAnchor, ref v3i e2_lineAnchor);

    /// <summary>
    /// Runs once per frame. Checks run in this order: cancel, state transition, origin lookup,
    /// raycast, then either the connect/disconnect branch or the ghost-placement branch. After that
    /// come the hint text, the info text, and the throttled connector-highlight refresh and render.
    /// </summary>
    public override void _updateBehavoir()
    {
        if (relatedCharacter.sessionOnly_isClientCharacter == false)
        {
            return;
        }

        if (isClientCharacterEquip == false)
        {
            return;
        }

        // The preview is hidden at the start of every frame; it only reappears when a branch below
        // calls DrawPowerLinePreview and the native spline preview succeeds.
        if (powerLinePreview)
        {
            powerLinePreview.gameObject.SetActive(false);
        }
        Character.ClientData clientData = relatedCharacter.clientData;

        if (isClientCharacterEquip)
        {
            Vector3 lp = transform.localPosition;

            // Settles at 2 (see the field), so bobTimer advances at about 2x real time.
            bobMultiplier = (bobMultiplier * 0.97f) + 0.06f;
            bobTimer += Time.deltaTime * bobMultiplier;
            // Perlin noise of roughly 0..1 is mapped to about -1..1 and scaled, giving a vertical
            // sway of about ±0.0075 around defaultPosition.y.
            lp.y = defaultPosition.y + (((Mathf.PerlinNoise(0, bobTimer) * 2) - 1) * 0.0075f);

            transform.localPosition = lp;
        }

        // 0 selects the connection checks, texts and filters below; other values select the
        // disconnection ones.
        int powerLineInteractionType = 0;

        // Cancels on release of Alternate Action with keyboard modifier 0, or whenever a
        // demolition mode is active. The early return skips all drawing and info text for this
        // frame.
        if (((GlobalStateManager.checkForKeyboardModifier(0)) && (GlobalStateManager.getRewiredPlayer0().GetButtonUp("Alternate Action"))) || clientData.isAnyDemolitionModeActive())
        {
            reset();
            return;
        }

        string infoText = "";

        // Moves to FIRST_POLE_SELECTED either from a freshly built pole or from an id set by a
        // Shift+Action press. Each move blocks the radial menu; reset() unblocks it only when
        // leaving a selected state, which keeps the two calls paired.
        if (selectionState == eSelectionState.NO_POLE_SELECTED)
        {
            // lastBuiltPoleId is consumed by zeroing it, so one built pole becomes the origin
            // exactly once.
            if (waitForEntityToBeBuilt == true)
            {
                if (clientData.lastBuiltPoleId != 0)
                {
                    clickedPole1EntityId = clientData.lastBuiltPoleId;
                    clientData.lastBuiltPoleId = 0;
                    waitForEntityToBeBuilt = false;
                    selectionState = eSelectionState.FIRST_POLE_SELECTED;
                    GameRoot.blockRadialMenu();
                }
            }
            else
            if (clickedPole1EntityId != 0)
            {
                selectionState = eSelectionState.FIRST_POLE_SELECTED;
                GameRoot.blockRadialMenu();
            }
        }

        // The origin's GameObject is looked up again every frame. If it is no longer streamed in,
        // or was removed, the lookup gives null and the whole selection resets.
        BuildableObjectGO poleGO1 = null;
        if (selectionState == eSelectionState.FIRST_POLE_SELECTED)
        {
            poleGO1 = StreamingSystem.getBuildableObjectGOByEntityId(clickedPole1EntityId);
            if (poleGO1 == null)
            {
                reset();
                return;
            }

            // Skips the origin box when the origin is also last frame's raycast target; the target
            // branch draws its own box for it.
            if(clickedPole1EntityId != currentRaycastTargetEntityId)
            {
                // Scales the box by 1.025 around the bounds center, so the box sits 2.5 % larger
                // than the object's bounds.
                clickedPole1Matrix = Matrix4x4.TRS(poleGO1.aabb.getCenter(), Quaternion.identity, new Vector3(poleGO1.aabb.wx, poleGO1.aabb.wy, poleGO1.aabb.wz) * 1.025f);
                clickedPole1HighlighterCenter = poleGO1.aabb.getCenter();
                clickedPole1HighlighterSize = new Vector3(poleGO1.aabb.wx, poleGO1.aabb.wy, poleGO1.aabb.wz);
                GameRoot.pushPerFrameHighlighterBox(clickedPole1HighlighterCenter, clickedPole1HighlighterSize, 1, HighlighterBoxSystem.EdgeWeight.Narrow);
            }
            
            infoText += PoMgr._po("PWL_ORIGIN_OBJECT", "Object of origin: <color=#ff8000>{0}</color>", poleGO1.template.parentItemTemplate.name) + "\n";
        }

        bool validConnectTargetFound = false;

        // asz is negative when nothing was hit within range. Hits on placeholders tagged
        // BUILDING_PLACEHOLDER_DISSOLVE are ignored.
        int asz = relatedCharacter.renderCharacter.getDefaultRaycastTarget(POWER_LINE_INTERACT_MAX_RANGE, out RaycastHit packedHit, 0, 0);

        BuildableObjectGO raycastConnectionTargetBuildableObjectGO = null;
        if (asz >= 0 && packedHit.transform.gameObject.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE") == false)
        {
            // Maps the hit collider to its BuildableObjectGO by layer. Buildable layers search
            // upward from the hit, terrain-tile colliders start from the parent transform, and
            // elevator close-off pieces resolve to their station.
            if (packedHit.transform.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectPartialSize || packedHit.transform.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectFullSize)
            {
                raycastConnectionTargetBuildableObjectGO = packedHit.transform.gameObject.GetComponentInParent<BuildableObjectGO>();
            }
            else if (packedHit.transform.gameObject.layer == GlobalStaticCache.s_Layer_TerrainTileCollider)
            {
                raycastConnectionTargetBuildableObjectGO = packedHit.transform.parent.gameObject.GetComponentInParent<BuildableObjectGO>();
            }
            else if (packedHit.transform.gameObject.layer == GlobalStaticCache.s_Layer_Default && packedHit.transform.gameObject.CompareTag("ELEVATOR_CLOSE_OFF"))
            {
                var closeOff = packedHit.transform.gameObject.GetComponentInParent<ElevatorCloseOffGO>();
                if (closeOff != null)
                    raycastConnectionTargetBuildableObjectGO = closeOff.getRelatedStation();
            }

            if (raycastConnectionTargetBuildableObjectGO != null)
            {
                // A walkway segment with an intraWalkwayParent is replaced by that parent, so the
                // highlight and checks apply to the parent.
                if(raycastConnectionTargetBuildableObjectGO is WalkwayGO && ((WalkwayGO)raycastConnectionTargetBuildableObjectGO).intraWalkwayParent != null)
                {
                    raycastConnectionTargetBuildableObjectGO = ((WalkwayGO)raycastConnectionTargetBuildableObjectGO).intraWalkwayParent;
                }
                // Building parts and objects without an entity id (0) are never targets. Super
                // buildings also count only after superBuildingEntity_isConstructionFinished
                // returns non-zero.
                if(raycastConnectionTargetBuildableObjectGO is BuildingPartGO || raycastConnectionTargetBuildableObjectGO.relatedEntityId == 0)
                {
                    raycastConnectionTargetBuildableObjectGO = null;
                }
                if(raycastConnectionTargetBuildableObjectGO != null && raycastConnectionTargetBuildableObjectGO.template.isSuperBuilding && SuperBuildingConstructionSiteGO.superBuildingEntity_isConstructionFinished(raycastConnectionTargetBuildableObjectGO.relatedEntityId) == 0)
                {
                    raycastConnectionTargetBuildableObjectGO = null;
                }
            }
        }


        // Everything below in this branch treats the hit as a cable target; any other hit falls
        // through to ghost placement.
        if (raycastConnectionTargetBuildableObjectGO != null && raycastConnectionTargetBuildableObjectGO.template.hasPoleGridConnection == true)
        {

            // The placement grid belongs to the ghost branch, so it is destroyed while a cable
            // target is aimed at and rebuilt when placement resumes.
            if (helperGrid != null)
            {
                Destroy(helperGrid.gameObject);
            }


            int connectedPowerlineCount = 0;
            int internalPowerlineCounter = 0;
            // These counts belong to the raycast target and are reused further down for the
            // destination capacity check. A failed native lookup resets the whole selection.
            IOBool getPgmConnectionDataResult = buildingManager_powerlineHandheld_getPgmConnectionData(raycastConnectionTargetBuildableObjectGO.relatedEntityId, ref connectedPowerlineCount, ref internalPowerlineCounter);
            if (getPgmConnectionDataResult == IOBool.iofalse)
            {
                reset();
                return;
            }

            // Suppresses the generic targeting hints at the end of the update.
            validConnectTargetFound = true;
            currentRaycastTargetEntityId = raycastConnectionTargetBuildableObjectGO.relatedEntityId;

            // Origin candidate. The bounds are cached in the clickedPole1 fields, and the box is
            // drawn green or refused depending on capacity.
            if (selectionState == eSelectionState.NO_POLE_SELECTED)
            {
                clickedPole1Matrix = Matrix4x4.TRS(raycastConnectionTargetBuildableObjectGO.aabb.getCenter(), Quaternion.identity, new Vector3(raycastConnectionTargetBuildableObjectGO.aabb.wx, raycastConnectionTargetBuildableObjectGO.aabb.wy, raycastConnectionTargetBuildableObjectGO.aabb.wz) * 1.025f);
                clickedPole1HighlighterCenter = raycastConnectionTargetBuildableObjectGO.aabb.getCenter();
                clickedPole1HighlighterSize = new Vector3(raycastConnectionTargetBuildableObjectGO.aabb.wx, raycastConnectionTargetBuildableObjectGO.aabb.wy, raycastConnectionTargetBuildableObjectGO.aabb.wz);

                bool connectionAllowed = true;
                if(powerLineInteractionType == 0)
                {
                    // Capacity example: max 6, reserved 1, 7 connected of which 2 are internal
                    // gives 5 >= 5, so the object counts as full.
                    if(connectionAllowed && ((connectedPowerlineCount - internalPowerlineCounter) >= (raycastConnectionTargetBuildableObjectGO.template.poleGrid_maxConnections - raycastConnectionTargetBuildableObjectGO.template.poleGrid_reservedConnections)))
                    {
                        infoText += PoMgr._po("PWL_ORIGIN_MAXIMUM_CONNECTIONS", "<color=#ff3300>Origin object \"{0}\" has reached it's maximum amount of connections ({1}).</color>", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, raycastConnectionTargetBuildableObjectGO.template.poleGrid_maxConnections - raycastConnectionTargetBuildableObjectGO.template.poleGrid_reservedConnections) + "\n";
                        connectionAllowed = false;
                    }
                }
                else
                {
                    if(connectionAllowed && ((connectedPowerlineCount - internalPowerlineCounter) == 0))
                    {
                        infoText += PoMgr._po("PWL_NO_HVG_CONNECTIONS", "<color=#ff3300>\"{0}\" has no high-voltage-cable connections.</color>", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name) + "\n";
                        connectionAllowed = false;
                    }
                }

                // The third highlighter argument is 1 for an acceptable object and 0 for a refused
                // one, here and below.
                if (connectionAllowed == true)
                {
                    GameRoot.pushPerFrameHighlighterBox(clickedPole1HighlighterCenter, clickedPole1HighlighterSize, 1, HighlighterBoxSystem.EdgeWeight.Narrow);

                    if(powerLineInteractionType == 0)
                    {
                        infoText += PoMgr._po("PWL_ORIGIN_HVG_CONNECTION", "{1} to select <color=#ff8000>\"{0}\"</color> as origin object for a high-voltage-connection.", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, GameRoot.getHotkeyStringFromAction("Action")) + "\n";
                    }
                    else
                    {
                        infoText += PoMgr._po("PWL_ORIGIN_REMOVE_HVG_CONNECTION", "{1} to select <color=#ff8000>\"{0}\"</color> as first object for the removal of a high-voltage-connection.", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, GameRoot.getHotkeyStringFromAction("Action")) + "\n";
                    }

                    // Only stores the id; the switch to FIRST_POLE_SELECTED happens at the top of
                    // the next update.
                    if((GlobalStateManager.checkForKeyboardModifier(GlobalStateManager.KeyboardModifier.SHIFT)) && (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action")))
                    {
                        clickedPole1EntityId = raycastConnectionTargetBuildableObjectGO.relatedEntityId;
                    }
                }
                else
                {
                    GameRoot.pushPerFrameHighlighterBox(clickedPole1HighlighterCenter, clickedPole1HighlighterSize, 0, HighlighterBoxSystem.EdgeWeight.Narrow);
                }
            }

            else if (selectionState == eSelectionState.FIRST_POLE_SELECTED && raycastConnectionTargetBuildableObjectGO.template.hasPoleGridConnection == true)
            {
                // Destination candidate. Each check below is guarded by connectionAllowed, so only
                // the first failing reason is added to the info text.
                Matrix4x4 pole2Matrix = Matrix4x4.TRS(raycastConnectionTargetBuildableObjectGO.aabb.getCenter(), Quaternion.identity, new Vector3(raycastConnectionTargetBuildableObjectGO.aabb.wx, raycastConnectionTargetBuildableObjectGO.aabb.wy, raycastConnectionTargetBuildableObjectGO.aabb.wz));
                Vector3 pole2HighlighterCenter = raycastConnectionTargetBuildableObjectGO.aabb.getCenter();
                Vector3 pole2HighlighterSize = new Vector3(raycastConnectionTargetBuildableObjectGO.aabb.wx, raycastConnectionTargetBuildableObjectGO.aabb.wy, raycastConnectionTargetBuildableObjectGO.aabb.wz);

                bool connectionAllowed = true;

                // Connect checks in order: same object, grid-type compatibility in both
                // directions, existing link, destination capacity, distance, then the native block
                // path.
                if(powerLineInteractionType == 0)
                {
                    if (connectionAllowed && (raycastConnectionTargetBuildableObjectGO.relatedEntityId == poleGO1.relatedEntityId))
                    {
                        infoText += PoMgr._po("PWL_CONNECT_ORIGIN_IS_DESTINATION", "<color=#ff3300>Origin and destination object cannot be the same.</color>") + "\n";
                        connectionAllowed = false;
                    }
                    // Each template's poleGridConnectionMatrix must include the other's
                    // poleGridType; one-way compatibility is refused.
                    if (connectionAllowed && (((poleGO1.template.poleGridConnectionMatrix.HasFlagNonAlloc(raycastConnectionTargetBuildableObjectGO.template.poleGridType)) == false) ||
                        ((raycastConnectionTargetBuildableObjectGO.template.poleGridConnectionMatrix.HasFlagNonAlloc(poleGO1.template.poleGridType)) == false)))
                    {
                        infoText += PoMgr._po("PWL_CANNOT_CONNECT_DIRECTLY", "<color=#ff3300>This origin and destination object are not allowed to be connected directly.</color>") + "\n";
                        connectionAllowed = false;
                    }
                    // An existing cable between the pair blocks a duplicate connection.
                    if(connectionAllowed && buildingManager_powerlineHandheld_checkIfAlreadyConnected(poleGO1.relatedEntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId) == IOBool.iotrue)
                    {
                        infoText += PoMgr._po("PWL_ALREADY_CONNECTED", "<color=#ff3300>\"{0}\" is already connected to \"{1}\".</color>", poleGO1.template.parentItemTemplate.name, raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name) + "\n";
                        connectionAllowed = false;
                    }
                    // Uses the destination's counts fetched when the target was recognised, not
                    // the origin's.
                    if(connectionAllowed && ((connectedPowerlineCount - internalPowerlineCounter) >= (raycastConnectionTargetBuildableObjectGO.template.poleGrid_maxConnections - raycastConnectionTargetBuildableObjectGO.template.poleGrid_reservedConnections)))
                    {
                        infoText += PoMgr._po("PWL_DESTINATION_MAXIMUM_CONNECTIONS", "<color=#ff3300>Destination object \"{0}\" has reached it's maximum amount of connections ({1}).</color>", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, raycastConnectionTargetBuildableObjectGO.template.poleGrid_maxConnections - raycastConnectionTargetBuildableObjectGO.template.poleGrid_reservedConnections) + "\n";
                        connectionAllowed = false;
                    }
                    if(connectionAllowed)
                    {
                        long smallerConnectionRange = 0;
                        long length2Squared = 0;
                        v3i e1_lineAnchor = default;
                        v3i e2_lineAnchor = default;
                        // The line anchors returned here are the cable end cells used for both
                        // validation and preview.
                        IOBool bb = buildingManager_powerlineHandheld_checkDistance(poleGO1.relatedEntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId, ref smallerConnectionRange, ref length2Squared, ref e1_lineAnchor, ref e2_lineAnchor);
                        if (bb == IOBool.iofalse)
                        {
                            // Shows the real distance as the square root of the squared value,
                            // rounded to 2 places; for example 2500 gives 50m.
                            infoText += PoMgr._po("PWL_DESTINATION_TOO_FAR", "<color=#ff3300>Destination object \"{0}\" is too far away ({1}m), max. range is {2}m.\n(Object with the shorter cable range has priority.)</color>", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, Math.Round((double)Mathf.Sqrt((float)length2Squared), 2), smallerConnectionRange) + "\n";
                            connectionAllowed = false;
                        }

                        if (connectionAllowed)
                        {
                            int firstInvalidPowerLineBlockIdx = 0;
                            int v3iWritten = 0;
                            // The anchors from checkDistance and both entity ids are passed, so
                            // the validator knows which two objects the cable joins.
                            IOBool isValidSpline = buildingManager_powerlineHandheld_generateSplineAndValidate(e1_lineAnchor, e2_lineAnchor, poleGO1.relatedEntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId, ref firstInvalidPowerLineBlockIdx, v3iArrayOut, v3iArrayOut.Length, ref v3iWritten);
                            if (isValidSpline == IOBool.iotrue)
                            {
                                DrawPowerLinePreview(ref powerLinePreview, ref powerlineRenderPointQueryArray, new v3((Vector3)e1_lineAnchor), new v3((Vector3)e2_lineAnchor), true);
                            }
                            else
                            {
                                infoText += "<color=#ff3300>" + PoMgr._po("PWL_CABLE_PATH_BLOCKED", "Cable path between \"{0}\" and \"{1}\" is blocked.", poleGO1.template.parentItemTemplate.name, raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name) + "\n";
                                connectionAllowed = false;

                                // Runs from 0 to firstInvalidPowerLineBlockIdx, but the inner
                                // condition only holds on the last pass. For example index 3 boxes
                                // just v3iArrayOut[3], with 0.5 added on each axis to centre the
                                // box on the cell.
                                for (int i = 0; i <= firstInvalidPowerLineBlockIdx; i++)
                                {
                                    Matrix4x4 blockMatrix = Matrix4x4.TRS((Vector3)v3iArrayOut[i] + new Vector3(0.5f, 0, 0.5f), Quaternion.identity, new Vector3(1, 1, 1));
                                    if (i >= firstInvalidPowerLineBlockIdx)
                                    {
                                        GameRoot.pushPerFrameHighlighterBox((Vector3)v3iArrayOut[i] + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one, 0, HighlighterBoxSystem.EdgeWeight.Narrow);
                                    }
                                }

                                // The blocked path is still previewed, with the not-buildable
                                // tint.
                                DrawPowerLinePreview(ref powerLinePreview, ref powerlineRenderPointQueryArray, new v3((Vector3)e1_lineAnchor), new v3((Vector3)e2_lineAnchor), false);
                            }
                        }
                    }
                }
                else
                {
                    // Disconnect checks: the two ends must differ and must already be linked.
                    if (connectionAllowed && (raycastConnectionTargetBuildableObjectGO.relatedEntityId == poleGO1.relatedEntityId))
                    {
                        infoText += PoMgr._po("PWL_DISCONNECT_ORIGIN_IS_DESTINATION", "<color=#ff3300>First and second object cannot be the same.</color>") + "\n";
                        connectionAllowed = false;
                    }
                    if(connectionAllowed && (buildingManager_powerlineHandheld_checkIfAlreadyConnected(poleGO1.relatedEntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId) == IOBool.iofalse))
                    {
                        infoText += PoMgr._po("PWL_NOT_CONNECTED", "<color=#ff3300>\"{0}\" is not connected to \"{1}\".</color>", poleGO1.template.parentItemTemplate.name, raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name) + "\n";
                        connectionAllowed = false;
                    }
                    if (connectionAllowed)
                    {
                        long smallerConnectionRange = 0;
                        long length2Squared = 0;
                        v3i e1_lineAnchor = default;
                        v3i e2_lineAnchor = default;
                        // The result is not checked here; only the anchors are used, to place the
                        // preview.
                        IOBool bb = buildingManager_powerlineHandheld_checkDistance(poleGO1.relatedEntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId, ref smallerConnectionRange, ref length2Squared, ref e1_lineAnchor, ref e2_lineAnchor);

                        // Passes shouldTintClear, so the line uses the clear placeholder material
                        // instead of green or red.
                        DrawPowerLinePreview(ref powerLinePreview, ref powerlineRenderPointQueryArray, new v3((Vector3)e1_lineAnchor), new v3((Vector3)e2_lineAnchor), true, true);
                    }
                }
                // The destination box and action hint appear only if every check passed.
                if (connectionAllowed)
                {
                    GameRoot.pushPerFrameHighlighterBox(pole2HighlighterCenter, pole2HighlighterSize, 1, HighlighterBoxSystem.EdgeWeight.Narrow);

                    if (powerLineInteractionType == 0)
                    {
                        infoText += PoMgr._po("PWL_DESTINATION_HVG_CONNECTION", "{1} to select <color=#ff8000>\"{0}\"</color> as destination object for your high-voltage-connection.", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, GameRoot.getHotkeyStringFromAction("Action")) + "\n";
                    }
                    else
                    {
                        infoText += PoMgr._po("PWL_DESTINATION_REMOVE_HVG_CONNECTION", "{1} to remove the high-voltage-connection to <color=#ff8000>\"{0}\"</color>.", raycastConnectionTargetBuildableObjectGO.template.parentItemTemplate.name, GameRoot.getHotkeyStringFromAction("Action")) + "\n";
                    }

                    // Refuses a commit when the target is the origin itself. Connect queues a
                    // PoleConnectionEvent and then makes the destination the new origin, so cables
                    // can be chained pole by pole.
                    if ((GlobalStateManager.checkForKeyboardModifier(GlobalStateManager.KeyboardModifier.SHIFT)) && (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action")) && clickedPole1EntityId != raycastConnectionTargetBuildableObjectGO.relatedEntityId)
                    {
                        if(powerLineInteractionType == 0)
                        {
                            GameRoot.addLockstepEvent(new PoleConnectionEvent(relatedCharacter.usernameHash, clientData.getEquippedItemTemplate().id, clickedPole1EntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId));
                            clickedPole1EntityId = raycastConnectionTargetBuildableObjectGO.relatedEntityId;
                            // Adds one for the connection just requested. For example max 4,
                            // reserved 0 and 3 already connected gives 3+1 >= 4, so the selection
                            // resets rather than chaining from a pole that would be full.
                            if ((buildingManager_powerlineHandheld_getPgmConnectionData(raycastConnectionTargetBuildableObjectGO.relatedEntityId, ref connectedPowerlineCount, ref internalPowerlineCounter) == IOBool.iotrue) && ((connectedPowerlineCount + 1 - internalPowerlineCounter) >= (raycastConnectionTargetBuildableObjectGO.template.poleGrid_maxConnections - raycastConnectionTargetBuildableObjectGO.template.poleGrid_reservedConnections)))
                            {
                                reset();        // should the powerline pole not be able to connect anymore, reset the selection so we don't just hover the second pole
                            }
                        }
                        else
                        {
                            // A disconnection always ends the selection.
                            GameRoot.addLockstepEvent(new PoleDisconnectionEvent(GameRoot.getClientCharacter().usernameHash, ItemTemplateManager.IT_POWERLINE, clickedPole1EntityId, raycastConnectionTargetBuildableObjectGO.relatedEntityId));
                            reset();
                        }
                    }
                }
                else
                {
                    GameRoot.pushPerFrameHighlighterBox(pole2HighlighterCenter, pole2HighlighterSize, 0, HighlighterBoxSystem.EdgeWeight.Narrow);
                }
            }
        }
        else
        {
            // Ghost-placement branch: nothing connectable is aimed at.
            currentRaycastTargetEntityId = 0;
            ItemTemplate itemTemplate = null;

            // With no origin the handheld's default pole item is placed. With an origin that is
            // itself a PowerPole the same item is placed, and for any other origin type the
            // default is used.
            if (selectionState == eSelectionState.NO_POLE_SELECTED)
            {
                itemTemplate = relatedItemTemplate.handheld_defaultPowerPoleItemTemplate;
            }
            else
            {
                if (poleGO1.template.type == BuildableObjectTemplate.BuildableObjectType.PowerPole)
                {
                    itemTemplate = poleGO1.template.parentItemTemplate;
                }
                else
                {
                    itemTemplate = relatedItemTemplate.handheld_defaultPowerPoleItemTemplate;
                }
            }

            // For items with MultipleBuildings toggle modes, the character's current mode index
            // picks which buildable template is placed.
            relatedCharacter.getItemMode(itemTemplate.id, out int plottingPowerPoleIndex);
            BuildableObjectTemplate boTemplateProper = itemTemplate.buildableObjectTemplate;

            if (itemTemplate.toggleableModeType == ItemTemplate.ItemTemplateToggleableModeTypes.MultipleBuildings)
            {
                boTemplateProper = itemTemplate.toggleableModes[plottingPowerPoleIndex].buildableObjectTemplate;
            }
            // Both preview materials are copied once, from the material of whichever template is
            // current on first use, and tinted buildable and not buildable.
            if (powerPolePreviewBuildable == null)
            {
                Material mat = boTemplateProper.material_powerPolePreview;
                powerPolePreviewBuildable = Instantiate(mat);
                powerPolePreviewBuildable.SetColor(GlobalStaticCache.s_ShaderProperty_Color, ResourceDB.resourceLinker.placementTintBuildable);
                powerPolePreviewNotBuildable = Instantiate(mat);
                powerPolePreviewNotBuildable.SetColor(GlobalStaticCache.s_ShaderProperty_Color, ResourceDB.resourceLinker.placementTintNotBuildable);
            }

            // Footprint size for the current Y orientation; it drives the raycast size, centring
            // and bounds below.
            BuildingManager.getWidthFromOrientation(boTemplateProper, (BuildingManager.BuildOrientation)clientData.buildOrientationY, out int sizeX, out int sizeY, out int sizeZ);

            Vector3Int size = new Vector3Int(sizeX, sizeY, sizeZ);
            int biggestPlottingSize = Mathf.Max(size.x, size.z);
            Vector3Int targetBlock = new Vector3Int(0, 0, 0);
            int hitSideIdx = 0;
            bool raycastGotValidTarget = false;

            // Snap mode steps one block out from the hit face: sides 0..5 map to +x, -x, +y, -y,
            // +z, -z.
            if (clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE)
            {
                if(relatedCharacter.renderCharacter.getConstructionRaycastInteractionTarget(POWER_LINE_INTERACT_MAX_RANGE, out targetBlock, out hitSideIdx, out RaycastHit _, size) != -1)
                {

                    raycastGotValidTarget = true;

                    if (hitSideIdx == 0)
                    {
                        targetBlock[0] += 1;
                    }
                    if (hitSideIdx == 1)
                    {
                        targetBlock[0] -= 1;
                    }
                    if (hitSideIdx == 2)
                    {
                        targetBlock[1] += 1;
                    }
                    if (hitSideIdx == 3)
                    {
                        targetBlock[1] -= 1;
                    }
                    if (hitSideIdx == 4)
                    {
                        targetBlock[2] += 1;
                    }
                    if (hitSideIdx == 5)
                    {
                        targetBlock[2] -= 1;
                    }
                }
            }
            else if (clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE)
            {
                // Free mode aims at a point 3 blocks plus the larger footprint side away.
                // hitSideIdx stays 0, so the side-0 centring below applies.
                Vector3Int target = relatedCharacter.renderCharacter.getGhostLookTarget(3 + biggestPlottingSize);
                targetBlock[0] = target[0];
                targetBlock[1] = target[1];
                targetBlock[2] = target[2];
            }

            // Shifts the footprint origin so the pole is centred on, or hangs off, the hit face.
            // For example a 3x5x3 pole on a top face (side 2) moves x and z by -1, centring it on
            // the target block.
            if (hitSideIdx == 0)
            {
                targetBlock[2] -= size.z / 2;
            }
            if (hitSideIdx == 1)
            {
                // On a -x face the footprint's far x edge ends at the target; with size.x 3 the
                // origin moves 2 back.
                targetBlock[0] -= (size.x - 1);
                targetBlock[2] -= size.z / 2;
            }
            if (hitSideIdx == 2)
            {
                targetBlock[0] -= size.x / 2;
                targetBlock[2] -= size.z / 2;
            }
            if (hitSideIdx == 3)
            {
                targetBlock[0] -= size.x / 2;
                // On a bottom face the pole hangs down, so its top block lands on the target; with
                // size.y 5 the origin moves 4 down.
                targetBlock[1] -= size.y - 1;
                targetBlock[2] -= size.z / 2;
            }
            if (hitSideIdx == 4)
            {
                targetBlock[0] -= size.x / 2;
            }
            if (hitSideIdx == 5)
            {
                targetBlock[0] -= size.x / 2;
                targetBlock[2] -= size.z - 1;
            }

            Vector3Int finalBuildPosition = new Vector3Int(targetBlock[0], targetBlock[1], targetBlock[2]);

            // Templates rotatable about X use the free orientation quaternion; all others turn in
            // 90° steps around Y.
            Quaternion constructionPlaceholderRotation;
            if (boTemplateProper.canBeRotatedAroundXAxis == true)
            {
                constructionPlaceholderRotation = clientData.buildOrientationUnlocked;
            }
            else
            {
                constructionPlaceholderRotation = Quaternion.Euler(new Vector3(0, clientData.buildOrientationY * 90, 0));
            }

            // Moves the mesh pivot to the footprint centre, for example sizeX 3 gives +1.5. The
            // vertical centre is only applied for X-rotatable templates.
            float correctionMeshPosX = (float)sizeX / 2;
            float correctionMeshPosZ = (float)sizeZ / 2;
            float correctionMeshYAxis = 0;

            if (boTemplateProper.canBeRotatedAroundXAxis == true)
            {
                correctionMeshYAxis = (float)sizeY / 2;
            }

            // Draw matrix for the ghost pole mesh, reused by both selection states below.
            placedholderPoleMatrix = Matrix4x4.TRS(new Vector3(finalBuildPosition.x + correctionMeshPosX, finalBuildPosition.y + correctionMeshYAxis, finalBuildPosition.z + correctionMeshPosZ), constructionPlaceholderRotation, new Vector3(1, 1, 1));


            // The helper sits at the footprint's base height, without the vertical correction used
            // for the mesh.
            placementHelperGO.transform.position = new Vector3(finalBuildPosition.x + correctionMeshPosX, finalBuildPosition.y, (finalBuildPosition.z + correctionMeshPosZ));
            placementHelperGO.transform.rotation = constructionPlaceholderRotation;

            // The grid is rebuilt only when the placed template changes, so toggling modes
            // replaces it.
            if (helperGrid == null || helperGrid.originTemplate != boTemplateProper)
            {
                if (helperGrid != null)
                {
                    Destroy(helperGrid.gameObject);
                }
                helperGrid = PlacementHelperGrid.InstantiatePlacementGrid(boTemplateProper, placementHelperGO);
            }
            // Receives the crosshair hit point and normal, plus a hit buildable, which in this
            // branch is null or an object without a cable connection.
            helperGrid.OnBuildableObjectCollision(raycastConnectionTargetBuildableObjectGO, packedHit.point, packedHit.normal);


            bool placementAllowedFinal = false;
            bool placementChecksRun = false;

            // Snap mode without a valid hit skips validation, so placementAllowedFinal stays false
            // and, with no origin, no ghost is drawn.
            if (clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE || (clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE && raycastGotValidTarget == true))
            {
                placementChecksRun = true;

                byte outErrorCode = 0;
                // Native construction check for the footprint origin, orientation and template. A
                // refusal gives an error code, which is turned into text; empty strings are not
                // added.
                placementAllowedFinal = BuildingManager.buildingManager_validateConstruction_buildableEntityWrapper(new v3i(finalBuildPosition), (byte)GameRoot.getClientCharacter().clientData.buildOrientationY, GameRoot.getClientCharacter().clientData.buildOrientationUnlocked, boTemplateProper.id, ref outErrorCode) == IOBool.iotrue;
                if (placementAllowedFinal == false)
                {
                    string errorMessage = BuildingManager.getErrorCodeString((BuildingManager.CheckBuildableErrorCode)outErrorCode);
                    if (errorMessage.Length > 0)
                    {
                        infoText += errorMessage + "\n";
                    }
                }
            }
            // Tints the grid before the inventory check, so the grid reflects placement rules
            // only.
            helperGrid.SetTint(placementAllowedFinal == true ? BuildableObjectGO.eBuildableTint.BUILDABLE : BuildableObjectGO.eBuildableTint.NOT_BUILDABLE);

            // Placing needs one of the pole item in the character's inventory.
            if(placementAllowedFinal == true && InventoryManager.inventoryManager_hasItem(relatedCharacter.inventoryId, itemTemplate.id, 1, IOBool.iotrue) == IOBool.iofalse)
            {
                placementAllowedFinal = false;
                infoText += PoMgr._po("PWL_NOT_ENOUGH_ITEMS_IN_INVENTORY", "<color=#ff3300>Not enough \"{0}\" in inventory.</color>", itemTemplate.name) + "\n";
            }

            // No origin: draw the ghost and build on Shift+Action, unless the cursor is currently
            // required.
            if (selectionState == eSelectionState.NO_POLE_SELECTED)
            {
                if (placementChecksRun == true)
                {
                    Graphics.DrawMesh(boTemplateProper.mesh_powerPole, placedholderPoleMatrix, placementAllowedFinal ? powerPolePreviewBuildable : powerPolePreviewNotBuildable, 0);
                    Knife.PostProcessing.OutlineRenderer.DrawOutline(boTemplateProper.mesh_powerPole, placedholderPoleMatrix, placementAllowedFinal ? ResourceDB.resourceLinker.placementTintBuildable : ResourceDB.resourceLinker.placementTintNotBuildable);
                }

                if ((GlobalStateManager.checkForKeyboardModifier(GlobalStateManager.KeyboardModifier.SHIFT)) && (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action")) && GlobalStateManager.checkIfCursorIsRequired() == false)
                {
                    if (placementAllowedFinal == true)
                    {
                        // Cleared before the build request so an older id cannot be taken as the
                        // new pole. The trailing 0, 0 mean the build carries no origin link.
                        clientData.lastBuiltPoleId = 0;
                        BuildingManager.client_tryBuild(finalBuildPosition, (BuildingManager.BuildOrientation)clientData.buildOrientationY, clientData.buildOrientationUnlocked, itemTemplate, true, 0, 0);
                        waitForEntityToBeBuilt = true;
                    }
                }
            }
            else if (selectionState == eSelectionState.FIRST_POLE_SELECTED)
            {
                // Looked up again because this branch can run for a selection that began this
                // frame.
                poleGO1 = StreamingSystem.getBuildableObjectGOByEntityId(clickedPole1EntityId);
                if (poleGO1 == null)
                {
                    reset();
                    return;
                }
                // Also requires one of the handheld item itself, on top of the pole check above.
                if(placementAllowedFinal == true && InventoryManager.inventoryManager_hasItem(relatedCharacter.inventoryId, relatedItemTemplate.id, 1, IOBool.iotrue) == IOBool.iofalse)
                {
                    placementAllowedFinal = false;
                    infoText += PoMgr._po("PWL_NOT_ENOUGH_ITEMS_IN_INVENTORY", "<color=#ff3300>Not enough \"{0}\" in inventory.</color>", relatedItemTemplate.name) + "\n";
                }

                if (placementChecksRun == true)
                {
                    // Failing to read the origin's native data ends the selection.
                    BuildableEntity.BuildableEntityGeneralData poleGeneralData = default;
                    if (BuildingManager.buildingManager_getBuildableEntityGeneralData(poleGO1.relatedEntityId, ref poleGeneralData) == IOBool.iofalse)
                    {
                        reset();
                        return;
                    }
                    Chunk.InternalAABB3D poleAABB = default;
                    BuildingManager.buildingManager_populateAABB(poleGeneralData._aabbPtr, ref poleAABB);

                    // World cell of the origin's cable connector, derived from its template
                    // offset, bounds and orientation.
                    Vector3Int pole1WorldConnectionPos = BuildableEntity.getWorldPositionByLocalOffset(poleGO1.template, poleGO1.aabb, poleGO1.template.poleGrid_connectorOffset, poleGO1.buildOrientation, poleGO1.transform.rotation);

                    AABB3D placementTempAABB = new AABB3D(finalBuildPosition.x, finalBuildPosition.y, finalBuildPosition.z, sizeX, sizeY, sizeZ);
                    // Same derivation for the planned pole, using a temporary AABB at the ghost
                    // position and the current build orientation.
                    Vector3Int pole2WorldConnectionPos = BuildableEntity.getWorldPositionByLocalOffset(itemTemplate.buildableObjectTemplate, placementTempAABB, itemTemplate.buildableObjectTemplate.poleGrid_connectorOffset, (BuildingManager.BuildOrientation)clientData.buildOrientationY, clientData.buildOrientationUnlocked);
                    // Squared distance between the two connectors, so it is compared with a
                    // squared range.
                    Vector3Int dist = pole1WorldConnectionPos - pole2WorldConnectionPos;
                    long vecDist = (dist.x * dist.x + dist.y * dist.y + dist.z * dist.z);
                    // The shorter range of the two templates wins. For example ranges 20 and 30
                    // allow up to 400; a gap of (12,9,10) gives 325, which passes.
                    long maxVecDist = Math.Min(poleGO1.template.poleGrid_connectionRange, itemTemplate.buildableObjectTemplate.poleGrid_connectionRange);
                    if (placementAllowedFinal == true && vecDist > (maxVecDist * maxVecDist))
                    {
                        placementAllowedFinal = false;
                        infoText += PoMgr._po("PWL_DISTANCE_TOO_FAR", "<color=#ff3300>Distance between \"{0}\" and desired position is too far.</color>", poleGO1.template.parentItemTemplate.name) + "\n";
                    }
                    int firstInvalidPowerLineBlockIdx = 0;
                    int v3iWritten = 0;
                    bool validInternalSpline = false;
                    if (pole1WorldConnectionPos != pole2WorldConnectionPos)     // do not validate spline if device is at same position as pol1 connector; spline could only be generated if it throughs through some blocks of pole1 first
                    {
                        if ((buildingManager_powerlineHandheld_generateSplineAndValidate(new v3i(pole1WorldConnectionPos), new v3i(pole2WorldConnectionPos), poleGO1.relatedEntityId, 0, ref firstInvalidPowerLineBlockIdx, v3iArrayOut, v3iArrayOut.Length, ref v3iWritten) == IOBool.iotrue))
                        {
                            validInternalSpline = true;
                        }
                    }
                    else
                    {
                        // Coinciding connectors refuse placement without adding a message.
                        placementAllowedFinal = false;
                    }
                    // The blocked-path message is only added if nothing else had already refused,
                    // so reasons do not stack. The block at the first invalid index is boxed and
                    // outlined.
                    if (validInternalSpline == false)
                    {
                        if (placementAllowedFinal == true)
                        {
                            infoText += PoMgr._po("PWL_CABLE_PATH_BLOCKED_DESIRED_POSITION", "<color=#ff3300>Cable path between \"{0}\" and desired position is blocked.</color>", poleGO1.template.parentItemTemplate.name) + "\n\n";
                        }
                        placementAllowedFinal = false;
                        for (int i = 0; i <= firstInvalidPowerLineBlockIdx; i++)
                        {
                            Matrix4x4 blockMatrix = Matrix4x4.TRS((Vector3)v3iArrayOut[i] + new Vector3(0.5f, 0, 0.5f), Quaternion.identity, new Vector3(1, 1, 1));
                            if (i >= firstInvalidPowerLineBlockIdx)
                            {
                                GameRoot.pushPerFrameHighlighterBox((Vector3)v3iArrayOut[i] + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one, 0, HighlighterBoxSystem.EdgeWeight.Narrow);
                                Knife.PostProcessing.OutlineRenderer.DrawOutline(ResourceDB.mesh_cubeBottomPivot, blockMatrix, ResourceDB.resourceLinker.placementTintNotBuildable);
                            }
                        }
                    }

                    // The preview runs between the two connector cells and is green only when the
                    // path is clear and placement is allowed.
                    DrawPowerLinePreview(ref powerLinePreview, ref powerlineRenderPointQueryArray, new v3(pole1WorldConnectionPos), new v3(pole2WorldConnectionPos), validInternalSpline && placementAllowedFinal);

                    Graphics.DrawMesh(boTemplateProper.mesh_powerPole, placedholderPoleMatrix, placementAllowedFinal ? powerPolePreviewBuildable : powerPolePreviewNotBuildable, 0);
                    Knife.PostProcessing.OutlineRenderer.DrawOutline(boTemplateProper.mesh_powerPole, placedholderPoleMatrix, placementAllowedFinal ? ResourceDB.resourceLinker.placementTintBuildable : ResourceDB.resourceLinker.placementTintNotBuildable);

                    // Builds the connected pole on Shift+Action, unless the cursor is required.
                    if ((GlobalStateManager.checkForKeyboardModifier(GlobalStateManager.KeyboardModifier.SHIFT)) && (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action")) && GlobalStateManager.checkIfCursorIsRequired() == false)
                    {
                        if (placementAllowedFinal == true)
                        {
                            // Passes the equipped item id and the origin id so the build is tied
                            // to the current origin.
                            clientData.lastBuiltPoleId = 0;
                            BuildingManager.client_tryBuild(finalBuildPosition, (BuildingManager.BuildOrientation)clientData.buildOrientationY, clientData.buildOrientationUnlocked, itemTemplate, true, clientData.getEquippedItemTemplate().id, clickedPole1EntityId);
                            // Order matters: reset() clears waitForEntityToBeBuilt, so the flag is
                            // set again afterwards. This lets the new pole become the next origin
                            // once its id arrives.
                            reset();
                            waitForEntityToBeBuilt = true;
                        }
                    }
                }
            }
        }

        // Generic hints, shown only when no valid cable target was aimed at this frame.
        if (validConnectTargetFound == false)
        {

            if (selectionState == eSelectionState.NO_POLE_SELECTED)
            {
                if(powerLineInteractionType == 0)
                {
                    infoText += PoMgr._po("PWL_CONNECT_NO_POLE_SELECTED", "Target an object that supports a high-voltage-cable connection.\n(Will turn green while looking at it.)\nOr target a block to build <color=#ff8000>\"{0}\"</color>", relatedItemTemplate.handheld_defaultPowerPoleItemTemplate.name) + "\n";
                }
                else
                {
                    infoText += PoMgr._po("PWL_DISCONNECT_NO_POLE_SELECTED", "Target the object containing the high-voltage-cable connection you want to remove.") + "\n";
                }
            }
            else
            {
                // Uses the same item choice as the placement branch, so the hint names the pole
                // that would be built.
                ItemTemplate itemTemplate = null;
                if (poleGO1.template.type == BuildableObjectTemplate.BuildableObjectType.PowerPole)
                {
                    itemTemplate = poleGO1.template.parentItemTemplate;
                }
                else
                {
                    itemTemplate = relatedItemTemplate.handheld_defaultPowerPoleItemTemplate;
                }

                if(powerLineInteractionType == 0)
                {
                    infoText += PoMgr._po("PWL_CONNECT", "Target the destination object of your high-voltage-cable connection.\n({1} to cancel.)\nOr target a block to build a connected <color=#ff8000>\"{0}\"</color>", itemTemplate.name, GameRoot.getHotkeyStringFromAction("Alternate Action")) + "\n";
                }
                else
                {
                    infoText += PoMgr._po("PWL_DISCONNECT", "Target the other object containing the high-voltage-cable connection you want to remove.") + "\n";
                }
            }
        }

        // render in all connector positions
        GameRoot.setInfoText(infoText);
        // Refreshes the cached connector highlights at most about every 0.5 s, or at once when the
        // selection state has changed since the last refresh.
        if (timer_powerConnectorHighlighting > 0.5f || powerConnectorHighlightingLastState != selectionState)
        {
            // Pooled bounds sized 48 around the client character are used for the quadtree query
            // and returned to the pool right away.
            AABB3D aabb3d = ObjectPoolManager.aabb3ds.getObject();
            GameRoot.setClientCharacterAreaAABB(48, aabb3d);
            StreamingSystem.getBuildableObjectGOQuadtreeArray().queryAABB3D(aabb3d, _list_mapRefresh_result, true);
            ObjectPoolManager.aabb3ds.returnObject(aabb3d);

            // Distances are measured from a point 1.8 units above the character's feet.
            Vector3 characterPos = GameRoot.getClientRenderCharacter().transform.position + new Vector3(0, 1.8f, 0);

            // Nearest objects come first, so when a 1023 cap is hit the closest connectors are
            // kept. Differences are rounded to an int, so gaps under 0.5 compare as equal.
            _list_mapRefresh_result.Sort((BuildableObjectGO a, BuildableObjectGO b) => {
                return Mathf.RoundToInt(((characterPos - a.aabb.getCenter()).sqrMagnitude - (characterPos - b.aabb.getCenter()).sqrMagnitude));
            });

            // Counts are zeroed and the arrays refilled from the start; entries past the counts
            // are ignored.
            array_connectorMatrices_count_everythingButFullPoles = 0;
            array_connectorMatrices_count_fullPoles = 0;

            // Objects without a cable connection or without an entity id are skipped, as are those
            // whose native connection data cannot be read.
            foreach (BuildableObjectGO buildableObjectGO in _list_mapRefresh_result)
            {
                if(buildableObjectGO.template.hasPoleGridConnection && buildableObjectGO.relatedEntityId != 0)
                {
                    int connectedPowerlineCount = 0;
                    int internalPowerlineCounter = 0;
                    IOBool getPgmConnectionDataResult = buildingManager_powerlineHandheld_getPgmConnectionData(buildableObjectGO.relatedEntityId, ref connectedPowerlineCount, ref internalPowerlineCounter);
                    if (getPgmConnectionDataResult == IOBool.iofalse)
                    {
                        continue;
                    }
                    bool connectIsFull = false;

                    if (powerLineInteractionType == 0)
                    {
                        // A full object is dropped unless its entity is a POWERLINE entity; those
                        // that stay are moved to the full list and drawn neutral.
                        if ((connectedPowerlineCount - internalPowerlineCounter) >= (buildableObjectGO.template.poleGrid_maxConnections - buildableObjectGO.template.poleGrid_reservedConnections))
                        {
                            if (EntityManager.checkForEntityType(buildableObjectGO.relatedEntityId, EntityTypes.POWERLINE) == false)
                            {
                                continue;
                            }
                            connectIsFull = true;
                        }
                        // With an origin selected, only objects whose grid types match the
                        // origin's in both directions remain.
                        if (selectionState == eSelectionState.FIRST_POLE_SELECTED && (poleGO1 == null || (poleGO1.template.poleGridConnectionMatrix.HasFlagNonAlloc(buildableObjectGO.template.poleGridType)) == false ||
                            ((buildableObjectGO.template.poleGridConnectionMatrix.HasFlagNonAlloc(poleGO1.template.poleGridType)) == false)))     // check if grid types are matching
                        {
                            continue;
                        }

                        long smallerConnectionRange = 0;
                        long length2Squared = 0;
                        v3i e1_lineAnchor = default;
                        v3i e2_lineAnchor = default;
                        // With an origin selected, objects out of cable range of it are also
                        // dropped.
                        if ((selectionState == eSelectionState.FIRST_POLE_SELECTED) && (buildingManager_powerlineHandheld_checkDistance(poleGO1.relatedEntityId, buildableObjectGO.relatedEntityId, ref smallerConnectionRange, ref length2Squared, ref e1_lineAnchor, ref e2_lineAnchor) == IOBool.iofalse))        // check if powerline is possible
                        {
                            continue;
                        }
                    }
                    else if (powerLineInteractionType == 1)
                    {
                        // Disconnect filtering: with no origin any object with at least one cable
                        // is kept; with an origin, only objects linked to it.
                        if (selectionState == eSelectionState.NO_POLE_SELECTED)
                        {
                            if (connectedPowerlineCount == 0)
                            {
                                continue;
                            }
                        }
                        else if((selectionState == eSelectionState.FIRST_POLE_SELECTED) && buildingManager_powerlineHandheld_checkIfAlreadyConnected(clickedPole1EntityId, buildableObjectGO.relatedEntityId) == IOBool.iofalse)
                        {
                            continue;
                        }
                    }

                    // Matrix and object go into parallel arrays at the same index, which
                    // RenderPowerlineArray receives together with the count.
                    if (connectIsFull == false)
                    {
                        // Adds 0.5 on x and z to centre a bottom-pivot unit cube on the connector
                        // cell.
                        Vector3 vToAdd = BuildableEntity.getWorldPositionByLocalOffset(buildableObjectGO.template, buildableObjectGO.aabb, buildableObjectGO.template.poleGrid_connectorOffset, buildableObjectGO.buildOrientation, buildableObjectGO.transform.rotation) + new Vector3(0.5f, 0, 0.5f);
                        array_connectorMatrices_everythingButFullPoles[array_connectorMatrices_count_everythingButFullPoles] = Matrix4x4.TRS(vToAdd, Quaternion.identity, Vector3.one);
                        array_connector_buildable_go_everythingButFullPoles[array_connectorMatrices_count_everythingButFullPoles] = buildableObjectGO;
                        array_connectorMatrices_count_everythingButFullPoles++;
                        // Stops at 1023 entries; the whole scan ends here, so the other list also
                        // stops growing.
                        if (array_connectorMatrices_count_everythingButFullPoles == array_connectorMatrices_everythingButFullPoles.Length)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Full connectors use the object's rotation, unlike the unrotated matrices
                        // of the other list.
                        Vector3 vToAdd = BuildableEntity.getWorldPositionByLocalOffset(buildableObjectGO.template, buildableObjectGO.aabb, buildableObjectGO.template.poleGrid_connectorOffset, buildableObjectGO.buildOrientation, buildableObjectGO.transform.rotation) + new Vector3(0.5f, 0, 0.5f);
                        array_connectorMatrices_fullPoles[array_connectorMatrices_count_fullPoles] = Matrix4x4.TRS(vToAdd, buildableObjectGO.transform.rotation, new Vector3(1, 1, 1));
                        array_connector_buildable_go_fullPoles[array_connectorMatrices_count_fullPoles] = buildableObjectGO;
                        array_connectorMatrices_count_fullPoles++;
                        if (array_connectorMatrices_count_fullPoles == array_connectorMatrices_fullPoles.Length)
                        {
                            break;
                        }
                    }
                }
            }
            // Cleared so the next query starts from an empty list.
            _list_mapRefresh_result.Clear();
            timer_powerConnectorHighlighting = 0;
            powerConnectorHighlightingLastState = selectionState;
        }
        // Counts up every frame and is zeroed only on refresh.
        timer_powerConnectorHighlighting += Time.deltaTime;

        // Drawn every frame from the cached arrays, including frames between refreshes: free
        // connectors as VALID, full ones as NEUTRAL.
        if (array_connectorMatrices_count_everythingButFullPoles > 0)
        {
            HighlightRenderer.RenderPowerlineArray(array_connector_buildable_go_everythingButFullPoles, ResourceDB.mesh_cubeBottomPivot, array_connectorMatrices_everythingButFullPoles, array_connectorMatrices_count_everythingButFullPoles, HighlightRenderer.eHiglightType.VALID);
        }
        if (array_connectorMatrices_count_fullPoles > 0)
        {
            HighlightRenderer.RenderPowerlineArray(array_connector_buildable_go_fullPoles, ResourceDB.mesh_cubeBottomPivot, array_connectorMatrices_fullPoles, array_connectorMatrices_count_fullPoles, HighlightRenderer.eHiglightType.NEUTRAL);
        }
    }

    /// <summary>
    /// Returns to the no-origin state. It zeroes the highlight counts and forces a highlight
    /// refresh next update, but keeps the helper grid and materials.
    /// </summary>
    private void reset()
    {
        // Unblocks the radial menu only when leaving a selected state, matching the
        // blockRadialMenu calls made on entering one.
        if (selectionState != eSelectionState.NO_POLE_SELECTED)
        {
            GameRoot.unBlockRadialMenu();
        }
        selectionState = eSelectionState.NO_POLE_SELECTED;
        clickedPole1EntityId = 0;
        currentRaycastTargetEntityId = 0;
        waitForEntityToBeBuilt = false;
        array_connectorMatrices_count_everythingButFullPoles = 0;
        array_connectorMatrices_count_fullPoles = 0;
        // Any value above 0.5 makes the next update run the connector query.
        timer_powerConnectorHighlighting = 10;
        if (powerLinePreview)
        {
            powerLinePreview.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the selection and text, frees the persistent render-point buffer, then continues with
    /// the base unequip.
    /// </summary>
    public override void unequip()
    {
        reset();
        // DrawPowerLinePreview allocates a new buffer on its next call once this one is disposed.
        if (powerlineRenderPointQueryArray.IsCreated)
        {
            powerlineRenderPointQueryArray.Dispose(); // Release the memory
        }
        GameRoot.setInfoText("");
        base.unequip();
    }

    /// <summary>
    /// Created in Start; filled by the quadtree query and cleared at the end of each highlight
    /// refresh.
    /// </summary>
    List<BuildableObjectGO> _list_mapRefresh_result;     // field is used by above function in update loop

    /// <summary>
    /// State seen at the last highlight refresh; a mismatch forces a refresh.
    /// </summary>
    eSelectionState powerConnectorHighlightingLastState = eSelectionState.NO_POLE_SELECTED;
    /// <summary>
    /// Number of valid leading entries in each pair of parallel connector arrays.
    /// </summary>
    int array_connectorMatrices_count_everythingButFullPoles;
    int array_connectorMatrices_count_fullPoles;
    /// <summary>
    /// Matrices and objects share indices across each pair of arrays: the first pair holds
    /// connectors with free capacity, the second holds full ones.
    /// </summary>
    Matrix4x4[] array_connectorMatrices_everythingButFullPoles;
    Matrix4x4[] array_connectorMatrices_fullPoles;
    BuildableObjectGO[] array_connector_buildable_go_everythingButFullPoles;
    BuildableObjectGO[] array_connector_buildable_go_fullPoles;
    /// <summary>
    /// Placement grid for the ghost pole; it is recreated when the template changes and destroyed
    /// while a cable target is aimed at.
    /// </summary>
    PlacementHelperGrid helperGrid;
    GameObject placementHelperGO;

    // Power pole placement ghost variables.
    v3i[] v3iArrayOut;
    /// <summary>
    /// Tinted copies of the template preview material, used for the ghost pole mesh.
    /// </summary>
    Material powerPolePreviewBuildable;
    Material powerPolePreviewNotBuildable;

    /// <summary>
    /// Line object for the cable preview, created on first use by DrawPowerLinePreview and hidden
    /// at the start of each frame.
    /// </summary>
    PowerLineGO powerLinePreview = null;
    /// <summary>
    /// Persistent buffer of 512 render points; created lazily, disposed in unequip() and
    /// OnDestroy().
    /// </summary>
    NativeArray<Vector3> powerlineRenderPointQueryArray;
    /// <summary>
    /// Draws the cable preview between two anchors. The caller keeps ownership of both the line
    /// object and the point buffer, passed by ref so lazy creation is kept. shouldTintClear
    /// overrides the green or red choice made by tintValid.
    /// </summary>
    public static unsafe void DrawPowerLinePreview(ref PowerLineGO powerLinePreview, ref NativeArray<Vector3> powerlineRenderPointQueryArray, v3 e1_lineAnchor, v3 e2_lineAnchor, bool tintValid, bool shouldTintClear = false)
    {
        if (powerLinePreview is null)
        {
            powerLinePreview = Instantiate(ResourceDB.powerLine, null, true).GetComponent<PowerLineGO>();
            powerLinePreview.name = "POWER LINE PREVIEW";
            powerLinePreview.gameObject.AddComponent<Knife.PostProcessing.OutlineRegister>();
        }
        // The clear material takes precedence; otherwise tintValid picks green or red.
        powerLinePreview.lineRenderer.material = shouldTintClear ? ResourceDB.material_placeholder_clear : tintValid ? ResourceDB.material_placeholder_green : ResourceDB.material_placeholder_red;
        // The line object is placed at the first anchor.
        powerLinePreview.transform.position = e1_lineAnchor.toUnityV3();
        int amountOfPointsWritten = 0;
        // Allocated once with 512 points and reused on every later call until disposed.
        if (powerlineRenderPointQueryArray.IsCreated == false)
        {
            powerlineRenderPointQueryArray = new NativeArray<Vector3>(512, Allocator.Persistent);
        }

        // The native side writes straight into the buffer's memory, with the buffer length as the
        // limit.
        IOBool c = buildingManager_powerlineHandheld_generateSplinePreview(e1_lineAnchor, e2_lineAnchor, Unity.Collections.LowLevel.Unsafe.NativeArrayUnsafeUtility.GetUnsafePtr(powerlineRenderPointQueryArray), powerlineRenderPointQueryArray.Length, ref amountOfPointsWritten);
        if (c == IOBool.iotrue)
        {
            powerLinePreview.gameObject.SetActive(true);
            // The reported count is clamped to the buffer length before it is handed to init.
            int amountOfPoints = Mathf.Min(amountOfPointsWritten, powerlineRenderPointQueryArray.Length);
            powerLinePreview.init(powerlineRenderPointQueryArray, amountOfPoints, 0);
            var newValue = tintValid ? ResourceDB.resourceLinker.placementTintBuildable : ResourceDB.resourceLinker.placementTintNotBuildable;
            var register = powerLinePreview.GetComponent<Knife.PostProcessing.OutlineRegister>();
            // The outline tint is only pushed when it differs from the current one.
            if (newValue != register.OutlineTint)
            {
                register.SetTintColor(newValue);
            }
        }
        else
        {
            // If the spline preview fails, the line stays hidden for this frame.
            powerLinePreview.gameObject.SetActive(false);
        }
    }
}
