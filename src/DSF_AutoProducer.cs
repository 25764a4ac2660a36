/*
 * Edits an auto producer's data system settings. init copies the native entity's controls into
 * dsc, and refreshUI mirrors dsc onto the controls: the enable-condition toggle, its two slots and
 * operator dropdown, and the items-produced pulse toggle. Each UI callback writes the changed
 * value into dsc, redraws, then serializes all of dsc and queues it as a
 * SetDataSystemControlsEvent instead of writing to native code directly. That event later writes
 * the settings back through autoProducerEntity_modifyDSC.
 */
using System.Runtime.InteropServices;

using UnityEngine;
using MessagePack;

public class DSF_AutoProducer : DSF_Base
{
	[DllImport("FoundryNative", EntryPoint = "autoProducerEntity_modifyDSC")]
	public static extern void autoProducerEntity_modifyDSC(ulong entityId, IOBool isRead, ref AutoProducerDataSystemControls dsc);

	public DSF_UI_Checkmark uiToggle_enableCondition;

	public DataSystemSlot dsSlot_enable_left;
	public DSF_UI_Dropdown uiDropdown_enable_operator;
	public DataSystemSlot dsSlot_enable_right;

	public DSF_UI_Checkmark uiToggle_pulseItemsProduced;

	public GameObject container_enabledCondition;

	/// <summary>
	/// Local copy of the native settings and the only state the handlers edit; it is serialized in
	/// full on every push, so each field must hold its current value.
	/// </summary>
	private AutoProducerDataSystemControls dsc;

	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);

		// Must follow base.init because it uses relatedEntityId; passing iotrue fills dsc from the
		// entity before refreshUI displays it.
		autoProducerEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI()
	{
		// The condition's slots and operator are hidden while the condition is off, but their
		// values stay in dsc and are still sent on each push.
		container_enabledCondition.SetActive(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);
		uiToggle_enableCondition.uiToggle.toggle.SetIsOnWithoutNotify(dsc.sleepStateCondition_isEnabled == IOBool.iotrue);

		dsSlot_enable_left.setState(dsc.leftSlot);
		uiDropdown_enable_operator.uiDropdown.tmp_dropdown.SetValueWithoutNotify((int)dsc.dsOperator);
		dsSlot_enable_right.setState(dsc.rightSlot);

		uiToggle_pulseItemsProduced.uiToggle.toggle.SetIsOnWithoutNotify(dsc.itemsProducedPulseEnabled == IOBool.iotrue);
	}

    private void pushDataToNative()
    {
		byte[] dscRaw = MessagePackSerializer.Serialize<AutoProducerDataSystemControls>(dsc, GlobalStateManager.msgp_options_fast);

		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.AutoProducer, dscRaw, relatedEntityBOT.id));
    }

    public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value)
	{
		if (checkmark == uiToggle_enableCondition)
		{
			dsc.sleepStateCondition_isEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}
		if(checkmark == uiToggle_pulseItemsProduced)
		{
			dsc.itemsProducedPulseEnabled = value ? IOBool.iotrue : IOBool.iofalse;
		}

		refreshUI();
		pushDataToNative();
	}

	public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
	{
		if (dropdown == uiDropdown_enable_operator)
		{
			// The dropdown index is stored as a byte; refreshUI casts it back to int to select the
			// same entry.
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
