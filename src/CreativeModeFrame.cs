/*
 * Builds the creative-mode spawn window from its category templates and filters the spawn buttons
 * by a search box. Init sorts the categories by sortingOrder and places each in a left or right
 * column, whichever holds fewer rows of eight entries, with ties going left. Empty categories
 * still take their column slot but are hidden and left out of the search list. Start connects the
 * search field, and every text change re-filters all listed categories with the lower-cased text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Rewired;
using TMPro;
using UnityEngine.Events;

public class CreativeModeFrame : UIFrame {
    private static CreativeModeFrame singleton;

    public RectTransform rectTransform;

    public GameObject container_categoriesLeft;
    public GameObject container_categoriesRight;
    public UIInputField uiInput_search;

    /// <summary>
    /// Only non-empty containers, which are the ones the search filter visits.
    /// </summary>
    List<CreativeModeCategoryContainer> list_categories = new List<CreativeModeCategoryContainer>();
    
    public void Init() {
        singleton = this;
        
        List<CreativeModeCategoryTemplate> sortedCategoryTemplates = new List<CreativeModeCategoryTemplate>();
        foreach (CreativeModeCategoryTemplate cmct in ItemTemplateManager.getAllCreativeModeCategoryTemplates().Values) {
            sortedCategoryTemplates.Add(cmct);
        }

        sortedCategoryTemplates.Sort((CreativeModeCategoryTemplate a, CreativeModeCategoryTemplate b)=>{
            return a.sortingOrder.CompareTo(b.sortingOrder);
        });

        Transform relatedCategoriesContainer = container_categoriesLeft.transform;
        List<CreativeModeCategoryContainer> listOfContainersLeft = new();
        List<CreativeModeCategoryContainer> listOfContainersRight = new();
        foreach (CreativeModeCategoryTemplate cmct in sortedCategoryTemplates) {
            //check space
            uint heightOccupied = 0;
            uint heightOccupiedRight = 0;

            foreach (CreativeModeCategoryContainer cmcc in listOfContainersLeft) {
                //(cmcc_space + 8 - 1)/8 == MathF.CeilingToInt(cmcc_space / 8f) <=> Ceil division
                heightOccupied += (uint)Mathf.CeilToInt(cmcc.list_creativeModeEntries.Count / 8f);
            }
            foreach (CreativeModeCategoryContainer cmcc in listOfContainersRight) {
                heightOccupiedRight += (uint)Mathf.CeilToInt(cmcc.list_creativeModeEntries.Count / 8f);
            }

            if (heightOccupied <= heightOccupiedRight) {
                relatedCategoriesContainer = container_categoriesLeft.transform;
            } else {
                relatedCategoriesContainer = container_categoriesRight.transform;
            }

            // The container is created in the chosen column before initContainer fills it, so its
            // entry count is known only afterwards.
            CreativeModeCategoryContainer newContainer = GameObject.Instantiate(ResourceDB.ui_creativeModeCategoryContainer, relatedCategoriesContainer).GetComponent<CreativeModeCategoryContainer>();
            newContainer.initContainer(cmct);
            // Repeats the same comparison as above, so the container is recorded in the list of
            // the column it was placed in.
            if (heightOccupied <= heightOccupiedRight) {
                listOfContainersLeft.Add(newContainer);
            } else {
                listOfContainersRight.Add(newContainer);
            }

            if (newContainer.isContainerEmpty()) {
                newContainer.gameObject.SetActive(false);
            } else {
                list_categories.Add(newContainer);
            }
        }
        
        this.gameObject.SetActive(false);
    }

    void Start() {
        uiInput_search.tmp_inputField.onValueChanged.AddListener(onSearchChanged);
    }

    void onSearchChanged(string newValue) {
        refreshSpawnButtons();
    }

    void refreshSpawnButtons() {
        // Lower-cases the text here because the containers compare it against lower-cased names.
        // If the text is null, the ?. operator yields null, which the containers treat as no
        // filter.
        string searchFilter = this.uiInput_search.tmp_inputField.text?.ToLower();
        foreach (CreativeModeCategoryContainer cmcc in singleton.list_categories) {
            cmcc.refreshSpawnButtons(searchFilter);
        }
    }

    private void OnDestroy() {
        singleton = null;
    }

    public static bool isActive() {
        return singleton.gameObject.activeSelf;
    }

    public void showFrame() {
        if (this.gameObject.activeSelf) {
            return;
        }
        this.gameObject.SetActive(true);
        IconShortcutHelper.Refresh();
    }
    public void hideFrame() {
        if (!this.gameObject.activeSelf) {
            return;
        }
        this.gameObject.SetActive(false);
        IconShortcutHelper.Refresh();
    }

    public override void iec_triggerFrameClose() {
        InventoryFrame.hideFrame();
    }
}
