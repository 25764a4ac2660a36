/*
 * Free-text string row; saveSetting writes the field's text unchanged, with no parsing or checks.
 */
using RENMETIX.ModKit;

public class ModSettingsEntryText : ModSettingsEntry
{
    public UIInputField uiInputField_value;

    public override void init(ModSettingBase setting)
    {
        base.init(setting);
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(setting.getString());
    }

    public override void saveSetting()
    {
        setting.setString(uiInputField_value.tmp_inputField.text);
    }
}
