/*
 * Base for data system frames bound to one entity. init records the entity id and template, then
 * hands itself to every checkmark, dropdown and data slot beneath it, so their events reach the
 * abstract handlers that subclasses implement.
 */
using UnityEngine;
using MessagePack;

public abstract class DSF_Base : MonoBehaviour
{
	protected ulong relatedEntityId;
	protected BuildableObjectTemplate relatedEntityBOT;

	public abstract void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value);
	public abstract void onDropdownChange(DSF_UI_Dropdown dropdown, uint value);
	public abstract void onSlotChange(DataSystemSlot slot, int value);
	public abstract void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value);

	public virtual void init(ulong entityId, BuildableObjectTemplate entityBOT)
	{
		relatedEntityId = entityId;
		relatedEntityBOT = entityBOT;

		// Unity's parameterless GetComponentsInChildren skips inactive GameObjects, so only
		// controls that are active at this moment get wired to this frame.
		DSF_UI_Checkmark[] childCheckmarks = GetComponentsInChildren<DSF_UI_Checkmark>();

		foreach (DSF_UI_Checkmark checkmark in childCheckmarks)
		{
			checkmark.init(this);
		}

		DSF_UI_Dropdown[] childDropdowns = GetComponentsInChildren<DSF_UI_Dropdown>();

		foreach (DSF_UI_Dropdown dropdown in childDropdowns)
		{
			dropdown.init(this);
		}

		DataSystemSlot[] dataSystemSlots = GetComponentsInChildren<DataSystemSlot>();

		foreach (DataSystemSlot slot in dataSystemSlots)
		{
			slot.init(this);
		}
	}

	/// <summary>
	/// By default no special each, every or any signal is offered for a slot; subclasses override
	/// this to allow them.
	/// </summary>
	public virtual void getSpecialSignalVisibilityStates(DataSystemSlot slot, out bool eachAllowed, out bool everyAllowed, out bool anyAllowed)
	{
		eachAllowed = false;
		everyAllowed = false;
		anyAllowed = false;
	}

	public virtual void onDataWriteCB()
	{

	}
}
