/*
 * Edits a pumpjack's enable condition (checkbox, left slot, operator dropdown, right slot) and a
 * checkbox that broadcasts the current output rate. init loads the native controls into dsc. Each
 * of the checkbox, dropdown and slot handlers writes the matching dsc field, redraws every widget
 * from dsc, then serializes the struct with MessagePack and queues it as a lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_Pumpjack : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public DSF_UI_Checkmark uiToggle_outputRate;
	public GameObject container_enabledCondition;
	public GameObject container_outputRate;

	[DllImport("FoundryNative")]
	public static extern void pumpjackEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref PumpjackDataSystemControls dsc);

	private PumpjackDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		pumpjackEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool sleepStateEnabled = (dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		
		container_enabledCondition.SetActive(sleepStateEnabled);
		
		// One flag sets both the output-rate section's visibility and its checkbox, keeping the
		// two in step.
		bool broadcastCurrentOutputRateEnabled = (dsc.broadcastCurrentOutputRate == IOBool.iotrue);
		
		container_outputRate.SetActive(broadcastCurrentOutputRateEnabled);
		
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(sleepStateEnabled);
		
		dsSlot_enable_left.setState(dsc.leftSlot);
		
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		
		dsSlot_enable_right.setState(dsc.rightSlot);
		
		uiToggle_outputRate.uiToggle.toggle.SetIsOnWithoutNotify(broadcastCurrentOutputRateEnabled);
	}
	
	private void pushDataToNative()
	{
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.Pumpjack,
				newData,
				relatedEntityBOT.id
			)
		);
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		// Independent checks; a checkmark matching neither one still redraws and pushes dsc
		// unchanged.
		if (checkmark == uiToggle_enableCondition)
		{
			dsc.sleepStateCondition_isEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		if (checkmark == uiToggle_outputRate)
		{
			dsc.broadcastCurrentOutputRate = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		if (dropdown == uiDropdown_enable_operator)
		{
			// Narrowing uint to byte wraps above 255; 300 is stored as 44.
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
		// Ignores its arguments and just redraws and re-sends dsc.
		refreshUI();
		pushDataToNative();
	}
}
