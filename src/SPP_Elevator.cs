/*
 * Drives the screen panel of an elevator cabin. It holds a status line, a detail line, one button
 * per station, and buttons for configuration and cancelling construction. updatePanel polls native
 * segment data on each call and rebuilds the station buttons whenever the station update counter
 * changes. It enables buttons only while the segment is idle. The detail text is rewritten only
 * when a composite key built from the polled fields changes, and it flashes white and red while
 * construction reports a blocked end. parentCabin, set in init, supplies station data for both the
 * buttons and the detail text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SPP_Elevator : ScreenPanelProfile_Generic
{
    public Button button_showConfigFrame;
    public Button button_cancelConstruction;
    public GameObject container_elevatorButtons;
    public UIText uiText_status;
    public UIText uiText_statusDetail;
    public GridLayoutGroup gridLayoutGroup_buttons;

    /// <summary>
    /// One button per station, kept in ascending height order after each regeneration.
    /// </summary>
    List<SP_ElevatorButton> list_elevatorButtons = new List<SP_ElevatorButton>();

    /// <summary>
    /// These caches start at -1 so the first poll generates the buttons and sets the texts, unless
    /// a polled value happens to equal -1.
    /// </summary>
    long _cache_lastStationRefreshCounter = -1;
    int _cache_lastSetStatus = -1;
    int _cache_lastSetDetailedStatus = -1;

    /// <summary>
    /// Cast from the bound object in init. Station lookups, button regeneration and the edit frame
    /// all read from it.
    /// </summary>
    ElevatorCabinGO parentCabin;
    /// <summary>
    /// Accumulated seconds driving the white/red flash. It is not reset when blocking clears, so a
    /// new block resumes mid-cycle.
    /// </summary>
    float flashTimer;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);
        // Hidden at start; updatePanel shows it only during the construction modes it checks.
        button_cancelConstruction.gameObject.SetActive(false);
        parentCabin = bgo as ElevatorCabinGO;
    }

    public override void updatePanel()
    {
        ElevatorSegmentPollingUpdateData res = new ElevatorSegmentPollingUpdateData();

        // A zero result means no data this call, so every element keeps its last state.
        if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(relatedEntityId, ref res) == 0)
            return;

        // A changed counter means the station data changed. Buttons are rebuilt before the
        // interactivity below is applied to them.
        if (res.stationUpdateCounter != _cache_lastStationRefreshCounter)
        {
            regenerateAllElevatorButtons();
            _cache_lastStationRefreshCounter = res.stationUpdateCounter;
        }

        // The config frame and the station buttons can only be used while the segment is idle.
        // Moving and construction lock them.
        if (res.segmentState == (byte)DSU.ElevatorSegmentState.Idle)
        {
            button_showConfigFrame.interactable = true;

            foreach (SP_ElevatorButton item in list_elevatorButtons)
                item.uiButton.interactable = true;
        }
        else
        {
            button_showConfigFrame.interactable = false;

            foreach (SP_ElevatorButton item in list_elevatorButtons)
                item.uiButton.interactable = false;
        }

        // Cancel is offered only during construction, and only for modes whose numeric value is at
        // most BuildLowerMode. This relies on the enum's order.
        if (res.segmentState == (byte)DSU.ElevatorSegmentState.Busy_Construction && res.constructionModeState <= (byte)DSU.ElevatorConstructionMode.BuildLowerMode)
        {
            button_cancelConstruction.gameObject.SetActive(true);
        }
        else
        {
            button_cancelConstruction.gameObject.SetActive(false);
        }

        // Any segment state other than Idle or Busy_Moving is shown as constructing.
        if (_cache_lastSetStatus != res.segmentState)
        {
            if (res.segmentState == (byte)DSU.ElevatorSegmentState.Idle)
                uiText_status.setText(PoMgr._po("SPP_ELEVATOR_STATUS_IDLE", "Status: Idle"));
            else if (res.segmentState == (byte)DSU.ElevatorSegmentState.Busy_Moving)
                uiText_status.setText(PoMgr._po("SPP_ELEVATOR_STATUS_MOVING", "Status: Moving"));
            else
                uiText_status.setText(PoMgr._po("SPP_ELEVATOR_STATUS_CONSTRUCTING", "Status: Constructing"));

            _cache_lastSetStatus = res.segmentState;
        }

        // Folds the fields the detail text depends on into one integer key, so a single comparison
        // decides whether to rebuild. Each field is scaled to its own decimal position. For
        // example, construction with mode 2, lower error 1, upper error 0, lower bound 3 and upper
        // bound 5 adds 2 + 1000 + 0 + 3000000 + 50000000 to segmentState*100.
        int detailedStatus = res.segmentState * 100;

        if (res.segmentState == (byte)DSU.ElevatorSegmentState.Busy_Moving)
        {
            detailedStatus += res.cabinSlotTargetPosition;

            // The large offset gives an override move a different key from a normal move to the
            // same slot, so the text switches to the closest-station message.
            if (res.cabin_lastMoveWasConstructionOverride == 1)
                detailedStatus += 13371337;
        }
        else if (res.segmentState == (byte)DSU.ElevatorSegmentState.Busy_Construction)
        {
            detailedStatus += res.constructionModeState;

            detailedStatus += (res.constructionMode_buildLowerErrorState * 1000);
            detailedStatus += (res.constructionMode_buildUpperErrorState * 100000);
            detailedStatus += (res.bounds_lower * 1000000);
            detailedStatus += (res.bounds_upper * 10000000);
        }


        if (_cache_lastSetDetailedStatus != detailedStatus)
        {
            // Idle shows the last targeted station. If the id is not found in the cabin's station
            // data, the text is cleared.
            if (res.segmentState == (byte)DSU.ElevatorSegmentState.Idle)
            {
                int stationHeight;
                string stationName;

                if (parentCabin.getStationDataById(res.cabin_lastStationTargetId, out stationHeight, out stationName))
                    uiText_statusDetail.setText(PoMgr._po("SPP_ELEVATOR_CURRENT_STATION", "Current station: {0}\nHeight: {1}", stationName, stationHeight));
                else
                    uiText_statusDetail.setText("");
            }
            else if (res.segmentState == (byte)DSU.ElevatorSegmentState.Busy_Moving)
            {
                if (res.cabin_lastMoveWasConstructionOverride == 1)
                {
                    uiText_statusDetail.setText(PoMgr._po("SPP_ELEVATOR_MOVING_TO_CLOSEST_STATION", "Moving cabin to closest station."));
                }
                else
                {
                    int stationHeight;
                    string stationName;

                    // A target id that is not found shows N/A rather than empty text.
                    if (parentCabin.getStationDataById(res.cabin_lastStationTargetId, out stationHeight, out stationName))
                        uiText_statusDetail.setText(PoMgr._po("SPP_ELEVATOR_MOVING_TO_STATION", "Moving to station: {0}\nHeight: {1}", stationName, stationHeight));
                    else
                        uiText_statusDetail.setText(PoMgr._po("SPP_ELEVATOR_NOT_AVAILABLE", "N/A"));
                }
            }
            else
            {
                // Construction modes that are not listed leave the detail text unchanged, although
                // the new key is still cached.
                switch ((DSU.ElevatorConstructionMode)res.constructionModeState)
                {
                    case DSU.ElevatorConstructionMode.BuildBothMode:
                    case DSU.ElevatorConstructionMode.BuildMidMode:
                    case DSU.ElevatorConstructionMode.BuildUpperMode:
                    case DSU.ElevatorConstructionMode.BuildLowerMode:
                        {
                            string strCache = PoMgr._po("SPP_ELEVATOR_BUILDING_STRUCTURES", "Building structures (Upper bound height: {0}, Lower bound height: {1})", res.bounds_upper, res.bounds_lower);

                            // Upper and lower end errors are appended independently with a slash
                            // separator, so both can appear. Several check codes share the
                            // building-blocked message, and unlisted codes fall back to the
                            // generic blocked text.
                            if (res.constructionMode_buildUpperErrorState == (byte)DSU.ElevatorBuildErrorState.Error)
                            {
                                
                                switch ((BuildingManager.CheckBuildableErrorCode)res.constructionMode_buildUpperErrorState_detail)
                                {
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByTerrainOrBuildingParts:
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByBuildableObject_Building:
                                    case BuildingManager.CheckBuildableErrorCode.OnlyForNonSlopeConveyor:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_UPPER_END_BLOCKED_BY_BUILDING", "Upper end blocked by building / building block");
                                            break;
                                        }
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByBuildableObject_WorldDecor:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_UPPER_END_BLOCKED_BY_WORLD_DECOR", "Upper end blocked by world object (f.i. vegetation)");
                                            break;
                                        }
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByPowerlineBlocks:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_UPPER_END_BLOCKED_BY_POWERLINE", "Upper end blocked by powerline");
                                            break;
                                        }
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByReservedArea:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_UPPER_END_BLOCKED_BY_RESERVED_AREA", "Upper end blocked by reserved area");
                                            break;
                                        }
                                    default:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_UPPER_END_BLOCKED", "Upper end blocked");
                                            break;
                                        }
                                }
                            }

                            if (res.constructionMode_buildLowerErrorState == (byte)DSU.ElevatorBuildErrorState.Error)
                            {
                                switch ((BuildingManager.CheckBuildableErrorCode)res.constructionMode_buildLowerErrorState_detail)
                                {
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByTerrainOrBuildingParts:
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByBuildableObject_Building:
                                    case BuildingManager.CheckBuildableErrorCode.OnlyForNonSlopeConveyor:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_LOWER_END_BLOCKED_BY_BUILDING", "Lower end blocked by building / building block");
                                            break;
                                        }
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByBuildableObject_WorldDecor:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_LOWER_END_BLOCKED_BY_WORLD_DECOR", "Lower end blocked by world object (f.i. vegetation)");
                                            break;
                                        }
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByPowerlineBlocks:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_LOWER_END_BLOCKED_BY_POWERLINE", "Lower end blocked by powerline");
                                            break;
                                        }
                                    case BuildingManager.CheckBuildableErrorCode.BlockedByReservedArea:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_LOWER_END_BLOCKED_BY_RESERVED_AREA", "Lower end blocked by reserved area");
                                            break;
                                        }
                                    default:
                                        {
                                            strCache += " / " + PoMgr._po("SPP_ELEVATOR_LOWER_END_BLOCKED", "Lower end blocked");
                                            break;
                                        }
                                }
                            }

                            // MineableBlocked is a separate error state from Error, so these
                            // messages follow any detailed error messages.
                            if (res.constructionMode_buildUpperErrorState == (byte)DSU.ElevatorBuildErrorState.MineableBlocked)
                                strCache += " / " + PoMgr._po("SPP_ELEVATOR_UPPER_END_BLOCKED_BY_NON_MINEABLE", "Upper end blocked by non-mineable terrain block");

                            if (res.constructionMode_buildLowerErrorState == (byte)DSU.ElevatorBuildErrorState.MineableBlocked)
                                strCache += " / " + PoMgr._po("SPP_ELEVATOR_LOWER_END_BLOCKED_BY_NON_MINEABLE", "Lower end blocked by non-mineable terrain block");

                            uiText_statusDetail.setText(strCache);
                            break;
                        }
                    case DSU.ElevatorConstructionMode.DismantleBothMode:
                    case DSU.ElevatorConstructionMode.DismantleMidMode:
                        // Dismantle modes reuse the closest-station message.
                        uiText_statusDetail.setText(PoMgr._po("SPP_ELEVATOR_MOVING_TO_CLOSEST_STATION", "Moving cabin to closest station."));
                        break;
                    case DSU.ElevatorConstructionMode.RemovingObsoleteMidMode:
                    case DSU.ElevatorConstructionMode.RemovingObsoleteUpperMode:
                        uiText_statusDetail.setText(PoMgr._po("SPP_ELEVATOR_REMOVING_OBSOLETE_STRUCTURES", "Removing obsolete structures."));
                        break;
                }


            }

            _cache_lastSetDetailedStatus = detailedStatus;
        }

        // Flashing happens only during construction with an end in Error or MineableBlocked. In
        // every other case the text is forced back to white.
        bool isAnyBlocked = false;

        if (res.segmentState == (byte)DSU.ElevatorSegmentState.Busy_Construction)
        {
            if (res.constructionMode_buildUpperErrorState == (byte)DSU.ElevatorBuildErrorState.Error
                || res.constructionMode_buildLowerErrorState == (byte)DSU.ElevatorBuildErrorState.Error
                || res.constructionMode_buildUpperErrorState == (byte)DSU.ElevatorBuildErrorState.MineableBlocked
                || res.constructionMode_buildLowerErrorState == (byte)DSU.ElevatorBuildErrorState.MineableBlocked)
            {
                isAnyBlocked = true;
            }
        }

        if (isAnyBlocked)
        {
            // The timer cycles from 0 to just past 2 seconds. The text is white for the first
            // second and red after that; at 1.4 it is red. Once the timer exceeds 2.0 it restarts
            // at 0.
            if (flashTimer < 1.0f)
                uiText_statusDetail.tmp.color = Color.white;
            else
                uiText_statusDetail.tmp.color = Color.red;

            flashTimer += Time.deltaTime;

            if (flashTimer > 2.0f)
                flashTimer = 0.0f;
        }
        else
        {
            uiText_statusDetail.tmp.color = Color.white;
        }
    }

    public void regenerateAllElevatorButtons()
    {
        // Station data is refreshed first so that stationCount and stations match what the buttons
        // are built from.
        parentCabin.refreshStationData();

        // Grows the list with new instances up to stationCount, then destroys surplus buttons from
        // the end. Existing buttons are reused rather than recreated.
        for (int i = list_elevatorButtons.Count; i < parentCabin.stationCount; i++)
            list_elevatorButtons.Add(Instantiate(ResourceDB.sppUI_elevatorButton, container_elevatorButtons.transform).GetComponent<SP_ElevatorButton>());

        for (int i = list_elevatorButtons.Count - 1; i >= parentCabin.stationCount; i--)
        {
            Destroy(list_elevatorButtons[i].gameObject);
            list_elevatorButtons.RemoveAt(i);
        }

        // Each station name is a byte buffer inside the struct. Pinning it with fixed yields a
        // pointer, so exactly stationNameLength bytes are decoded as UTF-8.
        unsafe
        {
            for (uint i = 0; i < parentCabin.stationCount; i++)
            {
                NativeElevatorStationData stationData = parentCabin.stations[(int)i];

                fixed (byte* ptr = parentCabin.stations[(int)i].stationName)
                {
                    list_elevatorButtons[(int)i].set(Encoding.UTF8.GetString(ptr, stationData.stationNameLength), stationData.stationHeight, relatedEntityId);
                }
            }
        }

        // Sorts by ascending height, then moves each button to first sibling in that order, which
        // leaves the highest station first in the layout. Heights 10, 30 and 50 end up ordered 50,
        // 30, 10.
        list_elevatorButtons.Sort((x, y) => x.height.CompareTo(y.height));

        foreach (var item in list_elevatorButtons)
            item.transform.SetAsFirstSibling();

        adjustGridAndButtonsSize();
    }

    public void adjustGridAndButtonsSize()
    {
        // Cell width steps down as the station count grows: up to 8 buttons get 800-wide cells, 9
        // to 16 get 387.5, and more than 16 get 250. Height stays 120.
        if (list_elevatorButtons.Count <= 8)
        {
            gridLayoutGroup_buttons.cellSize = new Vector2(800f, 120f);
        }
        else if (list_elevatorButtons.Count <= 16)
        {
            gridLayoutGroup_buttons.cellSize = new Vector2(387.5f, 120f);
        }
        else
        {
            gridLayoutGroup_buttons.cellSize = new Vector2(250f, 120f);
        }
    }

    public void onClick_openElevatorEditFrame()
    {
        // Toggles the edit frame for this entity, passing the cabin's template.
        ElevatorEditFrame.toggleFrame(relatedEntityId, parentCabin.template);
    }
    public void onClick_cancelConstruction()
    {
        // Cancelling is submitted as a lockstep event for this entity; the panel changes no state
        // itself.
        GameRoot.addLockstepEvent(new ElevatorCancelConstructionEvent(relatedEntityId));
    }
}
