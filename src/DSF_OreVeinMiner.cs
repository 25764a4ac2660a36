/*
 * Edits an ore vein miner's enable condition (checkbox, left slot, operator dropdown, right slot)
 * and a checkbox that broadcasts ore mined in the last minute. init loads the native controls into
 * dsc. Each of the checkbox, dropdown and slot handlers writes the matching dsc field, redraws all
 * widgets from dsc, then queues the whole struct, MessagePack-serialized, as a lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_OreVeinMiner : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public DSF_UI_Checkmark uiToggle_outputRate;
	public GameObject container_enabledCondition;
	public GameObject container_outputRate;

	[DllImport("FoundryNative")]
	public static extern void oreVeinMinerEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref OreVeinMinerDataSystemControls dsc);

	private OreVeinMinerDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		oreVeinMinerEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool sleepStateEnabled = (dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		
		container_enabledCondition.SetActive(sleepStateEnabled);
		
		// This one flag drives both the output-rate section's visibility and its checkbox, so the
		// two cannot disagree.
		bool broadcastOreMinedLastMinuteEnabled = (dsc.broadcastOreMinedLastMinute == IOBool.iotrue);
		
		container_outputRate.SetActive(broadcastOreMinedLastMinuteEnabled);
		
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(sleepStateEnabled);
		
		dsSlot_enable_left.setState(dsc.leftSlot);
		
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		
		dsSlot_enable_right.setState(dsc.rightSlot);
		
		uiToggle_outputRate.uiToggle.toggle.SetIsOnWithoutNotify(broadcastOreMinedLastMinuteEnabled);
	}
	
	private void pushDataToNative()
	{
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.OreVeinMiner,
				newData,
				relatedEntityBOT.id
			)
		);
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		// The enable-condition and output-rate checks are separate; any other checkmark still
		// triggers a redraw and a push of unchanged dsc.
		if (checkmark == uiToggle_enableCondition)
		{
			dsc.sleepStateCondition_isEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		if (checkmark == uiToggle_outputRate)
		{
			dsc.broadcastOreMinedLastMinute = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		if (dropdown == uiDropdown_enable_operator)
		{
			// The uint index is cut to a byte, so 256 becomes 0.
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
