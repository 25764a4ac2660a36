/*
 * Modal dialog for editing a drone transport entity's load conditions: an inventory fill-rate
 * threshold, a timer, and whether both must hold (AND) or either is enough (OR). showFrame creates
 * a single instance and fills it from the entity's polling data. The input handlers validate the
 * text and slider values and show per-field error labels, and the visibility of those labels alone
 * decides whether Save is clickable. onClick_save re-parses both fields, packs the enabled toggles
 * into a flag byte and queues a DroneTransportLoadConditionEvent. hideFrame then destroys the
 * instance and releases the cursor requirement taken when the frame opened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DroneTransportLoadConditionFrame : UIFrame
{
    public Toggle uiToggle_inventoryFillRate;
    public Toggle uiToggle_timer;
    public Toggle uiToggle_and;
    public Toggle uiToggle_or;
    public UIText uiText_errorMsg_inventoryFillRate;
    public UIText uiText_errorMsg_timer;
    public UIInputField uiInputField_inventoryFillRate;
    public UIInputField uiInputField_timer;
    public Slider uiSlider_inventory;
    public Button uiButton_save;

	/// <summary>
	/// Allows at most one open frame; showFrame does nothing while one exists.
	/// </summary>
	private static DroneTransportLoadConditionFrame singleton;

    private ulong relatedEntityId;

    /// <summary>
    /// Values read when the frame opens. They are written back into a field when its condition is
    /// switched off, so stale edits are discarded.
    /// </summary>
    private byte original_loadCondition_fillRatePercentage;
    private uint original_loadCondition_seconds;

    /// <summary>
    /// The error labels start hidden, so Save starts enabled.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        uiText_errorMsg_inventoryFillRate.gameObject.SetActive(false);
        uiText_errorMsg_timer.gameObject.SetActive(false);
    }

    public static void showFrame(ulong entityId)
    {
        if (singleton != null)
        {
            return;
        }

        // Balanced by removeCursorRequirement in hideFrame.
        GlobalStateManager.addCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);

        singleton = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_droneStationLoadConditionFrame, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<DroneTransportLoadConditionFrame>();
        singleton.transform.SetAsLastSibling();

        singleton.relatedEntityId = entityId;
        // relatedEntityId must be set before initFrame, which queries data by it.
        singleton.initFrame();
    }

    private void initFrame()
    {
        DroneTransportPollingUpdateData dtd = new DroneTransportPollingUpdateData();
        // When the query returns 0, the frame stays open with its controls as authored in the
        // prefab.
        if (DroneTransportGO.droneTransportEntity_queryPollingData(relatedEntityId, ref dtd, null, 0u) == 0)
        {
            return;
        }

        // Counts the enabled conditions, because AND/OR only matters when both are on.
        int enabledCount = 0;

        if (dtd.loadConditionFlags.checkFlag(DroneTransportGO.LOAD_CONDITION_FLAG_INVENTORY_FILL_RATE))
        {
            uiToggle_inventoryFillRate.isOn = true;
            uiInputField_inventoryFillRate.tmp_inputField.interactable = true;
            uiSlider_inventory.interactable = true;

            enabledCount++;
        }
        else
        {
            uiToggle_inventoryFillRate.isOn = false;
            uiInputField_inventoryFillRate.tmp_inputField.interactable = false;
            uiSlider_inventory.interactable = false;
        }

        if (dtd.loadConditionFlags.checkFlag(DroneTransportGO.LOAD_CONDITION_FLAG_TIMER))
        {
            uiToggle_timer.isOn = true;
            uiInputField_timer.tmp_inputField.interactable = true;

            enabledCount++;
        }
        else
        {
            uiToggle_timer.isOn = false;
            uiInputField_timer.tmp_inputField.interactable = false;
        }

        // The WithoutNotify setters fill the controls without running the change handlers, so
        // loading does not trigger validation.
        uiInputField_inventoryFillRate.tmp_inputField.SetTextWithoutNotify(dtd.loadCondition_fillRatePercentage.ToString());
        this.original_loadCondition_fillRatePercentage = dtd.loadCondition_fillRatePercentage;
        uiSlider_inventory.SetValueWithoutNotify((float)dtd.loadCondition_fillRatePercentage);

        uiInputField_timer.tmp_inputField.SetTextWithoutNotify(dtd.loadCondition_seconds.ToString());
        this.original_loadCondition_seconds = dtd.loadCondition_seconds;

        // A comparison type of 0 is AND and any other value is OR. This matches the byte that
        // onClick_save sends.
        if (dtd.loadCondition_comparisonType == 0)
        {
            uiToggle_and.isOn = true;
            uiToggle_or.isOn = false;
        }
        else
        {
            uiToggle_and.isOn = false;
            uiToggle_or.isOn = true;
        }

        setComparisonInteractableState(enabledCount > 1);
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }

        GlobalStateManager.removeCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);

        UnityEngine.Object.Destroy(singleton.gameObject);
        singleton = null;
    }

    /// <summary>
    /// Slider handler. A value of 42.6 rounds to 43, which is checked and written as "43".
    /// Out-of-range values leave the text unchanged and show the error.
    /// </summary>
    public void onValueChange_inventoryFillRate(float value)
    {
        int rounded = Mathf.RoundToInt(value);

        if (validInventoryFillRate(rounded))
        {
            uiInputField_inventoryFillRate.tmp_inputField.SetTextWithoutNotify(value.ToString("0"));
        }

        setSaveButtonState();
    }

    /// <summary>
    /// Text handler. A non-number such as "ab" shows the error directly, while a number is
    /// range-checked by validInventoryFillRate.
    /// </summary>
    public void onValueChange_inventoryFillRate(string value)
    {
        bool validCheck = true;

        int intValue;
        if (int.TryParse(value, out intValue))
        {
            validCheck = validInventoryFillRate(intValue);
        }
        else
        {
            uiText_errorMsg_inventoryFillRate.gameObject.SetActive(true);
            uiText_errorMsg_inventoryFillRate.setText(PoMgr._po("DT_LC_FRAME_ERROR_INVENTORY", "Invalid, must be a number between 1 and 100."));

            validCheck = false;
        }

        float floatValue;
        // The slider follows the text only when the text is valid. SetValueWithoutNotify keeps the
        // slider handler from running again.
        if (validCheck && float.TryParse(value, out floatValue))
        {
            uiSlider_inventory.SetValueWithoutNotify((float)floatValue);
        }

        setSaveButtonState();
    }

    /// <summary>
    /// Accepts 1 to 100 inclusive, so 0 and 101 fail. It also shows or hides the error label, and
    /// that label is the state setSaveButtonState reads.
    /// </summary>
    private bool validInventoryFillRate(int value)
    {
        if (value < 1 || value > 100)
        {
            uiText_errorMsg_inventoryFillRate.gameObject.SetActive(true);
            uiText_errorMsg_inventoryFillRate.setText(PoMgr._po("DT_LC_FRAME_ERROR_INVENTORY", "Invalid, must be a number between 1 and 100."));

            return false;
        }
        else
        {
            uiText_errorMsg_inventoryFillRate.gameObject.SetActive(false);
        }

        return true;
    }

    /// <summary>
    /// Accepts any non-negative integer. "-1" and "x" both show the error.
    /// </summary>
    public void onValueChange_timer(string value)
    {
        int timerValue;
        if (int.TryParse(value, out timerValue))
        {
            if (timerValue < 0)
            {
                uiText_errorMsg_timer.gameObject.SetActive(true);
                uiText_errorMsg_timer.setText(PoMgr._po("DT_LC_FRAME_ERROR_TIMER", "Invalid, must be a non-negative number."));
            }
            else
            {
                uiText_errorMsg_timer.gameObject.SetActive(false);
            }
        }
        else
        {
            uiText_errorMsg_timer.gameObject.SetActive(true);
            uiText_errorMsg_timer.setText(PoMgr._po("DT_LC_FRAME_ERROR_TIMER", "Invalid, must be a non-negative number."));
        }

        setSaveButtonState();
    }

    private void setSaveButtonState()
    {
        // The error labels act as the validation state: Save is enabled only when neither label is
        // shown.
        uiButton_save.interactable = !uiText_errorMsg_timer.gameObject.activeSelf && !uiText_errorMsg_inventoryFillRate.gameObject.activeSelf;
    }

    public void onValueChange_conditionInventoryFillRate(bool value)
    {
        // Turning the fill-rate condition on enables AND/OR only when the timer is also on.
        if (value)
        {
            uiInputField_inventoryFillRate.tmp_inputField.interactable = true;
            uiSlider_inventory.interactable = true;

            if(uiToggle_timer.isOn == true)
            {
                setComparisonInteractableState(true);
            }
        }
        else
        {
            // Switching the condition off restores the original value and clears its error. It
            // also forces the timer on, so at least one condition stays selected.
            uiInputField_inventoryFillRate.tmp_inputField.text = original_loadCondition_fillRatePercentage.ToString();
            uiText_errorMsg_inventoryFillRate.gameObject.SetActive(false);
            uiInputField_inventoryFillRate.tmp_inputField.interactable = false;
            uiSlider_inventory.interactable = false;

            setComparisonInteractableState(false);

            if (!uiToggle_timer.isOn)
            {
                uiToggle_timer.isOn = true;
            }
        }
    }

    public void onValueChange_conditionTimer(bool value)
    {
        if (value)
        {
            uiInputField_timer.tmp_inputField.interactable = true;

            if (uiToggle_inventoryFillRate.isOn == true)
            {
                setComparisonInteractableState(true);
            }
        }
        else
        {
            // Because the text is set without notify, the timer handler does not run, so the Save
            // state is recomputed by hand after the error is cleared.
            uiInputField_timer.tmp_inputField.SetTextWithoutNotify(original_loadCondition_seconds.ToString());
            uiText_errorMsg_timer.gameObject.SetActive(false);
            setSaveButtonState();
            uiInputField_timer.tmp_inputField.interactable = false;

            setComparisonInteractableState(false);

            if (!uiToggle_inventoryFillRate.isOn)
            {
                uiToggle_inventoryFillRate.isOn = true;
            }
        }
    }

    private void setComparisonInteractableState(bool state)
    {
        uiToggle_and.interactable = state;
        // Disabling a toggle also hides its check graphic, so neither AND nor OR appears selected.
        uiToggle_and.graphic.enabled = state;

        uiToggle_or.interactable = state;
        uiToggle_or.graphic.enabled = state;
    }

    public void onClick_save()
    {
        byte inputVal_inventoryFillRate;
        // byte and uint parsing reject text that does not fit those types; in that case the click
        // is ignored and the frame stays open. Values of disabled conditions are still sent.
        if (!byte.TryParse(uiInputField_inventoryFillRate.tmp_inputField.text, out inputVal_inventoryFillRate))
        {
            return;
        }

        uint inputVal_timer;
        if (!uint.TryParse(uiInputField_timer.tmp_inputField.text, out inputVal_timer))
        {
            return;
        }

        // With both toggles on, both flag bits are set; with one on, only its bit is set.
        byte loadConditionFlags = 0;

        if (uiToggle_inventoryFillRate.isOn)
        {
            loadConditionFlags |= DroneTransportGO.LOAD_CONDITION_FLAG_INVENTORY_FILL_RATE;
        }

        if (uiToggle_timer.isOn)
        {
            loadConditionFlags |= DroneTransportGO.LOAD_CONDITION_FLAG_TIMER;
        }

        // AND is sent as 0 and OR as 1.
        GameRoot.addLockstepEvent(new DroneTransportLoadConditionEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, loadConditionFlags, inputVal_inventoryFillRate, inputVal_timer, (byte)(uiToggle_and.isOn ? 0u : 1u)));

        DroneTransportLoadConditionFrame.hideFrame();
    }

    public void onClick_close()
    {
        DroneTransportLoadConditionFrame.hideFrame();
    }

    /// <summary>
    /// Closing requested through this UIFrame override goes through the same hideFrame path as the
    /// close button.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        DroneTransportLoadConditionFrame.hideFrame();
    }
}
