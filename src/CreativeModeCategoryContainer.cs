/*
 * Fills one creative-mode category with an entry for each item template that belongs to it, sorted
 * by name, and filters those entries by a search string.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreativeModeCategoryContainer : MonoBehaviour {
    public UIText uiText_header;
    public GameObject container_entries;

    public List<CreativeModeEntry> list_creativeModeEntries = new();

    public void initContainer(CreativeModeCategoryTemplate cmct) {
        uiText_header.setText(cmct.categoryName);
        List<ItemTemplate> relevantItemTemplates = new();
        foreach (ItemTemplate it in ItemTemplateManager.getAllItemTemplates().Values) {
            // In a demo build, templates excluded from the demo are skipped.
            if (BuildInfo.isDemo && !it.shouldIncludeInDemo()) { continue; }
            //missing entitlement MUST be checked first before the includeInCreativeMode check because the item template may not be loaded
            if (it.isLockedByMissingEntitlement()) { continue; }   
            if (it.includeInCreativeMode == false) { continue; }
            if (cmct.id != it.creativeModeCategoryId) { continue; }
            relevantItemTemplates.Add(it);
        }
        // Sorts by name with string.CompareTo, which compares using the current culture.
        relevantItemTemplates.Sort((ItemTemplate a, ItemTemplate b)=>{
            return a.name.CompareTo(b.name);
        });
        foreach (ItemTemplate it in relevantItemTemplates) {
            CreativeModeEntry newCME = GameObject.Instantiate(ResourceDB.ui_creativeModeEntry, container_entries.transform).GetComponent<CreativeModeEntry>();
            newCME.initEntry(it);
            list_creativeModeEntries.Add(newCME);
        }
    }

    public bool isContainerEmpty() {
        return list_creativeModeEntries.Count == 0;
    }

    /// <summary>
    /// An empty or null filter shows every entry. Otherwise an entry is shown when its lower-cased
    /// name contains the filter, so the caller should pass the filter already lower-cased.
    /// </summary>
    public void refreshSpawnButtons(string searchFilter) {
        foreach (CreativeModeEntry cme in list_creativeModeEntries) {
            cme.gameObject.SetActive(string.IsNullOrEmpty(searchFilter) || cme.relatedItemTemplate.name.ToLower().Contains(searchFilter));
        }
    }
}
