/*
 * Drives the screen panel of a recipe-based production building: each poll pulls the entity's
 * state and its item and fluid buffer data from the native side, then updates the panel only where
 * values changed. A recipe change swaps between the recipe and no-recipe views and rebuilds pooled
 * item and elemental slots through initSlotsForCraftingRecipe. Cached recipe ids start at
 * ulong.MaxValue, so the first poll always counts as a change. Later polls feed buffer data into
 * those slots by index. Solid and elemental fuel managers are shown according to the building
 * template and refreshed every poll, and the button handlers open frames or queue lockstep events.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SPP_Producer : ScreenPanelProfile_Native {

	public GameObject container_hasRecipe;
			public Image uiImage_progressBar;
			public UIText uiText_progressBar;
			public GameObject container_input;
				public GameObject slotContainer_input;
			public GameObject container_output;
				public GameObject slotContainer_output;
		public SP_FuelMgrSolid fuelMgrSolid;
		public SP_FuelMgrElemental fuelMgrElemental;
		public GridLayoutGroup gridLayoutGroup_inputSlots;
		public GridLayoutGroup gridLayoutGroup_outputSlots;
	public GameObject container_noRecipe;
		public Button uiButton_configureTask;
		public UIText uiText_button_configureTask;
	public Button uiButton_manageInventory;
	public Button uiButton_quickTake;
	public Button uiButton_quickInsert;

	/// <summary>
	/// Fixed at eight entries per side, so recipes are expected to have at most eight of each kind:
	/// slot i is written for every index below the recipe's count.
	/// </summary>
	ScreenPanel_ItemSlot[] itemSlots_input = new ScreenPanel_ItemSlot[8];
	ScreenPanel_ItemSlot[] itemSlots_output = new ScreenPanel_ItemSlot[8];
	ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input = new ScreenPanel_ItemSlotElemental[8];
	ScreenPanel_ItemSlotElemental[] itemSlotsElemental_output = new ScreenPanel_ItemSlotElemental[8];

	/// <summary>
	/// Recipe id whose name and container visibility were last applied; it only changes while a
	/// recipe is set, so it keeps the previous id after the recipe is cleared.
	/// </summary>
	private ulong _cache_lastSetCraftingRecipeId = ulong.MaxValue;
	/// <summary>
	/// Recipe id, including 0 for no recipe, for which the view toggles, button states and slot
	/// objects were last built.
	/// </summary>
	private ulong _cache_lastSetCraftingRecipeId_containerSubCheck = ulong.MaxValue;
	/// <summary>
	/// Filled by the native poll and indexed by the building's fluid box position, not by recipe
	/// entry.
	/// </summary>
	private CubeInterOp.IOFluidBoxPollingData[] s_iofbData = new CubeInterOp.IOFluidBoxPollingData[8];
	/// <summary>
	/// Filled by the native poll: entries 0 to 7 feed input slots and entries 8 to 15 feed output
	/// slots, matching the 8 + i offset in updatePanel.
	/// </summary>
	private CubeInterOp.ItemBufferPollingUpdateData[] s_itemBufferData = new CubeInterOp.ItemBufferPollingUpdateData[16];

	public static void initSlotsForCraftingRecipe(
		CraftingRecipe cr
		, ScreenPanel_ItemSlot[] itemSlots_input
		, Transform slotContainer_input
		, ScreenPanel_ItemSlot[] itemSlots_output
		, Transform slotContainer_output
		, ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input
		, Transform slotContainer_inputElemental
		, ScreenPanel_ItemSlotElemental[] itemSlotsElemental_output
		, Transform slotContainer_outputElemental
		, GridLayoutGroup glg_input
		, GridLayoutGroup glg_output
	){
		// Every slot held from a previous recipe goes back to its pool and is nulled first, so
		// calling this with a null recipe only releases slots, as OnDestroy does.
		for (int i = 0; i < 8; i++) {
			if (itemSlots_input[i] != null) {
				GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_input[i].gameObject);
				itemSlots_input[i] = null;
			}
			if (itemSlots_output[i] != null) {
				GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_output[i].gameObject);
				itemSlots_output[i] = null;
			}
			if (itemSlotsElemental_input[i] != null) {
				GameRoot.getSppItemElementalSlotDoubleTextObjectPool().returnObject(itemSlotsElemental_input[i].gameObject);
				itemSlotsElemental_input[i] = null;
			}
			if (itemSlotsElemental_output[i] != null) {
				GameRoot.getSppItemElementalSlotDoubleTextObjectPool().returnObject(itemSlotsElemental_output[i].gameObject);
				itemSlotsElemental_output[i] = null;
			}
		}

		if (cr != null) {
			// Item and elemental entries share one row, so both counts together pick the cell
			// size. For example, 3 inputs plus 2 elemental inputs gives 5, which falls in the 5 to
			// 6 band and yields 150 by 195 cells; 4 or fewer give 200 by 260, and 7 or more give
			// 120 by 156.
			int rowItemCount_input = cr.input.Length + cr.input_elemental.Length;
			if (rowItemCount_input <= 4) {
				glg_input.cellSize = new Vector2(200, 260);
			} else if (rowItemCount_input <= 6) {
				glg_input.cellSize = new Vector2(150, 195);
			} else {
				glg_input.cellSize = new Vector2(120, 156);
			}

			int rowItemCount_output = cr.output.Length + cr.output_elemental.Length;
			if (rowItemCount_output <= 4) {
				glg_output.cellSize = new Vector2(200, 260);
			} else if (rowItemCount_output <= 6) {
				glg_output.cellSize = new Vector2(150, 195);
			} else {
				glg_output.cellSize = new Vector2(120, 156);
			}

			// Slots are taken from the pool in recipe order, so slot i shows recipe entry i;
			// SetParent with false keeps the pooled object's local layout instead of its world
			// position.
			for (int i = 0; i < cr.input.Length; i++) {
				itemSlots_input[i] = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
				itemSlots_input[i].transform.SetParent(slotContainer_input, false);
				itemSlots_input[i].applySlotStyleBasedOnRowItems(rowItemCount_input);
			}

			for (int i = 0; i < cr.output.Length; i++) {
				itemSlots_output[i] = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
				itemSlots_output[i].transform.SetParent(slotContainer_output, false);
				itemSlots_output[i].applySlotStyleBasedOnRowItems(rowItemCount_output);
			}

			// Elemental slots go under the containers passed for elemental entries and get the
			// same combined row count as the item slots beside them, so both kinds are styled
			// alike.
			for (int i = 0; i < cr.input_elemental.Length; i++) {
				itemSlotsElemental_input[i] = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
				itemSlotsElemental_input[i].transform.SetParent(slotContainer_inputElemental, false);
				itemSlotsElemental_input[i].applySlotStyleBasedOnRowItems(rowItemCount_input);
			}

			for (int i = 0; i < cr.output_elemental.Length; i++) {
				itemSlotsElemental_output[i] = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
				itemSlotsElemental_output[i].transform.SetParent(slotContainer_outputElemental, false);
				itemSlotsElemental_output[i].applySlotStyleBasedOnRowItems(rowItemCount_output);
			}
		}
	}
	
	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel){
		base.init(bgo, parentPanel);

		// The solid fuel manager is given the manage-inventory button here and again on every
		// refresh in updatePanel.
		if (relatedBOT.hasFuelManagerSolid) {
			fuelMgrSolid.gameObject.SetActive(true);
			fuelMgrSolid.init(uiButton_manageInventory);
		} else {
			fuelMgrSolid.gameObject.SetActive(false);
		}

		if (relatedBOT.hasFuelManagerElemental) {
			fuelMgrElemental.gameObject.SetActive(true);
			fuelMgrElemental.init(null, relatedBOT, relatedBOT.fme_hasResidualSupport);
		} else {
			fuelMgrElemental.gameObject.SetActive(false);
		}
    }

	private void OnDestroy() {
		// When the game is exiting to the main menu, the slots are not handed back to the pools.
		if (GameRoot.ExitToMainMenuCalled) {return;}
		initSlotsForCraftingRecipe(null
			, itemSlots_input, slotContainer_input.transform
			, itemSlots_output, slotContainer_output.transform
			, itemSlotsElemental_input, slotContainer_input.transform
			, itemSlotsElemental_output, slotContainer_output.transform
			, gridLayoutGroup_inputSlots, gridLayoutGroup_outputSlots
		);
	}

	public override void updatePanel(){

		ProducerPollingUpdateData data = new ProducerPollingUpdateData();
		// On a zero return, the panel keeps its current contents for this poll.
		if (ProducerGO.producerEntity_queryPollingData(relatedEntityId, ref data, s_itemBufferData, (uint)s_itemBufferData.Length, s_iofbData, (uint)s_iofbData.Length) == 0) {
			return;
		}
			refreshGenericScreenPanelData(data.genericData);

		// Runs once per recipe change; id 0 means no recipe is set.
		if (_cache_lastSetCraftingRecipeId_containerSubCheck != data.craftingRecipeId) {
			if (data.craftingRecipeId != 0) {
				container_hasRecipe.gameObject.SetActive(true);
				container_noRecipe.gameObject.SetActive(false);

				CraftingRecipe selectedRecipe = ItemTemplateManager.getCraftingRecipeById(data.craftingRecipeId);
				// Inventory buttons stay usable if the recipe has item inputs or outputs, or if
				// the building has a solid fuel manager; a recipe with only elemental entries and
				// no solid fuel manager disables them.
				bool hasIoToInteractWith = selectedRecipe.input.Length > 0 || selectedRecipe.output.Length > 0 || relatedBOT.hasFuelManagerSolid;

				uiButton_manageInventory.interactable = hasIoToInteractWith;
				uiButton_quickTake.interactable = hasIoToInteractWith;
				uiButton_quickInsert.interactable = hasIoToInteractWith;
				uiText_button_configureTask.setText(PoMgr._po("SPP_PRODUCER_CHANGE_RECIPE", "CHANGE RECIPE"));
			} else {
				container_hasRecipe.gameObject.SetActive(false);
				container_noRecipe.gameObject.SetActive(true);

				uiButton_manageInventory.interactable = false;
				uiButton_quickTake.interactable = false;
				uiButton_quickInsert.interactable = false;
				uiText_button_configureTask.setText(PoMgr._po("SPP_PRODUCER_CONFIGURE", "CONFIGURE\n{0}", relatedBOT.parentItemTemplate.name.ToUpper()));
			}

			// Slots are rebuilt after the view toggle, and the cache is updated only afterwards so
			// the rebuild is not repeated on the next poll.
			initSlotsForCraftingRecipe(ItemTemplateManager.getCraftingRecipeById(data.craftingRecipeId)
				, itemSlots_input, slotContainer_input.transform
				, itemSlots_output, slotContainer_output.transform
				, itemSlotsElemental_input, slotContainer_input.transform
				, itemSlotsElemental_output, slotContainer_output.transform
				, gridLayoutGroup_inputSlots, gridLayoutGroup_outputSlots
			);
			_cache_lastSetCraftingRecipeId_containerSubCheck = data.craftingRecipeId;
		}

		if (data.craftingRecipeId != 0) {
			CraftingRecipe selectedRecipe = ItemTemplateManager.getCraftingRecipeById(data.craftingRecipeId);
			// Runs only when the recipe id differs from the last one applied. Containers with no
			// item or elemental entries are hidden; for example, a recipe with no outputs of
			// either kind hides the output container.
			if (_cache_lastSetCraftingRecipeId != selectedRecipe.id){
				uiText_progressBar.setText(selectedRecipe.name);
				_cache_lastSetCraftingRecipeId = selectedRecipe.id;
				
				if (selectedRecipe.input.Length > 0 || selectedRecipe.input_elemental.Length > 0){
					container_input.SetActive(true);
				} else {
					container_input.SetActive(false);
				}
				if (selectedRecipe.output.Length > 0 || selectedRecipe.output_elemental.Length > 0){
					container_output.SetActive(true);
				} else {
					container_output.SetActive(false);
				}
			}

			// Set every poll straight from the native value; Image.fillAmount clamps it to the 0
			// to 1 range.
			uiImage_progressBar.fillAmount = data.uiProgress;

			if (selectedRecipe != null){
				for (int i = 0; i < selectedRecipe.input.Length; i++){
					itemSlots_input[i].slotUpdateNative(
						s_itemBufferData[i]
						, selectedRecipe.getItemsPerMinute(i, true, false, relatedBOT)
					);
				}
				for (int i = 0; i < selectedRecipe.output.Length; i++){
					// Output buffers begin at index 8 of the shared buffer array.
					itemSlots_output[i].slotUpdateNative(
						s_itemBufferData[8 + i]
						, selectedRecipe.getItemsPerMinute(i, false, false, relatedBOT)
						, selectedRecipe.output[i].percentage_fpm < 10000
					);
				}
			}

			if (relatedBOT.hasFluidBoxManager && relatedBOT.fbm_ioFluidBoxes.Length > 0){
				
				// Only Generic fluid boxes count, with separate counters for inputs and outputs,
				// while the fluid data is read by box position. For example, boxes [Generic input,
				// other type, Generic output, Generic input] with one elemental input and one
				// elemental output work like this: box 0 feeds input slot 0 with s_iofbData[0],
				// box 2 feeds output slot 0 with s_iofbData[2], and box 3 reaches input counter 1
				// and is skipped.
				int itemSlotsElemental_input_i = 0;
				int itemSlotsElemental_output_i = 0;
				for (int i = 0; i < relatedBOT.fbm_ioFluidBoxes.Length; i++){
					if (relatedBOT.fbm_ioFluidBoxes[i].type == BuildableObjectTemplate.IOFluidBoxData.IOFBType.Generic){
						if (relatedBOT.fbm_ioFluidBoxes[i].isInput){
							if (selectedRecipe.input_elemental.Length > itemSlotsElemental_input_i) {
								itemSlotsElemental_input[itemSlotsElemental_input_i].slotUpdateNative(
									s_iofbData[i]
									, selectedRecipe.getItemsPerMinute(itemSlotsElemental_input_i, true, true, relatedBOT)
								);
							}
							// The counter advances even past the recipe's elemental input count,
							// so surplus generic input boxes get no slot.
							itemSlotsElemental_input_i++;
						} else {
							if (selectedRecipe.output_elemental.Length > itemSlotsElemental_output_i) {
								itemSlotsElemental_output[itemSlotsElemental_output_i].slotUpdateNative(
									s_iofbData[i]
									, selectedRecipe.getItemsPerMinute(itemSlotsElemental_output_i, false, true, relatedBOT)
								);
							}
							itemSlotsElemental_output_i++;
						}
					}
				}
			}
		}

		// Fuel panels refresh every poll, whether or not a recipe is set.
		if (relatedBOT.hasFuelManagerSolid) {
			fuelMgrSolid.resfreshPanel(
				data.fuelMgrSolidData
				, uiButton_manageInventory
			);
		}

		if (relatedBOT.hasFuelManagerElemental) {
			fuelMgrElemental.resfreshPanel(
				data.fuelMgrElementalData
				, uiButton_manageInventory
			);
		}
	}
	
	public void onClick_manageInventory(){
		InventoryFrame.viewItemBufferModule(relatedEntityId);
	}

	public void onClick_configureAssembler(){
		// When the cached view holds a recipe, a ProducerSetTaskEvent with 0 as its task value is
		// queued before the configure frame opens.
		if (_cache_lastSetCraftingRecipeId_containerSubCheck != 0) {
			GameRoot.addLockstepEvent(new ProducerSetTaskEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 0, false, default(ProducerDataSystemControls)));
		}
		ConfigureAssemblerFrame.showFrame(relatedEntityId, relatedBOT);
		
	}

	public void onClick_quickInsert(){
		// Quick insert and quick take go through the lockstep event queue instead of changing the
		// inventory directly.
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}

	public void onClick_quickTake(){
		GameRoot.addLockstepEvent(new ItemQuickTakeEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
