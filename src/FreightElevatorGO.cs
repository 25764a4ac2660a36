/*
 * Renders one end of a freight elevator plus the helper geometry between its two ends. Subclasses
 * report which end they are through isBottomPart. setLinkedState first destroys everything it
 * spawned before, then rebuilds for the given state: state 0 shows a tall indicator, state 1
 * stretches the bottom end's indicator up to the top part, and state 2 spawns middle segments to
 * fill the shaft. The indicator and segments are children of this object and are tracked so the
 * next call can remove them.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class FreightElevatorGO : BuildableObjectGO {
    public const int SLOTS_PER_BLOCK = 90;
    public const int CONTAINER_SLOT_LENGTH = 90;
    public const int MAX_ITEMS_CONTAINER = 16;


    /// <summary>
    /// Last state given to setLinkedState: 0 shows the indicator, 1 is pending, 2 is linked,
    /// matching the branches there.
    /// </summary>
    [HideInInspector]
    public int state;

    [HideInInspector]
    public ulong oppositeEntityId;
    /// <summary>
    /// The one spawned indicator, or null when none exists; destroyHelperIndicator resets it to
    /// null.
    /// </summary>
    FreightElevatorIndicator helperIndicatorGO;
    /// <summary>
    /// Segments spawned in the linked state; every setLinkedState call destroys and clears them
    /// first.
    /// </summary>
    List<FreightElevatorMiddlePartGO> list_middlePartGOs = new List<FreightElevatorMiddlePartGO>();



    public abstract bool isBottomPart();



    public override void init(
        int renderMode,
        BuildableObjectTemplate buildableObjectTemplate,
        ulong relatedEntityId,
        int itemMode,
        Chunk anchoredChunk,
        Color c) {

        base.init(
            renderMode,
            buildableObjectTemplate,
            relatedEntityId,
            itemMode,
            anchoredChunk,
            c);

        // do nothing
    }

    public override void cleanUp() {
        base.cleanUp();
    }

    public void setLinkedState(
        int state,
        int helperYData,
        int bottomPartY0,
        int topPartY0,
        ulong oppositeEntityId) {

        this.state = state;
        this.oppositeEntityId = oppositeEntityId;
        bool isBottom = isBottomPart();

        // Clearing first makes each call a full rebuild, so repeated calls never stack duplicate
        // indicators or segments.
        cleanupAdditionalGameObjects();
        if (state == 0) {
            if (isBottom) {
                helperIndicatorGO = GameObject.Instantiate(ResourceDB.freightElevatorIndicatorPrefab_bottom, transform).GetComponent<FreightElevatorIndicator>();
                helperIndicatorGO.transform.localPosition = new Vector3(0f, 1f, 0f);
                helperIndicatorGO.transform.rotation = transform.rotation;
                // This state uses a fixed Y scale of 300; the pending state instead scales by the
                // measured gap.
                helperIndicatorGO.transform.localScale = new Vector3(1f, 300f, 1f);
                helperIndicatorGO.init(aabb.anchorToV3I(), buildOrientation, template.freightElevator_tierID, isBottom);
            } else {
                helperIndicatorGO = GameObject.Instantiate(ResourceDB.freightElevatorIndicatorPrefab_top, transform).GetComponent<FreightElevatorIndicator>();
                helperIndicatorGO.transform.localPosition = new Vector3(0f, 0f, 0f);
                helperIndicatorGO.transform.rotation = transform.rotation;
                helperIndicatorGO.transform.localScale = new Vector3(1f, 300f, 1f);
                helperIndicatorGO.init(aabb.anchorToV3I(), buildOrientation, template.freightElevator_tierID, isBottom);
            }
        } else if (state == 1) { // pending, render warped elevator level amount
            if (isBottom) {
                // The gap in blocks between the top face of this bottom part and the base of the
                // top part, e.g. aabb.y1 = 10 and topPartY0 = 25 give a Y scale of 15.
                int height = topPartY0 - aabb.y1;
                if (helperIndicatorGO == null) {
                    helperIndicatorGO = GameObject.Instantiate(ResourceDB.freightElevatorIndicatorPrefab_bottom, transform).GetComponent<FreightElevatorIndicator>();
                    helperIndicatorGO.transform.localPosition = new Vector3(0f, 1f, 0f);
                    helperIndicatorGO.transform.rotation = transform.rotation;
                    helperIndicatorGO.transform.localScale = new Vector3(1f, (float)height, 1f);
                    helperIndicatorGO.init(aabb.anchorToV3I(), buildOrientation, template.freightElevator_tierID, isBottom);

                } else {
                    helperIndicatorGO.transform.localScale = new Vector3(1f, (float)height, 1f);
                }
            } else {
                // While pending, only the bottom end shows an indicator; the top end removes its
                // own.
                this.destroyHelperIndicator();
            }
        } else if (state == 2) { // linked, render main elevator container
            int height = 0;
            if (isBottom) {
                // The bottom end measures up from its top face and the top end measures down from
                // its base, e.g. bottom y1 = 10 and helperYData = 17 give height 7.
                height = helperYData - aabb.y1;
            } else {
                height = aabb.y0 - helperYData;
            }

            // A zero gap needs no middle segments, so nothing more is spawned.
            if (height == 0) {
                return;
            }

            if (isBottom && height > 1) {
                // The bottom end places two-high segments at odd offsets below height, e.g. height
                // 7 gives segments at y0+1, y0+3 and y0+5. When the gap is odd, the top end also
                // adds one single-high segment just below its own base.
                for (int i = 1; i < height; i += 2) {
                    // Centred on the footprint in X and Z, with the rotation following the build
                    // orientation in 90 degree steps.
                    Vector3 gopos = new Vector3(aabb.x0 + aabb.wx / 2f, aabb.y0 + i, aabb.z0 + aabb.wz / 2f);
                    var middlepartGO = GameObject.Instantiate(template.freightElevator_middlePartGOH2, gopos, Quaternion.Euler(new Vector3(0f, (int)buildOrientation * 90f, 0f)), transform).GetComponent<FreightElevatorMiddlePartGO>();
                    // Each segment records the owning elevator's entity id.
                    middlepartGO.elevatorEntityId = relatedEntityId;
                    list_middlePartGOs.Add(middlepartGO);
                }
            } else if (!isBottom && height % 2 != 0) {
                Vector3 gopos = new Vector3(aabb.x0 + aabb.wx / 2f, aabb.y0 - 1, aabb.z0 + aabb.wz / 2f);
                var middlepartGO = GameObject.Instantiate(template.freightElevator_middlePartGOH1, gopos, Quaternion.Euler(new Vector3(0f, (int)buildOrientation * 90f, 0f)), transform).GetComponent<FreightElevatorMiddlePartGO>();
                middlepartGO.elevatorEntityId = relatedEntityId;
                list_middlePartGOs.Add(middlepartGO);
            }
        }
    }
    /// <summary>
    /// Destroys every tracked segment and the indicator. The list is cleared so later calls do not
    /// destroy the same objects again.
    /// </summary>
    void cleanupAdditionalGameObjects() {
        foreach (var go in list_middlePartGOs) {
            GameObject.Destroy(go.gameObject);
        }
        list_middlePartGOs.Clear();

        destroyHelperIndicator();
    }
    void destroyHelperIndicator() {
        if (helperIndicatorGO != null) {
            GameObject.Destroy(helperIndicatorGO.gameObject);
            helperIndicatorGO = null;
        }
    }
}
