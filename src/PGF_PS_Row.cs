/*
 * Fills one power-source row with the item name, icon and unit count; the kilowatt figure appears
 * only for enabled sources, and disabled ones show a dash.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class PGF_PS_Row : MonoBehaviour
{

    public UIText uiText_count;
    public UIText uiText_name;
    public UIText uiText_kw;
    public Image uiImage_icon;

    [HideInInspector]
    public BuildableObjectTemplate bot;

    /// <summary>
    /// kjPerS is formatted exactly as given, so callers pass a value already scaled by 60, whereas
    /// the consumer row scales its value itself.
    /// </summary>
    public void init(BuildableObjectTemplate bot, int count, long kjPerS, bool isEnabled)
    {
        this.bot = bot;
        uiText_name.setText(bot.parentItemTemplate.name);
        uiText_count.setText(count.ToString());

        if(isEnabled)
            uiText_kw.setText(kjPerS.toKiloWatt(0, 1, 2, true));
        else
            uiText_kw.setText("-");

        uiImage_icon.sprite = bot.parentItemTemplate.icon;
    }

}
