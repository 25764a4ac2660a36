/*
 * Builds one pooled item slot with a progress bar for each science item the research building
 * accepts, and returns those slots to the pool when the panel is destroyed. It hides slots whose
 * unlocking research is not done yet, and routes clicks to the inventory view, the research frame
 * and a quick-insert lockstep event.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPP_ResearchEntity : ScreenPanelProfile_Native {
	private ulong _cache_currentResearch = ulong.MaxValue;
	private int _cache_currentResearchPercentage = int.MaxValue;
	private byte _cache_state = byte.MaxValue;
	
	private uint _cache_currentlyRequiredSecondsPerItem = int.MaxValue;
	private int _cache_visibleSlotCount = int.MaxValue;

	private int _cache_researchEntityCount = int.MaxValue;
	private int _cache_researchEntityCountActiveLastTick = int.MaxValue;

	private byte _cache_machineIsEnabled = byte.MaxValue;

	public UIText uiText_state;
	public UIText uiText_currentResearch;
	public UIText uiText_currentResearchPercent;
	public Image uiImage_progressBar_research;

	public GameObject container_itemSlotGrid;
	private ScreenPanel_ItemSlotWithProgressBar[] itemSlots;


	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel){
		base.init(bgo, parentPanel);

		// One slot per science item template, in template order, so slot i and visibility entry i
		// refer to the same item.
		itemSlots = new ScreenPanel_ItemSlotWithProgressBar[relatedBOT.researchEntity_scienceItemTemplates.Length];

		int i = 0;
		foreach(var _ in relatedBOT.researchEntity_scienceItemTemplates) {
			itemSlots[i] = GameRoot.getSppItemSlotSingleTextWithProgressBarObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotWithProgressBar>();
			itemSlots[i].transform.SetParent(container_itemSlotGrid.transform, false);
			itemSlots[i].applySlotStyle((int)ScreenPanel_ItemSlot.ItemSlotStyles.Generic);
			i++;
		}
	}

	private void OnDestroy(){
		if (GameRoot.ExitToMainMenuCalled) {return;}
		// Returns exactly the slots that init created, by the same template count; skipped when
		// exiting to the main menu.
		for (int i = 0; i < relatedBOT.researchEntity_scienceItemTemplates.Length; i++) {
			GameRoot.getSppItemSlotSingleTextWithProgressBarObjectPool().returnObject(itemSlots[i].gameObject);
		}
	}

	private void refreshItemSlotVisibilityBasedOnScienceItemUnlock(){
		int i = 0;
		foreach(var itemTemplate in relatedBOT.researchEntity_scienceItemTemplates) {
			// A slot shows when its item has no gating research template or that research is done;
			// the two template arrays are read in parallel by index.
			if (relatedBOT.researchEntity_scienceItemsVisibilityResearchTemplates[i] == null || relatedBOT.researchEntity_scienceItemsVisibilityResearchTemplates[i].isResearched()){
				itemSlots[i].gameObject.SetActive(true);
			} else {
				itemSlots[i].gameObject.SetActive(false);
			}
			i++;
		}
	}
	
	public void onClick_manageInventory(){
		InventoryFrame.viewItemBufferModule(relatedEntityId);
	}
	
	public void onClick_research(){
		ResearchFrameManager.toggleFrame();
	}

	public void onClick_quickInsert(){
		// Quick insert is queued as a lockstep event for this entity.
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
