/*
 * Edits a data-memory entity's three slot bindings: input, reset and output. init loads dsc from
 * native code, and refreshUI copies the three slot values onto the slot widgets. onSlotChange
 * writes the changed slot into dsc, then queues the serialized struct as a lockstep event.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_DataMemory : DSF_Base {
	public DataSystemSlot dsSlot_input;
	public DataSystemSlot dsSlot_reset;

	public DataSystemSlot dsSlot_output;

	private DataMemoryEntityDataSystemControls dsc;

	[DllImport("FoundryNative")]
	public static extern void dataMemoryEntity_modifyDSC(ulong entityId, IOBool isRead, ref DataMemoryEntityDataSystemControls dsc);
	
	[DllImport("FoundryNative")]
	public static extern int dataMemoryEntity_getStoredValue(ulong entityId);

	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);

		dataMemoryEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI() {
		dsSlot_input.setState(dsc.inputSlot);
		dsSlot_reset.setState(dsc.resetSlot);

		dsSlot_output.setState(dsc.outputSlot);
	}

	private void pushDataToNative() {
		byte[] dsc_data = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity, dsc_data, relatedEntityBOT.id));
	}

	/// <summary>
	/// This frame has no checkmarks or dropdowns, so these overrides do nothing and send nothing.
	/// </summary>
	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {

	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {

	}

	public override void onSlotChange(DataSystemSlot slot, int value) {
		if(slot == dsSlot_input) {
			dsc.inputSlot = value;
		}

		if(slot == dsSlot_reset) {
			dsc.resetSlot = value;
		}

		if(slot == dsSlot_output) {
			dsc.outputSlot = value;
		}

		refreshUI();
		pushDataToNative();
	}

    /// <summary>
    /// Source-slot changes alter no dsc field here. The call only redraws and resends the current
    /// struct.
    /// </summary>
    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {
		refreshUI();
		pushDataToNative();
	}

}
