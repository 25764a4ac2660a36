/*
 * Lets the player choose which recipe category is shown for one producer entity. Init builds a
 * single instance from a prefab, creates all category toggles and containers once through
 * CraftingFrame.createCategoryToggles, and hides the instance. showFrame records the producer and
 * its template. It then turns on only the categories that have researched recipes under the
 * template's tags and selects the first visible toggle. The frame is opened before the unseen
 * indicators are refreshed, because that refresh does nothing while the frame is hidden. hideFrame
 * clears the recorded producer, so the static getters return 0 and null while the frame is closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using Sirenix.Utilities;

public class ConfigureAssemblerFrame : UIFrame {
    /// <summary>
    /// The one live instance; every static member goes through it, so Init must run before any of
    /// them.
    /// </summary>
    private static ConfigureAssemblerFrame singleton;

    public RectTransform rectTransform;

    public GameObject container_categories;
    public GameObject container_recipes;
    public ToggleGroup toggleGroup_categories;

    private Dictionary<ulong, CraftingCategoryToggle> dict_categoryToggles = new Dictionary<ulong, CraftingCategoryToggle>();

    private ulong currentlyVisibleEntityId = 0;
    private BuildableObjectTemplate currentlyVisibleEntityBOT = null;

    private CraftingCategoryContainer[] categoryContainers;

    public static void Init() {
        singleton = GameObject.Instantiate(ResourceDB.ui_configureAssemblerFrame, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<ConfigureAssemblerFrame>();
        // Categories are created while currentlyVisibleEntityId is still 0; every toggle change
        // calls onClick_toggleCategory.
        singleton.categoryContainers = CraftingFrame.createCategoryToggles(singleton.container_recipes, singleton.container_categories, singleton.toggleGroup_categories, singleton.dict_categoryToggles, (bool a) => { singleton.onClick_toggleCategory(); }, false, singleton.currentlyVisibleEntityId);
        
        singleton.gameObject.SetActive(false);
    }

    public static ulong getCurrentProducerId() {
        return singleton.currentlyVisibleEntityId;
    }

    public static BuildableObjectTemplate getCurrentProducerBOT() {
        return singleton.currentlyVisibleEntityBOT;
    }

    public static void showFrame(ulong producerEntityId, BuildableObjectTemplate buildableObjectTemplate) {
        singleton._showFrame(producerEntityId, buildableObjectTemplate);
    }

    private void _showFrame(ulong producerEntityId, BuildableObjectTemplate buildableObjectTemplate) {
        // Names the last section reached, so the error log in the catch block shows where
        // _showFrame failed.
        string checkpoint = "A";
        // Exceptions are logged and not rethrown, so a failure can leave the frame partly updated,
        // for example with the producer stored but the toggles unchanged.
        try {
            currentlyVisibleEntityId = producerEntityId;
            currentlyVisibleEntityBOT = buildableObjectTemplate;

            uiHeaderBar.setText(PoMgr._po("CA_CONFIGURE", "Configure {0}", buildableObjectTemplate.parentItemTemplate.name));
            if (buildableObjectTemplate.producerRecipeType == BuildableObjectTemplate.ProducerRecipeType.Tags) {
                checkpoint = "B";
                List<CraftingRecipeCategory> visibleCategories = new List<CraftingRecipeCategory>();

                // A category is visible when at least one researched recipe under any of the
                // template's tags belongs to it. The Contains check keeps each category in the
                // list only once.
                foreach (ulong rtTag in buildableObjectTemplate.producer_rt_tags) {
                    foreach (CraftingRecipe cr in ItemTemplateManager.getCraftingRecipesByTag(rtTag)) {
                        if (cr.isResearched()) {
                            if (!visibleCategories.Contains(cr.category)) {
                                visibleCategories.Add(cr.category);
                            }
                        }
                    }
                }
                checkpoint = "B.1";
                
                foreach (CraftingCategoryToggle categoryToggle in this.dict_categoryToggles.Values) {
                    if (visibleCategories.Contains(categoryToggle.relatedCategory)) {
                        categoryToggle.gameObject.SetActive(true);
                    } else {
                        categoryToggle.gameObject.SetActive(false);
                    }
                }
                checkpoint = "B.2";

                foreach (CraftingCategoryContainer categoryContainer in categoryContainers) {
                    categoryContainer.showTags(buildableObjectTemplate.producer_rt_tags, false, true, buildableObjectTemplate);
                    categoryContainer.list_slots.ForEach(slot=>slot.refreshUnseenIndicator(GameRoot.getClientCharacter()));
                }
            } else {
                UnityEngine.Debug.LogWarning("MISSING IMPLEMENTATION!");
            }
            checkpoint = "C";

            // Among the active toggles, the first one in dictionary enumeration order is switched
            // on with its container shown; every later one is switched off and its container
            // hidden.
            bool togglePreSelected = false;
            foreach (CraftingCategoryToggle categoryToggle in this.dict_categoryToggles.Values) {
                if (categoryToggle.gameObject.activeSelf) {
                    if (!togglePreSelected) {
                        categoryToggle.uiToggle.toggle.isOn = true;
                        categoryToggle.relatedContainer.gameObject.SetActive(true);
                        togglePreSelected = true;
                    } else {
                        categoryToggle.uiToggle.toggle.isOn = false;
                        categoryToggle.relatedContainer.gameObject.SetActive(false);
                    }
                }
            }
            checkpoint = "D";

            // The cursor requirement is added only when the frame goes from hidden to visible, so
            // reopening an open frame doesn't add it twice; hideFrame removes it under the
            // mirrored condition.
            if (!this.gameObject.activeSelf) {
                this.gameObject.SetActive(true);
                GlobalStateManager.addCursorRequirement();
            }
            checkpoint = "E";

            // Called after activation because refreshUnseenIndicators returns early while the
            // frame is inactive.
            refreshUnseenIndicators();
        } catch (Exception e) {
            UnityEngine.Debug.LogError(string.Format("ConfigureAssemblerFrame._ShowFrame error in section {0}: {1}", checkpoint, e));
        }
    }

    public static void refreshUnseenIndicators() {
        if (!singleton.gameObject.activeSelf) {
            return;
        }
        // Passes the current producer template, so each toggle's indicator is tied to that
        // producer.
        singleton.dict_categoryToggles.Values.ForEach(toggle=>toggle.refreshUnseenIndicator(getCurrentProducerBOT()));
    }

    public static void hideFrame() {
        singleton.currentlyVisibleEntityId = 0;
        singleton.currentlyVisibleEntityBOT = null;

        // Removes the cursor requirement only if the frame was open, which keeps it paired with
        // the add in _showFrame.
        if (singleton.gameObject.activeSelf) {
            singleton.gameObject.SetActive(false);
            GlobalStateManager.removeCursorRequirement();
        }
    }

    public void onClick_toggleCategory() {
        refreshVisibleCategoryContainer(this.dict_categoryToggles);
    }

    /// <summary>
    /// Shows each toggle's container exactly when that toggle is on.
    /// </summary>
    private void refreshVisibleCategoryContainer(Dictionary<ulong, CraftingCategoryToggle> dict_categoryToggles) {
        foreach (CraftingCategoryToggle categoryToggle in dict_categoryToggles.Values) {
            if (!categoryToggle.uiToggle.toggle.isOn) {
                categoryToggle.relatedContainer.gameObject.SetActive(false);
            } else {
                categoryToggle.relatedContainer.gameObject.SetActive(true);
            }
        }
    }

    public void onClick_close() {
        hideFrame();
    }

    public override void iec_triggerFrameClose() {
        hideFrame();
    }

    private void OnDestroy() {
        singleton = null;
    }

    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();
    }
}
