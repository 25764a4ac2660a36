/*
 * Edits a conveyor's data-system settings: an optional enable condition built from two slots and
 * an operator, and a flag to pulse passing items. init copies the entity's current controls from
 * native code into dsc, and refreshUI mirrors dsc onto the widgets. Each widget callback then
 * updates the matching dsc field, redraws, and queues the whole serialized struct as a lockstep
 * event instead of writing native memory directly. Apart from the widgets, dsc is the only state
 * these methods share.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_Conveyor : DSF_Base {
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;

	public DSF_UI_Checkmark uiToggle_pulsePassingItems;

	public GameObject container_enabledCondition;
	public GameObject container_pulsePassingItems;

	private ConveyorDataSystemControls dsc;

	[DllImport("FoundryNative")]
	public static extern void conveyorEntity_modifyDSC(ulong entityId, IOBool isRead, ref ConveyorDataSystemControls dsc);
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);

		// Passing iotrue as isRead fills dsc from the native entity. This must run before
		// refreshUI, or the widgets would show dsc's default field values.
		conveyorEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI() {
		container_enabledCondition.SetActive(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		container_pulsePassingItems.SetActive(dsc.pulsePassingItems == IOBool.iotrue);

		// The WithoutNotify setters change the Unity toggle and TMP dropdown without raising their
		// change events, so redrawing does not loop back into the handlers below.
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		dsSlot_enable_left.setState(dsc.leftSlot);
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		dsSlot_enable_right.setState(dsc.rightSlot);

		uiToggle_pulsePassingItems.uiToggle.toggle.SetIsOnWithoutNotify(dsc.pulsePassingItems == IOBool.iotrue);
	}
	
	private void pushDataToNative() {
		byte[] dsc_data = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		// The full struct is sent every time, not just the changed field. The event carries the
		// entity id, its object type and its template id, so the change goes through the lockstep
		// queue.
		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Conveyor, dsc_data, relatedEntityBOT.id));
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {
		if(checkmark == uiToggle_enableCondition) {
			dsc.sleepStateCondition_isEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}

		if(checkmark == uiToggle_pulsePassingItems) {
			dsc.pulsePassingItems = value ? IOBool.iotrue : IOBool.iofalse;
		}

		refreshUI();
		pushDataToNative();
	}

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {
		if(dropdown == uiDropdown_enable_operator) {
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
