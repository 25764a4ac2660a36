/*
 * Screen panel for an assembly-line machine that works either as a producer, configured with an
 * action template, or as a painter, configured with an object template whose parts each get a
 * colour variant. updatePanel polls native data into fresh 8-entry item and fluid arrays and
 * toggles the configured and unconfigured containers when the ids change. It then resolves the
 * template for the machine type, rebuilds the pooled input slots when the configured id changes,
 * and on every call updates the power bar and slot contents. init allocates an unmanaged buffer
 * sized for 8 elemental slots, which OnDestroy frees; OnDestroy also returns pooled slots to their
 * pools unless ExitToMainMenuCalled is set. Button handlers queue lockstep events or open frames.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SPP_AL_Producer : ScreenPanelProfile_Native
{
    public GameObject container_hasConfig;

    public UIText uiText_header_configuredAction;

    public UIText uiText_powerProgressBar;

    public UIText uiText_powerSubtext;

    public Image uiImage_powerProgressBar;

    public GameObject container_input;

    public GameObject slotContainer_input;

    public UIText uiText_noInput;

    public UIText uiText_painterConfig;

    public Button uiButton_showPainterDetails;

    public GameObject subContainer_painterDetails;

    public GameObject container_noConfig;

    public Button uiButton_resetConfig;

    public Button uiButton_manageInventory;

    public Button uiButton_quickInsert;

    /// <summary>
    /// Returns every slot in both 8-entry arrays to its object pool and nulls it, then, if alpat is
    /// not null, takes one item slot per required item and one elemental slot per required element,
    /// parents each under its container and styles it by the row count. Both arrays need at least 8
    /// entries, and the required counts must stay within them.
    /// </summary>
    public static void initSlotsForALPAT(
        AssemblyLineProducerActionTemplate alpat,
        int slotFontSize,
        ScreenPanel_ItemSlot[] itemSlots_input,
        Transform slotContainer_input,
        ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input,
        Transform slotContainer_inputElemental
    )
    {
        // Clearing first sends slots from the previous configuration back to the pools; otherwise
        // they would stay parented in the panel while the array entries were overwritten.
        for (int i = 0; i < 8; i++)
        {
            if (itemSlots_input[i] != null)
            {
                GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_input[i].gameObject);
                itemSlots_input[i] = null;
            }

            if (itemSlotsElemental_input[i] != null)
            {
                GameRoot.getSppItemElementalSlotDoubleTextObjectPool().returnObject(itemSlotsElemental_input[i].gameObject);
                itemSlotsElemental_input[i] = null;
            }
        }
        if (alpat != null)
        {
            for (int i = 0; i < alpat.requiredItems.Length; i++)
            {
                itemSlots_input[i] = GameRoot.getSppItemSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
                itemSlots_input[i].transform.SetParent(slotContainer_input, false);
                itemSlots_input[i].applySlotStyleBasedOnRowItems(alpat.requiredItems.Length);
            }
            
            for (int i = 0; i < alpat.requiredElements.Length; i++)
            {
                itemSlotsElemental_input[i] = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
                itemSlotsElemental_input[i].transform.SetParent(slotContainer_inputElemental, false);
                itemSlotsElemental_input[i].applySlotStyleBasedOnRowItems(alpat.requiredElements.Length);
            }
        }
    }
    
    /// <summary>
    /// Same clearing as initSlotsForALPAT, but it then creates only elemental slots, requiredSlots
    /// of them. With requiredSlots 0 it just empties both arrays back into the pools.
    /// </summary>
    public static void initSlotsForPainter(
        int requiredSlots,
        int slotFontSize,
        ScreenPanel_ItemSlot[] itemSlots_input,
        Transform slotContainer_input,
        ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input,
        Transform slotContainer_inputElemental
    )
    {
        for (int i = 0; i < 8; i++)
        {
            if (itemSlots_input[i] != null)
            {
                GameRoot.getSppItemSlotDoubleTextObjectPool().returnObject(itemSlots_input[i].gameObject);
                itemSlots_input[i] = null;
            }

            if (itemSlotsElemental_input[i] != null)
            {
                GameRoot.getSppItemElementalSlotDoubleTextObjectPool().returnObject(itemSlotsElemental_input[i].gameObject);
                itemSlotsElemental_input[i] = null;
            }
        }

        for (int i = 0; i < requiredSlots; i++)
        {
            itemSlotsElemental_input[i] = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
            itemSlotsElemental_input[i].transform.SetParent(slotContainer_inputElemental, false);
            itemSlotsElemental_input[i].applySlotStyleBasedOnRowItems(requiredSlots);
        }
    }
    
    /// <summary>
    /// Hides the painter details until a painter configuration is polled, and allocates an
    /// unmanaged buffer sized for 8 ElementalInventorySlot structs that OnDestroy releases.
    /// </summary>
    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);
        
        uiButton_showPainterDetails.gameObject.SetActive(false);
        subContainer_painterDetails.SetActive(false);
        
        inventorySlotBufferSize_elemental = Unsafe.SizeOf<ElementalInventorySlot>() * 8;
        inventorySlotBuffer_elemental = Marshal.AllocHGlobal(inventorySlotBufferSize_elemental);
    }

    /// <summary>
    /// Frees the unmanaged buffer from init, then returns all pooled slots by calling
    /// initSlotsForPainter with zero required slots; that step is skipped while
    /// ExitToMainMenuCalled is set.
    /// </summary>
    private void OnDestroy()
    {
        Marshal.FreeHGlobal(inventorySlotBuffer_elemental);
        
        if (!GameRoot.ExitToMainMenuCalled)
        {
            initSlotsForPainter(
                0,
                40, 
                itemSlots_input, 
                slotContainer_input.transform, 
                itemSlotsElemental_input, 
                slotContainer_input.transform
            );    
        }
        
    }
    
    /// <summary>
    /// Stays IntPtr.Zero until init allocates it.
    /// </summary>
    private nint inventorySlotBuffer_elemental = IntPtr.Zero;
    private int inventorySlotBufferSize_elemental = -1;
    private ScreenPanel_ItemSlot[] itemSlots_input = new ScreenPanel_ItemSlot[8];
    private ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input = new ScreenPanel_ItemSlotElemental[8];
    private Dictionary<ElementTemplate, long> dict_painterCosts = new Dictionary<ElementTemplate, long>();
    /// <summary>
    /// Per-minute paint consumption for each painter fluid slot; it is filled lazily and is valid
    /// only while generatedCachedPainterCostsPerMinute is true.
    /// </summary>
    private double[] cachedPainterCostsPerMinute = new double[8];
    private bool generatedCachedPainterCostsPerMinute = false;
    /// <summary>
    /// The id caches start at ulong.MaxValue, so the first poll never matches them. The two
    /// _containerSubCheck ids drive only the configured/unconfigured visibility, while the other
    /// two drive the per-type slot rebuild.
    /// </summary>
    private ulong _cache_lastSetActionId = ulong.MaxValue;
    private ulong _cache_lastSetPainterAlotId = ulong.MaxValue;
    private ulong _cache_lastSetActionTemplateId_containerSubCheck = ulong.MaxValue;
    private ulong _cache_lastSetPainterAlotId_containerSubCheck = ulong.MaxValue;

    /// <summary>
    /// Cached template lookups, fetched again only when the polled id changes.
    /// </summary>
    private AssemblyLineProducerActionTemplate actionTemplate;
    private AssemblyLineObjectTemplate painterAlot;
    
    public override void updatePanel()
    {
        AL_ProducerPollingUpdateData ud = new AL_ProducerPollingUpdateData();
        // Both arrays hold 8 entries to match the slot arrays, and their lengths are passed so the
        // native query knows its capacity.
        ItemBufferPollingUpdateData[] _inventorySlots = new ItemBufferPollingUpdateData[8];

        IOFluidBoxPollingData[] _fluidSlots = new IOFluidBoxPollingData[8];

        uint _fluidSlotsCount = (uint)_fluidSlots.Length;
        
        if (AL_ProducerGO.alProducerEntity_queryPollingData(relatedEntityId, ref ud, _inventorySlots, (uint)_inventorySlots.Length, _fluidSlots, _fluidSlotsCount) == 0)
        {
            return;
        }

        refreshGenericScreenPanelData(ud.genericData);
        
        // Container visibility is recomputed only when either configured id changes, not on every
        // poll.
        if (_cache_lastSetActionTemplateId_containerSubCheck != ud.actionTemplateId || _cache_lastSetPainterAlotId_containerSubCheck != ud.painterAlotId)
        {
            // ulong.MinValue (0) means no configuration; the machine counts as configured if
            // either id is non-zero.
            if (ud.actionTemplateId != ulong.MinValue || ud.painterAlotId != ulong.MinValue)
            {
                container_hasConfig.gameObject.SetActive(true);
                container_noConfig.gameObject.SetActive(false);
                uiButton_resetConfig.interactable = true;
                uiButton_manageInventory.interactable = true;
                uiButton_quickInsert.interactable = true;

                if (ud.painterAlotId != ulong.MinValue)
                {
                    uiButton_showPainterDetails.gameObject.SetActive(true);
                }
                else
                {
                    uiButton_showPainterDetails.gameObject.SetActive(false);
                }
            }
            else
            {
                container_hasConfig.gameObject.SetActive(false);
                container_noConfig.gameObject.SetActive(true);
                uiButton_resetConfig.interactable = false;
                uiButton_manageInventory.interactable = false;
                uiButton_quickInsert.interactable = false;
                // Closes an open painter-details view when the configuration is cleared.
                subContainer_painterDetails.SetActive(false);
            }

            _cache_lastSetActionTemplateId_containerSubCheck = ud.actionTemplateId;
            _cache_lastSetPainterAlotId_containerSubCheck = ud.painterAlotId;
        }


        // While configured, the power bar and slot contents are refreshed on every poll; only the
        // slot rebuild is gated by the id caches.
        if (ud.actionTemplateId != ulong.MinValue || ud.painterAlotId != ulong.MinValue)
        {
            long powerCost = 0;
            
            if (relatedBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Producer)
            {
                if (actionTemplate == null || actionTemplate.id != ud.actionTemplateId)
                {
                    actionTemplate = ItemTemplateManager
                        .getAssemblyLineProducerActionTemplate(ud.actionTemplateId);
                }
            
                // For a producer, the power per task comes from the action template; for a
                // painter, it comes from the polled data.
                powerCost = actionTemplate.powerCost_kj_fpm;

                // Rebuilds the header, power text and input slots only when the action id differs
                // from the previous poll's id, which is stored at the end of updatePanel.
                if (_cache_lastSetActionId != actionTemplate.id)
                {
                    //refresh UI
                    string str = PoMgr._po("SPP_AL_PRODUCER_CONFIGURATION", "Configuration: {0} / {1}", actionTemplate.parentAlot.name, actionTemplate.name);
                    uiText_header_configuredAction.setText(str);
                    uiText_powerSubtext.setText(PoMgr._po("SPP_AL_PRODUCER_REQUIRED_POWER", "Required power per task: {0}", powerCost.toKiloJoule()));
                    uiText_painterConfig.setText("");

                    initSlotsForALPAT(
                        actionTemplate,
                        60, 
                        itemSlots_input, 
                        slotContainer_input.transform, 
                        itemSlotsElemental_input, 
                        slotContainer_input.transform
                    );
                    
                    // Shows the input container when the action needs any items or elements, and
                    // the "no input" text otherwise.
                    if (actionTemplate.requiredItems.Length > 0 || actionTemplate.requiredElements.Length > 0)
                    {
                        container_input.SetActive(true);
                        uiText_noInput.gameObject.SetActive(false);
                    }
                    else
                    {
                        container_input.SetActive(false);
                        uiText_noInput.gameObject.SetActive(true);
                    }

                    // This overrides the enabling done in the visibility block: inventory buttons
                    // only make sense when solid items are required.
                    if (actionTemplate.requiredItems.Length == 0)
                    {
                        uiButton_manageInventory.interactable = false;
                        uiButton_quickInsert.interactable = false;
                    }
                    else
                    {
                        uiButton_manageInventory.interactable = true;
                        uiButton_quickInsert.interactable = true;
                    }
                }    
            }
            else if (relatedBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Painter)
            {
                if (painterAlot == null || painterAlot.id != ud.painterAlotId)
                {
                    painterAlot = ItemTemplateManager.getAssemblyLineObjectTemplate(ud.painterAlotId);
                }

                powerCost = ud.requiredPowerForPainting_kj_fpm;

                if (_cache_lastSetPainterAlotId != painterAlot.id)
                {
                    //refresh UI;

                    string str = PoMgr._po("SPP_AL_PAINTER_CONFIGURATION", "Configuration: {0} / Painting", painterAlot.name);
                    uiText_header_configuredAction.setText(str);
                    uiText_powerSubtext.setText(PoMgr._po("SPP_AL_PAINTER_REQUIRED_POWER", "Required power per task: {0}", powerCost.toKiloJoule()));

                    string _painterConfigText = "";
                    bool _first = true;

                    // Rebuilds the per-element paint totals from scratch. For each object part,
                    // the native side reports the selected variant, and a non-zero response means
                    // a variant was returned. Parts using the same paint element add into one
                    // entry. For example, two parts needing 5 and 3 of the same paint produce a
                    // single entry of 8, and therefore one slot.
                    dict_painterCosts.Clear();

                    foreach (AssemblyLineObjectTemplate.AssemblyLineObjectPart part in painterAlot.objectParts)
                    {
                        ulong selectedLodVariant = 0;
                        var response = AL_ProducerGO.alProducerEntity_queryColorVariantByObjectPartId(this.relatedEntityId, part.id, ref selectedLodVariant);

                        if (response != 0)
                        {
                            var colorVariant = part.getColorVariant(selectedLodVariant);
                            if (colorVariant != null)
                            {
                                if (!dict_painterCosts.ContainsKey(colorVariant.paintElementTemplate))
                                {
                                    dict_painterCosts.Add(colorVariant.paintElementTemplate, 0);
                                }

                                dict_painterCosts[colorVariant.paintElementTemplate] += colorVariant.amountLiquidRequired_l_fpm;
                                
                                // Each painted part adds one "part: variant" line to the config
                                // text.
                                _painterConfigText = _painterConfigText.appendLine(PoMgr._po("SPP_AL_PAINTER_VARIANTS", "{0}: {1}", part.title, colorVariant.title), ref _first);
                            }
                        }
                        
                    }

                    uiText_painterConfig.setText(_painterConfigText);
                    
                    // Creates one elemental slot per distinct paint element, so two parts sharing
                    // a paint share a slot.
                    initSlotsForPainter(
                        dict_painterCosts.Count,
                        40,
                        itemSlots_input, 
                        slotContainer_input.transform, 
                        itemSlotsElemental_input, 
                        slotContainer_input.transform
                    );

                    // Forces the per-minute paint rates to be recomputed for the new configuration
                    // on the next fluid refresh.
                    generatedCachedPainterCostsPerMinute = false;

                    container_input.SetActive(true);
                    uiText_noInput.gameObject.SetActive(false);
                    // The painter's inputs are fluids only, so the item-inventory buttons stay
                    // disabled.
                    uiButton_manageInventory.interactable = false;
                    uiButton_quickInsert.interactable = false;
                }
            }
            
            // The bar's capacity is twice the per-task power cost. For example, a cost of 100 with
            // 150 charged gives a fill of 0.75 and the text 150/200, formatted as kilojoules.
            float powerProgress = (float)ud.chargedPower / (float)(powerCost * 2);
            uiImage_powerProgressBar.fillAmount = powerProgress;
            uiText_powerProgressBar.setText($"{ud.chargedPower.toKiloJoule()}/{(powerCost * 2).toKiloJoule()}");

            //refresh Inventory
            if (relatedBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Producer)
            {
                // Index c pairs the c-th polled item buffer with the c-th required item and its
                // slot.
                for (int c = 0; c < actionTemplate.requiredItems.Length; c++)
                {
                    itemSlots_input[c].slotUpdateNative(_inventorySlots[c], actionTemplate.getItemsPerMinute(c, false, relatedBOT), false);
                }
            }
            
            if (relatedBOT.hasFluidBoxManager && relatedBOT.fbm_ioFluidBoxes.Length > 0)
            {
                // Runs once per painter reconfiguration. Each slot's summed cost is divided by
                // 10000, multiplied by the machine speed times 3600, and divided by
                // RAIL_ITEM_LENGTH; a cost of 20000 at speed 0.5 gives 2.0 × 1800 = 3600 before
                // that division. The dictionary indexer throws if fluid slot i holds an element
                // that is not a key, so this relies on the first Count polled fluid slots holding
                // the paint elements.
                if (!generatedCachedPainterCostsPerMinute && relatedBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Painter)
                {
                    for (uint i = 0; i < dict_painterCosts.Count; i++)
                    {
                        var template = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(_fluidSlots[i].elementRunningIdx);
                        cachedPainterCostsPerMinute[i] = dict_painterCosts[template] / 10000.0 * (relatedBOT.al_producer_speedInSlotsPerTick * 60 * 60) / AssemblyLineSystem.RAIL_ITEM_LENGTH;
                    }

                    generatedCachedPainterCostsPerMinute = true;
                }
                
                // Each input fluid box c feeds elemental slot c. The painter path uses ?. because
                // it creates only as many slots as there are distinct paints, so later slots can
                // be null.
                for (int c = 0; c < relatedBOT.fbm_ioFluidBoxes.Length; c++)
                {
                    var boxTemplate = relatedBOT.fbm_ioFluidBoxes[c];
                    if (boxTemplate.isInput)
                    {
                        if (relatedBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Producer)
                        {
                            itemSlotsElemental_input[c].slotUpdateNative(_fluidSlots[c], actionTemplate.getItemsPerMinute(c, true, relatedBOT));
                        }
                        else
                        {
                            itemSlotsElemental_input[c]?.slotUpdateNative(_fluidSlots[c], cachedPainterCostsPerMinute[c]);
                        }
                    }
                }
            }
            
        }

        // These caches are stored on every poll, including unconfigured ones, so clearing a
        // configuration and then setting the same id again still triggers a rebuild.
        _cache_lastSetActionId = ud.actionTemplateId;
        _cache_lastSetPainterAlotId = ud.painterAlotId;
    }

    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(this.relatedEntityId);
    }

    public void onClick_configure()
    {
        ConfigureAssemblyLineProducerFrame.showFrame(ConfigureAssemblyLineProducerFrame.Mode.AssemblyLineProducer, relatedEntityId, this.relatedBOT);
    }
    
    public void onClick_showPainterDetails()
    {
        subContainer_painterDetails.SetActive(true);
    }
    
    public void onClick_closePainterDetails()
    {
        subContainer_painterDetails.SetActive(false);
    }

    /// <summary>
    /// Clears the configuration by sending id ulong.MinValue, the same "none" value that
    /// updatePanel checks. The event type is chosen by the base template's machine type.
    /// </summary>
    public void onClick_resetConfig()
    {
        if (relatedBaseBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Producer)
        {
            GameRoot.addLockstepEvent(new AL_ProducerSetActionEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, ulong.MinValue));    
        }
        else
        {
            GameRoot.addLockstepEvent(new AL_ProducerSetPaintingActionEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, ulong.MinValue));    
        }
    }
    
    public void onClick_quickInsert()
    {
        GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), this.relatedEntityId));
    }
}
