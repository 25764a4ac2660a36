/*
 * Dropdown row for an int setting whose allowed values come from the setting's option list; values
 * maps an option position to its stored int.
 */
using RENMETIX.ModKit;
using System.Linq;

public class ModSettingsEntryDropdown : ModSettingsEntry
{
    public UIDropdown uiDropdown;
    private int[] values;
    /// <summary>
    /// Dropdown index shown when the stored value matched no option, otherwise -1. Example: option
    /// values 10 and 20 with a stored 15 leave idx at 2, so the index the dropdown ends up showing
    /// is recorded and saveSetting skips it until the player picks an option, which clears this
    /// field.
    /// </summary>
    private int unmatchedIdx = -1;

    public override void init(ModSettingBase setting)
    {
        base.init(setting);

        // Prepare option values
        values = setting.dropdownOptions.Select(x => x.value).ToArray();

        // Initialize dropdown
        uiDropdown.tmp_dropdown.ClearOptions();
        uiDropdown.tmp_dropdown.AddOptions(setting.dropdownOptions.Select(x => x.title).ToList());
        int value = setting.getInt();

        int idx = 0;
        foreach (ModSettingDropdownOption dropdownOption in setting.dropdownOptions)
        {
            if (dropdownOption.value == value)
            {
                break;
            }
            ++idx;
        }

        uiDropdown.tmp_dropdown.SetValueWithoutNotify(idx);
        unmatchedIdx = idx < values.Length ? -1 : uiDropdown.tmp_dropdown.value;
        uiDropdown.tmp_dropdown.onValueChanged.AddListener(_ => unmatchedIdx = -1);
    }

    public override void saveSetting()
    {
        int idx = uiDropdown.tmp_dropdown.value;
        // Also returns when the dropdown has no valid index into values, such as an empty option
        // list.
        if (idx < 0 || idx >= values.Length || idx == unmatchedIdx)
        {
            return;
        }

        setting.setInt(values[uiDropdown.tmp_dropdown.value]);
    }
}
