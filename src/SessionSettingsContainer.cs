/*
 * Builds the session settings screen from template data: one tab button per non-empty category and
 * one SessionSettingsEntry row per setting. Resource settings expand to one row per ore terrain
 * type, ore vein or reservoir. All rows share container_settings, and showTab switches tabs by
 * activating only the rows whose category matches. getAllEntries then flattens the rows' current
 * values into an id-to-value map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SessionSettingsContainer : MonoBehaviour
{
    private void Awake()
    {
        int categoryCount = 0;
        SessionSettingsEntry settingsEntry = null;
        foreach (SessionSettingsCategoryTemplate categoryTemplate in ItemTemplateManager.getAllSessionSettingsCategoryTemplates().Values)
        {
            // Categories with no setting ids get no tab and do not count towards categoryCount.
            if (categoryTemplate.list_sessionSettingsTemplatesIds.Count != 0)
            {
                categoryCount++;
                SessionSettingsCategoryEntry categoryEntry = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_sessionSettingsCategoryEntry, this.container_categories.transform).GetComponent<SessionSettingsCategoryEntry>();
                categoryEntry.init(categoryTemplate, this);
                this.dict_categoryEntries.Add(categoryTemplate, categoryEntry);
                List<SessionSettingsTemplate> settingsTemplates = new List<SessionSettingsTemplate>();
                foreach (ulong templateId in categoryTemplate.list_sessionSettingsTemplatesIds)
                {
                    SessionSettingsTemplate sessionSettingsTemplate = ItemTemplateManager.getSessionSettingsTemplate(templateId);
                    // An id without a template is logged and skipped, and the rest of the category
                    // is still built.
                    if (sessionSettingsTemplate == null)
                    {
                        Debug.LogError("SessionSettingsTemplate not found! id: " + templateId.ToString());
                    }
                    else
                    {
                        settingsTemplates.Add(sessionSettingsTemplate);
                    }
                }
                // Entries are instantiated in ascending sortingOrder, so they are added to
                // container_settings and list_settingEntries in that order.
                settingsTemplates.Sort((SessionSettingsTemplate a, SessionSettingsTemplate b) => a.sortingOrder.CompareTo(b.sortingOrder));
                foreach (SessionSettingsTemplate settingsTemplate in settingsTemplates)
                {
                    // One OrePatches template becomes one row for each terrain type whose flags
                    // include Ore, and each row carries that terrain id.
                    if (settingsTemplate.type == SessionSettingsTemplate.SessionSettingsType.OrePatches)
                    {
                        foreach (TerrainBlockType terrainBlockType in ItemTemplateManager.getAllTerrainTemplates().Values)
                        {
                            if ((terrainBlockType.flags & TerrainBlockType.TerrainTypeFlags.Ore) == TerrainBlockType.TerrainTypeFlags.Ore)
                            {
                                settingsEntry = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_sessionSettingsEntry, this.container_settings.transform).GetComponent<SessionSettingsEntry>();
                                settingsEntry.initEntry(settingsTemplate, terrainBlockType.id, 0UL, 0UL);
                                this.list_settingEntries.Add(settingsEntry);
                            }
                        }
                    }
                    else if (settingsTemplate.type == SessionSettingsTemplate.SessionSettingsType.OreVeins)
                    {
                        // OreVeins rows carry both the vein's mineable terrain id, used for the
                        // row's name, and the vein id, used later as the setting key.
                        foreach (OreVeinTemplate oreVeinTemplate in ItemTemplateManager.getOreVeinTemplateDictionary().Values)
                        {
                            TerrainBlockType terrainBlockTemplate = ItemTemplateManager.getTerrainBlockTemplate(oreVeinTemplate.mineableBlockType.id);
                            settingsEntry = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_sessionSettingsEntry, this.container_settings.transform).GetComponent<SessionSettingsEntry>();
                            settingsEntry.initEntry(settingsTemplate, terrainBlockTemplate.id, oreVeinTemplate.id, 0UL);
                            this.list_settingEntries.Add(settingsEntry);
                        }
                    }
                    else if (settingsTemplate.type == SessionSettingsTemplate.SessionSettingsType.Reservoirs)
                    {
                        // Reservoir rows carry only the reservoir id.
                        foreach (ReservoirTemplate reservoirTemplate in ItemTemplateManager.getAllReservoirTemplates().Values)
                        {
                            settingsEntry = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_sessionSettingsEntry, this.container_settings.transform).GetComponent<SessionSettingsEntry>();
                            settingsEntry.initEntry(settingsTemplate, 0UL, 0UL, reservoirTemplate.id);
                            this.list_settingEntries.Add(settingsEntry);
                        }
                    }
                    else
                    {
                        settingsEntry = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_sessionSettingsEntry, this.container_settings.transform).GetComponent<SessionSettingsEntry>();
                        settingsEntry.initEntry(settingsTemplate, 0UL, 0UL, 0UL);
                        this.list_settingEntries.Add(settingsEntry);
                    }
                }
                // The category with this identifier becomes the default tab and the one that hosts
                // externalSettingRows.
                if (categoryTemplate.identifier == "_base_ssc_general")
                {
                    this.defaultCategory = categoryTemplate;
                }
            }
        }
        // showTab reads defaultCategory.id, so a non-empty category with the identifier above is
        // needed here.
        this.showTab(this.defaultCategory);
        // With only one non-empty category, the tab bar is hidden.
        this.container_categories.SetActive(categoryCount > 1);
    }

    public void showTab(SessionSettingsCategoryTemplate ssct)
    {
        // Tabs are compared by id, so exactly the tab of the shown category is marked.
        foreach (SessionSettingsCategoryEntry sessionSettingsCategoryEntry in this.dict_categoryEntries.Values)
        {
            sessionSettingsCategoryEntry.setMarkState(sessionSettingsCategoryEntry.relatedCategoryTemplate.id == ssct.id);
        }
        // Every row is hidden first, then only the matching category's rows are turned back on.
        foreach (SessionSettingsEntry sessionSettingsEntry in this.list_settingEntries)
        {
            if (sessionSettingsEntry.gameObject.activeSelf)
            {
                sessionSettingsEntry.gameObject.SetActive(false);
            }
        }
        foreach (GameObject settingRow in this.externalSettingRows)
        {
            settingRow.SetActive(false);
        }

        foreach (SessionSettingsEntry categorySettingsEntry in this.list_settingEntries)
        {
            if (ssct.id == categorySettingsEntry.relatedCategoryId)
            {
                categorySettingsEntry.gameObject.SetActive(true);
            }
        }
        // External rows appear only on the default tab.
        if (ssct.id == this.defaultCategory.id)
        {
            foreach (GameObject externalRow in this.externalSettingRows)
            {
                externalRow.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resource rows contribute two keys each, a frequency id and a richness id derived from the
    /// related resource id by SessionSettingsManager. Other rows contribute their template id.
    /// Dictionary.Add throws if two rows produce the same key.
    /// </summary>
    public Dictionary<ulong, long> getAllEntries()
    {
        Dictionary<ulong, long> dictionary = new Dictionary<ulong, long>();
        foreach (SessionSettingsEntry sessionSettingsEntry in this.list_settingEntries)
        {
            if (sessionSettingsEntry.relatedTemplate.type == SessionSettingsTemplate.SessionSettingsType.OrePatches)
            {
                // Ore patch keys are derived from the terrain type id.
                dictionary.Add(SessionSettingsManager.getIdForResourceFrequency(sessionSettingsEntry.resourceData.relatedTbtId), sessionSettingsEntry.resourceData.frequency);
                dictionary.Add(SessionSettingsManager.getIdForResourceRichness(sessionSettingsEntry.resourceData.relatedTbtId), sessionSettingsEntry.resourceData.richness);
            }
            else if (sessionSettingsEntry.relatedTemplate.type == SessionSettingsTemplate.SessionSettingsType.OreVeins)
            {
                // Ore vein keys use the vein id rather than its terrain id.
                dictionary.Add(SessionSettingsManager.getIdForResourceFrequency(sessionSettingsEntry.resourceData.relatedOreVeinId), sessionSettingsEntry.resourceData.frequency);
                dictionary.Add(SessionSettingsManager.getIdForResourceRichness(sessionSettingsEntry.resourceData.relatedOreVeinId), sessionSettingsEntry.resourceData.richness);
            }
            else if (sessionSettingsEntry.relatedTemplate.type == SessionSettingsTemplate.SessionSettingsType.Reservoirs)
            {
                dictionary.Add(SessionSettingsManager.getIdForResourceFrequency(sessionSettingsEntry.resourceData.relatedReservoirId), sessionSettingsEntry.resourceData.frequency);
                dictionary.Add(SessionSettingsManager.getIdForResourceRichness(sessionSettingsEntry.resourceData.relatedReservoirId), sessionSettingsEntry.resourceData.richness);
            }
            else
            {
                // For slider, dropdown and bool rows, this is the value kept by the row's change
                // handlers. Header rows also land here with their template default.
                dictionary.Add(sessionSettingsEntry.relatedTemplate.id, sessionSettingsEntry.currentlySelectedValue);
            }
        }
        return dictionary;
    }

    public GameObject container_categories;

    public GameObject container_settings;

    /// <summary>
    /// Holds every created row across all categories, in creation order.
    /// </summary>
    private List<SessionSettingsEntry> list_settingEntries = new List<SessionSettingsEntry>();

    /// <summary>
    /// Keyed by the template object itself. showTab only walks the values.
    /// </summary>
    private Dictionary<SessionSettingsCategoryTemplate, SessionSettingsCategoryEntry> dict_categoryEntries = new Dictionary<SessionSettingsCategoryTemplate, SessionSettingsCategoryEntry>();

    /// <summary>
    /// Extra rows that are not built from templates. They are shown only on the default tab.
    /// </summary>
    public GameObject[] externalSettingRows;

    private SessionSettingsCategoryTemplate defaultCategory;
}
