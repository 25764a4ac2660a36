/*
 * Panel with no controls of its own: init runs the base setup, and every handler calls refreshUI
 * and pushDataToNative, which are both empty, so nothing is redrawn and no lockstep event is
 * queued.
 */
using MessagePack;
using UnityEngine;
using UnityEngine.UI;

public class DSF_NoInteraction : DSF_Base
{
	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);
		
		refreshUI();
	}

	private void refreshUI()
	{
	}
	
	private void pushDataToNative()
	{
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		refreshUI();
		pushDataToNative();
	}

	public override void onSlotChange(DataSystemSlot slot, int value)
	{
		refreshUI();
		pushDataToNative();
	}

	public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value)
	{
		refreshUI();
		pushDataToNative();
	}
}
