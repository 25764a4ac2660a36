using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;
using System;

/// <summary>
/// One content bar of the blast furnace panel, showing an item count or a fluid amount.
/// </summary>
public class SP_BlastFurnace_ContentBar : MonoBehaviour {
    public Image uiImage_icon;
    public Image uiImage_bar;

    public UIText uiText_content;

    /// <summary>
    /// Decides whether amounts are shown as plain counts or as liters.
    /// </summary>
    private byte type; //0: Item, 1: Element

    /// <summary>
    /// Seeded with an out-of-range float so the first setAmount call always writes the text.
    /// </summary>
    private float _cache_current = Int64.MaxValue;
    private float _cache_max = Int64.MaxValue;
    /// <summary>
    /// -1 is not a valid fill rate, so the first call always sets the bar.
    /// </summary>
    private float _cache_fillRate = -1f;

    /*
     * Consistency details:
     * While multiple bars might point into the same inventory content it is guaranteed that they are always consistent because the polling system will always scan and return the whole array.
     * This also implies that the template data like icon and name is inherently consistent; no need for template id verification or such (would be much more complicated than it is worth here in this case)
     * Scaling the bars is only a concern of the parent panel and not applicable to this component.
     */

    public void init(ItemTemplate itemTemplate) {
        type = 0;
        uiImage_icon.sprite = itemTemplate.icon_64;
        uiImage_bar.fillAmount = 0f;
    }

    public void init(ElementTemplate elementTemplate) {
        type = 1;
        uiImage_icon.sprite = elementTemplate.icon_64;
        uiImage_bar.fillAmount = 0f;
    }

    public void setAmount(float fillRate, float current, float max) {
        if(!Mathf.Approximately(_cache_fillRate, fillRate)) {
            uiImage_bar.fillAmount = fillRate;
            _cache_fillRate = fillRate;
        }

        // Current and max are compared separately from the fill rate, so text and bar update
        // independently.
        if(!Mathf.Approximately(_cache_current, current) || !Mathf.Approximately(_cache_max, max)) {
            if(type == 0) {
                uiText_content.setText(current.ToString() + " / " + max.ToString());
            } else {
                uiText_content.setText(current.toLiter(2, 1, 0, true) + " / " + max.toLiter(2, 1, 0, true));
            }
            _cache_current = current;
            _cache_max = max;
        }
    }
}
