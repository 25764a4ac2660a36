/*
 * Burner generator data system frame for one enable condition, made of a toggle, left and right
 * slots and an operator dropdown. init pulls the native controls into dsc, and refreshUI mirrors
 * the sleepStateCondition fields onto those controls. Each callback edits one field, redraws and
 * queues the complete dsc as a BurnerGenerator SetDataSystemControlsEvent, which later writes it
 * back through burnerGeneratorEntity_modifyDSC.
 */
using System.Runtime.InteropServices;

using UnityEngine;
using MessagePack;

public class DSF_BurnerGenerator : DSF_Base
{
	[DllImport("FoundryNative", EntryPoint = "burnerGeneratorEntity_modifyDSC")]
	public static extern void burnerGeneratorEntity_modifyDSC(ulong entityId, IOBool isRead, ref BurnerGeneratorDataSystemControls dsc);

	public DSF_UI_Checkmark uiToggle_enableCondition;

	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;

	public GameObject container_enabledCondition;

	/// <summary>
	/// Working copy of the settings, serialized in full on every push.
	/// </summary>
	private BurnerGeneratorDataSystemControls dsc;

	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);

		burnerGeneratorEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI()
	{
		// The condition controls are hidden while the condition is disabled; their values remain
		// in dsc.
		container_enabledCondition.SetActive(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);

		dsSlot_enable_left.setState(dsc.sleepStateCondition_leftSlot);
		// SetValueWithoutNotify changes the dropdown without raising its change event, so
		// redrawing does not call onDropdownChange again.
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify((int)dsc.sleepStateCondition_dsOperator);
		dsSlot_enable_right.setState(dsc.sleepStateCondition_rightSlot);
	}

    private void pushDataToNative()
    {
		byte[] dscRaw = MessagePackSerializer.Serialize<BurnerGeneratorDataSystemControls>(dsc, GlobalStateManager.msgp_options_fast);

		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.BurnerGenerator, dscRaw, relatedEntityBOT.id));
    }

    public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		if (checkmark == uiToggle_enableCondition)
		{
			dsc.sleepStateCondition_isEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}

		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		if (dropdown == uiDropdown_enable_operator)
		{
			// The cast to byte keeps indices 0 to 255 as they are.
			dsc.sleepStateCondition_dsOperator = (byte)value;
		}

		refreshUI();
		pushDataToNative();
    }

	public override void onSlotChange(DataSystemSlot slot, int value)
	{
		if (slot == dsSlot_enable_left)
		{
			dsc.sleepStateCondition_leftSlot = value;	
		}
		if (slot == dsSlot_enable_right)
		{
			dsc.sleepStateCondition_rightSlot = value;
		}

		refreshUI();
		pushDataToNative();
	}

	public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value)
	{
		refreshUI();
		pushDataToNative();
	}
}
