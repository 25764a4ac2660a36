/*
 * Edits a loader's controls: an enable condition (checkbox, left slot, operator dropdown, right
 * slot) plus checkboxes for pulsing moved items and for overriding the filter. init loads the
 * native controls into dsc, and shows the filter-override section only when the template's
 * loader_isFilter is set. Each change handler updates the matching dsc field, redraws all widgets
 * from dsc, then serializes the whole struct with MessagePack and queues it as a lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_Loader : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public DSF_UI_Checkmark uiToggle_pulseMovedItems;
	public GameObject container_enabledCondition;
	public GameObject container_filterOverride;
	public DSF_UI_Checkmark uiToggle_overrideFilter;

	[DllImport("FoundryNative")]
	public static extern void loaderEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref LoaderDataSystemControls dsc);

	private LoaderDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
		
		// Set once here and never in refreshUI, so this section's visibility follows the template
		// and not the values in dsc.
		container_filterOverride.SetActive(entityBOT.loader_isFilter);
			
		loaderEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool sleepStateEnabled = (dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		
		container_enabledCondition.SetActive(sleepStateEnabled);
		
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(sleepStateEnabled);
		
		dsSlot_enable_left.setState(dsc.leftSlot);
		
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		
		dsSlot_enable_right.setState(dsc.rightSlot);
		
		uiToggle_pulseMovedItems.uiToggle.toggle.SetIsOnWithoutNotify(dsc.itemMovePulseEnabled == IOBool.iotrue);
		
		// The filter-override checkbox is redrawn even when its container is hidden, keeping it in
		// step with dsc.
		uiToggle_overrideFilter.uiToggle.toggle.SetIsOnWithoutNotify(dsc.filterOverrideEnabled == IOBool.iotrue);
	}
	
	private void pushDataToNative()
	{
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.Loader,
				newData,
				relatedEntityBOT.id
			)
		);
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		// The three reference checks are independent ifs; a checkmark matching none of them leaves
		// dsc unchanged but still redraws and pushes it.
		if (checkmark == uiToggle_enableCondition)
		{
			dsc.sleepStateCondition_isEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		if (checkmark == uiToggle_pulseMovedItems)
		{
			dsc.itemMovePulseEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		if (checkmark == uiToggle_overrideFilter)
		{
			dsc.filterOverrideEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		if (dropdown == uiDropdown_enable_operator)
		{
			// Narrowing uint to byte wraps values above 255; an index of 260 is stored as 4.
			dsc.dsOperator = (byte)value;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onSlotChange(DataSystemSlot slot, int value)
	{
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
