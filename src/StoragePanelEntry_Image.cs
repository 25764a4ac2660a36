/*
 * Shows one item stack in a storage panel: the item's 256-pixel icon and its total count as text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoragePanelEntry_Image : MonoBehaviour
{
    public Image uiImage_img;
    public TextMeshProUGUI uiText_count;

    public void setData(ItemTemplate itemTemplate, uint count)
    {
        uiImage_img.sprite = itemTemplate.icon_256;
        uiText_count.text = count.ToString();
    }
}
