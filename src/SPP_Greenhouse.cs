/*
 * Builds and refreshes the greenhouse screen panel. init sizes the grid by the total input cell
 * count and takes item and elemental slots from GameRoot object pools. It then parents those slots
 * under the input and output containers. updatePanel polls greenhouse data with fixed-size buffer
 * arrays and feeds each slot with its buffer and usage rate. Input item slots come first in those
 * buffers, and the output slot reads the buffer after them. OnDestroy returns the pooled slots
 * unless the game is exiting to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using CubeInterOp;
using Object = UnityEngine.Object;

public class SPP_Greenhouse : ScreenPanelProfile_Native {

	public GameObject slotContainer_input;
    public GameObject slotContainer_output;
    public Image uiImage_progressBar;
	public UIText uiText_progressBar;
	public UIText uiText_infoText;
    
	public GridLayoutGroup gridLayoutGroup_inputSlots;

	private ScreenPanel_ItemSlot[] itemSlots_input;
    private ScreenPanel_ItemSlot itemSlot_output;
    private ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input;
    private ulong _cache_lastSetSeedId = ulong.MaxValue;


    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel) {
		base.init(bgo, parentPanel);
        
        //set up ui elements
        int totalInputCells = relatedBOT.greenhouse_input_item_templates.Length + 1 + relatedBOT.greenhouse_input_elemental_templates.Length;
        // The total counts the item templates plus one extra item slot plus the elemental
        // templates. Two items and one elemental give 4 cells, so cells are 200×260. Seven or more
        // cells use the smallest size.
        if (totalInputCells <= 4) {
		    gridLayoutGroup_inputSlots.cellSize = new Vector2(200f, 260f);
        } else if (totalInputCells <= 6) {
            gridLayoutGroup_inputSlots.cellSize = new Vector2(150f, 195f);
        } else {
            gridLayoutGroup_inputSlots.cellSize = new Vector2(120f, 156f);
        }
        
        // Item slot index 0 is the extra slot, and index i ≥ 1 corresponds to template i−1.
        itemSlots_input = new ScreenPanel_ItemSlot[relatedBOT.greenhouse_input_item_templates.Length + 1];
        itemSlotsElemental_input = new ScreenPanel_ItemSlotElemental[3];
        //create material cells
        if (relatedBOT.greenhouse_input_item_templates != null) {
            for (uint i = 0; i < relatedBOT.greenhouse_input_item_templates.Length + 1; ++i) {
                itemSlots_input[i] = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
                itemSlots_input[i].transform.SetParent(slotContainer_input.transform, false);
                itemSlots_input[i].applySlotStyleBasedOnRowItems(totalInputCells);
            }
        }

        if (relatedBOT.greenhouse_input_elemental_templates != null) {
            for (uint i = 0; i < relatedBOT.greenhouse_input_elemental_templates.Length; ++i) {
                itemSlotsElemental_input[i] = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
                itemSlotsElemental_input[i].transform.SetParent(slotContainer_input.transform, false);
                itemSlotsElemental_input[i].applySlotStyleBasedOnRowItems(totalInputCells);
            }
        }

        // The output slot is styled by the item-slot count rather than by the total cell count.
        itemSlot_output = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
        itemSlot_output.transform.SetParent(slotContainer_output.transform, false);
        itemSlot_output.applySlotStyleBasedOnRowItems(relatedBOT.greenhouse_input_item_templates.Length + 1);
        uiText_infoText.setText(PoMgr._po("SPP_GREENHOUSE_ACCEPTS_ITEM_OF_TYPE", "The greenhouse is used to farm additional plant and tree seeds. It has a {0}% chance to create an additional seed per production cycle, otherwise it will output a single seed.", relatedBOT.greenhouse_doubleOutputPercentChance));
        uiText_progressBar.setText(PoMgr._po("SPP_GREENHOUSE_WAITING_FOR_ITEM", "Waiting for item..."));
    }

	public override void updatePanel() {
		GreenhousePollingUpdateData pd = new GreenhousePollingUpdateData();
		IOFluidBoxPollingData[] ioFluidBoxPollingData = new IOFluidBoxPollingData[8];
		// The output buffer is read at index template count + 1, right after the input item
		// buffers.
		ItemBufferPollingUpdateData[] ibpuds = new ItemBufferPollingUpdateData[6];
		if (GreenhouseGO.greenhouseEntity_queryPollingData(relatedEntityId, ref pd, ibpuds, (uint)ibpuds.Length, ioFluidBoxPollingData, (uint)ioFluidBoxPollingData.Length) == 0) {
			return;
		}
		refreshGenericScreenPanelData(pd.genericData);

		//replace loading text with current partialy completed seed item's text
		if (pd.seedItemTemplateId != 0) {
            ItemTemplate seedTemplate = ItemTemplateManager.getItemTemplate(pd.seedItemTemplateId);
			// The progress text changes only when a different seed starts. While the seed id is 0,
			// it keeps whatever it last showed.
			if(_cache_lastSetSeedId != seedTemplate.id) {
				uiText_progressBar.setText(seedTemplate.name);
				_cache_lastSetSeedId = seedTemplate.id;
            }
        }
		//used for progressBar
		uiImage_progressBar.fillAmount = pd.uiProgress;

		//update item buffer slots input materials 
		for (int i = 0; i < relatedBOT.greenhouse_input_item_templates.Length + 1; ++i) {

			// The extra slot at index 0 shows no rate.
			double itemsPerMin = 0;
			//calculation usage per minute of input items
			if (i != 0) {
				// The rate is 60000 / craftingTimeMs cycles per minute times the template amount.
				// A 30000 ms cycle gives 2 cycles per minute, so an amount of 3 gives 6 per
				// minute.
				itemsPerMin = ((1f / ((float)relatedBaseBOT.greenhouse_craftingTimeMs / 1000f)) * 60f) * relatedBOT.greenhouse_input_item_templates[i - 1].Value;
			}
			itemSlots_input[i].slotUpdateNative(ibpuds[i], itemsPerMin);
		}
		for (int i = 0; i < relatedBOT.greenhouse_input_elemental_templates.Length; ++i) {

			double itemsPerMin = 0;
			//calculation usage per minute of input items
			if (i < relatedBOT.greenhouse_input_elemental_templates.Length) {
				// Uses the same per-cycle rate as the item slots, applied to the elemental
				// template amount.
				itemsPerMin = ((1f / ((float)relatedBaseBOT.greenhouse_craftingTimeMs / 1000f)) * 60f) * relatedBOT.greenhouse_input_elemental_templates[i].Value;
			}
			itemSlotsElemental_input[i].slotUpdateNative(ioFluidBoxPollingData[i], itemsPerMin);
		}

		//update item buffer slot output material 
		itemSlot_output.slotUpdateNative(ibpuds[relatedBOT.greenhouse_input_item_templates.Length + 1]);

	}

	private void OnDestroy() {
		// When exiting to the main menu the slots are not returned to their pools.
		if (!GameRoot.ExitToMainMenuCalled) { //return cells to pool
            for (int i = 0; i < itemSlots_input.Length; ++i) {
                if (itemSlots_input[i] != null) {
                    GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_input[i].gameObject);
                    // Each reference is nulled after return, so a repeated call cannot return the
                    // same object twice.
                    itemSlots_input[i] = null;
                }
            }
            if (itemSlot_output != null) {
                GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlot_output.gameObject);
                itemSlot_output = null;
            }
            for (int i = 0; i < itemSlotsElemental_input.Length; ++i) {
                if (itemSlotsElemental_input[i] != null) {
                    GameRoot.getSppItemElementalSlotDoubleTextObjectPool().returnObject(itemSlotsElemental_input[i].gameObject);
                    itemSlotsElemental_input[i] = null;
                }
            }
        }
	}

	public void onClick_manageInventory() {
        InventoryFrame.viewItemBufferModule(relatedEntityId);
	}

	public void onClick_quickInsert() {
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}

	public void onClick_quickTake() {
		GameRoot.addLockstepEvent(new ItemQuickTakeEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
