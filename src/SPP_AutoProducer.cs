/*
 * Drives an auto producer's panel, which shows its recipe, progress, fuel and a varying number of
 * pooled item slots. init shows or hides the fuel managers according to the building template and
 * keeps the quick-insert button's colours. Each updatePanel fills a nine-entry buffer array from
 * the native entity and updates the recipe text only when the recipe changes. It then resizes the
 * slot objects through initSlotsForStaticCount and feeds each slot its buffer and per-minute rate.
 * OnDestroy shrinks both slot sets to zero, which returns their objects to the shared pool.
 */
using System;
using CubeInterOp;
using UnityEngine;
using UnityEngine.UI;

public class SPP_AutoProducer : ScreenPanelProfile_Native
{
	public Image uiImage_progressBar;
	public UIText uiText_production;
	public UIText uiText_infoText;

	public GameObject container_input;
	public GameObject container_output;

	public GameObject slotContainer_input;
	public GameObject slotContainer_output;

	public SP_FuelMgrSolid fuelMgrSolid;
	public SP_FuelMgrElemental fuelMgrElemental;

	public Button uiButton_manageInventory;
	public Button uiButton_quickTake;
	public Button uiButton_quickInsert;
	public GridLayoutGroup gridLayoutGroup_inputSlots;
	public GridLayoutGroup gridLayoutGroup_outputSlots;

	/// <summary>
	/// Captured in init so the button can go back to its editor colours after the grey "waiting"
	/// colours.
	/// </summary>
	private ColorBlock originalQuickInsertColorBlock;

	/// <summary>
	/// Each array holds up to eight pooled slots; only the indices below the matching cached count
	/// are non-null.
	/// </summary>
	private ScreenPanel_ItemSlot[] itemSlots_input = new ScreenPanel_ItemSlot[8];
	private ScreenPanel_ItemSlot[] itemSlots_output = new ScreenPanel_ItemSlot[8];
	private ulong _cache_lastSetCraftingRecipeId = ulong.MaxValue;
	/// <summary>
	/// Both counts start at 0, matching the empty arrays, so the first call only adds slots.
	/// </summary>
	private int _cache_visibleInputSlots;
	private int _cache_visibleOutputSlots;

	/// <summary>
	/// Brings the live slot objects in line with the requested counts by comparing them with the
	/// cached counts. When a count drops, the slots from the new count up to the old one go back to
	/// the pool and are cleared; when it rises, new slots are taken from the pool. Counts must not
	/// exceed eight, the length of the arrays.
	/// </summary>
	private void initSlotsForStaticCount(int visibleInputSlots, int visibleOutputSlots, int slotFontSize,
		ScreenPanel_ItemSlot[] itemSlots_input, Transform slotContainer_input,
		ScreenPanel_ItemSlot[] itemSlots_output, Transform slotContainer_output,
		GridLayoutGroup glg_input, GridLayoutGroup glg_output
	)
	{
		if (visibleInputSlots != _cache_visibleInputSlots)
		{
			if (visibleInputSlots < _cache_visibleInputSlots)
			{
				for (int i = visibleInputSlots; i < _cache_visibleInputSlots; i++)
				{
					GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_input[i].gameObject);
					itemSlots_input[i] = null;
				}
			}
			else
			{
				for (int i = _cache_visibleInputSlots; i < visibleInputSlots; i++)
				{
					itemSlots_input[i] = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
					// Passing false keeps the slot's local layout rather than its world position,
					// so the grid places it.
					itemSlots_input[i].transform.SetParent(slotContainer_input, false);

					// Each newly added slot is styled for the new total count; slots kept from
					// before are not restyled here.
					itemSlots_input[i].applySlotStyleBasedOnRowItems(visibleInputSlots);
				}
			}

			if (visibleInputSlots <= 4)
			{
				glg_input.cellSize = new Vector2(200, 260);
			}
			else if (visibleOutputSlots <= 6)
			{
				glg_input.cellSize = new Vector2(150, 195);
			}
			else
			{
				glg_input.cellSize = new Vector2(120, 156);
			}

			_cache_visibleInputSlots = visibleInputSlots;
		}

		if (visibleOutputSlots != _cache_visibleOutputSlots)
		{
			if (visibleOutputSlots < _cache_visibleOutputSlots)
			{
				for (int i = visibleOutputSlots; i < _cache_visibleOutputSlots; i++)
				{
					GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_output[i].gameObject);
					itemSlots_output[i] = null;
				}
			}
			else
			{
				for (int i = _cache_visibleOutputSlots; i < visibleOutputSlots; i++)
				{
					itemSlots_output[i] = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
					itemSlots_output[i].transform.SetParent(slotContainer_output, false);

					itemSlots_output[i].applySlotStyleBasedOnRowItems(visibleOutputSlots);
				}
			}

			// Cell size shrinks as the count grows: up to 4 slots get 200x260, 5 or 6 get 150x195,
			// and 7 or 8 get 120x156. For example, 6 outputs give 150x195.
			if (visibleOutputSlots <= 4)
			{
				glg_output.cellSize = new Vector2(200, 260);
			}
			else if (visibleOutputSlots <= 6)
			{
				glg_output.cellSize = new Vector2(150, 195);
			}
			else
			{
				glg_output.cellSize = new Vector2(120, 156);
			}

			_cache_visibleOutputSlots = visibleOutputSlots;
		}
	}

	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
	{
		base.init(bgo, parentPanel);

		// A fuel manager is shown and initialised only when the template has one; updatePanel
		// checks the same flags before refreshing it.
		if (relatedBOT.hasFuelManagerSolid)
		{
			fuelMgrSolid.gameObject.SetActive(true);
			fuelMgrSolid.init(uiButton_manageInventory);
		}
		else
		{
			fuelMgrSolid.gameObject.SetActive(false);
		}

		if (relatedBOT.hasFuelManagerElemental)
		{
			fuelMgrElemental.gameObject.SetActive(true);
			fuelMgrElemental.init(null, relatedBOT, relatedBOT.fme_hasResidualSupport);
		}
		else
		{
			fuelMgrElemental.gameObject.SetActive(false);
		}

		uiText_infoText.setText(PoMgr._po("SPP_AUTO_PRODUCER_ACCEPTS_ITEM_OF_TYPE", "Accepts any item of type: {0}.", relatedBOT.autoProducer_craftingTag.slotLockDescription));

		originalQuickInsertColorBlock = uiButton_quickInsert.colors;
	}

	void OnDestroy()
	{
		// When exiting to the main menu, the slots are not handed back to the pool.
		if (GameRoot.ExitToMainMenuCalled)
		{
			return;
		}

		initSlotsForStaticCount(0, 0, 60, itemSlots_input, slotContainer_input.transform, itemSlots_output, slotContainer_output.transform, gridLayoutGroup_inputSlots, gridLayoutGroup_outputSlots);
	}

	public override void updatePanel()
	{
		AutoProducerPollingUpdateData pollingData = new AutoProducerPollingUpdateData();

		// Get the item buffers: the input slot first, followed by the output slots.
		ItemBufferPollingUpdateData[] outputItemBufferPollingData = new ItemBufferPollingUpdateData[9];
		IOFluidBoxPollingData[] ioFluidBoxPollingData = new IOFluidBoxPollingData[8];

		// Native call to get the most current dynamic data for this Entity.
		if (AutoProducerGO.autoProducerEntity_queryPollingData(relatedEntityId, ref pollingData, outputItemBufferPollingData, (uint)outputItemBufferPollingData.Length, ioFluidBoxPollingData, (uint)ioFluidBoxPollingData.Length) == IOBool.iofalse)
		{
			return;
		}

		// Refresh the CommonUI data.
		refreshGenericScreenPanelData(pollingData.genericData);

		// Refresh crafting recipe name if it was changed.
		CraftingRecipe craftingRecipe = null;
		// A recipe id of 0 means no recipe, which leaves craftingRecipe null for the text and rate
		// logic below.
		if (pollingData.craftingRecipeId != 0)
		{
			craftingRecipe = ItemTemplateManager.getCraftingRecipeById(pollingData.craftingRecipeId);
		}

		if (_cache_lastSetCraftingRecipeId != pollingData.craftingRecipeId)
		{
			if (craftingRecipe == null)
			{
				uiText_production.setText(PoMgr._po("SPP_AUTO_PRODUCER_WAITING_FOR_ITEM", "Waiting for item..."));

				ColorBlock quickInsertColorBlock = uiButton_quickInsert.colors;
				// Grey with each channel at 155 of 255, applied to every button state while
				// nothing is being crafted.
				Color defaultButtonColor = new Color(155f / 255, 155f / 255, 155f / 255);
				quickInsertColorBlock.normalColor = defaultButtonColor;
				quickInsertColorBlock.highlightedColor = defaultButtonColor;
				quickInsertColorBlock.pressedColor = defaultButtonColor;
				quickInsertColorBlock.selectedColor = defaultButtonColor;
				uiButton_quickInsert.colors = quickInsertColorBlock;
			}
			else
			{
				// The craft time is divided by 10000, then by 1000, and rounded to one decimal:
				// 25000000 gives 2500 and then 2.5 s.
				var s = System.Math.Round(ProducerGO.getProducerCraftTimeInMsFPM(relatedBOT, craftingRecipe) / 10000 / 1000f, 1);
				uiText_production.setText(PoMgr._po("SPP_AUTO_PRODUCER_CRAFTING", "{0} ({1}s)", craftingRecipe.name, s));

				uiButton_quickInsert.colors = originalQuickInsertColorBlock;
			}

			_cache_lastSetCraftingRecipeId = pollingData.craftingRecipeId;
		}

		// Get count of manual access input slots.
		byte visibleInputSlots = 0;
		for (int i = 0; i < 1; i++)
		{
			// Index 0 is the single input buffer; it counts as visible only when bit 0x80 of its
			// flags is clear.
			if (!outputItemBufferPollingData[i].flags.checkFlag(0x80))
			{
				visibleInputSlots++;
			}
		}

		// Get count of manual access output slots.
		byte visibleOutputSlots = 0;
		for (int i = 0; i < 8; i++)
		{
			// Output buffers sit at indices 1 to 8, and each one with bit 0x80 clear adds one
			// visible slot, so there are at most eight.
			if (!outputItemBufferPollingData[1 + i].flags.checkFlag(0x80))
			{
				visibleOutputSlots++;
			}
		}

		uiImage_progressBar.fillAmount = pollingData.uiProgress;

		// Init the slot objects.
		initSlotsForStaticCount(visibleInputSlots, visibleOutputSlots, 60, itemSlots_input, slotContainer_input.transform, itemSlots_output, slotContainer_output.transform, gridLayoutGroup_inputSlots, gridLayoutGroup_outputSlots);

		for (int i = 0; i < visibleInputSlots; i++)
		{
			// Input rates come from the recipe by slot index, or 0 when no recipe is set.
			itemSlots_input[i].slotUpdateNative(
				outputItemBufferPollingData[i],
				craftingRecipe != null ? craftingRecipe.getItemsPerMinute(i, true, false, relatedBOT) : 0,
				false);
		}

		for (int i = 0; i < visibleOutputSlots; i++)
		{
			// Slots beyond the recipe's output count get rate 0 and no flag; the flag is set for
			// outputs whose percentage_fpm is below 10000.
			itemSlots_output[i].slotUpdateNative(
				outputItemBufferPollingData[1 + i],
				craftingRecipe != null && i < craftingRecipe.output.Length ? craftingRecipe.getItemsPerMinute(i, false, false, relatedBOT) : 0,
				craftingRecipe != null && i < craftingRecipe.output.Length ? craftingRecipe.output[i].percentage_fpm < 10000 : false);
		}

		if (relatedBOT.hasFuelManagerSolid)
		{
			fuelMgrSolid.resfreshPanel(pollingData.fuelMgrSolidData, uiButton_manageInventory);
		}

		if (relatedBOT.hasFuelManagerElemental)
		{
			fuelMgrElemental.resfreshPanel(pollingData.fuelMgrElementalData, uiButton_manageInventory);
		}
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_manageInventory()
	{
		InventoryFrame.viewItemBufferModule(relatedEntityId);
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_quickInsert()
	{
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_quickTake()
	{
		GameRoot.addLockstepEvent(new ItemQuickTakeEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
