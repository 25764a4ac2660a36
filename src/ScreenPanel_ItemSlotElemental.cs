/*
 * UI slot that shows an element's icon, name, litre amount and per-minute rate. The three
 * slotUpdateNative overloads turn polled native structs into an element template by running index,
 * where ushort.MaxValue means none, and pass the result to one of two refreshUI overloads. The
 * float-amount overload skips redrawing when the amount and template match its cache. The overload
 * that takes a locked template redraws on every call and, when the slot is empty, shows the locked
 * element with a zero count. applySlotStyle and its helpers size the TextMeshPro texts from the
 * style table shared with ScreenPanel_ItemSlot.
 */
using CubeInterOp;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ScreenPanel_ItemSlotElemental : MonoBehaviour
{
    public Image uiImage_itemIcon;

    public TextMeshProUGUI uiText_itemName;

    public TextMeshProUGUI uiText_itemsPerMinute;

    public UIText uiText_itemCount;

    public ScreenPanel_ItemSlot.ItemSlotStyles styleConfiguration;

    public bool applyStyleOnAwake;

    public FontSizeMode fontSizeMode = FontSizeMode.Inspector;

    public float inspectorSetFontSize = 25f;

    public float inspectorSetFontSize_top = 25f;

    public float inspectorSetFontSize_bottom = 25f;

    private ElementTemplate _cache_lastSetElementTemplate;

    /// <summary>
    /// Starts far below any real amount so the first float refresh never matches the cache.
    /// </summary>
    private float _cache_lastSetContent = -100000f;

    /// <summary>
    /// These getters reflect only the float refreshUI path; the locked-template path never updates
    /// the cache.
    /// </summary>
    public ElementTemplate getLastCachedElementTemplate() => _cache_lastSetElementTemplate;

    public float getLastCachedContent() => _cache_lastSetContent;
    
    private void Awake()
    {
        if (applyStyleOnAwake)
        {
            applyInspectorSetStyle();
        }
    }

    public void slotUpdateNative(ElementalInventorySlot slot, double itemsPerMinute = 0.0)
    {
        ElementTemplate template = null;
        if (slot.elementTemplateRunningIdx != ushort.MaxValue)
        {
            template = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(slot.elementTemplateRunningIdx);
        }
        ElementTemplate lockedTemplate = null;
        if (slot.lockedTemplateRunningIdx != ushort.MaxValue)
        {
            lockedTemplate = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(slot.lockedTemplateRunningIdx);
        }
        // A missing element or a non-positive amount is shown as empty, falling back to the locked
        // element with amount 0.
        if (template == null|| slot.amount_l <= 0)
        {
            refreshUI(null, 0, lockedTemplate, itemsPerMinute);
        }
        else
        {
            refreshUI(template, slot.amount_l, lockedTemplate, itemsPerMinute);
        }
    }

    public void slotUpdateNative(IOFluidBoxPollingData slot, double itemsPerMinute = 0.0)
    {
        ElementTemplate template = null;
        
        if (slot.elementRunningIdx != ushort.MaxValue)
        {
            template = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(slot.elementRunningIdx);
        }
        
        // This call resolves to the three-argument refreshUI, the overload that caches, so
        // unchanged content is not redrawn.
        refreshUI(template, slot.content_l, itemsPerMinute);
    }

    public void slotUpdateNative(FluidBoxPollingData slot, double itemsPerMinute = 0.0)
    {
        ElementTemplate template = null;

        if (slot.elementRunningIdx != ushort.MaxValue)
        {
            template = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(slot.elementRunningIdx);
        }

        // Unlike the IOFluidBox overload, an empty box falls back to its locked element, shown
        // with the polled content.
        if (template == null && slot.lockedElementRunningIdx != ushort.MaxValue)
        {
            template = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(slot.lockedElementRunningIdx);
        }
        
        refreshUI(template, slot.content_l, itemsPerMinute);
    }

    public void _slotUpdateManual(ElementTemplate template, long amountL, ElementTemplate lockedTemplate,double itemsPerMinute = 0.0)
    {
        refreshUI(template, amountL, lockedTemplate, itemsPerMinute);
    }

    private void refreshUI(ElementTemplate template, float amountL, double itemsPerMinute)
    {
        // Mathf.Approximately compares the amount with a float tolerance, and the template is
        // compared by reference. A change in itemsPerMinute alone does not redraw the slot.
        if (Mathf.Approximately(_cache_lastSetContent, amountL) && _cache_lastSetElementTemplate == template)
        {
            return;
        }
        
        if (template == null)
        {
            uiImage_itemIcon.enabled = false;
            uiText_itemCount.setText("");
            if (uiText_itemName != null)
            {
                uiText_itemName.text = "";
            }

            if (uiText_itemsPerMinute != null)
            {
                uiText_itemsPerMinute.text = "";
            }
        }
        else
        {
            if (uiText_itemName != null)
            {
                uiText_itemName.text = template.name;
            }

            uiImage_itemIcon.sprite = template.icon_256;
            // This path formats the litres with toLiter(2), while the locked-template path calls
            // toLiter() without an argument.
            uiText_itemCount.setText(amountL.toLiter(2));
            if (uiText_itemsPerMinute != null)
            {
                uiText_itemsPerMinute.text = $"{itemsPerMinute}/m";
            }
            uiImage_itemIcon.enabled = true;
        }
        
        _cache_lastSetContent = amountL;
        _cache_lastSetElementTemplate = template;
    }
    
    /// <summary>
    /// Has no cache and rewrites every text on each call.
    /// </summary>
    private void refreshUI(ElementTemplate template, long amountL, ElementTemplate lockedTemplate, double itemsPerMinute)
    {
        if (template == null)
        {
            if (lockedTemplate == null)
            {
                uiImage_itemIcon.enabled = false;
                uiText_itemCount.setText("");
                if (uiText_itemName != null)
                {
                    uiText_itemName.text = "";
                }

                if (uiText_itemsPerMinute != null)
                {
                    uiText_itemsPerMinute.text = "";
                }
            }
            else
            {
                if (uiText_itemName != null)
                {
                    uiText_itemName.text = lockedTemplate.name;
                }

                uiImage_itemIcon.sprite = lockedTemplate.icon_256;
                // A locked but empty slot still shows the locked element's icon and name, with a
                // count of "0".
                uiText_itemCount.setText("0");
                uiImage_itemIcon.enabled = true;
                if (uiText_itemsPerMinute != null)
                {
                    uiText_itemsPerMinute.text = $"{itemsPerMinute}/m";
                }
            }
            
        }
        else
        {
            if (uiText_itemName != null)
            {
                uiText_itemName.text = template.name;
            }

            uiImage_itemIcon.sprite = template.icon_256;
            uiText_itemCount.setText(amountL.toLiter());
            if (uiText_itemsPerMinute != null)
            {
                uiText_itemsPerMinute.text = $"{itemsPerMinute}/m";
            }
            uiImage_itemIcon.enabled = true;
        }
    }

    /// <summary>
    /// Five required elements, for example, give style 2. Up to 4 items use style 1, 5 or 6 use
    /// style 2, and 7 or more use style 3.
    /// </summary>
    public void applySlotStyleBasedOnRowItems(int itemsPerRow)
    {
        if (itemsPerRow <= 4)
        {
            this.applySlotStyle(1);   
        }
        else if (itemsPerRow <= 6)
        {
            this.applySlotStyle(2);
        }
        else
        {
            this.applySlotStyle(3);
        }
    }

    /// <summary>
    /// Warning: associated slot elements must not be null
    /// </summary>
    public void applySlotStyle(int idx)
    {
        // An index beyond the shared style table logs an error and leaves all font sizes
        // unchanged.
        if (ScreenPanel_ItemSlot.itemSlotStyles.Length <= idx)
        {
            Debug.LogError("ScreenPanel_ItemSlot.applySlotStyle: invalid style idx.");
            return;
        }
        
        ScreenPanel_ItemSlot.ItemSlotStyle style = ScreenPanel_ItemSlot.itemSlotStyles[idx];

        if (uiText_itemsPerMinute != null)
        {
            // Sign encoding for sizes: a non-negative value is a fixed size. A negative value
            // above -1000 turns on auto-sizing, with a maximum equal to its absolute value, so -30
            // allows up to 30. Otherwise the inspector size is used if it is positive, and the
            // font is left as it was if not.
            if (style.fontSize_top < 0)
            {
                if (style.fontSize_top > -1000)
                {
                    uiText_itemsPerMinute.enableAutoSizing = true;
                    uiText_itemsPerMinute.fontSizeMax = style.fontSize_top * -1;
                }
                else if (inspectorSetFontSize_top > 0)
                {
                    uiText_itemsPerMinute.enableAutoSizing = false;
                    uiText_itemsPerMinute.fontSize = inspectorSetFontSize_top;    
                }
            }
            else
            {
                uiText_itemsPerMinute.enableAutoSizing = false;
                uiText_itemsPerMinute.fontSize = style.fontSize_top;    
            }
        }

        // The count text is sized without a null check, unlike the optional name and rate texts.
        if (style.fontSize_count < 0)
        {
            if (style.fontSize_top > -1000)
            {
                uiText_itemCount.tmp.enableAutoSizing = true;
                uiText_itemCount.tmp.fontSizeMax = style.fontSize_count * -1;
            }
            else if (inspectorSetFontSize > 0)
            {
                uiText_itemCount.tmp.enableAutoSizing = false;
                uiText_itemCount.tmp.fontSize = inspectorSetFontSize;   
            }
        }
        else
        {
            uiText_itemCount.tmp.enableAutoSizing = false;
            uiText_itemCount.tmp.fontSize = style.fontSize_count;
        }
        
        if (uiText_itemName != null)
        {
            if (style.fontSize_bottom < 0)
            {
                if (style.fontSize_top > -1000)
                {
                    uiText_itemName.enableAutoSizing = true;
                    uiText_itemName.fontSizeMax = style.fontSize_bottom * -1;
                }
                else if (inspectorSetFontSize_bottom > 0)
                {
                    uiText_itemName.enableAutoSizing = false;
                    uiText_itemName.fontSize = inspectorSetFontSize_bottom;
                }
            }
            else
            {
                uiText_itemName.enableAutoSizing = false;
                uiText_itemName.fontSize = style.fontSize_bottom;    
            }
        }
    }

    public void applyInspectorSetStyle()
    {
        // Casts the inspector enum straight to an index into the style table.
        applySlotStyle((int) styleConfiguration);
    }

    public bool _usesInspectorFontSizeMode()
    {
        // True only when the inspector style is Disabled.
        return (styleConfiguration == ScreenPanel_ItemSlot.ItemSlotStyles.Disabled);
    }

    public enum FontSizeMode : byte
    {
        None,
        
        Inspector
    }
}
