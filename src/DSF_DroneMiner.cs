/*
 * Edits a drone miner's data-system settings: an optional sleep-state condition built from two
 * slots and an operator, and a flag for broadcasting ore mined in the last minute. init reads dsc
 * from native code, and refreshUI mirrors it onto the widgets. Each handler writes the matching
 * dsc field, redraws, and queues the serialized struct as a lockstep event for the DroneMiner
 * type.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_DroneMiner : DSF_Base {
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;

	public DSF_UI_Checkmark uiToggle_outputRate;

	public GameObject container_enabledCondition;
	public GameObject container_outputRate;

	private DroneMinerDataSystemControls dsc;

	[DllImport("FoundryNative")]
	public static extern void droneEntity_modifyDSC(ulong entityId, IOBool isRead, ref DroneMinerDataSystemControls dsc);
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);

		droneEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI() {
		container_enabledCondition.SetActive(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		// The output-rate panel follows the broadcast flag. Ticking that checkmark shows the panel
		// on the next redraw, which every handler performs, and unticking hides it.
		container_outputRate.SetActive(dsc.broadcastOreMinedLastMinute == IOBool.iotrue);

		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		dsSlot_enable_left.setState(dsc.leftSlot);
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		dsSlot_enable_right.setState(dsc.rightSlot);

		uiToggle_outputRate.uiToggle.toggle.SetIsOnWithoutNotify(dsc.broadcastOreMinedLastMinute == IOBool.iotrue);
	}
	
	private void pushDataToNative() {
		byte[] dsc_data = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DroneMiner, dsc_data, relatedEntityBOT.id));
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {
		// Both checkmarks share this handler and are told apart by reference. A checkmark matching
		// neither leaves dsc unchanged but still redraws and resends.
		if(checkmark == uiToggle_enableCondition) {
			dsc.sleepStateCondition_isEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}

		if(checkmark == uiToggle_outputRate) {
			dsc.broadcastOreMinedLastMinute = value ? IOBool.iotrue : IOBool.iofalse;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {
		if(dropdown == uiDropdown_enable_operator) {
			// Only the low byte of the index is kept; for example, index 2 stays 2.
			dsc.dsOperator = (byte) value;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onSlotChange(DataSystemSlot slot, int value) {
		if(slot == dsSlot_enable_left) {
			dsc.leftSlot = value;
		}

		if(slot == dsSlot_enable_right) {
			dsc.rightSlot = value;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {
		refreshUI();
		pushDataToNative();
	}
}
