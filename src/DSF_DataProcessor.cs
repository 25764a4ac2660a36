/*
 * Edits a data-processing entity: left and right inputs combined by an operator into an output
 * slot, plus an optional sleep-state condition with its own two slots and operator. init and
 * onDataWriteCB read dsc from native code, and refreshUI mirrors it onto the widgets. Each
 * callback writes the matching dsc field, redraws, and queues the serialized struct as a lockstep
 * event. getSpecialSignalVisibilityStates keeps the special each signal to one input at most, and
 * offers it on the output only when an input uses it.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_DataProcessor : DSF_Base {
	public DataSystemSlot dsSlot_left;
	public DSF_UI_Dropdown uiDropdown_operator;
	public DataSystemSlot dsSlot_right;
	public DataSystemSlot dsSlot_output;

	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;

	public GameObject container_enabledCondition;

	private DataProcessingEntityDataSystemControls dsc;

	[DllImport("FoundryNative")]
	public static extern void dataProcessorEntity_modifyDSC(ulong entityId, IOBool isRead, ref DataProcessingEntityDataSystemControls dsc);
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);

		dataProcessorEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI() {
		dsSlot_left.setState(dsc.leftSlot);
		dsSlot_right.setState(dsc.rightSlot);

		dsSlot_output.setState(dsc.outputSlot);

		uiDropdown_operator.setValue(dsc.dsOperator);

		container_enabledCondition.SetActive(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);

		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		dsSlot_enable_left.setState(dsc.sleepStateCondition_leftSlot);
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.sleepStateCondition_dsOperator);
		dsSlot_enable_right.setState(dsc.sleepStateCondition_rightSlot);
	}
	
	private void pushDataToNative() {
		byte[] dsc_data = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity, dsc_data, relatedEntityBOT.id));
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {
		if(checkmark == uiToggle_enableCondition) {
			dsc.sleepStateCondition_isEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {
		if(dropdown == uiDropdown_operator) {
			dsc.dsOperator = (byte) value;
		}

		if(dropdown == uiDropdown_enable_operator) {
			// The two operators are separate dsc fields, so the condition's dropdown never changes
			// the main operation.
			dsc.sleepStateCondition_dsOperator = (byte) value;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onSlotChange(DataSystemSlot slot, int value) {
		if(slot == dsSlot_left) {
			dsc.leftSlot = value;
		}

		if(slot == dsSlot_right) {
			dsc.rightSlot = value;
		}

		if(slot == dsSlot_output) {
			dsc.outputSlot = value;
		}

		// The condition slots write the sleepStateCondition fields, not leftSlot or rightSlot, so
		// the two pairs of inputs stay independent.
		if(slot == dsSlot_enable_left) {
			dsc.sleepStateCondition_leftSlot = value;
		}

		if(slot == dsSlot_enable_right) {
			dsc.sleepStateCondition_rightSlot = value;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {
		refreshUI();
		pushDataToNative();
	}

    public override void getSpecialSignalVisibilityStates(DataSystemSlot slot, out bool eachAllowed, out bool everyAllowed, out bool anyAllowed) {
        eachAllowed = everyAllowed = anyAllowed = false;

		if(slot == dsSlot_left || slot == dsSlot_right) {
			// An input may take each if it already holds each, or if neither input does. For
			// example, with left set to each, the right slot gets false while the left keeps true,
			// so this check never offers each to both inputs.
			eachAllowed = (slot.getDataSignal() == ItemTemplateManager.dataSignal_each) || (dsSlot_left.getDataSignal() != ItemTemplateManager.dataSignal_each && dsSlot_right.getDataSignal() != ItemTemplateManager.dataSignal_each);
			return;
		}

		if(slot == dsSlot_output) {
			// The output may take each only when an input is each. everyAllowed and anyAllowed
			// stay false for every slot here.
			eachAllowed = (dsSlot_left.getDataSignal() == ItemTemplateManager.dataSignal_each || dsSlot_right.getDataSignal() == ItemTemplateManager.dataSignal_each);
		}
	}

	public override void onDataWriteCB() {
		base.onDataWriteCB();

		// Re-reads the native controls after a write so the widgets show the stored values rather
		// than the local copy.
		dataProcessorEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}
}
