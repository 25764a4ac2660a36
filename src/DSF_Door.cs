/*
 * Edits a door's override setting: a checkmark that enables an override, plus a condition built
 * from two slots and an operator whose panel shows only while the override is on. init loads dsc
 * from native code, and refreshUI mirrors it onto the widgets. Each change handler updates dsc,
 * redraws, and queues the serialized struct as a lockstep event for the Door type.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_Door : DSF_Base {
	public DSF_UI_Checkmark uiToggle_overrideIsEnabled;
	public DataSystemSlot dsSlot_left;
	public DSF_UI_Dropdown uiDropdown_operator;
	public DataSystemSlot dsSlot_right;

	public GameObject container_enabledCondition;

	private DoorDataSystemControls dsc;

	[DllImport("FoundryNative")]
	public static extern void doorEntity_modifyDSC(ulong entityId, IOBool isRead, ref DoorDataSystemControls dsc);
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);

		doorEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI() {
		// Any value other than iotrue hides the condition panel and unticks the checkmark.
		container_enabledCondition.SetActive(dsc.overrideIsEnabled == IOBool.iotrue);

		uiToggle_overrideIsEnabled.uiToggle.toggle.SetIsOnWithoutNotify(dsc.overrideIsEnabled == IOBool.iotrue);
		dsSlot_left.setState(dsc.leftSlot);
		uiDropdown_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		dsSlot_right.setState(dsc.rightSlot);
	}
	
	private void pushDataToNative() {
		byte[] dsc_data = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Door, dsc_data, relatedEntityBOT.id));
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {
		if(checkmark == uiToggle_overrideIsEnabled) {
			dsc.overrideIsEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {
		if(dropdown == uiDropdown_operator) {
			// The cast keeps only the low 8 bits of the dropdown index.
			dsc.dsOperator = (byte) value;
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

		refreshUI();
		pushDataToNative();
	}

    /// <summary>
    /// No field changes here; the current struct is simply redrawn and resent.
    /// </summary>
    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {
		refreshUI();
		pushDataToNative();
	}

}
