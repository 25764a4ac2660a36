/*
 * Edits a data-source entity: up to MAX_SLOTS signal/value pairs it emits, and, for templates with
 * mode 1, a broadcast on/off toggle. Slot data lives in two parallel arrays indexed by slot
 * position, with each signal stored as its running index. init fills the arrays from native code,
 * and refreshUI turns the indices back into signals for the slot widgets. Edits go out as
 * ConfigureDataSourceEvent and ToggleDataSourceEvent lockstep events. Their processEvent methods
 * make the native calls, and the configure event then invokes DataSystemFrame.onDataWriteCB.
 */
using System.Collections.Generic;
using UnityEngine;
using MessagePack;
using System.Runtime.InteropServices;

public class DSF_DataSource : DSF_Base {
	/// <summary>
	/// Fixes the length of both arrays and of the event copies. A template asking for more slots
	/// still gets only 20 visible.
	/// </summary>
	public const int MAX_SLOTS = 20;

	public GameObject container_signals;
	public GameObject row_toggle;
	public UIText uiText_toggle;

	private List<DataSystemSourceSlot> list_sourceSlots = new List<DataSystemSourceSlot>();
	private int[] signalIdxArray = new int[MAX_SLOTS];
	private int[] signalValueArray = new int[MAX_SLOTS];

	private bool broadcastState;

	[DllImport("FoundryNative")]
	public static extern void dataSourceEntity_ioDSC(ulong entityId, 
					[In, Out] int[] array_signalIdx, [In, Out] int[] array_signalValues, int arraySize, IOBool isRead);

	[DllImport("FoundryNative")]
	public static extern void dataSourceEntity_setBroadcastState(ulong entityId, IOBool newState);

	[DllImport("FoundryNative")]
	public static extern void dataSourceEntity_getBroadcastState(ulong entityId, ref byte out_state);

	public override void init(ulong entityId, BuildableObjectTemplate entityBOT) {
		base.init(entityId, entityBOT);
		
		if(list_sourceSlots.Count == 0) {
			// Instantiate the max amount of slots once.
			// We'll hide irrelevant slots later :)
			for(int i = 0; i < MAX_SLOTS; i++) {
				DataSystemSourceSlot source_slot = GameObject.Instantiate(ResourceDB.ui_dataSignalSourceSlot, container_signals.transform, false).GetComponent<DataSystemSourceSlot>();
				list_sourceSlots.Add(source_slot);
			}
		}

		// Activate N of the MAX slots, where N is defined by our BOT.
		for(int i = 0; i < MAX_SLOTS; i++) {
			// For example, a template with 4 signal slots shows slots 0 to 3 and hides 4 to 19.
			// Hidden slots keep their array entries and are still sent.
			list_sourceSlots[i].gameObject.SetActive(i < entityBOT.dataSourceEntity_signalSlots);
		}

		row_toggle.gameObject.SetActive(entityBOT.dataSourceEntity_mode == 1);

		byte state = 0;
		dataSourceEntity_getBroadcastState(entityId, ref state);
		// Only a native state of exactly 1 counts as on.
		broadcastState = (state == 1 ? true : false);
		refreshBroadcastUI();

		// The smaller array length bounds the native read. Here that is 20, since both arrays are
		// sized by MAX_SLOTS.
		dataSourceEntity_ioDSC(relatedEntityId, signalIdxArray, signalValueArray, Mathf.Min(signalIdxArray.Length, signalValueArray.Length), IOBool.iotrue);
		refreshUI();
	}

	private void refreshUI() {
		int slotIdx = 0;
		foreach(var source_slot in list_sourceSlots) {
			IDataSignal signal = null;
			// int.MaxValue marks an empty slot, and negative indices are also treated as empty, so
			// the widget gets a null signal.
			if(signalIdxArray[slotIdx] != int.MaxValue && signalIdxArray[slotIdx] >= 0) {
				signal = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(signalIdxArray[slotIdx]);
			}

			source_slot.setData(this, signal, signalValueArray[slotIdx]);
			slotIdx += 1;
		}
	}
	
	private void pushDataToNative() {
		GameRoot.addLockstepEvent(new ConfigureDataSourceEvent(relatedEntityId, signalIdxArray, signalValueArray));
	}

	public override void onCheckmarkChange(DSF_UI_Checkmark checkmark, bool value) {

		refreshUI();
		pushDataToNative();
	}

    public override void onDropdownChange(DSF_UI_Dropdown dropdown, uint value)
    {
		refreshUI();
		pushDataToNative();
	}

    public override void onSlotChange(DataSystemSlot slot, int value) {
		refreshUI();
		pushDataToNative();
	}

    public override void onSourceSlotChange(DataSystemSourceSlot slot, IDataSignal signal, int value) {

		int slotIdx = 0;
		foreach(var source_slot in list_sourceSlots) {
			if(source_slot == slot) {
				// A null signal is stored as int.MaxValue, the empty marker refreshUI checks. The
				// widget is matched by reference, so a slot not in the list changes nothing.
				signalIdxArray[slotIdx] = signal == null ? int.MaxValue : signal.getRunningIdx();
				signalValueArray[slotIdx] = value;

				break;
			}

			slotIdx += 1;
		}

		refreshUI();
		pushDataToNative();
	}

	public void onClick_toggleBroadcast() {
		broadcastState = !broadcastState;

		refreshBroadcastUI();

		// The local flag and label flip at once. The native state is set when this event's
		// processEvent runs.
		GameRoot.addLockstepEvent(new ToggleDataSourceEvent(relatedEntityId, broadcastState));
	}

	private void refreshBroadcastUI() {
		if(broadcastState) {
			uiText_toggle.setText(PoMgr._po("DSF_DS_BC_ON", "Broadcast Signal: <b><color=green>On</color></b>"));
		} else {
			uiText_toggle.setText(PoMgr._po("DSF_DS_BC_OFF", "Broadcast Signal: <b><color=red>Off</color></b>"));
		}
	}
}

[MessagePackObject]
public class ToggleDataSourceEvent : GameRoot.LockstepEvent {

	[Key(0)]
	public ulong entityId;
	[Key(1)]
	public bool newState;

	public ToggleDataSourceEvent(ulong entityId, bool newState) {
		this.entityId = entityId;
		this.newState = newState;
	}

	public override void processEvent() {
		DSF_DataSource.dataSourceEntity_setBroadcastState(this.entityId, this.newState ? IOBool.iotrue : IOBool.iofalse);
	}
}

[MessagePackObject]
public class ConfigureDataSourceEvent : GameRoot.LockstepEvent {

	[Key(0)]
	public ulong entityId;
	[Key(1)]
	public int[] signalIdxArray;
	[Key(2)]
	public int[] signalValueArray;

	public ConfigureDataSourceEvent(ulong entityId, int[] signalIdxArray, int[] signalValueArray) {
		this.entityId = entityId;
		// Fresh MAX_SLOTS-length arrays are filled so later edits to the frame's arrays do not
		// alter a queued event. Shorter inputs leave trailing zeros, and longer ones are cut.
		this.signalIdxArray = new int[DSF_DataSource.MAX_SLOTS];
		this.signalValueArray = new int[DSF_DataSource.MAX_SLOTS];
		System.Array.Copy(signalIdxArray, this.signalIdxArray, Mathf.Min(signalIdxArray.Length, this.signalIdxArray.Length));
		System.Array.Copy(signalValueArray, this.signalValueArray, Mathf.Min(signalValueArray.Length, this.signalValueArray.Length));
	}

	public override void processEvent() {
		// isRead is iofalse here, so the arrays are written into the native entity before the
		// frame callback runs.
		DSF_DataSource.dataSourceEntity_ioDSC(this.entityId, this.signalIdxArray, this.signalValueArray, Mathf.Min(this.signalIdxArray.Length, this.signalValueArray.Length), IOBool.iofalse);
		DataSystemFrame.onDataWriteCB();
	}
}
