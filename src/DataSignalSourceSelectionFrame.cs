/*
 * Lets the player set a source slot to a pair of signal and integer value, passed back to the
 * owning DSF_Base through onSourceSlotChange. Clicking a signal does not commit anything: it only
 * records nextSignalToSet and moves the border highlight. The pair is sent when the player saves
 * through onClick_saveConst, or cleared through onClick_unset. Init builds one hidden shared
 * instance with a slot per template, each created in source mode so its clicks route here.
 * showFrame preloads the slot's current signal and value and opens the matching category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataSignalSourceSelectionFrame : UIFrame {
	/// <summary>
	/// Only instance, made in Init; every static member uses it.
	/// </summary>
	private static DataSignalSourceSelectionFrame singleton;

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
	//signal category selection buttons
	public UIButton uiButton_cat_items;
	public UIButton uiButton_cat_elements;
	public UIButton uiButton_cat_custom;
	
	public UIInputField uiInputField_searchBar;
	
	//current data of showFrame
	private DSF_Base relatedParent;
	private DataSystemSourceSlot relatedSlot;
	/// <summary>
	/// Maps each signal to its slot so refreshSelectedSignal can highlight the chosen one; Add
	/// throws if a signal comes up twice.
	/// </summary>
	private Dictionary<IDataSignal, DataSystemSignalSelectionSlot> dict_sourceSlots = new Dictionary<IDataSignal, DataSystemSignalSelectionSlot>();
	private List<KeyValuePair<string, DataSystemSignalSelectionSlot>> list_slotNamePairs = new List<KeyValuePair<string, DataSystemSignalSelectionSlot>>();
	/// <summary>
	/// Signal picked in the open frame but not yet saved; null means none is picked.
	/// </summary>
	private IDataSignal nextSignalToSet;
	private ColorBlock cb_original;
	private ColorBlock cb_selected;
	
	//called only on client :)
	public static void Init() {
		singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSourceSelectionFrame, GameRoot.getDefaultCanvas().transform, false).GetComponent<DataSignalSourceSelectionFrame>();
		
		//generate custom signal slots
		foreach (DataSignalTemplate dataSignalTemplate in ItemTemplateManager.getAllDataSignalTemplates().Values.OrderBy(x => x.getCustomSortOrder()).ThenBy(x => x.name)) {
			
			//skip the special "each" signal
			if(dataSignalTemplate.identifier == "_base_each") continue;
			
			DataSystemSignalSelectionSlot singleSlot = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionSlot, singleton.subContainer_custom_slots.transform, false).GetComponent<DataSystemSignalSelectionSlot>();
			// The true flag makes this slot's clicks go to this frame's onSignalClick.
			singleSlot.init(dataSignalTemplate, true);
			
			singleton.dict_sourceSlots.Add(dataSignalTemplate, singleSlot);
			singleton.list_slotNamePairs.Add(new KeyValuePair<string, DataSystemSignalSelectionSlot>(dataSignalTemplate.getName(), singleSlot));
		}
		
		//generate element slots
		foreach (ElementTemplate elementTemplate in ItemTemplateManager.getAllElementTemplates().Values.OrderBy(x => x.getCustomSortOrder()).ThenBy(x => x.name)) {
			DataSystemSignalSelectionSlot singleSlot = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionSlot, singleton.subContainer_elements_slots.transform, false).GetComponent<DataSystemSignalSelectionSlot>();
			singleSlot.init(elementTemplate, true);
			singleton.dict_sourceSlots.Add(elementTemplate, singleSlot);
			singleton.list_slotNamePairs.Add(new KeyValuePair<string, DataSystemSignalSelectionSlot>(elementTemplate.getName(), singleSlot));
		}

		//generate item slots
		foreach (ItemTemplate item in ItemTemplateManager.getAllItemTemplates().Values.OrderBy(x => x.getCustomSortOrder()).ThenBy(x => x.name)) {
			// Hidden items and items that skip running-index generation get no slot.
			if (!item.skipDataSignalForRunningIdxGeneration() && !item.isHiddenItem) {
				DataSystemSignalSelectionSlot singleSlot = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSignalSelectionSlot, singleton.subContainer_items_slots.transform, false).GetComponent<DataSystemSignalSelectionSlot>();
				singleSlot.init(item, true);
				singleton.dict_sourceSlots.Add(item, singleSlot);
				singleton.list_slotNamePairs.Add(new KeyValuePair<string, DataSystemSignalSelectionSlot>(item.getName(), singleSlot));
			}
		}
		
		//init button coloring stuff
		singleton.cb_original = singleton.uiButton_cat_items.button.colors;
		singleton.cb_selected = singleton.cb_original;
		singleton.cb_selected.normalColor = new Color(1f, 0.5f, 0.0f);

		// Sets the default category and button colors before hiding; there is no signal/constant
		// tab here, since both are edited together.
		singleton.onClick_items();
		singleton.gameObject.SetActive(false);
	}

	public static void showFrame(DSF_Base parent, DataSystemSourceSlot slot) {
		// Reopening closes first so the cursor requirement added below stays balanced.
		if (singleton.gameObject.activeSelf) {
			hideFrame();
		}
		if (GameRoot.getClientCharacter() == null) {
			return;
		}
		// SetTextWithoutNotify skips the change callback, so the filter is reapplied by hand.
		singleton.uiInputField_searchBar.tmp_inputField.SetTextWithoutNotify("");
		singleton.onSearchBarUpdate();
		singleton.relatedParent = parent;
		singleton.relatedSlot = slot;
		// Starts from the slot's saved signal, so the highlight is correct and saving without a
		// click keeps that signal.
		singleton.nextSignalToSet = slot.relatedSignal;
		singleton.refreshSelectedSignal();
		singleton.uiInputField_constant.tmp_inputField.SetTextWithoutNotify(slot.relatedSignalValue.ToString());
		
		singleton.gameObject.SetActive(true);

		// A slot with no signal opens on items; otherwise the signal's template type picks the
		// tab.
		if (slot.relatedSignal == null || slot.relatedSignal is ItemTemplate) {
			singleton.onClick_items();
		}
		else if (slot.relatedSignal is ElementTemplate) {
			singleton.onClick_elements();
		}
		else if (slot.relatedSignal is DataSignalTemplate) {
			singleton.onClick_custom();
		}
		else {
			Debug.LogError("DataSignalSourceSelectionFrame.showFrame: Missing category handler.");
		}
		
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

	/// <summary>
	/// Only records the pick and updates the highlights; nothing reaches the parent until save.
	/// </summary>
	public static void onSignalClick(IDataSignal dataSignal) {
		singleton.nextSignalToSet = dataSignal;
		singleton.refreshSelectedSignal();
	}
	
	public void refreshSelectedSignal() {
		foreach (KeyValuePair<IDataSignal, DataSystemSignalSelectionSlot> kvp in dict_sourceSlots) {
			// Reference comparison against nextSignalToSet; when it is null, no slot is
			// highlighted.
			kvp.Value.setSelectedState(kvp.Key == nextSignalToSet);
		}
	}
	
	public void onClick_saveConst() {
		// An unparsable value sends Int32.MaxValue together with the chosen signal.
		int toSet = Int32.MaxValue;
		int i = uiInputField_constant.tmp_inputField.text.tryParseInt(out bool anyError);
		if (!anyError) {
			// Out-of-range values are clamped; for example 2100000000 becomes 2000000000.
			i = Mathf.Clamp(i, -2000000000, 2000000000);
			toSet = i;
		}
		if (relatedParent != null) {
			relatedParent.onSourceSlotChange(relatedSlot, nextSignalToSet, toSet);
		}
		hideFrame();
	}
	
	public void onClick_unset() {
		if (relatedParent != null) {
			// Clears the source: no signal, value 0.
			relatedParent.onSourceSlotChange(relatedSlot, null, 0);
		}
		hideFrame();
	}
	
	/// <summary>
	/// Each category handler shows its sub-container, resets all three buttons to cb_original and
	/// then marks its own button; the reset must come first.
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

	public void onSearchBarUpdate() {
		string pattern = uiInputField_searchBar.tmp_inputField.text;
		// An empty pattern shows every slot; otherwise a slot stays visible only if its display
		// name contains the pattern, ignoring case.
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
