/*
 * Shows and edits a light entity's enable condition: a checkbox that switches the condition on,
 * and a left slot, an operator dropdown and a right slot that make up the comparison. init loads
 * the native controls into dsc once. The checkbox, dropdown and slot handlers write the matching
 * dsc field, redraw every widget from dsc, then queue the whole struct as a lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_Light : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_enableCondition;
	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;
	public GameObject container_enabledCondition;

	[DllImport("FoundryNative")]
	public static extern void lightEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref LightDataSystemControls dsc);

	/// <summary>
	/// Only shared state: the UI is drawn from it, and every push serializes all of it rather than
	/// the one field that changed.
	/// </summary>
	private LightDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		lightEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool sleepStateEnabled = (dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		
		container_enabledCondition.SetActive(sleepStateEnabled);
		
		// The WithoutNotify setters update the widgets without raising their change events, so
		// redrawing does not re-enter the handlers.
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(sleepStateEnabled);
		
		dsSlot_enable_left.setState(dsc.leftSlot);
		
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify(dsc.dsOperator);
		
		dsSlot_enable_right.setState(dsc.rightSlot);
	}
	
	private void pushDataToNative()
	{
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.Light,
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
			// The uint index is narrowed to a byte, so values above 255 wrap; 258 is stored as 2.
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
