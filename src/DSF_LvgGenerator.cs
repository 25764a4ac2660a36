/*
 * Edits an LVG generator's enable condition: a checkbox, a left slot, an operator dropdown and a
 * right slot. init loads the native controls into dsc and draws them. The checkbox, dropdown and
 * slot handlers write the matching dsc field, redraw every widget from dsc, and queue the full
 * serialized struct as a lockstep event tagged LvgGenerator.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_LvgGenerator : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public GameObject container_enabledCondition;

	[DllImport("FoundryNative")]
	public static extern void lvgGeneratorEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref LvgGeneratorDataSystemControls dsc);

	private LvgGeneratorDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		// dsc is passed by reference with isRead set to iotrue; refreshUI then draws whatever dsc
		// holds afterward.
		lvgGeneratorEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool sleepStateEnabled = (dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		
		container_enabledCondition.SetActive(sleepStateEnabled);
		
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(sleepStateEnabled);
		
		// Fields in this struct carry the sleepStateCondition_ prefix, so onSlotChange and
		// onDropdownChange must write these same names.
		dsSlot_enable_left.setState(dsc.sleepStateCondition_leftSlot);
		
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.sleepStateCondition_dsOperator);
		
		dsSlot_enable_right.setState(dsc.sleepStateCondition_rightSlot);
	}
	
	private void pushDataToNative()
	{
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.LvgGenerator,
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
			dsc.sleepStateCondition_dsOperator = (byte)value;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onSlotChange(DataSystemSlot slot, int value)
	{
		// Both ifs run; a slot matching neither leaves dsc as it was but still sends it.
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
		// Ignores slot, signal and value; it only redraws and re-sends the current dsc.
		refreshUI();
		pushDataToNative();
	}
}
