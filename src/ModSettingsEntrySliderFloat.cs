/*
 * Float row whose slider and text field are bound to the setting's minimum and maximum and kept in
 * step both ways. Moving the slider rewrites the text, and typing moves the slider, with values
 * above the maximum snapped back into the field. Both paths raise onChanged, and saveSetting reads
 * from the text field.
 */
using RENMETIX.ModKit;
using System.Globalization;
using UnityEngine.UI;

public class ModSettingsEntrySliderFloat : ModSettingsEntry
{
    public UIInputField uiInputField_value;
    public Slider slider_value;

    public override void init(ModSettingBase setting)
    {
        base.init(setting);
        slider_value.minValue = setting.minimum;
        slider_value.maxValue = setting.maximum;
        slider_value.SetValueWithoutNotify(setting.getFloat());
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(setting.getString());
    }

    public override void saveSetting()
    {
        if (float.TryParse(uiInputField_value.tmp_inputField.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
        {
            // A typed value below the minimum is still in the field as typed, so it is raised to
            // the minimum here before writing.
            if (result < slider_value.minValue)
            {
                result = slider_value.minValue;
            }
            setting.setFloat(result);
        }
    }

    public void onInputFieldValueChanged(string value)
    {
        onChanged();

        // Parses and writes back with the invariant culture, so the decimal separator is the same
        // for both. Values below the minimum are left as typed so longer numbers can be entered.
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
        {
            if (result < slider_value.minValue)
            {
                result = slider_value.minValue;
            }
            else if (result > slider_value.maxValue)
            {
                result = slider_value.maxValue;
                // Example: with a maximum of 10, typing 12.5 sets the slider to 10 and the field
                // to "10"; the format drops trailing zeros and keeps up to seven decimals.
                uiInputField_value.tmp_inputField.SetTextWithoutNotify(result.ToString("0.#######", CultureInfo.InvariantCulture));
            }

            slider_value.SetValueWithoutNotify(result);
        }
        else
        {
            // Unparseable text, such as an empty field, is replaced with the slider's current
            // value.
            uiInputField_value.tmp_inputField.SetTextWithoutNotify(slider_value.value.ToString("0.#######", CultureInfo.InvariantCulture));
        }
    }

    public void onSliderValueChanged(float value)
    {
        onChanged();
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(slider_value.value.ToString("0.#######", CultureInfo.InvariantCulture));
    }
}
