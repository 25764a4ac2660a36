/*
 * Draws one item slot (icon, name, count and an items-per-minute line) from polling buffer data,
 * from an inventory slot, or from values passed in directly; all three paths end in refreshUI.
 * refreshUI picks between a stocked item, a locked item with no stock, a category lock, and an
 * empty or residual slot. Font sizes come from a static style table: negative entries turn on
 * TextMeshPro auto-sizing, and entries at or below -1000 defer to the inspector fields. The table
 * is indexed by the ItemSlotStyles enum, so both must stay in the same order.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using static CubeInventory;
using CubeInterOp;

public class ScreenPanel_ItemSlot : MonoBehaviour
{
    public enum FontSizeMode : byte
    {
        None,
        Inspector
    }
    /// <summary>
    /// fontSize_count sizes the count text, fontSize_top the items-per-minute text and
    /// fontSize_bottom the item name. applySlotStyle reads their signs.
    /// </summary>
    public struct ItemSlotStyle
    {
        public readonly int idx;
        public readonly string name;
        public readonly float fontSize_count;
        public readonly float fontSize_top;
        public readonly float fontSize_bottom;

        public ItemSlotStyle(int idx, string name, float fontSize_count, float fontSize_top, float fontSize_bottom)
        {
            this.idx = idx;
            this.name = name;
            this.fontSize_count = fontSize_count;
            this.fontSize_top = fontSize_top;
            this.fontSize_bottom = fontSize_bottom;
        }
    }
    /// <summary>
    /// Each entry sits at the index in its idx field. For example, Row6_150x195 gives fixed sizes
    /// of 55 for the count, 18 for the rate and 14 for the name, while Generic auto-sizes the rate
    /// up to 24 and the name up to 25.
    /// </summary>
    public static ItemSlotStyle[] itemSlotStyles = new ItemSlotStyle[]
    {
        // Idx: 0
        new ItemSlotStyle(0, "Generic", -1f, -24f, -25f),

        // Idx: 1
        new ItemSlotStyle(1, "Row4_200x260", 70f, 24f, 16f),

        // Idx: 2
        new ItemSlotStyle(2, "Row6_150x195", 55f, 18f, 14f),

        // Idx: 3
        new ItemSlotStyle(3, "Row8_120x156", 45f, 14f, 12f),

        // Idx: 4
        new ItemSlotStyle(4, "Disabled (Use Inspector)", -2000f, -2000f, -2000f)
    };

    /// <summary>
    /// Order must mirror itemSlotStyles. Disabled is index 4, whose -2000 sizes send every text to
    /// the inspector values.
    /// </summary>
    public enum ItemSlotStyles
    {
        Generic,

        Row4_200x260,

        Row6_150x195,

        Row8_120x156,

        Disabled,
    }

    public UnityEngine.UI.Image uiImage_itemIcon;
    public TMPro.TextMeshProUGUI uiText_itemName;
    public TMPro.TextMeshProUGUI uiText_itemsPerMinute;
    /// <summary>
    /// The icon and the count are used without null checks, so both must be assigned; the name and
    /// rate texts are optional.
    /// </summary>
    public UIText uiText_itemCount;

    public ItemSlotStyles styleConfiguration;
    public bool applyStyleOnAwake;

    public FontSizeMode fontSizeMode = FontSizeMode.Inspector;
    /// <summary>
    /// Used only by the Disabled style, and only when above zero: the plain field sizes the count,
    /// _top the rate and _bottom the name. Otherwise the text keeps its current settings.
    /// </summary>
    public float inspectorSetFontSize = 25f;
    public float inspectorSetFontSize_top = 25f;
    public float inspectorSetFontSize_bottom = 25f;

    private void Awake()
    {
        if(applyStyleOnAwake)
        {
            applyInspectorSetStyle();
        }
    }


    /// <summary>
    /// Last input drawn by the buffer overload. _cache_isPercentageBased starts at 255, which no
    /// bool maps to, so the first call always draws.
    /// </summary>
    private ItemBufferPollingUpdateData _cache_slotData;
    private double _cache_itemsPerMinute = -1;
    private byte _cache_isPercentageBased = byte.MaxValue;
    /// <summary>
    /// Skips the redraw when isSame matches the slot data, the rate is within 0.0001 (12.00003
    /// against 12.0 counts as unchanged) and the percentage flag is equal. The cache is written
    /// only after refreshUI returns.
    /// </summary>
    public void slotUpdateNative(ItemBufferPollingUpdateData slotData, double itemsPerMinute = 0, bool isPercentageBased = false, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType = BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None)
    {
        byte _isPercentageBasedByte = isPercentageBased ? (byte)1 : (byte)0;
        if (_cache_slotData.isSame(slotData) && Math.Abs(_cache_itemsPerMinute - itemsPerMinute) < 0.0001 && _cache_isPercentageBased == _isPercentageBasedByte)
        {
            return;
        }

        ItemTemplate template = null;
        // UInt16.MaxValue marks no item, which leaves template null and sends refreshUI into an
        // empty-slot branch.
        if(slotData.itemTemplateIdx != UInt16.MaxValue)
        {
            template = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slotData.itemTemplateIdx);
        }
        ItemTemplate lockedTemplate = null;
        // A locked item template is looked up only with no category lock, because under a category
        // lock the same field carries other data.
        if(slotData.lockedCategory == (byte)CategoryLock.None && slotData.lockedItemTemplateIdx != UInt16.MaxValue)
        {
            lockedTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slotData.lockedItemTemplateIdx);
        }
        byte genericData01 = 0;
        // Under AutoProducerCategory the locked index holds a crafting tag's running index, cast
        // to a byte for refreshUI; 7 stays 7. Other locks pass 0.
        if(slotData.lockedCategory == (byte)CategoryLock.AutoProducerCategory)
        {
            genericData01 = (byte)slotData.lockedItemTemplateIdx;
        }
        else
        {
            genericData01 = 0;
        }
        refreshUI(template, slotData.itemCount, lockedTemplate, (CategoryLock)slotData.lockedCategory, itemsPerMinute, isPercentageBased, genericData01, flavorType);
        _cache_slotData = slotData;
        _cache_itemsPerMinute = itemsPerMinute;
        _cache_isPercentageBased = _isPercentageBasedByte;
    }
    /// <summary>
    /// Draws on every call without checking or updating the cache. flavorType stays None, so the
    /// residual icon is never shown. genericData01 is 0, so an AutoProducerCategory lock looks up
    /// the crafting tag at running index 0.
    /// </summary>
    public void slotUpdateNative(CubeInventorySlot slot, CategoryLock categoryLock, double itemsPerMinute = 0, bool isPercentageBased = false)
    {
        ItemTemplate template = null;
        if (slot.itemTemplateRunningIdx != UInt16.MaxValue)
        {
            template = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slot.itemTemplateRunningIdx);
        }
        ItemTemplate lockedTemplate = null;
        if (slot.lockedTemplateRunningIdx != UInt16.MaxValue)
        {
            lockedTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slot.lockedTemplateRunningIdx);
        }
        if (template == null)
        {
            refreshUI(null, 0, lockedTemplate, categoryLock, itemsPerMinute, isPercentageBased, 0);
        }
        else
        {
            refreshUI(template, (uint)slot.itemCount, lockedTemplate, categoryLock, itemsPerMinute, isPercentageBased, 0);
        }
    }
    /// <summary>
    /// Leaves the cache unchanged. A later slotUpdateNative call with the same buffer data as the
    /// last cached call returns early and leaves this content on screen.
    /// </summary>
    public void _slotUpdateManual(ItemTemplate template, uint itemCount, ItemTemplate lockedTemplate, CubeInventory.CategoryLock categoryLock, double itemsPerMinute = 0, bool isPercentageBased = false, byte genericData01 = 0)
    {
        refreshUI(template, itemCount, lockedTemplate, categoryLock, itemsPerMinute, isPercentageBased, genericData01);
    }
    /// <summary>
    /// Rate text is localized through PoMgr and gets a "~" prefix when percentage-based. The
    /// locked-item case shows that item's name and icon with a localized zero count. The
    /// category-lock case hides the count. The plain empty case hides the icon unless the flavor is
    /// Residual.
    /// </summary>
    private void refreshUI(ItemTemplate template, uint itemCount, ItemTemplate lockedTemplate, CubeInventory.CategoryLock categoryLock, double itemsPerMinute, bool isPercentageBased, byte genericData01, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType = BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None)
    {
        if (template == null)
        {
            if (lockedTemplate != null)
            {
                if (uiText_itemName != null)
                {
                    uiText_itemName.text = lockedTemplate.name;
                }
                uiImage_itemIcon.sprite = lockedTemplate.icon_256;
                uiText_itemCount.setText(PoMgr._po("SPP_ITEM_SLOTS_ZERO", "0"));
                uiText_itemCount.tmp.enabled = true;
                uiImage_itemIcon.enabled = true;
                if (uiText_itemsPerMinute != null)
                {
                    if (isPercentageBased == false)
                    {
                        uiText_itemsPerMinute.text = PoMgr._po("SPP_ITEM_SLOTS_ITEMS_PER_MINUTE", "{0}/m", itemsPerMinute);
                    }
                    else
                    {
                        uiText_itemsPerMinute.text = PoMgr._po("SPP_ITEM_SLOTS_ITEMS_PER_MINUTE_PERCENTAGE", "~{0}/m", itemsPerMinute);
                    }
                }
            }
            else
            {
                if (categoryLock != CategoryLock.None)
                {
                    if (uiText_itemName != null)
                    {
                        // Cleared first, so a lock type that only logs a warning shows no name.
                        uiText_itemName.text = "";
                    }
                    if (categoryLock == CategoryLock.Burnable)
                    {
                        uiImage_itemIcon.sprite = ResourceDB.resourceLinker.sprite_categoryLock_burnable;
                        if(uiText_itemName != null)
                        {
                            uiText_itemName.text = PoMgr._po("SPP_ITEM_SLOTS_BURNABLE", "Burnable");
                        }
                    }
                    else if (categoryLock == CategoryLock.RailMiner)
                    {
                        uiImage_itemIcon.sprite = ResourceDB.resourceLinker.sprite_categoryLock_railMiner;
                        if(uiText_itemName != null)
                        {
                            uiText_itemName.text = PoMgr._po("SPP_ITEM_SLOTS_RAIL_MINER", "Rail Miner");
                        }
                    }
                    else if (categoryLock == CategoryLock.AutoProducerCategory)
                    {
                        // genericData01 is the crafting tag's running index. If no tag is found,
                        // an error is logged, the icon keeps its previous sprite and the name
                        // stays blank.
                        CraftingTag tag = GameRoot.RunningIdxTable_craftingTags_all.getDataByRunningIdx(genericData01);
                        if (tag != null)
                        {
                            uiImage_itemIcon.sprite = tag.inventorySlotBgSprite;
                            if (uiText_itemName != null)
                            {
                                uiText_itemName.text = tag.slotLockDescription;
                            }
                        }
                        else
                        {
                            Debug.LogError("ScreenPanel_ItemSlot.refreshUI: Couldn't get crafting tag from generic data.");
                        }
                    }
                    else if (categoryLock == CategoryLock.PlantSeed)
                    {
                        uiImage_itemIcon.sprite = ResourceDB.resourceLinker.sprite_categoryLock_greenhouse;
                        if (uiText_itemName != null)
                        {
                            uiText_itemName.text = PoMgr._po("SPP_ITEM_SLOTS_GREENHOUSE", "Seed");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("MISSING IMPLEMENTATION FOR CATEGORY LOCK IN INVENTORY SLOT.");
                    }
                    // Category-locked slots hide the count instead of showing 0.
                    uiText_itemCount.setText("");
                    uiText_itemCount.tmp.enabled = false;
                    uiImage_itemIcon.enabled = true;
                    if (uiText_itemsPerMinute != null)
                    {
                        if (isPercentageBased == false)
                        {
                            uiText_itemsPerMinute.text = PoMgr._po("SPP_ITEM_SLOTS_ITEMS_PER_MINUTE", "{0}/m", itemsPerMinute);
                        }
                        else
                        {
                            uiText_itemsPerMinute.text = PoMgr._po("SPP_ITEM_SLOTS_ITEMS_PER_MINUTE_PERCENTAGE", "~{0}/m", itemsPerMinute);
                        }
                    }
                }
                else
                {
                    // Residual slots show only the residual icon, with the count and both texts
                    // blank.
                    if(flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Residual)
                    {
                        uiImage_itemIcon.enabled = true;
                        uiImage_itemIcon.sprite = ResourceDB.resourceLinker.icon_residualSlot;
                        uiText_itemCount.tmp.enabled = false;
                        if(uiText_itemName != null)
                        {
                            uiText_itemName.text = "";
                        }
                        if(uiText_itemsPerMinute != null)
                        {
                            uiText_itemsPerMinute.text = "";
                        }
                    }
                    else
                    {
                        uiImage_itemIcon.enabled = false;
                        uiText_itemCount.tmp.enabled = false;
                        if (uiText_itemName != null)
                        {
                            uiText_itemName.text = "";
                        }
                        if (uiText_itemsPerMinute != null)
                        {
                            uiText_itemsPerMinute.text = "";
                        }
                    }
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
            uiText_itemCount.setText(itemCount.ToString());
            if (uiText_itemsPerMinute != null)
            {
                if(isPercentageBased == false)
                {
                    uiText_itemsPerMinute.text = PoMgr._po("SPP_ITEM_SLOTS_ITEMS_PER_MINUTE", "{0}/m", itemsPerMinute);
                }
                else
                {
                    uiText_itemsPerMinute.text = PoMgr._po("SPP_ITEM_SLOTS_ITEMS_PER_MINUTE_PERCENTAGE", "~{0}/m", itemsPerMinute);
                }
            }
            uiText_itemCount.tmp.enabled = true;
            uiImage_itemIcon.enabled = true;
        }
    }

    /// <summary>
    /// Maps row width to a style: up to 4 items uses Row4 (index 1), 5 or 6 uses Row6 (2), and
    /// anything wider uses Row8 (3). For example, 7 items gives 3, and zero or negative widths fall
    /// into the first branch.
    /// </summary>
    public void applySlotStyleBasedOnRowItems(int itemsPerRow)
    {
        if(itemsPerRow <= 4)
        {
            applySlotStyle(1);
        }
        else if(itemsPerRow <= 6)
        {
            applySlotStyle(2);
        }
        else
        {
            applySlotStyle(3);
        }
    }
    /// <summary>
    /// Indexes at or above the table length log an error and leave every text unchanged.
    /// </summary>
    public void applySlotStyle(int idx)
    {
        if(itemSlotStyles.Length <= idx)
        {
            Debug.LogError("ScreenPanel_ItemSlot.applySlotStyle: invalid style idx.");
            return;
        }
        ItemSlotStyle style = itemSlotStyles[idx];

        // Each text is read the same way. A positive size turns auto-sizing off and sets that
        // size. A negative size above -1000 turns auto-sizing on with the absolute value as its
        // maximum. Anything lower applies the matching inspector size when it is positive.
        if(uiText_itemsPerMinute != null)
        {
            if(style.fontSize_top < 0)
            {
                if (style.fontSize_top > -1000)
                {
                    uiText_itemsPerMinute.enableAutoSizing = true;
                    // For example, Generic's -24 turns on auto-sizing with a maximum of 24.
                    uiText_itemsPerMinute.fontSizeMax = style.fontSize_top * -1;
                }
                else
                {
                    if (inspectorSetFontSize_top > 0)
                    {
                        uiText_itemsPerMinute.enableAutoSizing = false;
                        uiText_itemsPerMinute.fontSize = inspectorSetFontSize_top;
                    }
                }
            }
            else
            {
                uiText_itemsPerMinute.enableAutoSizing = false;
                uiText_itemsPerMinute.fontSize = style.fontSize_top;
            }
        }
        if(style.fontSize_count < 0)
        {
            // For the count and name texts, the choice between auto-size and inspector size is
            // made by fontSize_top's value, not their own. In the shown table each style's three
            // sizes fall on the same side of -1000.
            if (style.fontSize_top > -1000)
            {
                uiText_itemCount.tmp.enableAutoSizing = true;
                uiText_itemCount.tmp.fontSizeMax = style.fontSize_count * -1;
            }
            else
            {
                if (inspectorSetFontSize > 0)
                {
                    uiText_itemCount.tmp.enableAutoSizing = false;
                    uiText_itemCount.tmp.fontSize = inspectorSetFontSize;
                }
            }
        }
        else
        {
            uiText_itemCount.tmp.enableAutoSizing = false;
            uiText_itemCount.tmp.fontSize = style.fontSize_count;
        }
        if(uiText_itemName != null)
        {
            if(style.fontSize_bottom < 0)
            {
                if (style.fontSize_top > -1000)
                {
                    uiText_itemName.enableAutoSizing = true;
                    uiText_itemName.fontSizeMax = style.fontSize_bottom * -1;
                }
                else
                {
                    if (inspectorSetFontSize_bottom > 0)
                    {
                        uiText_itemName.enableAutoSizing = false;
                        uiText_itemName.fontSize = inspectorSetFontSize_bottom;
                    }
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
        // Relies on each ItemSlotStyles value equalling its table index.
        applySlotStyle((int)styleConfiguration);
    }

    public bool _usesInspectorFontSizeMode()
    {
        // True only for the Disabled style, whose sizes come from the inspector fields.
        return styleConfiguration == ItemSlotStyles.Disabled;
    }
}
