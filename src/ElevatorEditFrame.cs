/*
 * Lets the player edit the stations of an elevator segment, check the planned layout with native
 * code, and submit it as a lockstep event. Init creates one hidden frame and an unmanaged buffer
 * for up to 24 stations, so it must run before any other static method here. showFrame reads the
 * segment's stations from native code into that buffer and builds one entry per station, and
 * hideFrame destroys the entries again. Entry callbacks rerun validateConstructionMode, which
 * packs the finished entries into a static array, calls the native pre-validation, and turns its
 * result flags into message lines and a pass/fail flag. Update polls the segment each frame to
 * decide whether confirming is allowed and whether to warn about powerline cuts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The explicit layout fixes each field at a byte offset, and the size is 32, so the native side
/// must use the same layout. Offsets end at 29, and bytes 30 and 31 are unused. The byte flags are
/// read as set only when they equal 1.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 32)]
[Serializable]
public unsafe struct NativeElevatorConstructionModeValidationData
{
    [FieldOffset(0)] public int upper_amountOfBuildings;
    [FieldOffset(4)] public int lower_amountOfBuildings;

    [FieldOffset(8)] public int upper_amountOfBuildingParts;
    [FieldOffset(12)] public int lower_amountOfBuildingParts;

    [FieldOffset(16)] public byte customValidationDone;
    [FieldOffset(17)] public byte hasCriticalError;

    [FieldOffset(18)] public byte upper_powerlines;
    [FieldOffset(19)] public byte lower_powerlines;

    [FieldOffset(20)] public byte upper_reservedAreas;
    [FieldOffset(21)] public byte lower_reservedAreas;
    [FieldOffset(22)] public byte upper_oreVein;
    [FieldOffset(23)] public byte lower_oreVein;
    [FieldOffset(24)] public byte upper_reservoir;
    [FieldOffset(25)] public byte lower_reservoir;
    [FieldOffset(26)] public byte upper_indestructibleTerrain;
    [FieldOffset(27)] public byte lower_indestructibleTerrain;
    [FieldOffset(28)] public byte upper_miningHardness;
    [FieldOffset(29)] public byte lower_miningHardness;

    /// <summary>
    /// Zeroes every field, so any field the native validation leaves unwritten reads as no problem
    /// found.
    /// </summary>
    public void reset()
    {
        this.customValidationDone = 0;
        this.hasCriticalError = 0;
        this.upper_amountOfBuildings = 0;
        this.lower_amountOfBuildings = 0;
        this.upper_amountOfBuildingParts = 0;
        this.lower_amountOfBuildingParts = 0;
        this.upper_powerlines = 0;
        this.lower_powerlines = 0;
        this.upper_reservedAreas = 0;
        this.lower_reservedAreas = 0;
        this.upper_oreVein = 0;
        this.lower_oreVein = 0;
        this.upper_reservoir = 0;
        this.lower_reservoir = 0;
        this.upper_indestructibleTerrain = 0;
        this.lower_indestructibleTerrain = 0;
        this.upper_miningHardness = 0;
        this.lower_miningHardness = 0;
    }
}

public partial class ElevatorEditFrame : UIFrame
{
    /// <summary>
    /// Created once by Init and never replaced. Showing and hiding only toggle its active state.
    /// </summary>
    private static ElevatorEditFrame singleton = null;

    public GameObject container_elevatorStationEntries;
    public UIText uiText_errorMsg_stateRelated;
    public UIText uiText_errorMsg_constructionValidation;
    public UIText uiText_warningMsg_powerlines;
    public Button uiButton_confirm;

    /// <summary>
    /// Both fields are set by showFrame and reused by Update, validation and confirm until the
    /// frame is shown for another segment.
    /// </summary>
    private ulong relatedEntityId;
    private BuildableObjectTemplate bot_station;
    /// <summary>
    /// Entries with relatedEntityId 0 were added in the frame and are not yet existing stations.
    /// </summary>
    private List<ElevatorStationEntry> list_elevatorStationEntries = new List<ElevatorStationEntry>();

    public ElevatorSegmentPollingUpdateData queryData;
    public uint stationCount;

    /// <summary>
    /// Reset to true on each showFrame and written only by validateConstructionMode. While false,
    /// Update keeps the confirm button disabled.
    /// </summary>
    private bool lastConstructionModeValidationResult = true;

    /// <summary>
    /// Reused across calls to avoid allocation. Its 24 slots match the station limit enforced in
    /// onClick_generateNewElevatorStationEntry.
    /// </summary>
    private static NativeElevatorStationData[] _array_preValidateStationData = new NativeElevatorStationData[24];
    private static int _array_preValidateStationData_count = 0;

    /// <summary>
    /// Unmanaged memory sized in Init for 24 NativeElevatorStationData records and released in
    /// OnDestroy.
    /// </summary>
    public IntPtr stationDataBuffer = IntPtr.Zero;
    public int stationBufferSize = -1;

    [DllImport("FoundryNative", EntryPoint = "elevatorSegment_validateConstructionModeStart")]
    public static extern IOBool elevatorSegment_validateConstructionModeStart(UInt64 segmentId, NativeElevatorStationData[] array_stationData, UInt32 array_stationData_count, IOBool isPreValidation, ref NativeElevatorConstructionModeValidationData validationData, ref Int32 newBounds_upper, ref Int32 newBounds_lower);

    [DllImport("FoundryNative", EntryPoint = "elevatorSegment_tryStartConstructionMode")]
    public static extern Int32 elevatorSegment_tryStartConstructionMode(UInt64 segmentId, NativeElevatorStationData[] array_stationData, UInt32 array_stationData_count);


    /// <summary>
    /// Instantiates the frame hidden and allocates the station buffer. For example, if the record
    /// were 80 bytes, the buffer would be 1920 bytes.
    /// </summary>
    public static void Init()
    {
        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_elevatorEditFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<ElevatorEditFrame>();
        singleton.gameObject.SetActive(false);

        singleton.stationBufferSize = Unsafe.SizeOf<NativeElevatorStationData>() * 24;
        singleton.stationDataBuffer = Marshal.AllocHGlobal(singleton.stationBufferSize);
    }

    private void OnDestroy()
    {
        Marshal.FreeHGlobal(this.stationDataBuffer);
    }

    /// <summary>
    /// Decides by the frame's active state, so a toggle while it is open closes it whatever segment
    /// is passed.
    /// </summary>
    public static void toggleFrame(ulong segmentId, BuildableObjectTemplate bot_station)
    {
        if (!singleton.gameObject.activeSelf)
        {
            showFrame(segmentId, bot_station);
        }
        else
        {
            hideFrame();
        }
    }

    /// <summary>
    /// Opens the frame for a segment with one entry per station that the segment reports. Nothing
    /// opens if the segment can't be queried.
    /// </summary>
    public static unsafe void showFrame(ulong segmentId, BuildableObjectTemplate bot_station)
    {
        // A failed query leaves the frame hidden and unchanged.
        if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(segmentId, ref singleton.queryData) == 0)
        {
            return;
        }

        singleton.relatedEntityId = segmentId;
        singleton.bot_station = bot_station;
        singleton.lastConstructionModeValidationResult = true;
        // Clears any validation message left from a previous session.
        singleton.uiText_errorMsg_constructionValidation.gameObject.SetActive(false);

        // The buffer holds at most 24 stations, see Init.
        singleton.refreshStationData();
        NativeElevatorStationData* stations = (NativeElevatorStationData*)singleton.stationDataBuffer;
        // If stationCount is 0, refreshStationData returns before filling the buffer, and this
        // loop runs zero times.
        uint count = Math.Min(singleton.stationCount, 24u);
        for (int i = 0; i < count; i++)
        {
            // The name bytes are decoded using the stored length, not up to a terminator.
            string stationName = Encoding.UTF8.GetString(stations[i].stationName, stations[i].stationNameLength);
            singleton.generateNewElevatorStationEntry(stations[i].entityId, bot_station.size.y, stationName, stations[i].stationHeight);
        }
        // Sorts after all entries exist, so the highest station appears at the top.
        resortEntriesByHeight();

        singleton.gameObject.SetActive(true);
        singleton.transform.SetAsLastSibling();
        GlobalStateManager.addCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
    }

    void Update()
    {
        // Tab moves the focus to the next selectable on the right, or to the left one when nothing
        // is on the right, for example from the last field of a row back to an earlier one.
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }

            Selectable sel = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if (sel == null)
            {
                return;
            }

            Selectable new_sel = sel.FindSelectableOnRight();
            if (new_sel == null)
            {
                new_sel = sel.FindSelectableOnLeft();
            }
            if (new_sel != null)
            {
                new_sel.select_advanced(EventSystem.current);
            }
        }

        // If the segment can no longer be queried, the frame closes itself.
        if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == 0)
        {
            hideFrame();
            return;
        }

        bool enableChangeSubmissionBtn = true;
        // State 1 (cabin moving) and state 2 (under construction) block confirming and show the
        // matching message.
        if (queryData.segmentState == 1)
        {
            enableChangeSubmissionBtn = false;
            uiText_errorMsg_stateRelated.setText(PoMgr._po("ELEVATOR_EDIT_MOVING", "Cannot edit elevator while the cabin is moving."));
        }
        else if (queryData.segmentState == 2)
        {
            enableChangeSubmissionBtn = false;
            uiText_errorMsg_stateRelated.setText(PoMgr._po("ELEVATOR_EDIT_UNDER_CONSTRUCTION", "Cannot edit elevator while it is under construction."));
        }
        // A failed pre-validation also blocks confirming, even when the segment state allows it.
        if (!lastConstructionModeValidationResult)
        {
            enableChangeSubmissionBtn = false;
        }

        this.uiButton_confirm.interactable = (enableChangeSubmissionBtn);

        bool showPowerlineWarning = false;
        foreach (ElevatorStationEntry testEntry in this.list_elevatorStationEntries)
        {
            // Only entries tied to existing stations can have live powerline connections to
            // compare.
            if (testEntry.relatedEntityId == 0) continue;
            ElevatorStationPollingUpdateData testStationData = new ElevatorStationPollingUpdateData();
            // If any station query fails, Update returns here and leaves the warning as it was for
            // this frame.
            if (ElevatorStationGO.elevatorStationEntity_queryPollingData(testEntry.relatedEntityId, ref testStationData) == 0) return;
            // Warns when an existing station's edited height differs from its live height and the
            // station has outside powerline connections, since moving it cuts them.
            if (testEntry.stationHeight != testStationData.stationHeight && testStationData.anyNonInternalPowerlineConnections == 1)
            {
                showPowerlineWarning = true;
                break;
            }

        }
        // The text and active state change only when the warning turns on or off, not on every
        // frame.
        if (!this.uiText_warningMsg_powerlines.gameObject.activeSelf)
        {
            if (showPowerlineWarning)
            {
                this.uiText_warningMsg_powerlines.setText(PoMgr._po("ELEVATOR_EDIT_STATION_WITH_POWERLINE_CONNECTION", "You are about to modify stations with a powerline connection, those will be cut."));
                this.uiText_warningMsg_powerlines.gameObject.SetActive(true);
            }
        }
        else if (this.uiText_warningMsg_powerlines.gameObject.activeSelf && !showPowerlineWarning)
        {
            this.uiText_warningMsg_powerlines.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys all entries on close, so the next showFrame rebuilds them from native data and
    /// drops unconfirmed edits.
    /// </summary>
    public static void hideFrame()
    {
        if (!singleton.gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(false);

        foreach (ElevatorStationEntry element in singleton.list_elevatorStationEntries)
        {
            element.destroyEntry();
        }
        singleton.list_elevatorStationEntries.Clear();

        GlobalStateManager.removeCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
    }

    /// <summary>
    /// Spawns an entry under the container and appends it to the list. The list order is only
    /// corrected by resortEntriesByHeight.
    /// </summary>
    private void generateNewElevatorStationEntry(ulong stationId, int botStationSizeY, string stationName, int stationHeight)
    {
        GameObject stationEntry = UnityEngine.Object.Instantiate(ResourceDB.ui_elevatorStationEntry, singleton.container_elevatorStationEntries.transform);
        ElevatorStationEntry ese = stationEntry.GetComponent<ElevatorStationEntry>();
        ese.initElevatorStationEntry(stationId, botStationSizeY, stationName, stationHeight);

        singleton.list_elevatorStationEntries.Add(ese);
    }

    /// <summary>
    /// Builds the pre-validation input from every entry not in edit mode, runs the native check,
    /// and updates both the message text and lastConstructionModeValidationResult.
    /// </summary>
    private static unsafe void validateConstructionMode()
    {
        if (_array_preValidateStationData_count > 0)
        {
            _array_preValidateStationData_count = 0;
        }

        // Entries still being edited are left out, so only confirmed heights and names are
        // checked.
        foreach (ElevatorStationEntry val in singleton.list_elevatorStationEntries)
        {
            if (val.isEditMode)
            {
                continue;
            }

            _array_preValidateStationData[_array_preValidateStationData_count].entityId = val.relatedEntityId;
            _array_preValidateStationData[_array_preValidateStationData_count].stationHeight = val.stationHeight;

            Int32 byteAmount = Encoding.UTF8.GetByteCount(val.stationName);
            // The native record holds 64 name bytes, so longer UTF-8 names are cut to their first
            // 64 bytes.
            byteAmount = Math.Min(byteAmount, 64); // get how many bytes the name has, cast it down to 64

            byte[] b_stationName = Encoding.UTF8.GetBytes(val.stationName);
            fixed (byte* ptr_allStationNames = _array_preValidateStationData[_array_preValidateStationData_count].stationName)
            {
                Span<byte> span = new Span<byte>(ptr_allStationNames, 64);
                ((ReadOnlySpan<byte>)b_stationName.AsSpan(0, byteAmount)).CopyTo(span);
            }

            _array_preValidateStationData[_array_preValidateStationData_count].stationNameLength = byteAmount;
            _array_preValidateStationData_count++;
        }

        // With no finished entries, it returns before the native call, and the previous message
        // and result stay as they were.
        if (_array_preValidateStationData_count == 0)
        {
            return;
        }

        NativeElevatorConstructionModeValidationData val2 = default(NativeElevatorConstructionModeValidationData);
        val2.reset();

        Int32 newBounds_upper = 0;
        Int32 newBounds_lower = 0;

        // Passes isPreValidation as true. The counts and flags come back through validationData,
        // and only those are used below.
        elevatorSegment_validateConstructionModeStart(
            singleton.relatedEntityId,
            _array_preValidateStationData,
            (uint)_array_preValidateStationData_count,
            IOBool.iotrue,
            ref val2,
            ref newBounds_upper,
            ref newBounds_lower
        );

        // Clears the count so the next call starts from slot 0.
        _array_preValidateStationData_count = 0;

        if (val2.customValidationDone == 0)
        {
            Debug.LogWarning("validationData.customValidationDone is false!");
        }

        // Hides the old message first, so it only reappears if this run produces lines.
        singleton.uiText_errorMsg_constructionValidation.gameObject.SetActive(false);
        string errorMessage = "";
        if (val2.upper_amountOfBuildings > 0)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_AMOUNT_OF_BUILDINGS", "<color=#FFC800>- {0} building(s) in the way of the shaft extension upwards.</color>\n", val2.upper_amountOfBuildings);
        }
        if (val2.upper_amountOfBuildingParts > 0)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_AMOUNT_OF_BUILDING_PARTS", "<color=#FFC800>- {0} building block(s)/world object(s) in the way of the shaft extension upwards.</color>\n", val2.upper_amountOfBuildingParts);
        }

        if (val2.upper_powerlines == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_POWERLINES", "<color=#FFC800>- Powerlines are in the way of the shaft extension upwards.</color>\n");
        }
        if (val2.upper_oreVein == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_ORE_VEIN", "- Ore veins are blocking the way of the shaft extension upwards, those cannot be auto-mined.\n");
        }
        if (val2.upper_reservoir == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_RESERVOIR", "- Reservoirs are blocking the way of the shaft extension upwards, those cannot be auto-mined.\n");
        }
        if (val2.upper_reservedAreas == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_RESERVED_AREAS", "- Reserved areas are blocking the way of the shaft extension upwards. This is caused by other elevators or rail miners.\n");
        }
        if (val2.upper_indestructibleTerrain == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_INDESTRUCTIBLE_TERRAIN", "- Indestructible terrain blocks are blocking the way of the shaft extension upwards.\n");
        }
        if (val2.upper_miningHardness == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_UPPER_MINING_HARDNESS", "- Terrain blocks requiring a higher unlocked mining force are blocking the way of the shaft extension upwards.\n");
        }

        if (val2.lower_amountOfBuildings > 0)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_AMOUNT_OF_BUILDINGS", "<color=#FFC800>- {0} building(s)/world object(s) in the way of the shaft extension downwards.</color>\n", val2.lower_amountOfBuildings);
        }
        if (val2.lower_amountOfBuildingParts > 0)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_AMOUNT_OF_BUILDING_PARTS", "<color=#FFC800>- {0} building block(s) in the way of the shaft extension downwards.</color>\n", val2.lower_amountOfBuildingParts);
        }

        if (val2.lower_powerlines == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_POWERLINES", "<color=#FFC800>- Powerlines are in the way of the shaft extension downwards.</color>\n");
        }
        if (val2.lower_oreVein == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_ORE_VEIN", "- Ore veins are blocking the way of the shaft extension downwards, those cannot be auto-mined.\n");
        }
        if (val2.lower_reservoir == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_RESERVOIR", "- Reservoirs are blocking the way of the shaft extension downwards, those cannot be auto-mined.\n");
        }
        if (val2.lower_reservedAreas == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_RESERVED_AREAS", "- Reserved areas are blocking the way of the shaft extension downwards. This is caused by other elevators or rail miners.\n");
        }
        if (val2.lower_indestructibleTerrain == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_INDESTRUCTIBLE_TERRAIN", "- Indestructible terrain blocks are blocking the way of the shaft extension downwards.\n");
        }
        if (val2.lower_miningHardness == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_LOWER_MINING_HARDNESS", "- Terrain blocks requiring a higher unlocked mining force are blocking the way of the shaft extension downwards.\n");
        }

        // Adds the note only for the blockers its own wording says can stay during construction:
        // buildings, building blocks and powerlines.
        if (val2.upper_amountOfBuildings > 0 || val2.lower_amountOfBuildings > 0 || val2.upper_amountOfBuildingParts > 0 || val2.lower_amountOfBuildingParts > 0 || val2.upper_powerlines == 1 || val2.lower_powerlines == 1)
        {
            errorMessage += PoMgr._po("ELEVATOR_EDIT_CONSTRUCTION_VALIDATION", "\n<color=#FFC800><u>Note:</u> Buildings, building blocks and powerlines do not need to be removed before you can start construction, but you have to remove the blocking objects before the elevator can be used again - unless you cancel the construction. Make sure you can fix the problem without a working elevator.</color>\n");
        }

        if (errorMessage != "")
        {
            // Each line ends in a newline, and this drops the last one so the text has no trailing
            // blank line.
            errorMessage = errorMessage.Substring(0, errorMessage.Length - 1);
            singleton.uiText_errorMsg_constructionValidation.setText(errorMessage);
            singleton.uiText_errorMsg_constructionValidation.gameObject.SetActive(true);
        }

        // Passes only when the native side reports that it ran its custom validation
        // (customValidationDone 1) with no critical error. For example, customValidationDone 0
        // gives false even if hasCriticalError is 0.
        if (val2.customValidationDone == 1)
        {
            singleton.lastConstructionModeValidationResult = (val2.hasCriticalError == 0);
        }
        else
        {
            singleton.lastConstructionModeValidationResult = false;
        }
    }

    /// <summary>
    /// Called after an entry is confirmed. It revalidates the layout and then lets each entry still
    /// in edit mode refresh its own error display.
    /// </summary>
    public static void confirmStationCallback()
    {
        ElevatorEditFrame.validateConstructionMode();

        foreach (ElevatorStationEntry val in singleton.list_elevatorStationEntries)
        {
            if (val.isEditMode)
            {
                val.refreshErrorState(out var num);
            }
        }
    }

    /// <summary>
    /// Removes the entry, then puts it back and warns if no remaining entry is tied to an existing
    /// station. A frame-added entry with id 0 alone cannot stand in for the last real one.
    /// </summary>
    public static void deleteStationEntryCallback(ElevatorStationEntry stationEntry)
    {
        singleton.list_elevatorStationEntries.Remove(stationEntry);

		bool someExisting = false;
        foreach (ElevatorStationEntry testEntry in singleton.list_elevatorStationEntries)
        {
            if (testEntry.relatedEntityId > 0)
            {
                someExisting = true;
                break;
            }
        }
        if (!someExisting)
        {
			MessageBox.showBox(PoMgr._po("ELEVATOR_EDIT_LAST_STATION", "Last Station"), PoMgr._po("ELEVATOR_EDIT_CANNOT_DELETE_LAST_STATION", "Cannot delete last currently existing station."));
			// The entry is appended back at the end of the list.
			singleton.list_elevatorStationEntries.Add(stationEntry);
			return;
        }

        // Validation runs only after a successful removal, so the deleted entry is no longer part
        // of the input.
        stationEntry.destroyEntry();

        ElevatorEditFrame.validateConstructionMode();
        foreach (ElevatorStationEntry val in singleton.list_elevatorStationEntries)
        {
            if (val.isEditMode)
            {
                val.refreshErrorState(out var num);
            }
        }
    }

    /**
     * @return true if height is valid
     */
    public static bool checkIfStationHeightDoesNotCollideWithOtherStations(UInt64 compareId, int newHeight)
    {
        // Heights must differ by at least the station template's size.y. For example, with size.y
        // 4 and an existing station at 10, height 7 collides (difference 3) but 14 does not
        // (difference 4).
        foreach (ElevatorStationEntry testEntry in singleton.list_elevatorStationEntries)
        {
            // Skips the entry being checked, matched by its compareId.
            if (testEntry.compareId == compareId)
            {
                continue;
            }

            if (Mathf.Abs(newHeight - testEntry.stationHeight) < singleton.bot_station.size.y)
            {
                return false;
            }
        }

        return true;
    }

    public static void resortEntriesByHeight()
    {
        // Sorts ascending by height, then moves each entry to the first sibling position in turn.
        // For heights 0, 10 and 20, the sibling order becomes 20, 10, 0, with the highest on top.
        singleton.list_elevatorStationEntries.Sort((ElevatorStationEntry x, ElevatorStationEntry y) => x.stationHeight.CompareTo(y.stationHeight));
        foreach (ElevatorStationEntry val in singleton.list_elevatorStationEntries)
        {
            val.transform.SetAsFirstSibling();
        }
    }

    // actual callbacks

    public void onClick_generateNewElevatorStationEntry()
    {
        // The limit of 24 matches the unmanaged buffer and the pre-validation array.
        if (list_elevatorStationEntries.Count >= 24)
        {
            MessageBox.showBox(PoMgr._po("ELEVATOR_EDIT_INFO_MESSAGE", "Info Message"), PoMgr._po("ELEVATOR_EDIT_MAXIMUM_STATIONS_REACHED", "Maximum amount of stations ({0}) reached.", 24));
            return;
        }

        if (this.bot_station == null)
        {
            Debug.LogError("BoT of station is null! Id: " + this.relatedEntityId);
            return;
        }

        // Id 0 marks the entry as a new station that exists only in this frame.
        generateNewElevatorStationEntry(0, this.bot_station.size.y, "", 0);
    }

    public void onClick_confirm()
    {
        // Submission is refused while any entry is unfinished, so every entry's height and name
        // are fixed before they are sent.
        foreach (ElevatorStationEntry val in this.list_elevatorStationEntries)
        {
            if (val.isEditMode)
            {
                MessageBox.showBox(PoMgr._po("ELEVATOR_EDIT_INFO_MESSAGE", "Info Message"), PoMgr._po("ELEVATOR_EDIT_FINISH_EDITING_STATIONS", "Please finish editing your stations before you continue."));
                return;
            }
        }

        Character cc = GameRoot.getClientCharacter();
        if (cc == null)
        {
            return;
        }

        if (ElevatorCabinGO.elevatorSegmentEntity_queryPollingData(relatedEntityId, ref queryData) == 0)
        {
            ElevatorEditFrame.hideFrame();
            return;
        }

        // Only segment state 0 allows submission. The frame stays open after sending.
        if (queryData.segmentState != 0)
        {
            return;
        }

        ElevatorPushConstructionEvent evt = new ElevatorPushConstructionEvent(cc.usernameHash, relatedEntityId);

        foreach (ElevatorStationEntry val in this.list_elevatorStationEntries)
        {
            // Every entry is pushed, both existing stations and new ones with id 0.
            evt.pushStationData(val);
        }

        GameRoot.addLockstepEvent(evt);
    }

    public void onClick_closeFrame()
    {
        ElevatorEditFrame.hideFrame();
    }

    private unsafe void refreshStationData()
    {
        // Writes at most 24 records into stationDataBuffer. With a count of 0, the buffer is not
        // touched.
        this.stationCount = ElevatorCabinGO.elevatorSegmentEntity_getStationCount(this.relatedEntityId);
        if (this.stationCount == 0)
        {
            return;
        }

        if (ElevatorCabinGO.elevatorSegmentEntity_populateStationData(this.relatedEntityId, (NativeElevatorStationData*)this.stationDataBuffer, 24) == 0)
        {
            Debug.LogError("edit frame: elevatorSegmentEntity_populateStationData failed!");
        }
    }

    /// <summary>
    /// Closing through this override uses the same path as the close button.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        ElevatorEditFrame.hideFrame();
    }
}
