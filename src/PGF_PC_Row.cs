/*
 * Fills one power-consumer row with a name (the template's override when it has one, otherwise the
 * item name), the icon, the machine count, and the requested amount scaled by 60 and formatted as
 * kilowatts.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class PGF_PC_Row : MonoBehaviour
{
    public UIText uiText_count;
    public UIText uiText_name;
    public UIText uiText_kw;
    public Image uiImage_icon;
    [HideInInspector]
    public BuildableObjectTemplate bot;

    public void init(BuildableObjectTemplate bot, long requestedKJ, int machineCount)
    {
        this.bot = bot;
        uiText_name.setText(!bot.hasNameOverride ? bot.parentItemTemplate.name : bot.nameOverride);
        uiText_count.setText(machineCount.ToString());
        uiText_kw.setText((requestedKJ * 60).toKiloWatt(0, 1, 2, true));
        uiImage_icon.sprite = bot.parentItemTemplate.icon;
    }
}
