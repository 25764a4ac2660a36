/*
 * Free-text int row; saveSetting writes only when the text parses as an int, so non-numbers and
 * values beyond int range are dropped.
 */
using RENMETIX.ModKit;

public class ModSettingsEntryInt : ModSettingsEntry
{
    public UIInputField uiInputField_value;

    public override void init(ModSettingBase setting)
    {
        base.init(setting);
        uiInputField_value.tmp_inputField.SetTextWithoutNotify(setting.getString());
    }

    public override void saveSetting()
    {
        if (int.TryParse(uiInputField_value.tmp_inputField.text, out int result))
        {
            setting.setInt(result);
        }
    }
}
