/*
 * Battery data system frame with a single output slot. init reads the battery's controls from
 * native code into dsc. A slot change updates dsc.outputSlot, redraws the slot and queues all of
 * dsc in a SetDataSystemControlsEvent tagged Battery.
 */
using System.Runtime.InteropServices;

using MessagePack;
using UnityEngine;

public class DSF_Battery : DSF_Base
{
	[DllImport("FoundryNative", EntryPoint = "batteryEntity_modifyDSC")]
	public static extern void batteryEntity_modifyDSC(ulong entityId, IOBool isRead, ref BatteryDataSystemControls dsc);

	public DataSystemSlot dsSlot_output;

	private BatteryDataSystemControls dsc;

	public override void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		base.init(entityId, entityBOT);

		// Needs relatedEntityId, which base.init sets above; iotrue fills dsc from the entity.
		batteryEntity_modifyDSC(relatedEntityId, IOBool.iotrue, ref dsc);

		refreshUI();
	}

	private void refreshUI()
	{
		dsSlot_output.setState(dsc.outputSlot);
	}

    private void pushDataToNative()
    {
		byte[] dscRaw = MessagePackSerializer.Serialize<BatteryDataSystemControls>(dsc, GlobalStateManager.msgp_options_fast);

		GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Battery, dscRaw, relatedEntityBOT.id));
    }

    /// <summary>
    /// No checkmark here maps to a battery setting, so this only redraws and re-sends dsc
    /// unchanged.
    /// </summary>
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
		if (slot == dsSlot_output)
		{
			dsc.outputSlot = value;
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
