/*
 * Edits a pump's enable condition: a checkbox, a left slot, an operator dropdown and a right slot.
 * init loads the native controls into dsc. The checkbox, dropdown and slot handlers update dsc,
 * redraw every widget from it, and queue the full serialized struct as a lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_Pump : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public GameObject container_enabledCondition;

	[DllImport("FoundryNative")]
	public static extern void pumpEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref PumpDataSystemControls dsc);

	private PumpDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		// Called with isRead set to iotrue; edits later travel through pushDataToNative instead of
		// this call.
		pumpEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool sleepStateEnabled = (dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		
		container_enabledCondition.SetActive(sleepStateEnabled);
		
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(sleepStateEnabled);
		
		// The slot widgets take the stored int directly from dsc.
		dsSlot_enable_left.setState(dsc.leftSlot);
		
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		
		dsSlot_enable_right.setState(dsc.rightSlot);
	}
	
	private void pushDataToNative()
	{
		// The whole struct is serialized every time, not just the changed field.
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.Pump,
				newData,
				relatedEntityBOT.id
			)
		);
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		if (checkmark == uiToggle_enableCondition)
		{
			dsc.sleepStateCondition_isEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		if (dropdown == uiDropdown_enable_operator)
		{
			dsc.dsOperator = (byte)value;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onSlotChange(DataSystemSlot slot, int value)
	{
		// A slot equal to neither field leaves dsc unchanged but is still pushed.
		if (slot == dsSlot_enable_left)
		{
			dsc.leftSlot = value;
		}
		
		if (slot == dsSlot_enable_right)
		{
			dsc.rightSlot = value;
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
