/*
 * Edits a transformer entity's data-system controls. init reads the native struct into dsc, and
 * refreshUI copies dsc into the widgets. Each widget callback writes one field of dsc, redraws,
 * and queues the whole struct as a MessagePack lockstep event. dsc is the only state the callbacks
 * share; it changes at once, while the native side only sees a change once the queued event is
 * processed.
 */
using TMPro;
using UnityEngine;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_Transformer : DSF_Base {
    public DSF_UI_Checkmark uiToggle_enableCondition;
    public DataSystemSlot dsSlot_enable_left;
    public DSF_UI_Dropdown uiDropdown_enable_operator;
    public DataSystemSlot dsSlot_enable_right;

    public DSF_UI_Checkmark uiToggle_enableHvgBroadcast;
    public DSF_UI_Checkmark uiToggle_enableLvgBroadcast;
    public DataSystemSlot dsSlot_hvgBroadcast_output;
    public DataSystemSlot dsSlot_lvgBroadcast_output;

    public GameObject container_enabledCondition;
    public GameObject container_hvgBroadcast;
    public GameObject container_lvgBroadcast;

    /// <summary>
    /// Local copy of the native controls, filled by init and afterwards changed only by the
    /// callbacks below; between a change and the processing of its event it holds values the native
    /// side does not have yet.
    /// </summary>
    private TransformerDataSystemControls dsc;

    [DllImport("FoundryNative")]
    public static extern void transformerEntity_modifyDSC(ulong entityId, IOBool isRead, ref TransformerDataSystemControls dsc);

    public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
        base.init(entityId, entityBOT);

        // read data from native side
        transformerEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
        // Must follow the read so the widgets show the loaded values instead of the serialized
        // defaults of the prefab.
        refreshUI();
        return;
    }

    private void refreshUI() {
        // Each section's container is shown only while its enable flag is iotrue, so unchecking a
        // box hides the slots that belong to it.
        container_enabledCondition.SetActive(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
        container_hvgBroadcast.SetActive(dsc.hvgStatisfactionBroadcastEnabled == IOBool.iotrue);
        container_lvgBroadcast.SetActive(dsc.lvgStatisfactionBroadcastEnabled == IOBool.iotrue);
        // The WithoutNotify setters change the widgets without raising their value-changed events,
        // so redrawing is not reported as a new user edit.
        uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);

        dsSlot_enable_left.setState(dsc.leftSlot);
        uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify((int)dsc.dsOperator);
        dsSlot_enable_right.setState(dsc.rightSlot);

        dsSlot_hvgBroadcast_output.setState(dsc.outputSlot_hvg);
        dsSlot_lvgBroadcast_output.setState(dsc.outputSlot_lvg);
        uiToggle_enableHvgBroadcast.uiToggle.toggle.SetIsOnWithoutNotify(dsc.hvgStatisfactionBroadcastEnabled == IOBool.iotrue);
        uiToggle_enableLvgBroadcast.uiToggle.toggle.SetIsOnWithoutNotify(dsc.lvgStatisfactionBroadcastEnabled == IOBool.iotrue);
    }

    private void pushDataToNative() {
        // pack it and send it to the lockstep queue
        byte[] cereal = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
        // The event carries the entity id, the Transformer type, the bytes and the template id;
        // the native entity is updated when the lockstep queue processes it, not here.
        GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Transformer, cereal, relatedEntityBOT.id));
    }

    // ----------------------------------
    // DSF_BASE OVERRIDES
    // ----------------------------------

    public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {
        // The checks are independent ifs, so a checkmark matching none of the three leaves dsc
        // unchanged, yet the UI is still redrawn and the unchanged struct is still pushed.
        if (checkmark == uiToggle_enableCondition) {
            dsc.sleepStateCondition_isEnabled = value ? IOBool.iotrue : IOBool.iofalse;
        }

        if (checkmark == uiToggle_enableHvgBroadcast) {
            dsc.hvgStatisfactionBroadcastEnabled = value ? IOBool.iotrue : IOBool.iofalse;
        }

        if (checkmark == uiToggle_enableLvgBroadcast) {
            dsc.lvgStatisfactionBroadcastEnabled = value ? IOBool.iotrue : IOBool.iofalse;
        }
        refreshUI();
        pushDataToNative();
    }

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value) {
        // When called from DSF_UI_Dropdown.onValueChanged, value is already an operator code (list
        // index plus any offset), so it is stored as is.
        if (dropdown == uiDropdown_enable_operator) dsc.dsOperator = (byte)value;
        refreshUI();
        pushDataToNative();
    }

    /// <summary>
    /// Each slot maps to exactly one field; any other slot changes nothing but still causes a
    /// redraw and push.
    /// </summary>
    public override void onSlotChange(DataSystemSlot slot, int value) {
        if (slot == dsSlot_enable_left) dsc.leftSlot = value;
        if (slot == dsSlot_enable_right) dsc.rightSlot = value;
        if (slot == dsSlot_hvgBroadcast_output) dsc.outputSlot_hvg = value;
        if (slot == dsSlot_lvgBroadcast_output) dsc.outputSlot_lvg = value;
        refreshUI();
        pushDataToNative();
    }

    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {
        // no ds source
        refreshUI();
        pushDataToNative();
    }
}
