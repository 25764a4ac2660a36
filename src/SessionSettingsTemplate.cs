/*
 * Defines one session setting: its control type (dropdown, slider, bool or one of several special
 * kinds), its category, its texts and its default value. onLoad links the setting to its category
 * by storing the category id here and adding this template's id to the category's list. It then
 * checks the header count and whether the default value fits the type, and finally loads
 * localization. Every problem found is only logged and loading continues. The private predicates
 * expose type checks, and getDefaultValue_long returns the stored default.
 */
using RENMETIX;
using MessagePack;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

//
// ////////////////////////////////////////////////////////////////////////////////////
//
//					**** WARNING: EDITING THESE FILES VIA WORD OR TEXT PAD ***
//		 			WILL CORRUPT THE .ASSET FILES. ONLY USE UNITY EDITOR!!!
//
// ////////////////////////////////////////////////////////////////////////////////////
//


[CreateAssetMenu(fileName = "NewSessionSettingsTemplate", menuName = "FOUNDRY/SessionSettingsTemplate")]
public class SessionSettingsTemplate : FoundryTemplate
{
    /// <summary>
    /// Upper bound for texts_header; onLoad logs an error above this count but keeps every entry.
    /// </summary>
    const int HEADER_MAX_STRING_COUNT = 3;
    public const string idHash_prefix = "sst_";

    public enum SessionSettingsType
    {
        Dropdown,
        Slider,
        Bool,
        OrePatches,
        OreVeins,
        Reservoirs,
        HeaderRightSide
    }

    public enum SessionSettingsDropDownType
    {
        Int,
    };

    /// <summary>
    /// Chooses which of the onLoad default-value checks applies.
    /// </summary>
    public SessionSettingsType type = default;
    [DoNotLocalize] public string category_identifier = "";
    
    [Localize("Session Settings Template Title")]
    [FormerlySerializedAs("description")]
    public string title = "";

    [Multiline][Localize("Session Settings Template Description")] public string description_tooltip = "";
    public TextAlignmentOptions header_alignment = TextAlignmentOptions.Center;
    public int sortingOrder = 0;


    [Localize("Session Settings Template header texts")] public HeaderEntry[] texts_header = default;
    public SessionSettingsDropDownType dropdownType = default;
    /// <summary>
    /// Options for Int dropdowns; a Dropdown default is valid only if it equals one of these
    /// values.
    /// </summary>
    public List<SessionSettingsDropdown_Int> list_dropdownOptions_int = new List<SessionSettingsDropdown_Int>();


    /// <summary>
    /// Inclusive slider bounds: with 0 to 100, both 0 and 100 pass the default check and 101 fails.
    /// </summary>
    public int slider_rangeStart = 0;
    public int slider_rangeEnd = 100;
    
    public bool hasDefaultValue = true;
    
    [FormerlySerializedAs("defaultValue")]public long defaultValue_long = default;


    // TOOL-ASSIGNED
    // ------------------------------------------------------------
    
    [HideInInspector] public ulong categoryId = default;

    /// <summary>
    /// The category is looked up by its plain identifier string. If none is found, categoryId keeps
    /// its previous value and the setting is listed in no category.
    /// </summary>
    public void onLoad()
    {
        var ssct = ItemTemplateManager.getSessionSettingsCategoryTemplate(category_identifier);
        if (ssct == null)
        {
            Debug.LogError("SessionSettingsTemplate " + identifier + " has invalid category identifier" + category_identifier);
        }
        else
        {
            categoryId = ssct.id;

            // The Contains check keeps the category list free of duplicates if onLoad runs again
            // for the same template.
            if (!ssct.list_sessionSettingsTemplatesIds.Contains(id))
            {
                ssct.list_sessionSettingsTemplatesIds.Add(id);
            }
        }
        
        if (texts_header != null)
        {
            if (texts_header.Length > HEADER_MAX_STRING_COUNT)
            {
                Debug.LogError("SessionSettingsTemplate " + identifier + "Too many strings set! Max count: " + HEADER_MAX_STRING_COUNT);
            }
        }

        // Becomes true only when the default fits the type, or when no default is required.
        var defaultIfNoneExists = false;
        if (hasDefaultValue)
        {
            // A Bool default must be exactly 0 or 1, so a value of 2 fails.
            if (type == SessionSettingsType.Bool)
            {
                if (defaultValue_long == 0 || defaultValue_long == 1)
                {
                    defaultIfNoneExists = true;
                }
            }
            else if (type == SessionSettingsType.Slider)
            {
                // In range when start <= value <= end: with range 10 to 50, a value of 50 passes
                // and 9 fails.
                if (!(defaultValue_long < slider_rangeStart || defaultValue_long > slider_rangeEnd))
                {
                    defaultIfNoneExists = true;
                }
            }
            else if (type == SessionSettingsType.Dropdown)
            {
                // Stops at the first option whose value matches the default; an empty options list
                // always fails.
                foreach (var option in list_dropdownOptions_int)
                {
                    if (option.value == defaultValue_long)
                    {
                        defaultIfNoneExists = true;
                        break;
                    }
                }
            }
            else
            {
                // For OrePatches, OreVeins, Reservoirs and HeaderRightSide only the warning is
                // logged. The flag stays false, so the error below is logged as well whenever
                // hasDefaultValue is set.
                Debug.LogWarning("MISSING IMPLEMENTATION!");
            }
        }
        else
        {
            // With no default required, the check is skipped entirely.
            defaultIfNoneExists = true;
        }

        if (!defaultIfNoneExists)
        {
            Debug.LogError("Invalid default value set on SessionSettingsTemplate (" + identifier + ")! Default value: " + defaultValue_long);
        }

        PoMgr._loadLocalization(this);
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    /// <summary>
    /// Private type predicates; _isDropdownInt also requires the Int dropdown type.
    /// </summary>
    bool _isDropdown()
    {
        return type == SessionSettingsType.Dropdown;
    }

    bool _isSlider()
    {
        return type == SessionSettingsType.Slider;
    }

    bool _isDropdownInt()
    {
        return type == SessionSettingsType.Dropdown && dropdownType == SessionSettingsDropDownType.Int;
    }

    bool _hasHeaderRightSide()
    {
        return type == SessionSettingsType.HeaderRightSide;
    }
    

    bool _hasDefaultValue()
    {
        return hasDefaultValue;
    }

    public long getDefaultValue_long()
    {
        return defaultValue_long;
    }
   
}

/// <summary>
/// Wraps a header string in a serializable class so each entry keeps its own Localize attribute;
/// onLoad checks the array against HEADER_MAX_STRING_COUNT.
/// </summary>
[System.Serializable]
public class HeaderEntry
{
    [Localize("Session Settings Template header texts")] public string header_text = "";
}
