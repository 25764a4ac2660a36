/*
 * Sizes a toggle's LayoutElement as a square, taking the side from the preset's item-slot size,
 * from its text size, or from customPixelSize. It then insets the icon on each side by the preset
 * inventory slot padding.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UIToggle : MonoBehaviour
{
    public LayoutElement layoutElement;
    public Toggle toggle;
    public Image uiImage_icon;

    public UIToggleStyles style;
    public enum UIToggleStyles
    {
        ItemSlotSize,
        TextSize,
        Custom
    }

    public int customPixelSize = 30;

    /// <summary>
    /// Returns true only for the Custom style, the only style that reads customPixelSize.
    /// </summary>
    private bool _isUsingCustomSize()
    {
        return style == UIToggleStyles.Custom;
    }

    void Awake()
    {
        applyStyle();
    }

    public void applyStyle()
    {
        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

        if (style == UIToggleStyles.ItemSlotSize)
        {
            layoutElement.minWidth = uiPreset.uitoggle_slot_size;
            layoutElement.minHeight = uiPreset.uitoggle_slot_size;
        }
        else if (style == UIToggleStyles.TextSize)
        {
            layoutElement.minWidth = uiPreset.uitoggle_text_size;
            layoutElement.minHeight = uiPreset.uitoggle_text_size;
        }
        else if (style == UIToggleStyles.Custom) 
        {
            layoutElement.minWidth = customPixelSize;
            layoutElement.minHeight = customPixelSize;
        }
        else
        {
            // Reached for any style value outside the three named ones, and the minimum sizes are
            // then left as they were.
            Debug.LogWarning("MISSING IMPLEMENTATION!");
        }

        // With padding 4 the icon's sizeDelta becomes (-8, -8), which shrinks it 4 units per side
        // when it stretches to fill the toggle.
        uiImage_icon.GetComponent<RectTransform>().sizeDelta = new Vector2(uiPreset.inventory_slot_padding * -2, uiPreset.inventory_slot_padding * -2);
    }
}
