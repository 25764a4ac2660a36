/*
 * Free-text float row. saveSetting parses the text with the invariant culture, so the decimal
 * separator is '.', and text that fails to parse leaves the stored value unchanged.
 */
using RENMETIX.ModKit;
using System.Globalization;

public class ModSettingsEntryFloat : ModSettingsEntry
{
    public UIInputField uiInputField_value;

    public override void init(ModSettingBase setting)
    {
        base.init(setting);
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(setting.getString());
    }

    public override void saveSetting()
    {
        if (float.TryParse(uiInputField_value.tmp_inputField.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
        {
            setting.setFloat(result);
        }
    }
}
