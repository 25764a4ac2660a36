/*
 * Drives the on-screen bar of action hints for whatever the local character has equipped.
 * ItemActionBar.renderUpdate takes the client character and works out the equipped item template,
 * its item mode and the buildable object template that applies. It then hands these to one refresh
 * method per fixed entry and to the generic entries. Each refresh decides visibility and text and
 * compares them with cached values, so SetActive and text setters run only when something changed.
 * ItemActionEntry is the per-hint widget: it holds a description text, a hotkey text and a
 * scale-in animation driven by the time since the bar's last full change.
 */
using System;
using UnityEngine;

public class ItemActionBar : MonoBehaviour
{
    /// <summary>
    /// The fixed entries are used without null checks in Awake, renderUpdate, refreshAnimations and
    /// refreshKeyBindings, so each must be assigned in the prefab.
    /// </summary>
    public ItemActionEntry actionEntry_itemMode;

    public ItemActionEntry actionEntry_buildMode;
    public ItemActionEntry actionEntry_dragMode;
    /// <summary>
    /// Filled in index order from the equipped item's generic buttons; entries beyond the item's
    /// button count are hidden.
    /// </summary>
    public ItemActionEntry[] genericActionEntries = new ItemActionEntry[0];
    public ItemActionEntry actionEntry_rotateY;
    public ItemActionEntry actionEntry_rotateX;
    public ItemActionEntry actionEntry_rotateZ;
    public ItemActionEntry actionEntry_deselect;

    // visibility cache
    bool _cache_itemMode_visible = false;
    /// <summary>
    /// These flags start false to match Awake, which deactivates every entry, so SetActive is
    /// called only once an entry actually needs to appear or disappear.
    /// </summary>
    bool _cache_buildMode_visible = false;
    bool _cache_dragMode_visible = false;
    bool _cache_rotateY_visible = false;
    bool _cache_rotateX_visible = false;
    bool _cache_rotateZ_visible = false;
    bool _cache_deselect_visible = false;

    /// <summary>
    /// Sentinel start values (MaxValue or INVALID) make the first visible refresh write its text,
    /// unless a real mode or id equals the sentinel.
    /// </summary>
    int _cache_itemMode_currentMode = int.MaxValue;
    ulong _cache_itemMode_templateId = ulong.MaxValue;
    Character.ClientData.eBuildMode _cache_buildMode_currentMode = Character.ClientData.eBuildMode.INVALID;
    ulong _cache_dragMode_templateId = ulong.MaxValue;
    int _cache_dragMode_currentMode = int.MaxValue;

    /// <summary>
    /// The previous frame's equipped template and buildable template, compared in renderUpdate to
    /// decide whether to restart the scale-in animation.
    /// </summary>
    ItemTemplate cachedItemTemplate = null;
    BuildableObjectTemplate cachedBuildableObjectTemplate = null;

    /// <summary>
    /// Unscaled seconds since the last full change; every entry's scale curve is evaluated at this
    /// value.
    /// </summary>
    float scaleInDeltaTime = 0;

    /// <summary>
    /// With everything hidden at start, an entry appears only after a renderUpdate finds it
    /// relevant.
    /// </summary>
    void Awake()
    {
        this.actionEntry_itemMode.gameObject.SetActive(false);
        this.actionEntry_buildMode.gameObject.SetActive(false);
        this.actionEntry_dragMode.gameObject.SetActive(false);
        this.actionEntry_rotateY.gameObject.SetActive(false);
        this.actionEntry_rotateX.gameObject.SetActive(false);
        this.actionEntry_rotateZ.gameObject.SetActive(false);
        this.actionEntry_deselect.gameObject.SetActive(false);

        foreach (ItemActionEntry iae in this.genericActionEntries)
        {
            iae.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Per-frame entry point. itemMode stays 0 and bot stays null when nothing is equipped. bot is
    /// set only for buildable items and for a cable tool in mode 0. Example: with a cable tool in
    /// mode 0 and no pole clicked yet, bot becomes the default pole item's template for that pole
    /// item's own stored mode.
    /// </summary>
    public void renderUpdate(Character clientCharacter)
    {
        int equipmentMode = clientCharacter.clientData.getEquipmentMode();
        ItemTemplate equippedItemTemplate = clientCharacter.clientData.getEquippedItemTemplate();

        int itemMode = 0;
        BuildableObjectTemplate bot = null;

        if (equippedItemTemplate != null)
        {
            // getItemMode fills the mode index stored on the character for this template id.
            clientCharacter.getItemMode(equippedItemTemplate.id, out itemMode);

            if (equippedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
            {
                bot = equippedItemTemplate.getBuildableObjectTemplate(itemMode);
            }
            else if (equippedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD) && equippedItemTemplate.handheldSubType.HasFlagNonAlloc(ItemTemplate.HandheldSubType.CABLE_TOOL))
            {
                // In mode 0 the cable tool's hints are based on a power pole template, which is
                // taken from the live handheld object.
                if (itemMode == 0)
                {
                    // The cast yields null if the current handheld object is not a PowerLineHH,
                    // and bot then stays null.
                    PowerLineHH powerLineHH = GameRoot.getCurrentHandheldGO() as PowerLineHH;
                    if (powerLineHH != null)
                    {
                        // An id of 0 means no first pole has been clicked, so the default pole
                        // item and its mode are used.
                        if (powerLineHH.clickedPole1EntityId == 0)
                        {
                            clientCharacter.getItemMode(powerLineHH.relatedItemTemplate.handheld_defaultPowerPoleItemTemplate.id, out itemMode);
                            bot = powerLineHH.relatedItemTemplate.handheld_defaultPowerPoleItemTemplate.getBuildableObjectTemplate(itemMode);
                        }
                        else
                        {
                            // The clicked pole is looked up by entity id; if no object is found,
                            // bot stays null.
                            BuildableObjectGO bogo = StreamingSystem.getBuildableObjectGOByEntityId(powerLineHH.clickedPole1EntityId);
                            if (bogo != null)
                            {
                                // A clicked power pole supplies its own template, with the mode
                                // stored for its parent item. Any other clicked object falls back
                                // to the default pole.
                                if (bogo.template.type == BuildableObjectTemplate.BuildableObjectType.PowerPole)
                                {
                                    clientCharacter.getItemMode(bogo.template.parentItemTemplate.id, out itemMode);
                                    bot = bogo.template;
                                }
                                else
                                {
                                    clientCharacter.getItemMode(powerLineHH.relatedItemTemplate.handheld_defaultPowerPoleItemTemplate.id, out itemMode);
                                    bot = powerLineHH.relatedItemTemplate.handheld_defaultPowerPoleItemTemplate.getBuildableObjectTemplate(itemMode);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Each refresh reads only its arguments and its own cache fields, so their relative order
        // does not matter.
        refreshItemMode(equippedItemTemplate, itemMode);
        refreshBuildMode(bot, clientCharacter);
        refreshDragMode(bot, clientCharacter);
        refreshRotateX(bot);
        refreshRotateY(bot);
        refreshRotateZ(bot);
        refreshDeselect(equippedItemTemplate);

        refreshGenericEntries(equippedItemTemplate);

        bool renderAnimateIn = false;
        // Restarts the scale-in only when the equipped template changed and the previous frame had
        // no template or no buildable template. Example: switching from empty hands to any item
        // resets the timer. Switching from one buildable item to another keeps it running.
        if (equippedItemTemplate != cachedItemTemplate && (cachedItemTemplate == null || cachedBuildableObjectTemplate == null))
        {
            // full change triggering all animations
            renderAnimateIn = true;
        }
        refreshAnimations(renderAnimateIn);

        // Stored after the comparison so that the next frame compares against this frame's values.
        cachedItemTemplate = equippedItemTemplate;
        cachedBuildableObjectTemplate = bot;
    }

    /// <summary>
    /// Time is added before the reset check, so on a dirty frame every entry is evaluated at
    /// exactly 0 rather than at one frame's delta. Hidden entries receive the same value as visible
    /// ones.
    /// </summary>
    private void refreshAnimations(bool dirty)
    {
        scaleInDeltaTime += Time.unscaledDeltaTime;
        if (dirty)
        {
            scaleInDeltaTime = 0;
        }
        actionEntry_itemMode.UpdateAnimation(scaleInDeltaTime);
        actionEntry_buildMode.UpdateAnimation(scaleInDeltaTime);
        actionEntry_dragMode.UpdateAnimation(scaleInDeltaTime);
        actionEntry_rotateY.UpdateAnimation(scaleInDeltaTime);
        actionEntry_rotateX.UpdateAnimation(scaleInDeltaTime);
        actionEntry_rotateZ.UpdateAnimation(scaleInDeltaTime);
        actionEntry_deselect.UpdateAnimation(scaleInDeltaTime);

        foreach (ItemActionEntry iae in genericActionEntries)
        {
            iae.UpdateAnimation(scaleInDeltaTime);
        }
    }

    /// <summary>
    /// Shown only for items with at least one toggleable mode. The text names
    /// toggleableModes[itemMode], so itemMode must be a valid index into that array. The text is
    /// rewritten only when the mode index or the template id differs from the cache.
    /// </summary>
    private void refreshItemMode(ItemTemplate itemTemplate, int itemMode)
    {
        bool visible = false;
        if (itemTemplate != null)
        {
            if (itemTemplate.toggleableModes != null && itemTemplate.toggleableModes.Length > 0)
            {
                visible = true;
            }
        }

        if (visible)
        {
            if (_cache_itemMode_currentMode != itemMode || _cache_itemMode_templateId != itemTemplate.id)
            {
                actionEntry_itemMode.setDescriptionText(PoMgr._po("ITEM_ACTION_BAR_MODE", "<b>Mode:</b> {0}", itemTemplate.toggleableModes[itemMode].name));
                this._cache_itemMode_currentMode = itemMode;
                this._cache_itemMode_templateId = itemTemplate.id;
            }
        }


        if (visible != _cache_itemMode_visible)
        {
            this.actionEntry_itemMode.gameObject.SetActive(visible);
            _cache_itemMode_visible = visible;
        }
    }

    /// <summary>
    /// Visible for any buildable template except modular buildings whose type is not Base. Example:
    /// a modular non-Base piece hides the entry, while a non-modular building shows it.
    /// </summary>
    void refreshBuildMode(BuildableObjectTemplate bot, Character clientCharacter)
    {
        bool visible = false;
        if (bot != null)
        {
            if (bot.isModularBuilding)
            {
                if (bot.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base)
                {
                    visible = true;
                }
            }
            else
            {
                visible = true;
            }
        }

        if (visible)
        {
            // Text is regenerated only when the character's build mode differs from the cached
            // one; any mode other than SNAPMODE is shown with the free-mode text.
            if (_cache_buildMode_currentMode != clientCharacter.clientData.buildMode)
            {
                String msg = "";
                if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE)
                {
                    msg = PoMgr._po("ITEM_ACTION_BAR_BUILD_MODE_SNAP", "Build Mode: Snap");
                }
                else
                {
                	msg = PoMgr._po("ITEM_ACTION_BAR_BUILD_MODE_FREE", "<color=#ff3300>Build Mode: Free</color>");
                }
                actionEntry_buildMode.setDescriptionText(msg);
                _cache_buildMode_currentMode = clientCharacter.clientData.buildMode;
            }
        }

        if (visible != _cache_buildMode_visible)
        {
            this.actionEntry_buildMode.gameObject.SetActive(visible);
            _cache_buildMode_visible = visible;
        }
    }

    /// <summary>
    /// Visible when the buildable template defines at least one drag mode. The character's current
    /// drag mode index for that template selects the displayed name, so it must fall within
    /// dragModes.
    /// </summary>
    void refreshDragMode(BuildableObjectTemplate bot, Character clientCharacter)
    {
        bool visible = false;
        if (bot != null && bot.dragModes.Length > 0)
        {
            visible = true;
        }

        if (visible)
        {
            int currentDragMode;
            clientCharacter.getDragMode(bot, out currentDragMode);

            // The cache is keyed on both the mode index and the template id, because the same
            // index refers to a different entry in another template's dragModes.
            if (_cache_dragMode_currentMode != currentDragMode || _cache_dragMode_templateId != bot.id)
            {
                actionEntry_dragMode.setDescriptionText(PoMgr._po("ITEM_ACTION_BAR_DRAG_MODE", "Drag Mode: {0}", bot.dragModes[currentDragMode].name));
                this._cache_dragMode_currentMode = currentDragMode;
                this._cache_dragMode_templateId = bot.id;
            }
        }

        if (visible != _cache_dragMode_visible)
        {
            this.actionEntry_dragMode.gameObject.SetActive(visible);
            _cache_dragMode_visible = visible;
        }
    }

    /// <summary>
    /// Shown whenever the buildable template allows rotation.
    /// </summary>
    void refreshRotateY(BuildableObjectTemplate bot)
    {
        bool visible = false;
        if (bot != null)
        {
            if (bot.rotationAllowed)
            {
                visible = true;
            }
        }


        if (visible != _cache_rotateY_visible)
        {
            this.actionEntry_rotateY.gameObject.SetActive(visible);
            _cache_rotateY_visible = visible;
        }   
    }

    /// <summary>
    /// Requires both general rotation and the X-axis flag.
    /// </summary>
    void refreshRotateX(BuildableObjectTemplate bot)
    {
        bool visible = false;
        if (bot != null)
        {
            if (bot.rotationAllowed && bot.canBeRotatedAroundXAxis)
            {
                visible = true;
            }
        }


        if (visible != _cache_rotateX_visible)
        {
            this.actionEntry_rotateX.gameObject.SetActive(visible);
            _cache_rotateX_visible = visible;
        }
    }

    /// <summary>
    /// Tests the same two flags as refreshRotateX, so this entry is shown and hidden together with
    /// the X entry.
    /// </summary>
    void refreshRotateZ(BuildableObjectTemplate bot)
    {
        bool visible = false;
        if (bot != null)
        {
            if (bot.rotationAllowed && bot.canBeRotatedAroundXAxis)
            {
                visible = true;
            }
        }


        if (visible != _cache_rotateZ_visible)
        {
            this.actionEntry_rotateZ.gameObject.SetActive(visible);
            _cache_rotateZ_visible = visible;
        }
    }

    /// <summary>
    /// Visible for buildable items and for handheld items whose subtype is CABLE_TOOL or
    /// PLUMBER_TOOL. The two checks are independent, so either one can set it.
    /// </summary>
    void refreshDeselect(ItemTemplate equippedItemTemplate)
    {
        bool visible = false;
        if (equippedItemTemplate != null)
        {
            if (equippedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
            {
                visible = true;
            }
            if (equippedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD))
            {
                if (equippedItemTemplate.handheldSubType == ItemTemplate.HandheldSubType.CABLE_TOOL ||
                    equippedItemTemplate.handheldSubType == ItemTemplate.HandheldSubType.PLUMBER_TOOL)
                {
                    visible = true;
                }
            }
        }


        if (visible != _cache_deselect_visible)
        {
            this.actionEntry_deselect.gameObject.SetActive(visible);
            _cache_deselect_visible = visible;
        }
    }

    /// <summary>
    /// Fills entries in index order from the item's generic buttons, up to the smaller of the two
    /// counts. Example: an item with 2 buttons and 4 entries shows entries 0 and 1 with the item's
    /// action text and hotkeys and hides entries 2 and 3. With no item, all entries are hidden.
    /// </summary>
    public void refreshGenericEntries(ItemTemplate itemTemplate)
    {
        bool[] mask = new bool[this.genericActionEntries.Length];

        if (itemTemplate != null)
        {
            for (int i = 0; i < Mathf.Min(itemTemplate.genericItemActionButtons.Length, this.genericActionEntries.Length); i++)
            {
                this.genericActionEntries[i].setDescriptionText(itemTemplate.genericItemActionButtons[i].action);
                this.genericActionEntries[i].setKeyBind(itemTemplate.genericItemActionButtons[i].hotkey);
                mask[i] = true;
            }
        }

        // set enabled per-need to avoid gameobject.setvaltue each frame which triggers IL2CPP overhead
        for (int i = 0; i < mask.Length; i++)
        {
            if (this.genericActionEntries[i].gameObject.activeSelf != mask[i])
            {
                this.genericActionEntries[i].gameObject.SetActive(mask[i]);
            }
        }
    }

    /// <summary>
    /// Re-reads hotkey text for the fixed entries only. Generic entries get their hotkeys through
    /// setKeyBind, and they return early from refreshKeyBind anyway.
    /// </summary>
    public void refreshKeyBindings()
    {
        this.actionEntry_itemMode.refreshKeyBind();
        this.actionEntry_buildMode.refreshKeyBind();
        this.actionEntry_dragMode.refreshKeyBind();
        this.actionEntry_rotateY.refreshKeyBind();
        this.actionEntry_rotateX.refreshKeyBind();
        this.actionEntry_rotateZ.refreshKeyBind();
        this.actionEntry_deselect.refreshKeyBind();
    }
}

/// <summary>
/// One hint in the bar. A fixed entry takes its description and hotkey text at Awake, from hashed
/// text keys or an input action name. A generic entry (isGenericMode) is filled at runtime by
/// refreshGenericEntries.
/// </summary>
public class ItemActionEntry : MonoBehaviour
{
    public UIText uiText_descr;
    public UIText uiText_hotkey;
    public bool hasStaticDescription = true;
    public string descr_pot = "";
    bool _hasStaticDescription() { return hasStaticDescription; }
    public bool hasRewiredKeybind = true;
    bool _hasRewiredKeybind() { return hasRewiredKeybind; }
    bool _hasNoRewiredKeybind() { return !hasRewiredKeybind; }
    public string rewiredIdentifier = "";
    public string keybind_pot = "";
    public bool isGenericMode = false;

    void Awake()
    {
        // Generic entries skip this setup because their text comes from the bar each frame.
        if (isGenericMode) return;
        
        if (this.hasStaticDescription)
        {
            // The text is looked up in POT_texts under the 64-bit hash of descr_pot.
            this.uiText_descr.setText(POT_texts.getString(GameRoot.generateStringHash64(this.descr_pot)));
        }
        this.refreshKeyBind();
    }

    public void setDescriptionText(String description)
    {
        // Generic entries are refreshed every frame, so an identical string is not set again.
        // Fixed entries always set the text, and the bar calls this for them only when its cache
        // changes.
        if (isGenericMode && this.uiText_descr.tmp.text == description)
        {
            return;
        }
        this.uiText_descr.setText(description);
    }

    public void setKeyBind(String keybindStr)
    {
        // Only generic entries accept an explicit hotkey string; fixed entries derive theirs in
        // refreshKeyBind.
        if (!isGenericMode)
        {
            Debug.LogError("invalid usage!");
            return;
        }

        if (this.uiText_hotkey.tmp.text != keybindStr)
        {
            this.uiText_hotkey.setText(keybindStr);
        }
    }

    public void refreshKeyBind()
    {
        if (isGenericMode)
        {
            return;
        }

        // With hasRewiredKeybind set, the hotkey text comes from
        // GameRoot.getHotkeyStringFromAction for rewiredIdentifier. Otherwise it is a fixed text
        // looked up by the hash of keybind_pot.
        if (hasRewiredKeybind)
        {
            this.uiText_hotkey.setText(GameRoot.getHotkeyStringFromAction(this.rewiredIdentifier));
        }
        else
        {
            this.uiText_hotkey.setText(POT_texts.getString(GameRoot.generateStringHash64(this.keybind_pot)));
        }
    }

    public void UpdateAnimation(float scaleInDeltaTime)
    {
        // Scales the entry uniformly by the UI scale-in curve at the given elapsed time. Example:
        // if the curve reads 0.5 at 0.1 seconds, the entry is drawn at half size.
        this.transform.localScale = Vector3.one * ResourceDB.resourceLinker.scaleInCurveUI.Evaluate(scaleInDeltaTime);
    }
}
