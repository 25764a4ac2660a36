/*
 * Lets the player choose which item or currency a sales warehouse or an assembly-line end consumer
 * takes. Awake builds one entry per sales template and sorts it into one of three groups.
 * showFrame activates only the group that matches the entity's type. A choice goes out as a
 * SalesWarehouseConfigEvent through lockstep, and processEvent calls the native setter for that
 * type. Init must have run before showFrame or hideFrame, because both use singleton without a
 * null check.
 */
using MessagePack;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class SalesWarehouseConfigFrame : UIFrame {
	static SalesWarehouseConfigFrame singleton;

	public GameObject container_salesItems;

	// data
	Dictionary<ulong, SalesWarehouseConfigItemEntry> dict_entries_items = new Dictionary<ulong, SalesWarehouseConfigItemEntry>();
	/// <summary>
	/// Keyed by item template id. A duplicate id would make Add throw in Awake.
	/// </summary>
	Dictionary<ulong, SalesWarehouseConfigItemEntry> dict_entries_items_al = new Dictionary<ulong, SalesWarehouseConfigItemEntry>();
	Dictionary<ulong, SalesWarehouseConfigItemEntry> dict_entries_currencies = new Dictionary<ulong, SalesWarehouseConfigItemEntry>();

	/// <summary>
	/// Set by showFrame and read by onClick_unset. Each entry keeps its own copy through setData.
	/// </summary>
	ulong relatedEntityId;

	public static void Init() {
		// The new instance's Awake assigns singleton.
		Instantiate(ResourceDB.ui_salesWarehouseConfigFrame, GameRoot.getDefaultCanvas().transform, false);
	}

	public override void Awake() {
		base.Awake();
		singleton = this;
		
		foreach (var itemTemplate in ItemTemplateManager.getAllSalesItemTemplates().Values) {
			// Templates flagged SALES_ITEM_ASSEMBLY_LINE go to the assembly-line group, and all
			// other sales items go to the plain item group.
			if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_ITEM_ASSEMBLY_LINE)) {
				var uiSalesItemEntry = Instantiate(ResourceDB.ui_salesWarehouseConfigItemEntry, container_salesItems.transform, false).GetComponent<SalesWarehouseConfigItemEntry>();
				uiSalesItemEntry.init(itemTemplate);
				dict_entries_items_al.Add(itemTemplate.id, uiSalesItemEntry);
			} else {
				var uiSalesItemEntry = Instantiate(ResourceDB.ui_salesWarehouseConfigItemEntry, container_salesItems.transform, false).GetComponent<SalesWarehouseConfigItemEntry>();
				uiSalesItemEntry.init(itemTemplate);
				dict_entries_items.Add(itemTemplate.id, uiSalesItemEntry);
			}
		}

		foreach (var itemTemplate in ItemTemplateManager.getAllSalesCurrencyTemplates().Values) {
			var uiSalesItemEntry = Instantiate(ResourceDB.ui_salesWarehouseConfigItemEntry, container_salesItems.transform, false).GetComponent<SalesWarehouseConfigItemEntry>();
			uiSalesItemEntry.init(itemTemplate);
			dict_entries_currencies.Add(itemTemplate.id, uiSalesItemEntry);
		}
		
		// The frame starts hidden. showFrame and hideFrame use activeSelf as the open state.
		singleton.gameObject.SetActive(false);
	}

	public static void showFrame(ulong relatedEntityId) {
		// A repeated show is ignored, so the cursor requirement and open sound happen once per
		// opening.
		if (singleton.gameObject.activeSelf) return;

		if (GameRoot.getClientCharacter() == null) return;

		singleton.hideAllEntries();

		// The warehouse type wins, then the end consumer. Any other entity gets the currency
		// group, the same order processEvent follows.
		var isItemConfig = EntityManager.checkForEntityType(relatedEntityId, (ulong) EntityTypes.SalesItemWarehouseEntity);
		var isItemConfigAL = EntityManager.checkForEntityType(relatedEntityId, (ulong) EntityTypes.ALEndConsumer);

		singleton.relatedEntityId = relatedEntityId;
		if (isItemConfig) {
			foreach (var uiSalesItemEntry in singleton.dict_entries_items.Values) {
				uiSalesItemEntry.setData(relatedEntityId);
				uiSalesItemEntry.gameObject.SetActive(true);
			}
		} else {
			if (isItemConfigAL) {
				foreach (var uiSalesItemEntry in singleton.dict_entries_items_al.Values) {
					uiSalesItemEntry.setData(relatedEntityId);
					uiSalesItemEntry.gameObject.SetActive(true);
				}
			} else {
				foreach (var uiSalesItemEntry in singleton.dict_entries_currencies.Values) {
					uiSalesItemEntry.setData(relatedEntityId);
					uiSalesItemEntry.gameObject.SetActive(true);
				}
			}
		}

		// show frame
		singleton.gameObject.SetActive(true);
		GlobalStateManager.addCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
	}

	public static void hideFrame() {
		if (!singleton.gameObject.activeSelf) return;

		// hide frame
		singleton.gameObject.SetActive(false);
		GlobalStateManager.removeCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
	}

	private void hideAllEntries() {
		// items
		foreach (var salesEntry in singleton.dict_entries_items.Values) {
			salesEntry.gameObject.SetActive(false);
		}

		// items assembly line output
		foreach (var salesEntry in singleton.dict_entries_items_al.Values) {
			salesEntry.gameObject.SetActive(false);
		}

		// currencies
		foreach (var salesEntry in singleton.dict_entries_currencies.Values) {
			salesEntry.gameObject.SetActive(false);
		}
	}
	
	public void onClick_unset() {
		// Template id 0 is sent to clear the selection.
		GameRoot.addLockstepEvent(new SalesWarehouseConfigEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash, 0));
		hideFrame();
	}

	public void onClick_closeFrame() {
		hideFrame();
	}

	public override void iec_triggerFrameClose() {
		hideFrame();
	}
}

[MessagePackObject(false)]
public class SalesWarehouseConfigEvent : GameRoot.LockstepEvent {
	[Key(0)]
	public ulong entityId;
	
	[Key(1)]
	public ulong characterHash;

	[Key(2)]
	public ulong itemTemplateId;

	/// <summary>
	/// Keys 0 to 2 fix the MessagePack field order for the lockstep transport.
	/// </summary>
	public SalesWarehouseConfigEvent(ulong entityId, ulong characterHash, ulong itemTemplateId) {
		this.entityId = entityId;
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
	}

	[DllImport("FoundryNative")]
	public static extern int salesItemWarehouseEntity_setItemTemplate(ulong entityId, ulong itemTemplateId);

	[DllImport("FoundryNative")]
	public static extern int alEndConsumer_setItemTemplate(ulong entityId, ulong itemTemplateId);

	[DllImport("FoundryNative")]
	public static extern void alEndConsumer_emptyItems(ulong entityId);

	[DllImport("FoundryNative")]
	public static extern int salesCurrencyWarehouseEntity_setItemTemplate(ulong entityId, ulong itemTemplateId);

	public override void processEvent() {
		// Events from characters that are not known are logged and dropped without touching the
		// entity.
		if (CharacterManager.getByUsernameHash(characterHash) == null) {
			Debug.LogWarning($"{nameof(SalesWarehouseConfigEvent)}: missing character hash \"{characterHash}\"");
			return;
		}

		// Any entity that is neither type is treated as a currency warehouse. The native return
		// values are not read.
		if (EntityManager.checkForEntityType(entityId, (ulong) EntityTypes.SalesItemWarehouseEntity)) {
			salesItemWarehouseEntity_setItemTemplate(entityId, itemTemplateId);
		} else if (EntityManager.checkForEntityType(entityId, (ulong) EntityTypes.ALEndConsumer)) {
			alEndConsumer_setItemTemplate(entityId, itemTemplateId);
		} else {
			salesCurrencyWarehouseEntity_setItemTemplate(entityId, itemTemplateId);
		}
	}
}
