/*
 * Edits a producer's enable condition (checkbox, left slot, operator dropdown, right slot) and a
 * checkbox for pulsing on items produced. init loads the native controls into dsc and draws them.
 * Each of the checkbox, dropdown and slot handlers changes the matching dsc field, redraws from
 * dsc, then queues the full struct as a serialized lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_Producer : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public DSF_UI_Checkmark uiToggle_pulseItemsProduced;
	public GameObject container_enabledCondition;

	[DllImport("FoundryNative")]
	public static extern void producerEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref ProducerDataSystemControls dsc);

	private ProducerDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		producerEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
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
		
		// The pulse checkbox has no container of its own; only its check state follows dsc.
		uiToggle_pulseItemsProduced.uiToggle.toggle.SetIsOnWithoutNotify(dsc.itemsProducedPulseEnabled == IOBool.iotrue);
	}
	
	private void pushDataToNative()
	{
		// Sends all of dsc with the shared fast MessagePack options, tagged with the entity id,
		// Producer type and template id; the event is only queued here.
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.Producer,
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
		
		if (checkmark == uiToggle_pulseItemsProduced)
		{
			dsc.itemsProducedPulseEnabled = (value) ? IOBool.iotrue : IOBool.iofalse;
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
		// Arguments are unused; this only redraws and re-sends dsc as it is.
		refreshUI();
		pushDataToNative();
	}
}
