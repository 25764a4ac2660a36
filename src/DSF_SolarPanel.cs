/*
 * Edits a solar panel's single option: a checkbox that turns solar-angle broadcasting on, and the
 * output slot it writes to. init loads the native controls into dsc. The checkbox and slot
 * handlers update dsc, redraw the checkbox, container and slot from it, then queue the serialized
 * struct as a lockstep event.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_SolarPanel : DSF_Base
{
	public DSF_UI_Checkmark uiToggle_broadcastSolarAngle;
	public DataSystemSlot dsSlot_solarAngle_output;
	public GameObject container_solarAngle;

	[DllImport("FoundryNative")]
	public static extern void solarPanelEntity_modifyDSC(UInt64 entityId, IOBool isRead, ref SolarPanelDataSystemControls dsc);

	private SolarPanelDataSystemControls dsc;
	
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
			
		solarPanelEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);
		
		refreshUI();
	}

	private void refreshUI()
	{
		bool broadcastSolarAngle = (dsc.broadcastSolarAngle == IOBool.iotrue);
		
		// The output slot's container is shown only while broadcasting is on.
		container_solarAngle.SetActive(broadcastSolarAngle);
		
		uiToggle_broadcastSolarAngle.uiToggle.toggle.SetIsOnWithoutNotify(broadcastSolarAngle);
		
		dsSlot_solarAngle_output.setState(dsc.outputSlot_solarAngle);
	}
	
	private void pushDataToNative()
	{
		byte[] newData = MessagePackSerializer.Serialize(dsc, GlobalStateManager.msgp_options_fast);
		
		GameRoot.addLockstepEvent(
			new SetDataSystemControlsEvent(
				relatedEntityId,
				BuildableObjectTemplate.BuildableObjectType.SolarPanel,
				newData,
				relatedEntityBOT.id
			)
		);
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		if (checkmark == uiToggle_broadcastSolarAngle)
		{
			dsc.broadcastSolarAngle = (value) ? IOBool.iotrue : IOBool.iofalse;
		}
		
		refreshUI();
		pushDataToNative();
	}

	/// <summary>
	/// No dropdown maps to a field here, so this only redraws and re-sends dsc as it is.
	/// </summary>
	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		refreshUI();
		pushDataToNative();
	}

	public override void onSlotChange(DataSystemSlot slot, int value)
	{
		if (slot == dsSlot_solarAngle_output)
		{
			// A slot other than the output slot leaves dsc unchanged but is still pushed.
			dsc.outputSlot_solarAngle = value;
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
