/*
 * Lets the player pick the value of one data-system input slot, either as a signal (an item,
 * element or custom signal template) or as a plain integer constant, and writes the choice back to
 * the owning DSF_Base through onSlotChange. Init builds one shared hidden instance with a
 * clickable slot per template. showFrame binds that instance to a parent and slot and opens the
 * tab that matches the slot's current value. Signals and constants share one int: constants stay
 * within ±2000000000, signals are stored as running index + 2000000001, and Int32.MaxValue means
 * unset. Init must run before any other static member, since all of them go through singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataSignalSelectionFrame : UIFrame {
	/// <summary>
	/// Only instance, created in Init; every static method dereferences it.
	/// </summary>
	private static DataSignalSelectionFrame singleton;

	public GameObject container_selectionContainer;
	public GameObject container_signal;
	public GameObject container_constant;

	public UIInputField uiInputField_constant;
	
	//signal category container
	public GameObject subContainer_items;
	public GameObject subContainer_elements;
	public GameObject subContainer_custom;
	//signal slot container
	public GameObject subContainer_items_slots;
	public GameObject subContainer_elements_slots;
	public GameObject subContainer_custom_slots;

	public UIButton uiButton_signals;
	public UIButton uiButton_constants;
	//signal category selection buttons
	public UIButton uiButton_cat_items;
	public UIButton uiButton_cat_elements;
	public UIButton uiButton_cat_custom;
	
	public UIInputField uiInputField_searchBar;

	//current data of showFrame
	private DSF_Base relatedParent;
	private DataSystemSlot relatedSlot;
	/// <summary>
	/// Display name and slot for every generated slot across all three categories, filled once in
	/// Init and used by onSearchBarUpdate to filter.
	/// </summary>
	private List<KeyValuePair<string, DataSystemSignalSelectionSlot>> list_slotNamePairs = new List<KeyValuePair<string, DataSystemSignalSelectionSlot>>();
	/// <summary>
	/// Unselected button colors, copied from the items category button in Init; cb_selected is the
	/// same block with only the normal color changed.
	/// </summary>
	private ColorBlock cb_original;
	private ColorBlock cb_selected;

	/// <summary>
	/// Slots of the three special custom signals, shown or hidden by the parent in showFrame; each
	/// stays null if no template has the matching identifier, and showFrame needs all three.
	/// </summary>
	private DataSystemSignalSelectionSlot specialSlot_each;
	private DataSystemSignalSelectionSlot specialSlot_every;
	private DataSystemSignalSelectionSlot specialSlot_any;

	//called only on client :)
	public static void Init() {
		singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionFrame, GameRoot.getDefaultCanvas().transform, false).GetComponent<DataSignalSelectionFrame>();

		//generate custom signal slots
		foreach (DataSignalTemplate dataSignalTemplate in ItemTemplateManager.getAllDataSignalTemplates().Values.OrderBy(x => x.getCustomSortOrder()).ThenBy(x => x.name)) {
			DataSystemSignalSelectionSlot singleSlot = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionSlot, singleton.subContainer_custom_slots.transform, false).GetComponent<DataSystemSignalSelectionSlot>();
			singleSlot.init(dataSignalTemplate);
			singleton.list_slotNamePairs.Add(new KeyValuePair<string, DataSystemSignalSelectionSlot>(dataSignalTemplate.getName(), singleSlot));

			if (dataSignalTemplate.identifier == "_base_each") {
				singleton.specialSlot_each = singleSlot;
			}
			if (dataSignalTemplate.identifier == "_base_every") {
				singleton.specialSlot_every = singleSlot;
			}
			if (dataSignalTemplate.identifier == "_base_any") {
				singleton.specialSlot_any = singleSlot;
			}
		}
		
		//generate element slots
		foreach (ElementTemplate elementTemplate in ItemTemplateManager.getAllElementTemplates().Values.OrderBy(x => x.getCustomSortOrder()).ThenBy(x => x.name)) {
			DataSystemSignalSelectionSlot singleSlot = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionSlot, singleton.subContainer_elements_slots.transform, false).GetComponent<DataSystemSignalSelectionSlot>();
			singleSlot.init(elementTemplate);
			singleton.list_slotNamePairs.Add(new KeyValuePair<string, DataSystemSignalSelectionSlot>(elementTemplate.getName(), singleSlot));
		}

		//generate item slots
		foreach (ItemTemplate item in ItemTemplateManager.getAllItemTemplates().Values.OrderBy(x => x.getCustomSortOrder()).ThenBy(x => x.name)) {
			// Items that are hidden or flagged to skip running-index generation get no slot, so
			// they can't be chosen here.
			if (!item.skipDataSignalForRunningIdxGeneration() && !item.isHiddenItem) {
				DataSystemSignalSelectionSlot singleSlot = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionSlot, singleton.subContainer_items_slots.transform, false).GetComponent<DataSystemSignalSelectionSlot>();
				singleSlot.init(item);
				singleton.list_slotNamePairs.Add(new KeyValuePair<string, DataSystemSignalSelectionSlot>(item.getName(), singleSlot));
			}
		}
		
		//init button coloring stuff
		singleton.cb_original = singleton.uiButton_cat_items.button.colors;
		// ColorBlock is a struct, so this copy can be changed without touching cb_original.
		singleton.cb_selected = singleton.cb_original;
		singleton.cb_selected.normalColor = new Color(1f, 0.5f, 0.0f);

		// Sets the default tab (signals, items category) and the button colors before the frame is
		// hidden.
		singleton.onClick_signalType_signal();
		singleton.onClick_items();
		singleton.gameObject.SetActive(false);
	}

	public static void showFrame(DSF_Base parent, DataSystemSlot slot, bool disableConstants, bool disableSignals) {
		// Closing first keeps the cursor requirement count balanced, since every opening adds one.
		if (singleton.gameObject.activeSelf) {
			hideFrame();
		}
		// With no client character the frame stays closed, even if it was open before this call.
		if (GameRoot.getClientCharacter() == null) {
			return;
		}
		// SetTextWithoutNotify fires no change callback, so the filter is re-run by hand to show
		// every slot again.
		singleton.uiInputField_searchBar.tmp_inputField.SetTextWithoutNotify("");
		singleton.onSearchBarUpdate();
		singleton.relatedParent = parent;
		singleton.relatedSlot = slot;
		// The signal/constant tab buttons are only offered when both kinds of value are allowed.
		singleton.container_selectionContainer.SetActive(!disableConstants && !disableSignals);
		
		// A magnitude above 2000000000 means a signal and never a constant, because
		// onClick_saveConst clamps constants to ±2000000000.
		if (Mathf.Abs(slot.currentData) > 2000000000) { //is internal running idx
			singleton.onClick_signalType_signal();
			if (slot.currentData == Int32.MaxValue) { //unset
				singleton.onClick_items();
			}
			else {
				// Reverses the encoding from onSignalClick: a stored 2000000006 gives running
				// index 5, and the signal's type picks which category tab opens.
				IDataSignal dataSignal = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(slot.currentData - 2000000000 - 1);
				
				if (dataSignal is ItemTemplate) {
					singleton.onClick_items();
				}
				else if (dataSignal is ElementTemplate) {
					singleton.onClick_elements();
				}
				else if (dataSignal is DataSignalTemplate) {
					singleton.onClick_custom();
				}
				else {
					Debug.LogError("DataSignalSelectionFrame.showFrame: Missing category handler.");
				}
			}
			// A signal has no constant, so the constant field starts empty.
			singleton.uiInputField_constant.tmp_inputField.SetTextWithoutNotify("");
			
			// When signals are disabled, the constant tab is shown instead, still with an empty
			// field.
			if (disableSignals) { //override for disabled signals
				singleton.onClick_signalType_constant();
			}
		}
		else {
			singleton.onClick_signalType_constant();
			singleton.uiInputField_constant.tmp_inputField.SetTextWithoutNotify(slot.currentData.ToString());
		}

		//special signal visibility
		parent.getSpecialSignalVisibilityStates(slot, out bool showExA, out bool showExB, out bool showExC);
		singleton.specialSlot_each.gameObject.SetActive(showExA);
		singleton.specialSlot_every.gameObject.SetActive(showExB);
		singleton.specialSlot_any.gameObject.SetActive(showExC);

		singleton.gameObject.SetActive(true);
		GlobalStateManager.addCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
	}

	public static void hideFrame() {
		if (!singleton.gameObject.activeSelf) {
			return;
		}
		singleton.gameObject.SetActive(false);
		GlobalStateManager.removeCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
	}
	
	public void onClick_signalType_signal() {
		container_signal.SetActive(true);
		container_constant.SetActive(false);
		refreshSelectedTypeButtonColor();
		uiButton_signals.button.colors = cb_selected;
	}

	public void onClick_signalType_constant() {
		container_signal.SetActive(false);
		container_constant.SetActive(true);
		refreshSelectedTypeButtonColor();
		uiButton_constants.button.colors = cb_selected;
	}

	/// <summary>
	/// Encodes the pick as running index + 2000000001 (index 5 becomes 2000000006), which keeps it
	/// above the constant range, then closes the frame at once.
	/// </summary>
	public static void onSignalClick(IDataSignal dataSignal) {
		if (singleton.relatedParent != null) {
			singleton.relatedParent.onSlotChange(singleton.relatedSlot, dataSignal.getRunningIdx() + 2000000000 + 1);
		}
		hideFrame();
	}
	
	public void onClick_saveConst() {
		// If parsing fails, Int32.MaxValue is left in place, and showFrame reads it back as unset.
		int toSet = Int32.MaxValue;
		int i = uiInputField_constant.tmp_inputField.text.tryParseInt(out bool anyError);
		if (!anyError) {
			// Keeps the constant out of the range used by encoded signals; for example 2100000000
			// becomes 2000000000.
			i = Mathf.Clamp(i, -2000000000, 2000000000);
			toSet = i;
		}
		if (relatedParent != null) {
			relatedParent.onSlotChange(relatedSlot, toSet);
		}
		hideFrame();
	}
	
	/// <summary>
	/// Each category handler shows one sub-container, resets all category buttons to cb_original
	/// and then colors its own button; the reset must come first or the old highlight would stay.
	/// </summary>
	public void onClick_items() {
		subContainer_custom.gameObject.SetActive(false);
		subContainer_items.gameObject.SetActive(true);
		subContainer_elements.gameObject.SetActive(false);
		refreshSelectedButtonColor();
		uiButton_cat_items.button.colors = cb_selected;
	}
    
	public void onClick_elements() {
		subContainer_custom.gameObject.SetActive(false);
		subContainer_items.gameObject.SetActive(false);
		subContainer_elements.gameObject.SetActive(true);
		refreshSelectedButtonColor();
		uiButton_cat_elements.button.colors = cb_selected;
	}
    
	public void onClick_custom() {
		subContainer_custom.gameObject.SetActive(true);
		subContainer_items.gameObject.SetActive(false);
		subContainer_elements.gameObject.SetActive(false);
		refreshSelectedButtonColor();
		uiButton_cat_custom.button.colors = cb_selected;
	}

	private void refreshSelectedButtonColor() {
		uiButton_cat_items.button.colors = cb_original;
		uiButton_cat_elements.button.colors = cb_original;
		uiButton_cat_custom.button.colors = cb_original;
	}

	private void refreshSelectedTypeButtonColor() {
		uiButton_signals.button.colors = cb_original;
		uiButton_constants.button.colors = cb_original;
	}

	public void onSearchBarUpdate() {
		string pattern = uiInputField_searchBar.tmp_inputField.text;
		// An empty pattern shows all slots; otherwise a slot stays visible only if its display
		// name contains the pattern, ignoring case, so "ore" matches "Iron Ore".
		bool isEmpty = pattern == "";
		
		foreach (KeyValuePair<string, DataSystemSignalSelectionSlot> kvp in list_slotNamePairs) {
			if (isEmpty) {
				kvp.Value.gameObject.SetActive(true);
			}
			else {
				kvp.Value.gameObject.SetActive(kvp.Key.Contains(pattern, StringComparison.OrdinalIgnoreCase));
			}
		}
	}
	
	public void onClick_closeFrame() {
		hideFrame();
	}
	/// <summary>
	/// Close hook from UIFrame, handled the same way as the close button.
	/// </summary>
	public override void iec_triggerFrameClose() {
		hideFrame();
	}
}
