/*
 * Shows a single tooltip panel next to the mouse cursor. It has six kinds of content: plain text,
 * item details, a locked-slot label, a crafting recipe with or without its item, and a research
 * entry. Each static display method writes to the one live instance, sets currentMode and calls
 * makeContainerVisible. That call hides every section and destroys rows left from the last
 * tooltip. The method then fills texts and instantiates new rows, places the panel at the cursor
 * and activates it. While the panel is active, Update keeps it under the cursor and regularly
 * refreshes craftable amounts on the input rows of character recipes. hideTooltip resets the mode
 * and deactivates the panel.
 */
using Rewired;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TooltipFrame : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Every static entry point works on this instance, and
    /// hideTooltip is the only one that checks it for null first.
    /// </summary>
    private static TooltipFrame singleton;

    /// <summary>
    /// Values in use: 0 nothing shown, 1 single text, 2 item, 3 locked-slot text, 4 recipe without
    /// a related item, 5 recipe with its item, 6 research. It decides which sections
    /// makeContainerVisible opens, whether Update refreshes rows, whether the size lookups return
    /// zero, and what hideTooltip's filter matches.
    /// </summary>
    private int currentMode;

    /// <summary>
    /// Used by modes 1 and 3. Its RectTransform is cached in Awake so the panel can be kept on
    /// screen using this container's size.
    /// </summary>
    public GameObject uiContainer_singleText;
    public UIText uiText_singleText;
    /// <summary>
    /// Enabled only for texts longer than 41 characters, so short texts are laid out without it.
    /// </summary>
    public LayoutElement layoutElement_singleTextContainer;
    /// <summary>
    /// Its size is used for keeping the panel on screen whenever the single-text container is not
    /// active.
    /// </summary>
    public GameObject uiContainer_globalContainer;

    /// <summary>
    /// The recipe Update queries craftable amounts for. It is only ever assigned, in
    /// displayCraftingRecipe, so it keeps the last recipe after the tooltip hides.
    /// </summary>
    private CraftingRecipe lastVisibleCraftingRecipe = null;
    /// <summary>
    /// True only when displayCraftingRecipe received a character and the recipe carries the
    /// "character" tag hash. It also gates the periodic refresh in Update.
    /// </summary>
    private bool lastCraftingRecipeDoResourceCheck = false;

    /// <summary>
    /// The item section, opened in modes 2 and 5.
    /// </summary>
    public GameObject uiContainer_item;

    /// <summary>
    /// Holds the free-form lines built in _generateItemContainer. It is shown only when at least
    /// one line was appended.
    /// </summary>
    public GameObject uiContainer_item_custom;
    public GameObject uiContainer_item_hvg;
    public GameObject uiContainer_item_lvg;
    public GameObject uiContainer_item_foundation;
    public GameObject uiContainer_item_unlocksResearch;
    /// <summary>
    /// Parent for the rows listing research unlocked by a super building.
    /// </summary>
    public GameObject uiContainer_item_unlocksResearchEntries;
    public GameObject uiContainer_item_blastResistant;
    public GameObject uiContainer_item_equipable;
    public GameObject uiContainer_item_hasItemModes;
    public GameObject uiContainer_item_modularBuilding;
    public GameObject uiContainer_item_hasDCS;
    /// <summary>
    /// Shows the item name, with " (count)" appended only for a non-negative count.
    /// </summary>
    public UIText uiText_itemHeader;
    public UIText uiText_itemContent;
    public UIText uiText_item_hvgContent;
    public UIText uiText_item_itemModeContent;

    /// <summary>
    /// The recipe section, opened in modes 4 and 5.
    /// </summary>
    public GameObject uiContainer_craftingRecipe;
    public UIText uiText_recipeName;
    public UIText uiText_craftingTime;

    public GameObject uiContainer_craftingRecipe_input;
    public Tooltip_ContainerHeader uiContainerHeader_craftingRecipe_input;
    /// <summary>
    /// Parent for input rows: item inputs first, in recipe order, then elemental inputs.
    /// </summary>
    public GameObject uiContainer_craftingRecipe_inputEntries;

    public GameObject uiContainer_craftingRecipe_output;
    public Tooltip_ContainerHeader uiContainerHeader_craftingRecipe_output;

    public GameObject uiContainer_craftingRecipe_madeIn;
    public Tooltip_ContainerHeader uiContainerHeader_craftingRecipe_madeIn;
    public GameObject uiContainer_craftingRecipe_madeInEntries;
    /// <summary>
    /// Parent for both item and elemental output rows.
    /// </summary>
    public GameObject uiContainer_craftingRecipe_outputEntries;

    public GameObject uiContainer_craftingRecipe_researchUnlocks;
    public GameObject uiContainer_craftingRecipe_researchUnlockEntries;

    /// <summary>
    /// Always switched off by displayCraftingRecipe.
    /// </summary>
    public GameObject uiContainer_craftingRecipe_efficiency;
    public GameObject uiContainer_craftingRecipe_time;
    public GameObject uiContainer_craftingRecipe_extraInfo;

    public UIText uiText_efficiency;

    /// <summary>
    /// Hidden in Awake. hideAllContainers does not touch it.
    /// </summary>
    public GameObject uiContainer_burnableFuelCost;
    public UIText uiText_burnableFuelCost;

    public UIText uiText_craftingRecipe_extraInfo;

    /// <summary>
    /// True when displayCraftingRecipe received a character. Together with the resource-check flag,
    /// it lets Update refresh the input rows.
    /// </summary>
    private bool characterCrafting = false;

    public GameObject uiContainer_superBuildingCosts;
    /// <summary>
    /// Parent for the summed super-building cost rows. The section is activated only when some
    /// level has at least one requirement.
    /// </summary>
    public GameObject uiContainer_superBuildingCostsEntries;

    public GameObject uiContainer_researchTemplate;
    public UIText uiText_researchTemplate_researchName;
    public UIText uiText_researchTemplate_researchDescription;
    public GameObject uiContainer_researchTemplate_unlocksContainer;
    public GameObject uiContainer_researchTemplate_unlocksContainerEntries;

    /// <summary>
    /// Tracks research-unlock rows and super-building cost rows, so hideAllContainers can destroy
    /// them before the next tooltip is built.
    /// </summary>
    private List<TooltipImageTextEntry> list_currentTooltipImageTextEntries = new List<TooltipImageTextEntry>();

    /// <summary>
    /// Only item-input rows go here, added in the same order as recipe.input. Index n in this list
    /// therefore matches index n of the craftable-amount buffer in Update.
    /// </summary>
    private List<TooltipCraftingRecipeEntry> list_currentCraftingRecipeEntries_update = new List<TooltipCraftingRecipeEntry>();
    /// <summary>
    /// Elemental inputs, outputs and "made in" rows go here. They are built once and never
    /// refreshed, only destroyed.
    /// </summary>
    private List<TooltipCraftingRecipeEntry> list_currentCraftingRecipeEntries_static = new List<TooltipCraftingRecipeEntry>();

    /// <summary>
    /// Scratch map used to add up requirement amounts per item across all super-building levels. It
    /// is cleared right after use, so it starts empty on each call.
    /// </summary>
    private Dictionary<ItemTemplate, uint> _dict_superBuildingsTotalCostsHelper = new System.Collections.Generic.Dictionary<ItemTemplate, uint>();

    /// <summary>
    /// Cached in Awake for the width and height lookups.
    /// </summary>
    private RectTransform singleTextTooltipContainer;
    private RectTransform globalTooltipContainer;

    /// <summary>
    /// Seconds since the last refresh, advanced in Update.
    /// </summary>
    private float refreshTimer = 0f;

    /// <summary>
    /// Registers this instance as the shared one, hides every section and the panel itself, and
    /// caches the two RectTransforms. Because the panel's own object is deactivated here, Update
    /// does not run until a display method activates it.
    /// </summary>
    void Awake()
    {
        singleton = this;

        uiContainer_singleText.SetActive(false);
        uiContainer_item.SetActive(false);
        uiContainer_craftingRecipe.SetActive(false);
        uiContainer_superBuildingCosts.SetActive(false);
        uiContainer_researchTemplate.SetActive(false);
        uiContainer_burnableFuelCost.SetActive(false);
        gameObject.SetActive(false);
        singleTextTooltipContainer = uiContainer_singleText.GetComponent<RectTransform>();
        globalTooltipContainer = uiContainer_globalContainer.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Keeps the panel at the cursor every frame. Refreshing happens once at least 0.1 s has built
    /// up. At 60 fps (about 0.0167 s per frame) the timer reaches 0.1 roughly every sixth frame.
    /// </summary>
    void Update()
    {
        moveTooltipToMouse();
        if (refreshTimer >= 0.1f)
        {
            // Only recipe tooltips have rows whose craftable amount can change while shown.
            if (currentMode == 4 || currentMode == 5)
            {
                if (characterCrafting)
                {
                    if (lastCraftingRecipeDoResourceCheck)
                    {
                        Character character = GameRoot.getClientCharacter();

                        // The native call fills one byte per item input of the recipe, in input
                        // order. The buffer holds eight values, so the index loop below relies on
                        // the recipe having no more than eight item inputs.
                        byte[] craftableAmounts = new byte[8];
                        Character.character_getDataForCraftableTooltip(character.usernameHash, lastVisibleCraftingRecipe.id, IOBool.iotrue, craftableAmounts, (uint)craftableAmounts.Length);

                        int v = 0;
                        // singleton is the same object as this. v follows the order rows were
                        // added in displayCraftingRecipe, so each row gets the byte for its own
                        // input.
                        foreach (TooltipCraftingRecipeEntry tcre in TooltipFrame.singleton.list_currentCraftingRecipeEntries_update)
                        {
                            // Re-initialises the row with its existing template, amount and
                            // percentage. Only the resource-check flag, now true, and the fresh
                            // craftable amount change.
                            tcre.initCraftingRecipeEntry(tcre.itemTemplate, tcre.amount, true, craftableAmounts[v], tcre.percentage_fpm);
                            v++;
                        }
                    }
                }
            }

            // Reset happens before the increment below, so the next interval starts from one
            // frame's delta.
            refreshTimer = 0f;
        }
        refreshTimer += Time.deltaTime;
    }
    
    /// <summary>
    /// Mode 1: plain text in the single-text container. makeContainerVisible runs before the text
    /// is set, so any rows from a previous tooltip are gone first.
    /// </summary>
    public static void displaySingleText(string str)
    {
        singleton.currentMode = 1;
        singleton.makeContainerVisible();
        singleton.uiText_singleText.setText(str);
        // Example: a 41-character string leaves the layout element off, while a 42-character
        // string turns it on.
        if (str.Length > 41)
        {
            singleton.layoutElement_singleTextContainer.enabled = true;
        }
        else
        {
            singleton.layoutElement_singleTextContainer.enabled = false;
        }
        // The panel is positioned before it is activated. Update then keeps it following the
        // cursor.
        singleton.moveTooltipToMouse();
        singleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Mode 2. makeContainerVisible must run before _generateItemContainer, because it destroys the
    /// rows the previous tooltip spawned. The generator then creates new ones.
    /// </summary>
    public static void displayItem(ItemTemplate itemTemplate, int itemCount)
    {
        singleton.currentMode = 2;
        singleton.makeContainerVisible();
        singleton._generateItemContainer(itemTemplate, itemCount);
        singleton.moveTooltipToMouse();
        singleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the whole item section: header, badge containers, the custom text lines, HVG text and
    /// any instantiated rows. It returns true if any of the item sub-containers it checks ended up
    /// active. displayCraftingRecipe uses that result to hide an empty item section. It writes
    /// through singleton, which is the same object as this.
    /// </summary>
    bool _generateItemContainer(ItemTemplate itemTemplate, int itemCount)
    {
        // Example: name "Pump" with count 3 gives "Pump (3)". A count of -1, as passed from
        // displayCraftingRecipe, gives just "Pump".
        singleton.uiText_itemHeader.setText(itemTemplate.name + (itemCount < 0 ? "" : " (" + itemCount + ")"));

        // These flags are collected while inspecting the template and applied together to the
        // badge containers after the buildable-object block. Items that are not buildable leave
        // the building flags false.
        bool hasPole = false;
        bool hasLV = false;
        bool needsFoundation = false;
        bool noDynamiteDestruction = false;
        bool unlocksResearch = false;
        bool isHandheld = false;
        bool hasItemModes = false;
        bool isModularBuilding = false;
        bool hasDCS = false;
        // Passed by ref to every appendLine that writes into content. At the end it is read as
        // "nothing appended yet" to decide whether the custom container is shown.
        bool customCampFirstMentioning = true;

        string content = "";

        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD))
        {
            isHandheld = true;
        }

        // Mode names are joined with ", ". For example, modes A and B give "A, B", and one mode
        // gives just its name.
        if (itemTemplate.toggleableModes.Length > 0)
        {
            hasItemModes = true;

            string itemModesString = "";
            bool first = true;
            foreach (ItemTemplate.ItemMode itemMode in itemTemplate.toggleableModes)
            {
                if (!first)
                {
                    itemModesString += ", ";
                }
                else
                {
                    first = false;
                }
                itemModesString += itemMode.name;
            }

            uiText_item_itemModeContent.setText(itemModesString);
        }

        // The info message is wrapped in a rich-text tag so it renders at 80% size.
        if (itemTemplate.tooltipInfoMessage.Length > 0)
        {
            content = content.appendLine("<size=80%>" + itemTemplate.tooltipInfoMessage + "</size>", ref customCampFirstMentioning);
        }

        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BURNABLE))
        {
            // The fuel value is a fixed-point kilojoule amount, formatted by toKiloJoule.
            content = content.appendLine(PoMgr._po("TOOLTIP_BURNABLE_FUEL", "Fuel Value: {0}", itemTemplate.burnable_fuelValueKJ_fpm.toKiloJoule()), ref customCampFirstMentioning);
            if (itemTemplate.burnable_residualItemTemplate != null)
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BURNABLE_RESIDUAL", "Residual: {0}", itemTemplate.burnable_residualItemTemplate.name), ref customCampFirstMentioning);
            }
            if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.JET_PACK_FUEL))
            {
                content = content.appendLine("<size=80%>" + PoMgr._po("TOOLTIP_BURNABLE_JETPACK_INFO", "Only usable for jetpack.") + "</size>", ref customCampFirstMentioning);
            }
        }

        // Everything up to the end of this block reads buildableObjectTemplate, so it only runs
        // for templates flagged as buildable.
        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
        {
            // Only the Base part of a modular building gets the modular badge.
            isModularBuilding = itemTemplate.buildableObjectTemplate.isModularBuilding && itemTemplate.buildableObjectTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base;
            if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
            {
                // Example: a movement modifier of 0.85 gives 85 after multiplying by 100 and
                // rounding, shown as "85%".
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_WALK_SPEED", "Walk Speed: {0}%", Mathf.RoundToInt(itemTemplate.buildableObjectTemplate.terrainBlock_tbt.movementSpeedModifier * 100)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_DRONE_MINER", "Drone Range: {0}\nDrone Count: {1}", itemTemplate.buildableObjectTemplate.droneMiner_oreSearchRadius, itemTemplate.buildableObjectTemplate.droneMiner_droneCount), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Loader)
            {

                // Example: 30 ticks per action gives 60 / 30 * 60 = 120 items per minute, rounded
                // to two decimals.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_LOADER", "Items/Min: {0}", System.Math.Round(60f / itemTemplate.buildableObjectTemplate.loader_ticksPerAction * 60f, 2)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Conveyor)
            {
                // Example: 3 slots per tick gives 60 * 3 / 90 = 2 tiles per second, then 120 * 2 =
                // 240 items per minute.
                float rawItemSpeed = 60f * itemTemplate.buildableObjectTemplate.conveyor_speed_slotsPerTick / 90f; // 60 ticks per second * slots per tick / (90 slots / 1 tile) = tiles per second
                float rawItemsPerMinute = 120f * rawItemSpeed; // (2 slots / tile) * 60 seconds * tiles per second = items per minute
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_CONVEYOR", "Items/Min: {0}", System.Math.Round(rawItemsPerMinute, 2)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
            {
                // Balancers use the same speed field and formula as conveyors.
                float rawItemSpeed = 60f * itemTemplate.buildableObjectTemplate.conveyor_speed_slotsPerTick / 90f; // 60 ticks per second * slots per tick / (90 slots / 1 tile) = tiles per second
                float rawItemsPerMinute = 120f * rawItemSpeed; // (2 slots / tile) * 60 seconds * tiles per second = items per minute
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BALANCER", "Items/Min: {0}", System.Math.Round(rawItemsPerMinute, 2)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.FreightElevator)
            {
                // The slot count is fixed at eight here, not read from the template.
                int freightElevatorSlots = 8;

                float rawItemSpeed = 60f * itemTemplate.buildableObjectTemplate.freightContainer_speedPerTick / 90f; // 60 ticks per second * slots per tick / (90 slots / 1 tile) = tiles per second

                // Example: 1.5 per tick gives a raw speed of 60 * 1.5 / 90 = 1. Then 8 * 60 * 1 =
                // 480, which is shown under the "Items/Min" label.
                float resultItemsPerSecond = (float)freightElevatorSlots * 60f * rawItemSpeed;

                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_FREIGHT_ELEVATOR", "Items/Min: {0}", System.Math.Round(resultItemsPerSecond, 2)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Producer)
            {
                // The modifier is fixed-point with 10000 as 1.0. For example, 15000 is shown as
                // speed 1.5.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_ASSEMBLER", "Speed: {0}", System.Math.Round(itemTemplate.buildableObjectTemplate.producer_recipeTimeModifier_fpm / 10000f, 2)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Storage)
            {
                // Shows slot count, then whether loaders can attach, based on disableLoaders.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_STORAGE", "Slots: {0}", itemTemplate.buildableObjectTemplate.storage_slotSize), ref customCampFirstMentioning);
                if (itemTemplate.buildableObjectTemplate.disableLoaders)
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_STORAGE_NO_LOADER_SUPPORT", "Loader-Support: No"), ref customCampFirstMentioning);
                }
                else
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_STORAGE_LOADER_SUPPORT", "Loader-Support: Yes"), ref customCampFirstMentioning);
                }
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Battery)
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BATTERY", "Capacity: {0}", itemTemplate.buildableObjectTemplate.battery_capacityKJ_fpm.toKiloJoule()), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Tank)
            {
                // Only the first fluid box's capacity is shown.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_TANK", "Capacity: {0}", itemTemplate.buildableObjectTemplate.fbm_fluidBoxes[0].capacity_l.toLiter(2, 1, 0)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Transformer)
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_TRANSFORMER", "Transmission: {0}", itemTemplate.buildableObjectTemplate.transformer_transmissionRate_kjPerS_fpm.toKiloWatt(0, 1)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Pumpjack)
            {
                // The fixed-point rate per second is divided by 10000 and multiplied by 60. For
                // example, 20000 gives 2 l/s, shown as 120 l/Min.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_PUMPJACK", "Output: {0} l/Min", itemTemplate.buildableObjectTemplate.pumpjack_amountPerSec_fpm / 10000 * 60), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader)
            {
                // The per-tick value is scaled down by 10000, then multiplied by 60 ticks and 60
                // seconds. For example, 10000 gives 1 l per tick, shown as 3600 l/Min.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_PIPE_LOADER", "Throughput: {0} l/Min", itemTemplate.buildableObjectTemplate.pipeLoader_maxThroughputPerTickInLiter_fpm / 10000 * 60 * 60), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.PipeIntake)
            {
                // Uses the first IO fluid box's transfer rate per second, times 60.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_PIPE_INTAKE", "Throughput: {0} l/Min", itemTemplate.buildableObjectTemplate.fbm_ioFluidBoxes[0].transferRatePerSecond_l * 60), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Pipe)
            {

            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Boiler)
            {
                // Input and output element names are looked up by template id. The per-tick energy
                // figure is multiplied by 60 to make it a per-second value for toKiloWatt.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BOILER", "Input: {0}l {1}/s\nOutput: {2}l {3}/s\nEnergy / Fuel required: {4}", itemTemplate.buildableObjectTemplate.boiler_consumptionPerSecond, ItemTemplateManager.getElementTemplate(itemTemplate.buildableObjectTemplate.boiler_elementTemplateId_source).name, itemTemplate.buildableObjectTemplate.boiler_outputPerSecond, ItemTemplateManager.getElementTemplate(itemTemplate.buildableObjectTemplate.boiler_elementTemplateId_output).name, (itemTemplate.buildableObjectTemplate.boiler_energyConsumption_kjPerTick_fpm * 60).toKiloWatt(0, 1)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.ResourceConverter)
            {
                // Input and output element names are each joined with ", ". An empty list shows
                // the localised "None" instead. The adjacency-bonus line is always added with Yes
                // or No.
                bool first = true;
                string tmp = "";
                if (itemTemplate.buildableObjectTemplate.resourceConverter_input_elemental_templates.Length > 0)
                {
                    foreach (System.Collections.Generic.KeyValuePair<ElementTemplate, long> kvp in itemTemplate.buildableObjectTemplate.resourceConverter_input_elemental_templates)
                    {
                        tmp += ((first == true) ? "" : ", ") + kvp.Key.name;
                        first = false;
                    }
                }
                else
                {
                    tmp = PoMgr._po("TOOLTIP_BUILDING_RESOURCE_CONVERTER_NO_INPUT", "None");
                }
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_RESOURCE_CONVERTER_INPUT", "Input: {0}", tmp), ref customCampFirstMentioning);

                first = true;
                tmp = "";
                if (itemTemplate.buildableObjectTemplate.resourceConverter_output_elemental_templates.Length > 0)
                {
                    foreach (System.Collections.Generic.KeyValuePair<ElementTemplate, long> kvp in itemTemplate.buildableObjectTemplate.resourceConverter_output_elemental_templates)
                    {
                        tmp += ((first == true) ? "" : ", ") + kvp.Key.name;
                        first = false;
                    }
                }
                else
                {
                    tmp = PoMgr._po("TOOLTIP_BUILDING_RESOURCE_CONVERTER_NO_OUTPUT", "None");
                }
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_RESOURCE_CONVERTER_OUTPUT", "Output: {0}", tmp), ref customCampFirstMentioning);

                if (itemTemplate.buildableObjectTemplate.resourceConverter_hasAdjacencyBonus)
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_RESOURCE_CONVERTER_ADJACENCY_BONUS", "Adjacency Bonus: Yes"), ref customCampFirstMentioning);
                }
                else
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_RESOURCE_CONVERTER_NO_ADJACENCY_BONUS", "Adjacency Bonus: No"), ref customCampFirstMentioning);
                }
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.BlastFurnace)
            {
                // The fixed-point modifier is multiplied by 100 and formatted with no decimals as
                // a percentage.
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BLAST_FURNACE_BASE_SPEED", "Base Speed: {0}%", (itemTemplate.buildableObjectTemplate.blastFurnace_speedModifier_fpm * 100).toFPM(0)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.ResearchEntity)
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_POWER_CONSUMPTION_RESEARCH_ENTITY", "Max Power Consumption: {0}", itemTemplate.buildableObjectTemplate.researchEntity_powerDemand_kjPerSecond_fpm.toKiloWatt(0, 1)), ref customCampFirstMentioning);
            }
            else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Light && itemTemplate.buildableObjectTemplate.energyConsumption_kjPerTick_fpm == 0)
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_PORTABLE_LIGHT", "Does not need power, can be placed anywhere."), ref customCampFirstMentioning);
            }

            // Any building with a non-zero power draw gets a consumption line. For drone miners
            // the draw is multiplied by the drone count, so 4 drones show four times the per-drone
            // figure.
            if (itemTemplate.buildableObjectTemplate.energyConsumptionKW_fpm != 0)
            {
                if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_POWER_CONSUMPTION_DRONE_MINER", "Max Power Consumption: {0}", (itemTemplate.buildableObjectTemplate.energyConsumptionKW_fpm * itemTemplate.buildableObjectTemplate.droneMiner_droneCount).toKiloWatt(0, 1)), ref customCampFirstMentioning);
                }
                else
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_POWER_CONSUMPTION", "Max Power Consumption: {0}", itemTemplate.buildableObjectTemplate.energyConsumptionKW_fpm.toKiloWatt(0, 1)), ref customCampFirstMentioning);
                }
            }

            // Lvg generators, burner generators and solar panels have their own lines. Any other
            // power source only logs a warning and adds nothing.
            if (itemTemplate.buildableObjectTemplate.powerSubType == BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_SOURCE)
            {
                if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator)
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BIOMASS_BURNER", "Max Power Generation: {0}\nEfficiency: {1}%", itemTemplate.buildableObjectTemplate.lvgGenerator_transmissionRate_kjPerS_fpm.toKiloWatt(0, 1), (itemTemplate.buildableObjectTemplate.lvgGenerator_efficiency_fpm * 100).toFPM(0)), ref customCampFirstMentioning);
                }
                else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
                {
                    if (itemTemplate.buildableObjectTemplate.hasFuelManagerElemental && itemTemplate.buildableObjectTemplate.fme_lockedTemplate != null)
                    {
                        // Shown only when an elemental fuel manager is locked to one fuel. Maximum
                        // intake is the generation rate divided by the fuel's energy per litre.
                        // For example, 100 kJ/s with 50 kJ per litre gives 2 l/s.
                        content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BURNER_GENERATOR_FME_LOCKED", "Max {0} intake: {1}/s", itemTemplate.buildableObjectTemplate.fme_lockedTemplate.name, FixedPointMath.fpm_div_r(itemTemplate.buildableObjectTemplate.burnerGenerator_powerGenertaionRate_kjPerS_fpm, itemTemplate.buildableObjectTemplate.fme_lockedTemplate.fuel_fuelValueKJPerL_fpm).toLiter()), ref customCampFirstMentioning);
                    }
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_BURNER_GENERATOR", "Max Power Generation: {0}\nEfficiency: {1}%", itemTemplate.buildableObjectTemplate.burnerGenerator_powerGenertaionRate_kjPerS_fpm.toKiloWatt(0, 1), (itemTemplate.buildableObjectTemplate.burnerGenerator_efficiency_fpm * 100).toFPM(0)), ref customCampFirstMentioning);
                }
                else if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.SolarPanel)
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_SOLAR_PANEL", "Max Power Generation: {0}", itemTemplate.buildableObjectTemplate.solarPanel_outputMax_fpm.toKiloWatt(0, 1)), ref customCampFirstMentioning);
                }
                else
                {
                    Debug.LogWarning("MISSING TOOLTIP IMPLEMENTATION FOR POWER SOURCE");
                }
            }

            // The fuel line is added for producers with a solid fuel manager and for every lvg or
            // burner generator.
            if (
                (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Producer && itemTemplate.buildableObjectTemplate.hasFuelManagerSolid)
                ||
                (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator || itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
                )
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_NEEDS_FUEL", "Requires Fuel"), ref customCampFirstMentioning);
            }

            if (itemTemplate.buildableObjectTemplate.hasToBeOnFoundation)
            {
                needsFoundation = true;
            }
            if (!itemTemplate.buildableObjectTemplate.canBeDestroyedByDynamite)
            {
                noDynamiteDestruction = true;
            }

            // The data-system badge stays hidden until either creative mode's session setting
            // equals 1 or the "_base_data_cable" research is done. Even then it appears only for
            // templates with a data system manager.
            bool showDCSNotResearched = true;
            if (SessionSettingsManager.getSessionSettingForId(GameRoot.getSingleton().sessionSettingsId_creativeMode) == 1)
            {
                showDCSNotResearched = false;
            }
            // If this research template is not found, only creative mode can allow the badge.
            ResearchTemplate cableResearchTemplate = ItemTemplateManager.getResearchTemplateById("_base_data_cable");
            if (cableResearchTemplate != null)
            {
                if (cableResearchTemplate.isResearched(-1))
                {
                    showDCSNotResearched = false;
                }
            }
            if (!showDCSNotResearched && itemTemplate.buildableObjectTemplate.hasDataSystemManager)
            {
                hasDCS = true;
            }

            if (itemTemplate.buildableObjectTemplate.hasEnergyGridConnection)
            {
                hasLV = true;
            }

            // Pole-grid buildings get the HVG section. It shows a type line, the connection range,
            // and the usable connection count. For example, 6 maximum minus 2 reserved gives "Max
            // Connections: 4".
            if (itemTemplate.buildableObjectTemplate.hasPoleGridConnection)
            {
                hasPole = true;

                string hvgContent = "";
                // A separate first-line flag, so HVG text does not affect whether the custom
                // container is shown.
                bool localFirstMentioner = true;

                if (itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.PowerPole
                    || itemTemplate.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.ElevatorStation)
                {
                    hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_CONVEYOR", "Type: Power Conveyor"), ref localFirstMentioner);
                }
                else
                {
                    // Power sub-types other than these four add no type line, and the range and
                    // connection lines still follow.
                    switch (itemTemplate.buildableObjectTemplate.powerSubType)
                    {
                        case BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_CONSUMER:
                            hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_CONSUMER", "Type: Power Consumer"), ref localFirstMentioner);
                            break;

                        case BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_SOURCE:
                            hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_SOURCE", "Type: Power Source"), ref localFirstMentioner);
                            break;

                        case BuildableObjectTemplate.BuildableObjectPowerSubType.BATTERY:
                            hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_BATTERY", "Type: Battery"), ref localFirstMentioner);
                            break;

                        case BuildableObjectTemplate.BuildableObjectPowerSubType.TRANSFORMER:
                            hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_TRANSFORMER", "Type: Transformer"), ref localFirstMentioner);
                            break;
                    }
                }

                hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_CONNECTION_RANGE", "Connection Range: {0}m", itemTemplate.buildableObjectTemplate.poleGrid_connectionRange), ref localFirstMentioner);
                hvgContent = hvgContent.appendLine(PoMgr._po("TOOLTIP_POWER_MAX_CONNECTIONS", "Max Connections: {0}", itemTemplate.buildableObjectTemplate.poleGrid_maxConnections - itemTemplate.buildableObjectTemplate.poleGrid_reservedConnections), ref localFirstMentioner);

                singleton.uiText_item_hvgContent.setText(hvgContent);
            }

            bool superBuildingCostsDisplay = false;
            // Super buildings can add two sets of rows: research they unlock, and their summed
            // upgrade costs. Both sets are tracked for destruction by hideAllContainers.
            if (itemTemplate.buildableObjectTemplate.isSuperBuilding)
            {
                if (itemTemplate.buildableObjectTemplate.superBuilding_researchUnlocks.Length > 0)
                {
                    foreach (ResearchTemplate rt in itemTemplate.buildableObjectTemplate.superBuilding_researchUnlocks)
                    {
                        // The row is instantiated under the unlocks entry parent and recorded in
                        // the shared row list before its data is set.
                        TooltipImageTextEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipImageTextEntry, singleton.uiContainer_item_unlocksResearchEntries.transform).GetComponent<TooltipImageTextEntry>();
                        singleton.list_currentTooltipImageTextEntries.Add(itte);
                        itte.setData(rt.icon, rt.name, new Color(0, 0, 0, 0), 24, 15);
                    }
                    unlocksResearch = true;
                }

                // Amounts for the same item are added across all levels. For example, 10 of an
                // item at level 1 and 20 at level 2 become one row, "30 x" that item.
                foreach (BuildableObjectTemplate.SuperBuildingLevel sbl in itemTemplate.buildableObjectTemplate.superBuilding_levels)
                {
                    foreach (BuildableObjectTemplate.SuperBuildingRequirement sbr in sbl.requirements)
                    {
                        superBuildingCostsDisplay = true;
                        if (!singleton._dict_superBuildingsTotalCostsHelper.ContainsKey(sbr.itemTemplate))
                        {
                            singleton._dict_superBuildingsTotalCostsHelper.Add(sbr.itemTemplate, sbr.amount);
                        }
                        else
                        {
                            // The sum is a uint, matching the dictionary's value type.
                            singleton._dict_superBuildingsTotalCostsHelper[sbr.itemTemplate] += sbr.amount;
                        }
                    }
                }
                foreach (KeyValuePair<ItemTemplate, uint> kvp in singleton._dict_superBuildingsTotalCostsHelper)
                {
                    TooltipImageTextEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipImageTextEntry, singleton.uiContainer_superBuildingCostsEntries.transform).GetComponent<TooltipImageTextEntry>();
                    singleton.list_currentTooltipImageTextEntries.Add(itte);
                    itte.setData(kvp.Key.icon, kvp.Value.ToString() + " x " + kvp.Key.name, new Color(0, 0, 0, 0), 24, 15);
                }

                // Clearing here keeps the shared helper empty for the next super building.
                singleton._dict_superBuildingsTotalCostsHelper.Clear();
            }

            // For items whose modes place different buildings, each mode's template size is
            // compared with the default. The exact size is shown only if they all match.
            Vector3Int size = itemTemplate.buildableObjectTemplate.getOverallSize();
            if (itemTemplate.toggleableModeType == ItemTemplate.ItemTemplateToggleableModeTypes.MultipleBuildings)
            {
                bool equalSize = true;

                for (int i = 0; i < itemTemplate.toggleableModes.Length; i++)
                {
                    if (itemTemplate.getBuildableObjectTemplate(i).getOverallSize() != size)
                    {
                        equalSize = false;
                        break;
                    }
                }

                if (equalSize)
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_SIZE", "Size: {0}x{1}x{2}", size.x, size.y, size.z), ref customCampFirstMentioning);
                }
                else
                {
                    content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_SIZE_ITEM_MODE", "Size: Depends on item mode"), ref customCampFirstMentioning);
                }
            }
            else
            {
                content = content.appendLine(PoMgr._po("TOOLTIP_BUILDING_SIZE", "Size: {0}x{1}x{2}", size.x, size.y, size.z), ref customCampFirstMentioning);
            }

            // makeContainerVisible hid this section, so it is reopened only when at least one
            // requirement was summed.
            if (superBuildingCostsDisplay)
            {
                singleton.uiContainer_superBuildingCosts.SetActive(true);
            }
        }

        // Applies the collected flags. Each badge is set explicitly on every call, so no state
        // carries over from the previous item.
        singleton.uiContainer_item_lvg.SetActive(hasLV);
        singleton.uiContainer_item_hvg.SetActive(hasPole);
        singleton.uiContainer_item_foundation.SetActive(needsFoundation);
        singleton.uiContainer_item_blastResistant.SetActive(noDynamiteDestruction);
        singleton.uiContainer_item_unlocksResearch.gameObject.SetActive(unlocksResearch);
        singleton.uiContainer_item_equipable.gameObject.SetActive(isHandheld);
        singleton.uiContainer_item_hasItemModes.gameObject.SetActive(hasItemModes);
        singleton.uiContainer_item_modularBuilding.gameObject.SetActive(isModularBuilding);
        singleton.uiContainer_item_hasDCS.SetActive(hasDCS);

        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.MINING_TOOL))
        {
            // The percentage comes from the research system's current drill speed, not from the
            // item template.
            content = content.appendLine(PoMgr._po("TOOLTIP_MINING_SPEED", "Mining Speed: {0}%", ResearchSystem.getMiningDrillSpeedPercentage()), ref customCampFirstMentioning);
        }

        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD) && itemTemplate.handheldSubType.HasFlagNonAlloc(ItemTemplate.HandheldSubType.DYNAMITE))
        {
            content = content.appendLine(PoMgr._po("TOOLTIP_EXPLOSION_RADIUS", "Explosion Radius: {0}m", itemTemplate.explosionRadius), ref customCampFirstMentioning);
        }

        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.RAIL_MINER))
        {
            string railMinersText = PoMgr._po("TOOLTIP_RAIL_MINER_SUITABLE_FOR", "<color=#ff8800>Suitable for:</color>");
            foreach (TerrainBlockType tbt in itemTemplate.railMiner_terrainTargetList)
            {
                // Example: 120 ticks per item is 2 seconds per item, which is 60 / 2 = 30 per
                // minute, times 16 = 480 items per minute.
                railMinersText += "\n" + PoMgr._po("TOOLTIP_RAIL_MINER_SUITABLE_FOR_ITEM", "{0} (Max Items/Min: {1})", tbt.name, ((60f / ((float)tbt.rmd_ticksPerItem / 60f)) * 16f));
            }
            content = content.appendLine(railMinersText, ref customCampFirstMentioning);
        }

        if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.PLANT_SEED))
        {
            string plantSeedGrowable = PoMgr._po("TOOLTIP_PLANT_SEED_GROWING_ON", "<color=#ff8800>Growing on:</color>");

            // The growable terrain names come from the item's buildableObjectTemplate and are
            // listed one per line.
            foreach (string str in itemTemplate.buildableObjectTemplate.getallowedGrowableTerrainBlockNamesHashSet())
            {
                plantSeedGrowable += "\n" + str;
            }

            content = content.appendLine(plantSeedGrowable, ref customCampFirstMentioning);
        }

        // The "Categories: " prefix goes before the first entry only. Later entries are separated
        // by ", ".
        if (itemTemplate.autoProducerRecipes.Length > 0)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (ItemTemplate.AutoProducerAction autoProducerAction in itemTemplate.autoProducerRecipes)
            {
                sb.Append((first == true) ? PoMgr._po("TOOLTIP_AUTO_PROD_CATEGORIES", "Categories: ") : ", ");
                sb.Append(autoProducerAction.craftingTag.slotLockDescription);
                first = false;
            }

            if (sb.Length > 0)
            {
                content = content.appendLine(sb.ToString(), ref customCampFirstMentioning);
            }
        }

        // The flag is still true when no line went into content, and then the custom container
        // stays hidden.
        if (customCampFirstMentioning)
        {
            singleton.uiContainer_item_custom.SetActive(false);
        }
        else
        {
            singleton.uiContainer_item_custom.SetActive(true);
        }

        singleton.uiText_itemContent.setText(content);

        // The equipable badge is not among these checks. A template whose only visible part is
        // that badge therefore returns false.
        bool returnValue = false;

        if (singleton.uiContainer_item_custom.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_foundation.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_hvg.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_lvg.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_unlocksResearch.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_blastResistant.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_hasItemModes.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_modularBuilding.activeSelf)
        {
            returnValue = true;
        }
        if (singleton.uiContainer_item_hasDCS.activeSelf)
        {
            returnValue = true;
        }

        return returnValue;
    }

    /// <summary>
    /// Mode 3 reuses the single-text container. The label depends on the slot flavour: input,
    /// output, fuel, or a generic "Slot for" text.
    /// </summary>
    public static void displayLockedItem(ItemTemplate itemTemplate, InventoryFrame.UISlotType type, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType)
    {
        singleton.currentMode = 3;
        singleton.makeContainerVisible();
        if (flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Input)
        {
            singleton.uiText_singleText.setText(PoMgr._po("TOOLTIP_INPUT", "Input: {0}", itemTemplate.name));
        }
        else if (flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Output)
        {
            singleton.uiText_singleText.setText(PoMgr._po("TOOLTIP_OUTPUT", "Output: {0}", itemTemplate.name));
        }
        else if (flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Fuel)
        {
            singleton.uiText_singleText.setText(PoMgr._po("TOOLTIP_FUEL", "Fuel: {0}", itemTemplate.name));
        }
        else
        {
            singleton.uiText_singleText.setText(PoMgr._po("TOOLTIP_SLOT", "Slot for {0}", itemTemplate.name));
        }
        // The length test reads the text the component now holds, after localisation and
        // formatting, and uses the same 41-character threshold as displaySingleText.
        if (singleton.uiText_singleText.tmp.text.Length > 41)
        {
            singleton.layoutElement_singleTextContainer.enabled = true;
        }
        else
        {
            singleton.layoutElement_singleTextContainer.enabled = false;
        }
        singleton.moveTooltipToMouse();
        singleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The recipe tooltip can describe character crafting, a specific producer, or a research
    /// unlock entry. Items, elements, times and producer rows are rebuilt from scratch on every
    /// call.
    /// </summary>
    public static void displayCraftingRecipe(CraftingRecipe recipe, Character character, BuildableObjectTemplate producerBOT, bool forResearchRecipeUnlockEntry = false)
    {
        // Returns without showing anything when none of character, producer or research flag is
        // given, or when all three are given. A character together with a producer and no flag
        // passes this check.
        if ((character == null && producerBOT == null && !forResearchRecipeUnlockEntry) || ((character != null && producerBOT != null && forResearchRecipeUnlockEntry != false)))
        {
            Debug.LogWarning("TooltipFrame.displayCraftingRecipe: character and producerBOT are either null or set, only one is allowed to be used.");
            return;
        }
        // Only character recipes tagged with the "character" hash show whether the client
        // character can afford the inputs.
        bool resourceCheck = false;
        if (character != null)
        {
            if (recipe.tagHashes._Contains(GameRoot.generateStringHash64("character")))
            {
                resourceCheck = true;
            }
        }
        // Stored for Update's periodic refresh of the input rows.
        singleton.lastVisibleCraftingRecipe = recipe;
        singleton.lastCraftingRecipeDoResourceCheck = resourceCheck;
        
        // A recipe tied to an item (mode 5) shows the item section above the recipe section.
        if (recipe.relatedItemTemplate == null)
        {
            singleton.currentMode = 4;
        }
        else
        {
            singleton.currentMode = 5;
        }
        singleton.characterCrafting = (character == null) ? false : true;
        singleton.makeContainerVisible();

        //Header
        singleton.uiText_recipeName.setText(PoMgr._po("TOOLTIP_RECIPE", "{0} (Recipe)", recipe.name));

        //Item description
        if (singleton.currentMode == 5)
        {
            // A count of -1 leaves the count out of the header. If none of the checked item
            // sub-containers is active, the whole item section is hidden again.
            if (!singleton._generateItemContainer(recipe.relatedItemTemplate, -1))
            {
                singleton.uiContainer_item.SetActive(false);
            }
        }

        //Recipe Inputs
        int containerHeadersCreated = 0;
        bool outputContainerMayNecessary = false;
        bool researchUnlocksMayNecessary = false;
        bool displayHeader = false;

        // Amounts are queried for the client character even when no character was passed. Only
        // rows built with resourceCheck true display them.
        byte[] craftableAmounts = new byte[8];
        Character.character_getDataForCraftableTooltip(GameRoot.getClientCharacter().usernameHash, recipe.id, IOBool.iotrue, craftableAmounts, (uint)craftableAmounts.Length);
        uint iter = 0;
        // Item inputs go to the refreshable list. iter keeps each row aligned with its byte in the
        // buffer.
        foreach (CraftingRecipe.CraftingRecipeIO cio in recipe.input)
        {
            displayHeader = true;
            TooltipCraftingRecipeEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipCraftingRecipeEntry, singleton.uiContainer_craftingRecipe_inputEntries.transform).GetComponent<TooltipCraftingRecipeEntry>();
            singleton.list_currentCraftingRecipeEntries_update.Add(itte);
            itte.initCraftingRecipeEntry(cio.itemTemplate, cio.amount, resourceCheck, craftableAmounts[iter], cio.percentage_fpm);
            iter++;
        }
        // Elemental inputs are built without a resource check and are never refreshed.
        foreach (KeyValuePair<ElementTemplate, long> kvp in recipe.input_elemental)
        {
            displayHeader = true;
            TooltipCraftingRecipeEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipCraftingRecipeEntry, singleton.uiContainer_craftingRecipe_inputEntries.transform).GetComponent<TooltipCraftingRecipeEntry>();
            singleton.list_currentCraftingRecipeEntries_static.Add(itte);
            itte.initCraftingRecipeEntry(kvp.Key, kvp.Value);
        }
        // The input section is shown only when the recipe has at least one item or elemental
        // input.
        singleton.uiContainer_craftingRecipe_input.SetActive(displayHeader);

        //Recipe Outputs
        foreach (CraftingRecipe.CraftingRecipeIO cio in recipe.output)
        {
            // Output rows are built with the resource check off and a craftable amount of 0.
            TooltipCraftingRecipeEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipCraftingRecipeEntry, singleton.uiContainer_craftingRecipe_outputEntries.transform).GetComponent<TooltipCraftingRecipeEntry>();
            singleton.list_currentCraftingRecipeEntries_static.Add(itte);
            itte.initCraftingRecipeEntry(cio.itemTemplate, cio.amount, false, 0, cio.percentage_fpm);
            // 10000 is 100% in fixed point. Any output chance below that, or an amount above 1,
            // makes the output section worth showing.
            if (cio.amount > 1 || cio.percentage_fpm < 10000)
            {
                outputContainerMayNecessary = true;
            }
        }
        if (recipe.output.Length > 1)
        {
            outputContainerMayNecessary = true;
        }
        foreach (KeyValuePair<ElementTemplate, long> kvp in recipe.output_elemental)
        {
            TooltipCraftingRecipeEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipCraftingRecipeEntry, singleton.uiContainer_craftingRecipe_outputEntries.transform).GetComponent<TooltipCraftingRecipeEntry>();
            singleton.list_currentCraftingRecipeEntries_static.Add(itte);
            itte.initCraftingRecipeEntry(kvp.Key, kvp.Value);
        }
        if (recipe.output_elemental.Length > 0)
        {
            outputContainerMayNecessary = true;
        }
        // A single 1x output at 100% with no elemental outputs keeps the section hidden unless the
        // recipe forces it.
        if (outputContainerMayNecessary || recipe.forceShowOutputsAtTooltips)
        {
            singleton.uiContainer_craftingRecipe_output.SetActive(true);
            containerHeadersCreated++;
        }
        else
        {
            singleton.uiContainer_craftingRecipe_output.SetActive(false);
        }

        //Recipe Research Unlocks
        if (researchUnlocksMayNecessary)
        {
            singleton.uiContainer_craftingRecipe_researchUnlocks.gameObject.SetActive(true);
            containerHeadersCreated++;
        }
        else
        {
            singleton.uiContainer_craftingRecipe_researchUnlocks.gameObject.SetActive(false);
        }

        // The efficiency container is always hidden for recipe tooltips.
        singleton.uiContainer_craftingRecipe_efficiency.gameObject.SetActive(false);

        //Input container header is only shown if another container header is shown
        if (containerHeadersCreated == 0)
        {
            singleton.uiContainerHeader_craftingRecipe_input.gameObject.SetActive(false);
        }
        else
        {
            singleton.uiContainerHeader_craftingRecipe_input.gameObject.SetActive(true);
        }

        if (character != null)
        {
            // Character base time converts milliseconds to seconds. For example, 2500 ms is shown
            // as 2.5s.
            singleton.uiText_craftingTime.setText(PoMgr._po("TOOLTIP_CHARACTER_CRAFTING_TIME", "{0}s (Base Time)", System.Math.Round(recipe.timeMs / 1000f, 3)));
            singleton.uiContainer_craftingRecipe_time.SetActive(true);
        }
        else if (producerBOT != null)
        {
            // The producer time is fixed-point milliseconds. Dividing by 10000 and then by 1000
            // gives seconds, so 15000000 becomes 1.5s, labelled with the producer's item name.
            double displayValue = System.Math.Round(ProducerGO.getProducerCraftTimeInMsFPM(producerBOT, recipe) / 10000 / 1000f, 3);
            singleton.uiText_craftingTime.setText(PoMgr._po("TOOLTIP_CRAFTING_TIME", "{0}s ({1})", displayValue, producerBOT.parentItemTemplate.name));
            singleton.uiContainer_craftingRecipe_time.SetActive(true);
        }
        else if (forResearchRecipeUnlockEntry)
        {
            // Research unlock entries show no crafting time.
            singleton.uiContainer_craftingRecipe_time.SetActive(false);
        }

        // Without a producer, the "made in" list shows a character row when the recipe is tagged
        // for characters, followed by one row per allowed producer. With a producer, the list is
        // hidden.
        if (producerBOT == null)
        {
            if (recipe.tagHashes._Contains(GameRoot.generateStringHash64("character")))
            {
                TooltipCraftingRecipeEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipCraftingRecipeEntry, singleton.uiContainer_craftingRecipe_madeInEntries.transform).GetComponent<TooltipCraftingRecipeEntry>();
                singleton.list_currentCraftingRecipeEntries_static.Add(itte);
                itte.initCharacterBotEmulation(recipe);
            }

            foreach (BuildableObjectTemplate bot in recipe.list_allowedProducers)
            {
                TooltipCraftingRecipeEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipCraftingRecipeEntry, singleton.uiContainer_craftingRecipe_madeInEntries.transform).GetComponent<TooltipCraftingRecipeEntry>();
                singleton.list_currentCraftingRecipeEntries_static.Add(itte);
                itte.initBotEntry(bot, recipe);
            }
            singleton.uiContainer_craftingRecipe_madeIn.SetActive(true);
        }
        else
        {
            singleton.uiContainer_craftingRecipe_madeIn.SetActive(false);
        }
        singleton.uiText_craftingRecipe_extraInfo.setText(recipe.extraInfoTooltipText);
        // The extra-info line is visible only for a non-empty text.
        singleton.uiContainer_craftingRecipe_extraInfo.SetActive(recipe.extraInfoTooltipText.Length > 0);
        singleton.moveTooltipToMouse();
        singleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Mode 6 shows name, description and one row per unlocked crafting recipe. The unlocks section
    /// is hidden when the research unlocks none.
    /// </summary>
    public static void displayResearchTemplate(ResearchTemplate rt)
    {
        singleton.currentMode = 6;
        singleton.makeContainerVisible();
        singleton.uiText_researchTemplate_researchName.setText(rt.name);
        singleton.uiText_researchTemplate_researchDescription.setText(rt.description);
        bool displayContainer = false;
        if (rt.list_craftingUnlocks.Count > 0)
        {
            foreach (CraftingRecipe cr in rt.list_craftingUnlocks)
            {
                displayContainer = true;
                TooltipImageTextEntry itte = GameObject.Instantiate<GameObject>(ResourceDB.ui_tooltipImageTextEntry, singleton.uiContainer_researchTemplate_unlocksContainerEntries.transform).GetComponent<TooltipImageTextEntry>();
                singleton.list_currentTooltipImageTextEntries.Add(itte);
                itte.setData(cr.icon, cr.name, new Color(0, 0, 0, 0), 24, 15);
            }
        }
        if (displayContainer)
        {
            singleton.uiContainer_researchTemplate_unlocksContainer.SetActive(true);
        }
        else
        {
            singleton.uiContainer_researchTemplate_unlocksContainer.SetActive(false);
        }

        singleton.moveTooltipToMouse();
        singleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// With the default -1, any tooltip is hidden. Otherwise the tooltip is hidden only if that
    /// mode is showing. For example, hideTooltip(6) leaves an item tooltip open.
    /// </summary>
    public static void hideTooltip(int filterType = -1)
    {
        if (singleton == null)
        {
            return;
        }
        if (filterType != -1 && singleton.currentMode != filterType)
        {
            return;
        }
        // Resetting the mode makes the size lookups return zero and stops Update's refresh branch.
        // hideAllContainers also destroys every spawned row.
        singleton.currentMode = 0;
        singleton.hideAllContainers();
        if (singleton.gameObject.activeSelf)
        {
            singleton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Always clears everything first, including destroying spawned rows, so display methods must
    /// call it before creating rows. Mode 3 opens the same container as mode 1. An unknown mode
    /// logs a warning and leaves all sections hidden.
    /// </summary>
    private void makeContainerVisible()
    {
        hideAllContainers();
        if (currentMode == 0)
        {
            return;
        }
        else if (currentMode == 1)
        {
            uiContainer_singleText.SetActive(true);
        }
        else if (currentMode == 2)
        {
            uiContainer_item.SetActive(true);
        }
        else if (currentMode == 3)
        {
            uiContainer_singleText.SetActive(true);
        }
        else if (currentMode == 4)
        {
            uiContainer_craftingRecipe.SetActive(true);
        }
        else if (currentMode == 5)
        {
            uiContainer_item.SetActive(true);
            uiContainer_craftingRecipe.SetActive(true);
        }
        else if (currentMode == 6)
        {
            uiContainer_researchTemplate.SetActive(true);
        }
        else
        {
            Debug.LogWarning("TooltipFrame: missing cointainerId");
        }
    }

    /// <summary>
    /// Only these five sections are hidden, while the badge containers inside the item section keep
    /// their last state. All three row lists are destroyed entry by entry and then emptied.
    /// </summary>
    private void hideAllContainers()
    {
        uiContainer_singleText.SetActive(false);
        uiContainer_item.SetActive(false);
        uiContainer_craftingRecipe.SetActive(false);
        uiContainer_superBuildingCosts.SetActive(false);
        uiContainer_researchTemplate.SetActive(false);

        foreach (TooltipCraftingRecipeEntry tcre in singleton.list_currentCraftingRecipeEntries_update)
        {
            tcre.destroy();
        }
        singleton.list_currentCraftingRecipeEntries_update.Clear();
        foreach (TooltipCraftingRecipeEntry tcre in singleton.list_currentCraftingRecipeEntries_static)
        {
            tcre.destroy();
        }
        singleton.list_currentCraftingRecipeEntries_static.Clear();
        foreach (TooltipImageTextEntry tite in singleton.list_currentTooltipImageTextEntries)
        {
            tite.destroy();
        }
        singleton.list_currentTooltipImageTextEntries.Clear();
    }

    /// <summary>
    /// Places the panel to the right of the cursor: 25 px plus 5 px scaled by the parent. If its
    /// scaled width would cross the right screen edge, it flips to the left. Example at scale 1
    /// with a 300 px panel and cursor x 1700 on a 1920 px screen: x becomes 1730, and 1730 + 305
    /// &gt; 1920, so x becomes 1730 - 335 = 1395.
    /// </summary>
    private void moveTooltipToMouse()
    {
        Vector3 mousePosition = CursorManager.mousePosition;
        Vector3 parentScale = transform.parent.localScale;

        Vector3 fixOffset = new Vector3(25, 25, 0);
        Vector3 offset = new Vector3(5, 0, 0);
        Vector3 finalPosition = new Vector3(mousePosition.x + fixOffset.x + (offset.x * parentScale.x), mousePosition.y + (offset.y * parentScale.y), 0);

        float currentContainerWidth = getCurrentContainerWidth() * parentScale.x;
        float currentContainerHeight = getCurrentContainerHeight() * parentScale.y;

        if (finalPosition.x + (currentContainerWidth + offset.x) > Screen.width)
        {
            finalPosition = new Vector3(finalPosition.x - (currentContainerWidth + fixOffset.x + (offset.x * 2 * parentScale.x)), finalPosition.y, 0);
        }

        // The vertical test adds offset.x (5) to the height. If the panel would extend below y =
        // 0, it is shifted up by its full scaled height.
        if (finalPosition.y - (currentContainerHeight + offset.x) < 0)
        {
            finalPosition = new Vector3(finalPosition.x, finalPosition.y + currentContainerHeight, 0);
        }

        transform.position = finalPosition;
    }

    /// <summary>
    /// Returns the unscaled sizeDelta width of whichever container is in use; the caller applies
    /// the parent scale. With no tooltip mode it returns 0.
    /// </summary>
    private float getCurrentContainerWidth()
    {
        if (currentMode == 0)
        {
            return 0;
        }
        if (!uiContainer_singleText.activeSelf)
        {
            return globalTooltipContainer.sizeDelta.x;
        }
        else
        {
            return singleTextTooltipContainer.sizeDelta.x;
        }
    }

    /// <summary>
    /// Same choice as the width lookup: single-text container when active, otherwise the global
    /// container, and 0 for mode 0.
    /// </summary>
    private float getCurrentContainerHeight()
    {
        if (currentMode == 0)
        {
            return 0;
        }
        if (!uiContainer_singleText.activeSelf)
        {
            return globalTooltipContainer.sizeDelta.y;
        }
        else
        {
            return singleTextTooltipContainer.sizeDelta.y;
        }
    }

    void OnDestroy()
    {
        // Clearing the reference makes hideTooltip return early instead of touching a destroyed
        // object.
        singleton = null;
    }
}
