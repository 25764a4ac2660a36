/*
 * Non-editable header row: shows the setting's title, and shows its description in a visible text
 * block instead of a tooltip. base.init is not called, so the setting reference stays null and the
 * restart notice keeps its prefab state, and saveSetting writes nothing.
 */
using RENMETIX.ModKit;
using UnityEngine;

public class ModSettingsEntryHeader : ModSettingsEntry
{
    public GameObject uiContainer_description;
    public UIText uiText_description;

    public override void init(ModSettingBase setting)
    {
        uiText_header.setText(setting.title);
        uiTooltip_description.gameObject.SetActive(false);
        uiTooltip_description.tooltipText = string.Empty;

        if (!string.IsNullOrEmpty(setting.description))
        {
            uiText_description.setText(setting.description);
            uiContainer_description.SetActive(true);
        }
        else
        {
            uiContainer_description.SetActive(false);
        }
    }

    public override void saveSetting()
    {

    }
}
