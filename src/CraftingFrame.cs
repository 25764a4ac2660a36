/*
 * Runs the character's personal crafting window and holds the shared code that builds category
 * toggles, which ConfigureAssemblerFrame also calls. Init stores the instance, builds one toggle
 * and one recipe container per crafting category, and hides the frame. showFrame checks a
 * narrative trigger before it opens anything. On opening it rebuilds which categories and recipes
 * are visible, refreshes the recipe slots, then activates the frame and refreshes the unseen
 * indicators. The last category toggled on is remembered, so a later refresh keeps it selected and
 * does not fall back to the first category.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using Sirenix.Serialization;

public class CraftingFrame : UIFrame {
    private static CraftingFrame singleton;

    public RectTransform rectTransform;

    public GameObject container_categories;
    public GameObject container_recipes;
    public ToggleGroup toggleGroup_categories;
    public TooltipTrigger tt_keybinds;

    private Dictionary<ulong, CraftingCategoryToggle> dict_categoryToggles = new Dictionary<ulong, CraftingCategoryToggle>();

    /// <summary>
    /// Filled by createCategoryToggles with one container per category, in the same order as the
    /// category dictionary.
    /// </summary>
    private CraftingCategoryContainer[] categoryContainerArray;

    /// <summary>
    /// Set by refreshVisibleCategoryContainer. While it is non-null, refreshVisibleRecipes leaves
    /// the current toggle selection alone.
    /// </summary>
    private CraftingCategoryToggle lastActiveCategoryToggle = null;

    public void Init() {
        singleton = this;
        this.categoryContainerArray = createCategoryToggles(container_recipes, container_categories, this.toggleGroup_categories, this.dict_categoryToggles, (bool a) => { onClick_toggleCategory(); }, true);

        singleton.gameObject.SetActive(false);
    }

    private void OnDestroy() {
        singleton = null;
    }

    /// <summary>
    /// Refreshes only recipe slots whose own GameObject is active, so hidden recipes are skipped.
    /// </summary>
    public static void refreshMaxAmountCraftingSlots() {
        foreach (CraftingCategoryContainer cc in singleton.categoryContainerArray) {
            foreach (RecipeSlot rs in cc.list_slots) {
                if (rs.gameObject.activeSelf) {
                    rs.refreshSlot();
                }
            }
        }
    }

    public void refreshVisibleRecipes() {
        List<CraftingRecipeCategory> visibleCategories = new List<CraftingRecipeCategory>();
        foreach (CraftingRecipe cr in ItemTemplateManager.getAllCraftingRecipes().Values) {
            // A recipe counts only if it is researched, not hidden by the narrative system, not
            // hidden in this frame and not locked by a missing entitlement. It is also dropped
            // when it is marked hidden-in-demo and the build is a demo; either condition alone
            // keeps it.
            if (cr.isResearched() && !NarrativeSystem.isCraftingRecipeHidden(cr) && !cr.isHiddenInCharacterCraftingFrame && (!cr.hideInDemo || !BuildInfo.isDemo) && !cr.isLockedByMissingEntitlement()) {
                if (!visibleCategories.Contains(cr.category)) {
                    visibleCategories.Add(cr.category);
                }
            }
        }

        foreach (CraftingCategoryToggle categoryToggle in this.dict_categoryToggles.Values) {
            if (visibleCategories.Contains(categoryToggle.relatedCategory)) {
                categoryToggle.gameObject.SetActive(true);
            } else {
                categoryToggle.gameObject.SetActive(false);
            }
        }

        foreach (CraftingCategoryContainer cc in categoryContainerArray) {
            cc.showTags(null, true, false, null);
        }

        // The default selection happens only until a category has been chosen once. After that,
        // the previous choice stays selected, even if its toggle was just hidden.
        if (lastActiveCategoryToggle == null) {
            bool firstSetup = false;
            foreach (CraftingCategoryToggle categoryToggle in this.dict_categoryToggles.Values) {
                if (categoryToggle.gameObject.activeSelf) {
                    if (!firstSetup) {
                        categoryToggle.uiToggle.toggle.isOn = true;
                        categoryToggle.relatedContainer.gameObject.SetActive(true);
                        firstSetup = true;
                    } else {
                        categoryToggle.uiToggle.toggle.isOn = false;
                        categoryToggle.relatedContainer.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public static void refreshUnseenIndicators() {
        if (!CraftingFrame.isActive()) {
            return;
        }
        // Returns early while the frame is inactive, so this refresh has an effect only on an open
        // frame.
        if (singleton.dict_categoryToggles != null) {
            foreach (CraftingCategoryToggle cc in singleton.dict_categoryToggles.Values) {
                cc.refreshUnseenIndicator(null);
            }
        }
    }

    public void refreshKeybindText() {
        tt_keybinds.tooltipText = PoMgr._po("POT_CRAFTING_FRAME_INFO_HOTKEY_TT", "<b>LMB</b>: Craft 1 item\n<b>RMB</b>: Craft 5 items\n<b>{0} + RMB</b>: Craft 100 items\n<b>{1} + LMB</b>: Craft maximum", GameRoot.getHotkeyStringFromAction("Modifier 1"), GameRoot.getHotkeyStringFromAction("Modifier 1"));
    }

    public static bool isActive() {
        return singleton.gameObject.activeSelf;
    }

    public void showFrame() {
        // Refuses to open until the narrative trigger allowing crafting is set, unless debug mode
        // is on; the player gets error message 2101 instead.
        if (!NarrativeSystem.checkNarrativeTrigger("NARRATIVE_ALLOW_CRAFTING") && !GameRoot.IsDebugMode) {
            ErrorMessageSystem.showCharacterErrorMessage(2101, GameRoot.getClientCharacter(), "", "");
            return;
        }

        // Queues the unlock of the frame-opened trigger on every open until that trigger is set,
        // even when the frame is already visible.
        if (!NarrativeSystem.checkNarrativeTrigger(NarrativeSystem.TRIGGER_UI_FRAME_OPENED_CRAFTING_FRAME)) {
            GameRoot.addLockstepEvent(new NarrativeSystemUnlockTriggerEvent(GameRoot.getClientCharacter().usernameHash, NarrativeSystem.TRIGGER_UI_FRAME_OPENED_CRAFTING_FRAME, false));
        }

        if (gameObject.activeSelf) {
            return;
        }
        // Recipes and slots are refreshed while the frame is still hidden. The unseen indicators
        // are refreshed only after SetActive, because that method returns early on an inactive
        // frame.
        refreshVisibleRecipes();
        refreshMaxAmountCraftingSlots();
        gameObject.SetActive(true);
        IconShortcutHelper.Refresh();
        refreshUnseenIndicators();
    }
    public void hideFrame() {
        if (!gameObject.activeSelf) {
            return;
        }
        gameObject.SetActive(false);
        IconShortcutHelper.Refresh();
    }

    public void onClick_toggleCategory() {
        refreshVisibleCategoryContainer(this.dict_categoryToggles);
    }

    public override void iec_triggerFrameClose() {
        InventoryFrame.hideFrame();
    }

    //===========================//
    //====Category management====//
    //===========================//

    public static CraftingCategoryContainer[] createCategoryToggles(GameObject container_recipes, GameObject container_categories, ToggleGroup toggleGroup_categories, Dictionary<ulong, CraftingCategoryToggle> dict_categoryToggles, UnityAction<bool> onToggleAction, bool isPersonal, ulong producerEntityId = 0) {

        Dictionary<ulong, CraftingRecipeCategory> dict_categories = ItemTemplateManager.getCraftingRecipeCategoryDictionary();
        // One container per category; idx fills the array in dictionary enumeration order.
        CraftingCategoryContainer[] categoryContainerArray = new CraftingCategoryContainer[dict_categories.Count];

        int idx = 0;
        foreach (System.Collections.Generic.KeyValuePair<ulong, CraftingRecipeCategory> kvp_category in dict_categories) {
            //Containers
            CraftingCategoryContainer newContainer = GameObject.Instantiate(ResourceDB.ui_craftingCategoryRecipeContainer, container_recipes.transform, false).GetComponent<CraftingCategoryContainer>();
             newContainer.init(kvp_category.Value, isPersonal);
            // Containers start hidden; a toggle being switched on is what shows one.
            newContainer.gameObject.SetActive(false);
            newContainer.gameObject.name = kvp_category.Value.name;
            categoryContainerArray[idx] = newContainer;
            idx += 1;

            //Declare category toggle
            CraftingCategoryToggle newCategoryToggle = GameObject.Instantiate(ResourceDB.ui_craftingCategoryToggle, container_categories.transform, false).GetComponent<CraftingCategoryToggle>();
            newCategoryToggle.init(kvp_category.Value, toggleGroup_categories, newContainer);

            newCategoryToggle.uiToggle.toggle.onValueChanged.AddListener(onToggleAction);
            // Dictionary.Add throws if the passed dictionary already holds this category key, so
            // each dictionary should go through this method only once.
            dict_categoryToggles.Add(kvp_category.Key, newCategoryToggle);
        }

        return categoryContainerArray;
    }

    private void refreshVisibleCategoryContainer(Dictionary<ulong, CraftingCategoryToggle> dict_categoryToggles) {
        foreach (KeyValuePair<ulong, CraftingCategoryToggle> kvp_categoryToggle in dict_categoryToggles) {
            if (!kvp_categoryToggle.Value.uiToggle.toggle.isOn) {
                kvp_categoryToggle.Value.relatedContainer.gameObject.SetActive(false);
            } else {
                kvp_categoryToggle.Value.relatedContainer.gameObject.SetActive(true);
                // If more than one toggle were on, the last one enumerated would be remembered.
                this.lastActiveCategoryToggle = kvp_categoryToggle.Value;
            }
        }
    }

    public static void refreshVisibleRecipesCallback() {
        // Does nothing until Init has stored the instance and while the frame is closed, so recipe
        // visibility is rebuilt only for an open frame.
        if (singleton == null || singleton.gameObject == null || !singleton.gameObject.activeSelf) {
            return;
        }
        singleton.refreshVisibleRecipes();
    }

    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
    }
}
