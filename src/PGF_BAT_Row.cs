/*
 * Fills one battery row of the high-voltage grid panel with the template's item name and icon, the
 * unit count, and the total capacity formatted by toKiloJoule.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class PGF_BAT_Row : MonoBehaviour
{
    public UIText uiText_count;
    public UIText uiText_name;
    public UIText uiText_capacity;
    public Image uiImage_icon;


    [HideInInspector]
    public BuildableObjectTemplate bot;

    public void init(BuildableObjectTemplate bot, int count, long capacity_kJ)
    {
        // Kept so the grid widget can read back this row's dictionary key when it destroys the
        // row.
        this.bot = bot;
        uiText_name.setText(bot.parentItemTemplate.name);
        uiText_count.setText(count.ToString());
        uiText_capacity.setText(capacity_kJ.toKiloJoule(0, 2, true));
        uiImage_icon.sprite = bot.parentItemTemplate.icon ;

    }


}
