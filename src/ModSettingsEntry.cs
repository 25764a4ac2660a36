/*
 * Base class for one mod-setting row. init fills the shared header, restart notice and description
 * tooltip from the setting, and each subclass binds its own input and writes it back in
 * saveSetting. onChanged forwards UI edits to onValueChanged listeners, which the settings frame
 * uses to track unsaved changes.
 */
using RENMETIX.ModKit;
using UnityEngine;

public abstract class ModSettingsEntry : MonoBehaviour
{
    public UIText uiText_header;
    public TooltipTrigger uiTooltip_description;
    public UIText uiText_restart;

    /// <summary>
    /// Null until init runs; resetToDefault checks it, so a reset before init does nothing.
    /// </summary>
    protected ModSettingBase setting;

    public event OnValueChanged onValueChanged;

    public virtual void init(ModSettingBase setting)
    {
        this.setting = setting;

        uiText_header.setText(setting.title);

        // The restart notice is shown only for settings flagged as needing a restart.
        uiText_restart.gameObject.SetActive(setting.requiresRestart);

        // Enable description tooltip only if there is one
        if (!string.IsNullOrEmpty(setting.description))
        {
            uiTooltip_description.gameObject.SetActive(true);
            uiTooltip_description.tooltipText = setting.description;
        }
        else
        {
            uiTooltip_description.gameObject.SetActive(false);
            uiTooltip_description.tooltipText = string.Empty;
        }
    }

    public abstract void saveSetting();

    public void onChanged()
    {
        onValueChanged?.Invoke();
    }

    public void resetToDefault()
    {
        if (setting != null)
        {
            setting.resetToDefault();
        }
    }

    public delegate void OnValueChanged();
}
