/*
 * Fills one transformer row: name and icon come from the item template, and the transmission
 * column shows the template's rate times the row's count, or a dash when the row belongs to the
 * disabled section.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UIWidgets;

public class PGF_TR_Row : MonoBehaviour
{
    public UIText uiText_name;
    public Image uiImage_icon;
    public UIText uiText_count;
    public UIText uiText_transmission;
    public ItemTemplate itemTemplate;

    public void init(ItemTemplate itemTemplate, int count, bool enabled)
        {
            this.itemTemplate = itemTemplate;
            uiText_name.setText(itemTemplate.name);
            uiImage_icon.sprite = itemTemplate.icon;
            uiText_count.setText(count.ToString());
            if(enabled == true)
            {
                // Example: a rate of 500 with a count of 3 passes 1500 to toKiloWatt.
                uiText_transmission.setText((itemTemplate.buildableObjectTemplate.transformer_transmissionRate_kjPerS_fpm * count).toKiloWatt(0, 1, 2, true));
            }
            else
            {
                uiText_transmission.setText("-");
            }
        }
}
