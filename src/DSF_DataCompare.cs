/*
 * Edits a data-compare entity: two input slots joined by an operator, an output slot and an output
 * type, plus an extra value slot that shows only for output type 0. State lives in dsc, which is
 * loaded from native code in init and again in onDataWriteCB, and refreshUI mirrors it onto the
 * widgets. Each widget callback writes its dsc field, redraws, then queues the serialized struct
 * as a lockstep event. The native read in onDataWriteCB later brings the UI in line with the
 * native copy after a write.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_DataCompare : DSF_Base {
	public DataSystemSlot dsSlot_left;
	public DSF_UI_Dropdown uiDropdown_operator;
	public DataSystemSlot dsSlot_right;

	public DataSystemSlot dsSlot_output;
	public DSF_UI_Dropdown uiDropdown_outputType;
	public DataSystemSlot dsSlot_output_value;

	private DataCompareEntityDataSystemControls dsc;

	[DllImport("FoundryNative")]
	public static extern void dataCompareEntity_modifyDSC(ulong entityId, IOBool isRead, ref DataCompareEntityDataSystemControls dsc);
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);

		dataCompareEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI() {
		dsSlot_left.setState(dsc.leftSlot);
		dsSlot_right.setState(dsc.rightSlot);

		dsSlot_output.setState(dsc.outputSlot);
		dsSlot_output_value.setState(dsc.outputSlot_value);

		uiDropdown_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		uiDropdown_outputType.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.outputType);

		// Output type 0 is the only type that uses the value slot. For example, switching the
		// dropdown to 1 hides it, but outputSlot_value keeps its last number in dsc and is still
		// serialized.
		dsSlot_output_value.gameObject.SetActive(dsc.outputType == 0);
	}
	
	private void pushDataToNative() {
		byte[] dsc_data = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DataCompareEntity, dsc_data, relatedEntityBOT.id));
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {
		refreshUI();
		pushDataToNative();
	}

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {
		if(dropdown == uiDropdown_operator) {
			// The uint index is cast to byte, so only its low 8 bits are kept; for example, 3
			// stays 3 and 256 would become 0.
			dsc.dsOperator = (byte) value;
		}

		if(dropdown == uiDropdown_outputType) {
			dsc.outputType = (byte) value;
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

		if(slot == dsSlot_output_value) {
			dsc.outputSlot_value = value;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {
		refreshUI();
		pushDataToNative();
	}

    public override void getSpecialSignalVisibilityStates(DataSystemSlot slot, out bool eachAllowed, out bool everyAllowed, out bool anyAllowed) {
        // Everything starts disallowed, so slots not matched below, such as the right input and
        // the value slot, offer no special signals.
        eachAllowed = everyAllowed = anyAllowed = false;

		if(slot == dsSlot_left) {
			eachAllowed = everyAllowed = anyAllowed = true;
			return;
		}

		if(slot == dsSlot_output) {
			eachAllowed = true;
		}
	}

	public override void onDataWriteCB() {
		base.onDataWriteCB();

		// Re-reads the controls after a native write so the widgets reflect the stored values and
		// not the local copy.
		dataCompareEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}
}
