using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot of the hotkey bar: shows the item template put there and its key, and hands clicks and
/// drops to the DragManager.
/// </summary>
public class HotkeyBarSlot : MonoBehaviour, IPointerClickHandler, IDropHandler
{
    public Image uiImage_itemTemplate;
    public Image uiImage_highlight;
    public TextMeshProUGUI tmp_keybind;

    public uint slotId { get; private set; }
    public ItemTemplate itemTemplate { get; private set; }

    public void init(uint slotId)
    {
        this.slotId = slotId;
        setItemTemplate(null);
        setHighlighted(false);
        applyStyle();
    }

    public void setItemTemplate(ItemTemplate itemTemplate)
    {
        this.itemTemplate = itemTemplate;
        if (uiImage_itemTemplate != null)
        {
            uiImage_itemTemplate.sprite = itemTemplate != null ? itemTemplate.icon : null;
            uiImage_itemTemplate.enabled = itemTemplate != null;
        }
    }

    public void setHighlighted(bool isHighlighted)
    {
        if (uiImage_highlight != null)
        {
            uiImage_highlight.enabled = isHighlighted;
        }
    }

    public void setKeybindText(string text)
    {
        if (tmp_keybind != null)
        {
            tmp_keybind.text = text;
        }
    }

    public void triggerClickAnimation()
    {
        transform.localScale = Vector3.one * 0.9f;
    }

    public void triggerDeselectAnimation()
    {
        transform.localScale = Vector3.one;
        setHighlighted(false);
    }

    private void Update()
    {
        // The click animation springs back to full size.
        transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.unscaledDeltaTime);
    }

    /// <summary>
    /// The item image sits inside the slot by the preset's padding on each side.
    /// </summary>
    public void applyStyle()
    {
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();
        if (uiImage_itemTemplate != null && preset != null)
        {
            uiImage_itemTemplate.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        DragManager.hotkeyBarSlotClicked(this, eventData.button == PointerEventData.InputButton.Left);
    }

    public void OnDrop(PointerEventData eventData)
    {
        DragManager.hotkeyBarSlotClicked(this, true, true);
    }
}
