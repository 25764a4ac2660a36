/*
 * Shows a modal frame that edits one ModSettings object at a time. showFrame rebuilds everything:
 * one button and one hidden container for each visible group, and one row for each visible
 * setting, chosen by type and by whether it has a range. It then shows the first group. Row edits
 * set hasChangedSettings, which makes hideFrame open the unsaved-changes prompt instead of
 * closing, and apply writes every row back. The popups call back through the static methods, which
 * use the single instance made by Init.
 */
using RENMETIX.ModKit;
using System.Collections.Generic;
using UnityEngine;

public class ModSettingsFrame : UIFrame
{
    private static ModSettingsFrame singleton;

    [Header("Mod Settings Frame")]
    public GameObject uiContainer_categoryButtons;
    public GameObject uiContainer_settings;
    public UIButton categoryButtonPrefab;
    public ModSettingsCategoryContainer categoryContainerPrefab;

    [Header("Mod Settings Prefabs")]
    public ModSettingsEntryText entryPrefab_text;
    public ModSettingsEntryInt entryPrefab_int;
    public ModSettingsEntryFloat entryPrefab_float;
    public ModSettingsEntrySliderInt entryPrefab_sliderInt;
    public ModSettingsEntrySliderFloat entryPrefab_sliderFloat;
    public ModSettingsEntryDropdown entryPrefab_dropdown;
    public ModSettingsEntryHeader entryPrefab_header;

    // Caches
    private Dictionary<string, GameObject> dict_categoryContainers = new Dictionary<string, GameObject>();
    private List<GameObject> list_categoryButtons = new List<GameObject>();
    /// <summary>
    /// Holds every created row across all categories, so apply and reset also reach categories that
    /// are not shown.
    /// </summary>
    private List<ModSettingsEntry> list_entries = new List<ModSettingsEntry>();

    /// <summary>
    /// Set by any row edit; cleared by a rebuild and by apply.
    /// </summary>
    private bool hasChangedSettings;

    private string currentCategory;
    private ModSettings currentModSettings;
    /// <summary>
    /// Called once when the frame actually closes, then cleared; a reset passes it back into
    /// showFrame, so it survives that rebuild.
    /// </summary>
    private OnHideFrame onFrameHidden;

    public static void Init()
    {
        if (singleton != null)
        {
            Debug.LogError("ModSettingsFrame already initialized!");
            return;
        }

        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_modSettingsFrame, GlobalStateManager.getDefaultUICanvasTransform().transform, false).GetComponent<ModSettingsFrame>();
        singleton.gameObject.SetActive(false);
    }

    public static void showFrame(ModSettings modSettings, OnHideFrame onFrameHidden = null)
    {
        if (modSettings == null)
        {
            return;
        }

        singleton.currentModSettings = modSettings;

        singleton.gameObject.SetActive(true);
        singleton.transform.SetAsLastSibling();

        singleton.buildEntries(modSettings);
        // Replaces any callback from an earlier opening without calling it.
        singleton.onFrameHidden = onFrameHidden;
    }

    public static void hideFrame(bool ignoreUnsavedChanges)
    {
        if (!singleton.gameObject.activeSelf)
        {
            return;
        }

        // With unsaved changes, the frame stays open and the prompt decides; the prompt's discard
        // path passes true to skip this check.
        if (!ignoreUnsavedChanges && singleton.hasChangedSettings)
        {
            // Has unsaved changes, ask user
            ModSettingsFrame_UnsavedChanges.showFrame();
            return;
        }

        singleton.gameObject.SetActive(false);

        // Cleanup opened frames
        SettingsFrame_UnsavedChanges.hideFrame();
        SettingsFrame_ResetToDefaults.hideFrame();

        // Invoke callback
        if (singleton.onFrameHidden != null)
        {
            // Cleared after the call, so a later close without a new callback does not run it
            // again.
            singleton.onFrameHidden();
            singleton.onFrameHidden = null;
        }
    }

    public static void saveSettings()
    {
        if (singleton == null)
        {
            return;
        }

        // Goes through onClick_apply, so saving from the prompt also clears hasChangedSettings.
        singleton.onClick_apply();
    }

    public static void resetSettingsToDefault()
    {
        if (singleton == null)
        {
            return;
        }

        // Reset settings back to default
        foreach (ModSettingsEntry entry in singleton.list_entries)
        {
            // This resets the stored values, not the widgets; the rebuild below reads the defaults
            // into new rows.
            entry.resetToDefault();
        }

        // Refresh frame (not very elegant, but works)
        string currentCategory = singleton.currentCategory;
        // The rebuild selects the first category, so the category that was open is restored
        // afterwards. The current callback is passed in because showFrame overwrites it.
        showFrame(singleton.currentModSettings, singleton.onFrameHidden);
        if (currentCategory != null)
        {
            singleton.showCategory(currentCategory);
        }
    }

    private void buildEntries(ModSettings modSettings)
    {
        // A fresh build matches the stored values, so nothing is unsaved.
        hasChangedSettings = false;

        // Clear all elements in cache list
        foreach (GameObject gameObject in list_categoryButtons)
        {
            Destroy(gameObject);
        }
        list_categoryButtons.Clear();
        foreach (KeyValuePair<string, GameObject> pair in dict_categoryContainers)
        {
            Destroy(pair.Value);
        }
        dict_categoryContainers.Clear();
        // Rows are children of the category containers destroyed above, so only the list needs
        // clearing.
        list_entries.Clear();


        // Create category buttons and containers
        ModSettings.Group firstCategory = null;
        foreach (ModSettings.Group group in modSettings.getAllGroups())
        {
            if (firstCategory == null)
            {
                firstCategory = group;
            }
            buildCategory(group);
        }

        // Automatically show first category
        if (firstCategory != null)
        {
            currentCategory = firstCategory.identifier;
            showCategory(currentCategory);
        }
        else
        {
            // No groups: no category is selected, and a reset refresh skips restoring one.
            currentCategory = null;
        }
    }

    private void buildCategory(ModSettings.Group group)
    {
        if (group.hidden)
        {
            // Ignore hidden categories
            return;
        }

        // Create category button
        UIButton btn_category = Instantiate(categoryButtonPrefab, uiContainer_categoryButtons.transform, false);
        btn_category.tmp_text.text = group.title;
        // group is a parameter of this call, so each button opens its own category.
        btn_category.button.onClick.AddListener(() => showCategory(group.identifier));
        list_categoryButtons.Add(btn_category.gameObject);

        // Create category container
        ModSettingsCategoryContainer container = Instantiate(categoryContainerPrefab, uiContainer_settings.transform, false);
        container.init(group.title);
        dict_categoryContainers.Add(group.identifier, container.gameObject);

        // Create entries
        foreach (ModSettingBase setting in group.getAllSettings())
        {
            if (setting.hidden)
            {
                // Ignore hidden settings
                continue;
            }

            switch (setting.settingType)
            {
                case ModSettingBase.SettingType.Dropdown:
                    createEntry(setting, entryPrefab_dropdown, container.uiContainer_settings.transform);
                    break;
                case ModSettingBase.SettingType.Int:
                    // Ranged ints and floats get slider rows; the others get plain text fields.
                    if (setting.hasRange)
                    {
                        createEntry(setting, entryPrefab_sliderInt, container.uiContainer_settings.transform);
                    }
                    else
                    {
                        createEntry(setting, entryPrefab_int, container.uiContainer_settings.transform);
                    }
                    break;
                case ModSettingBase.SettingType.Float:
                    if (setting.hasRange)
                    {
                        createEntry(setting, entryPrefab_sliderFloat, container.uiContainer_settings.transform);
                    }
                    else
                    {
                        createEntry(setting, entryPrefab_float, container.uiContainer_settings.transform);
                    }
                    break;
                case ModSettingBase.SettingType.String:
                    createEntry(setting, entryPrefab_text, container.uiContainer_settings.transform);
                    break;
                case ModSettingBase.SettingType.Header:
                    createEntry(setting, entryPrefab_header, container.uiContainer_settings.transform);
                    break;
                default:
                    // An unknown type is logged and gets no row.
                    Debug.LogError("Unknown mod setting type: " + setting.settingType.ToString());
                    break;
            }
        }

        // Hide for now
        container.gameObject.SetActive(false);
    }

    private void createEntry(ModSettingBase setting, ModSettingsEntry entryPrefab, Transform parentTransform)
    {
        ModSettingsEntry entry = Instantiate(entryPrefab, parentTransform);
        entry.init(setting);
        // Any edit on this row marks the frame as having unsaved changes.
        entry.onValueChanged += markAsChanged;
        list_entries.Add(entry);
    }

    private void showCategory(string identifier)
    {
        currentCategory = identifier;

        // Enable current container
        foreach (KeyValuePair<string, GameObject> pair in dict_categoryContainers)
        {
            // Because keys are unique, at most one container ends up active, and none if the
            // identifier matches no key.
            pair.Value.SetActive(pair.Key == identifier);
        }
    }

    private void markAsChanged()
    {
        hasChangedSettings = true;
    }

    /// <summary>
    /// Save all settings
    /// </summary>
    public void onClick_apply()
    {
        foreach (ModSettingsEntry entry in list_entries)
        {
            // Each row writes only what it can parse, and text that fails to parse leaves its
            // value untouched; the changed flag is still cleared afterwards.
            entry.saveSetting();
        }

        hasChangedSettings = false;
    }

    /// <summary>
    /// Show "Reset to Default" popup
    /// </summary>
    public void onClick_resetToDefault()
    {
        ModSettingsFrame_ResetToDefaults.showFrame();
    }

    public void onClick_close()
    {
        // false: unsaved changes open the prompt instead of closing the frame.
        hideFrame(false);
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame(false);
    }

    public override bool IsModal()
    {
        return true;
    }

    public delegate void OnHideFrame();
}
