/*
 * Int counterpart of the slider row: the limits are the setting's minimum and maximum rounded to
 * whole numbers, and the typed text and slider stay in step. saveSetting raises values below the
 * minimum before writing.
 */
using RENMETIX.ModKit;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class ModSettingsEntrySliderInt : ModSettingsEntry
{
    public UIInputField uiInputField_value;
    public Slider slider_value;

    public override void init(ModSettingBase setting)
    {
        base.init(setting);
        // Example: limits of 0.6 and 4.4 become 1 and 4.
        slider_value.minValue = Mathf.RoundToInt(setting.minimum);
        slider_value.maxValue = Mathf.RoundToInt(setting.maximum);
        slider_value.SetValueWithoutNotify(setting.getInt());
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(setting.getString());
    }

    public override void saveSetting()
    {
        if (int.TryParse(uiInputField_value.tmp_inputField.text, out int result))
        {
            // Example: with a minimum of 5, saved text "3" stores 5.
            setting.setInt(Mathf.Max(result, Mathf.RoundToInt(slider_value.minValue)));
        }
    }

    public void onInputFieldValueChanged(string value)
    {
        onChanged();

        if (int.TryParse(value, out int result))
        {
            if (result < slider_value.minValue)
            {
                // The text may be the start of a larger valid number, so it is kept as typed and clamped on save.
                result = Mathf.RoundToInt(slider_value.minValue);
            }
            else if (result > slider_value.maxValue)
            {
                result = Mathf.RoundToInt(slider_value.maxValue);
                // Example: with a maximum of 100, typing 250 snaps the field to "100".
                uiInputField_value.tmp_inputField.SetTextWithoutNotify(result.ToString(CultureInfo.InvariantCulture));
            }

            slider_value.SetValueWithoutNotify(result);
        }
        else
        {
            // Unparseable text, including an empty field or a lone "-", is replaced with the
            // slider's value.
            uiInputField_value.tmp_inputField.SetTextWithoutNotify(slider_value.value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public void onSliderValueChanged(float value)
    {
        onChanged();
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(slider_value.value.ToString(CultureInfo.InvariantCulture));
    }
}
