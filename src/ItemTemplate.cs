/*
 * Defines an item asset whose serialized fields hold plain settings and string identifiers, and
 * whose non-serialized fields hold the objects those identifiers resolve to at load time. onLoad
 * runs first: it parses the fuel value and looks up the entitlement, and outside the editor it
 * also loads the icons, registers the minecart material and loads localization. onLoadPostprocess
 * then fills in default conveyor visuals, which needs the icon set by onLoad. It also resolves
 * each reference to another template through ItemTemplateManager, sets back-links on the templates
 * it finds, and logs an error for each invalid setting without stopping. The remaining methods
 * answer queries from these resolved fields, including the IDataSignal getters.
 */
using RENMETIX;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Lets instances be created as assets from the editor's Create menu.
/// </summary>
[CreateAssetMenu(fileName = "NewItemTemplate", menuName = "FOUNDRY/ItemTemplate")]
public class ItemTemplate : FoundryTemplate, IDataSignal
{
    public const ulong INVALID_ITEM_TEMPLATE_ID = 0UL;

    [DoNotLocalize]
    public const string idHash_prefix = "it_";

    [Localize("Item Template", "name_nonLocalized")]
    public string name;

    /// <summary>
    /// Not saved with the asset; the Localize attribute on name refers to this field by its name.
    /// </summary>
    [System.NonSerialized]
    [DoNotLocalize]
    public string name_nonLocalized;

    public bool includeInCreativeMode;

    [DoNotLocalize]
    public string creativeModeCategory_str = "";

    [DoNotLocalize]
    public string entitlementIdentifier = "";

    [DoNotLocalize]
    public string assetPack;

    /// <summary>
    /// Turned into the three icon sprites by onLoad outside the editor; an empty value skips the
    /// validity warning but is still passed to getIcon.
    /// </summary>
    [DoNotLocalize]
    public string icon_identifier;

    public uint stackSize;
    public bool isHiddenItem;
    public ItemTemplateFlags flags;
    public ItemTemplateToggleableModeTypes toggleableModeType;
    /// <summary>
    /// How these entries are read depends on toggleableModeType: each identifier names a building
    /// or a train track, and getBuildableObjectTemplate and getTrackTemplate index into this array
    /// by item mode.
    /// </summary>
    public ItemMode[] toggleableModes = new ItemMode[0];
    public GenericItemActionButtons[] genericItemActionButtons = new GenericItemActionButtons[0];

    [Localize("Item Template > Extra Info Tooltip Message")]
    public string tooltipInfoMessage = "";

    /// <summary>
    /// Reported through skipDataSignalForRunningIdxGeneration.
    /// </summary>
    public bool skipForRunningIdxGeneration;
    public ItemDestroyFlags itemDestroyFlags;

    /// <summary>
    /// When conveyorMesh or meshMaterial is null, onLoadPostprocess replaces it with the defaults
    /// from ResourceDB.resourceLinker.
    /// </summary>
    public Mesh conveyorMesh;
    public Vector3 meshScale;
    public Quaternion meshRotation = Quaternion.identity;
    public Material meshMaterial;

    [DoNotLocalize]
    public string buildableObjectIdentifer;

    public HandheldSubType handheldSubType;
    public GameObject handheldObjectPrefab;
    /// <summary>
    /// Returned by gethandheldObjectPrefabThirdPerson when no skin override applies.
    /// </summary>
    public GameObject handheldObjectPrefab_droidOnly;
    /// <summary>
    /// When set, a character's skin for this group can replace both handheld prefabs.
    /// </summary>
    public SkinGroupTemplate skinGroup;
    public bool handheld_miner_shakeRightArmOnUse;
    public bool supportsFocusMode;

    [DoNotLocalize]
    public string handheld_defaultPowerPoleItemTemplate_str = "";

    public float miningTimeReductionInSec;
    public float miningRange;
    public int explosionRadius;

    [DoNotLocalize]
    public string burnable_fuelValueKJ_str = "";

    [DoNotLocalize]
    public string burnable_residualItemTemplate_str = "";

    /// <summary>
    /// Raised to 1 with an error log when a residual item is named and this is 0.
    /// </summary>
    public uint burnable_residualItemTemplate_count;

    [DoNotLocalize]
    public string salesItem_currencyIdentifier = "";

    public uint salesItem_currencyAmount;
    public long salesItem_skyPlatformBaseCapacity;
    public long salesItem_sortOrderASC;

    /// <summary>
    /// Empty leaves the sales item visible at all times; otherwise salesItem_shouldBeVisible
    /// follows the named research.
    /// </summary>
    [DoNotLocalize]
    public string salesItem_hiddenByResearchIdentifier = "";

    public long salesCurrency_skyPlatformBaseCapacity;
    public long salesCurrency_sortOrderASC;

    /// <summary>
    /// Same rule as the sales item field, used by salesCurrency_shouldBeVisible for SALES_CURRENCY
    /// items.
    /// </summary>
    [DoNotLocalize]
    public string salesCurrency_hiddenByResearchIdentifier = "";

    public int sciencePack_researchFrameSortingOrder;
    public Color sciencePack_color;

    public GameObject railminer_prefab;
    /// <summary>
    /// Must be odd for RAIL_MINER items: 5 passes the check in onLoadPostprocess, while 4 logs an
    /// error but is kept.
    /// </summary>
    public int railminer_slotLength;
    public int railminer_speedInSlotsPerTick;
    public int railminer_minecartSpeedInSlotsPerTick;
    /// <summary>
    /// Each string is hashed with TerrainBlockType.generateStringHash and looked up; an entry that
    /// is not found stays null in railMiner_terrainTargetList.
    /// </summary>
    public string[] railMiner_terrainTargetList_str = new string[0];

    public bool isMinecartItem;
    /// <summary>
    /// Required when isMinecartItem is set; if it is null, onLoad returns early and localization is
    /// not loaded.
    /// </summary>
    public Material material_minecartMaterial;

    [DoNotLocalize]
    public string trainVehicle_templateIdentifier = "";

    [DoNotLocalize]
    public string alStarter_alotIdentifier = "";

    [DoNotLocalize]
    public string alStarter_sellItemTemplateIdentifier = "";

    [DoNotLocalize]
    public string rubble_recyclingResultIdentifier = "";

    public uint warehouse_stackSize;

    [DoNotLocalize]
    public string critter_templateIdentifier = "";

    /// <summary>
    /// At most one entry per craftingTagIdentifier takes effect; linkAutoProducerRecipes resolves
    /// and checks these entries.
    /// </summary>
    public AutoProducerAction[] autoProducerRecipes = new AutoProducerAction[0];

    /// <summary>
    /// The three sprites are set only by non-editor onLoad calls; onLoadPostprocess reads icon when
    /// it builds the default conveyor material.
    /// </summary>
    [System.NonSerialized]
    public Sprite icon;
    [System.NonSerialized]
    public Sprite icon_64;
    [System.NonSerialized]
    public Sprite icon_256;
    [System.NonSerialized]
    public BuildableObjectTemplate buildableObjectTemplate;
    [System.NonSerialized]
    public long burnable_fuelValueKJ_fpm;
    [System.NonSerialized]
    public ItemTemplate handheld_defaultPowerPoleItemTemplate;
    [System.NonSerialized]
    public ItemTemplate burnable_residualItemTemplate;
    /// <summary>
    /// Assigned by ItemTemplateManager.generateNewMinecartMaterialId on each non-editor onLoad of a
    /// minecart item.
    /// </summary>
    [System.NonSerialized]
    public uint minecartMaterialIdx;
    [System.NonSerialized]
    public TrainVehicleTemplate trainVehicleTemplate;
    [System.NonSerialized]
    public AssemblyLineObjectTemplate alStarter_alotTemplate;
    [System.NonSerialized]
    public ItemTemplate alStarter_sellItemTemplate;
    [System.NonSerialized]
    public ItemTemplate salesItem_currencyItemTemplate;
    /// <summary>
    /// Hash of the creative mode category, set only when includeInCreativeMode is true; otherwise
    /// it stays 0. getCustomSortOrder also reads it.
    /// </summary>
    [System.NonSerialized]
    public ulong creativeModeCategoryId;
    [System.NonSerialized]
    public ResearchTemplate salesItem_hiddenByResearchTemplate;
    [System.NonSerialized]
    public ResearchTemplate salesCurrency_hiddenByResearchTemplate;
    [System.NonSerialized]
    public ItemTemplate rubble_recyclingResultTemplate;
    [System.NonSerialized]
    public Entitlement relatedEntitlement;
    [System.NonSerialized]
    public CritterTemplate relatedCritterTemplate;
    [System.NonSerialized]
    public List<InfoDatabaseTemplate> list_infoDbUnlocks = new List<InfoDatabaseTemplate>();
    /// <summary>
    /// Stays an empty array when no terrain target strings are given.
    /// </summary>
    [System.NonSerialized]
    public TerrainBlockType[] railMiner_terrainTargetList = new TerrainBlockType[0];
    /// <summary>
    /// Both indices start at -1 and are set back to -1 by resetRunningIdxValues; only
    /// _dataSignalIdx_all is reported, by getRunningIdx.
    /// </summary>
    [System.NonSerialized]
    public int _runningTypeIdx_all = -1;
    [System.NonSerialized]
    public int _dataSignalIdx_all = -1;

    /// <summary>
    /// Builds the file name from the identifier, so identifier "abc" gives "abc.png".
    /// </summary>
    private string getIconPath()
    {
        return identifier + ".png";
    }

    public void resetRunningIdxValues()
    {
        _runningTypeIdx_all = -1;
        _dataSignalIdx_all = -1;
    }

    /// <summary>
    /// Editor calls only parse the fuel value and resolve the entitlement. Runtime calls also load
    /// icons, register the minecart material and load localization, in that order. The early return
    /// for a missing minecart material therefore also skips localization.
    /// </summary>
    public void onLoad(bool isCalledFromEditor = false)
    {
        burnable_fuelValueKJ_fpm = ExtensionMethods.toFPM(burnable_fuelValueKJ_str);

        if (!isCalledFromEditor)
        {
            // An invalid identifier only logs a warning; the getIcon calls below still run with
            // it.
            if (icon_identifier != "" && !ResourceDB.validateIconIdentifier(icon_identifier))
            {
                Debug.LogWarning("Invalid icon identifier at itemTemplate \"" + name + "\", icon: " + icon_identifier);
            }
            icon = ResourceDB.getIcon(icon_identifier);
            icon_64 = ResourceDB.getIcon(icon_identifier, 64);
            icon_256 = ResourceDB.getIcon(icon_identifier, 256);
        }

        // A failed lookup leaves relatedEntitlement null, so the item then counts as not locked.
        if (entitlementIdentifier != "")
        {
            relatedEntitlement = EntitlementManager.getEntitlement(entitlementIdentifier);
            if (relatedEntitlement == null)
            {
                Debug.LogError("Invalid entitlement identifier in ItemTemplate: " + entitlementIdentifier);
            }
        }

        // Everything below needs runtime systems and runs only outside the editor.
        if (isCalledFromEditor) return;

        if (isMinecartItem)
        {
            if (material_minecartMaterial == null)
            {
                Debug.LogError("missing minecart material for " + identifier);
                return;
            }
            // Runs on every non-editor call, so each call asks for a material id again.
            minecartMaterialIdx = ItemTemplateManager.generateNewMinecartMaterialId(material_minecartMaterial);
        }
        PoMgr._loadLocalization(this);
    }

    /// <summary>
    /// Must run after onLoad, because the default-material branch reads icon.texture. It resolves
    /// every cross-template reference through ItemTemplateManager. Each failed lookup logs an error
    /// and leaves its field null, and the method carries on with the next step.
    /// </summary>
    public void onLoadPostprocess()
    {
        // These flags record whether both visuals came from the defaults; only then is the
        // icon-based material set up below.
        bool usesDefaultMesh = false;
        if (conveyorMesh == null)
        {
            // In the editor the default is cloned with Object.Instantiate; at runtime the shared
            // default asset itself is assigned.
            conveyorMesh = Application.isEditor
                ? Object.Instantiate(ResourceDB.resourceLinker.conveyorMesh_default)
                : ResourceDB.resourceLinker.conveyorMesh_default;
            usesDefaultMesh = true;
        }

        bool usesDefaultMaterial = false;
        if (meshMaterial == null)
        {
            meshMaterial = Application.isEditor
                ? Object.Instantiate(ResourceDB.resourceLinker.conveyorMeshMaterial_default)
                : ResourceDB.resourceLinker.conveyorMeshMaterial_default;
            usesDefaultMaterial = true;
        }

        // the default conveyor material draws the item's icon, so it needs its own copy pointing at this sprite
        if (usesDefaultMesh & usesDefaultMaterial)
        {
            meshMaterial = Object.Instantiate(meshMaterial);
            // icon must be non-null here; it is assigned only by a non-editor onLoad.
            Texture iconTexture = icon.texture;
            Rect rect = icon.textureRect;
            meshMaterial.SetTexture("_ItemTex", iconTexture);
            // Converts the sprite's pixel rectangle into fractions of its texture: offset, then
            // size. A 64x64 sprite at (128, 0) in a 512x256 texture gives (0.25, 0, 0.125, 0.25).
            Vector4 spriteBounds = new Vector4(
                rect.xMin / iconTexture.width,
                rect.yMin / iconTexture.height,
                (rect.xMax - rect.xMin) / iconTexture.width,
                (rect.yMax - rect.yMin) / iconTexture.height);
            meshMaterial.SetVector("_ItemTexSpriteBounds", spriteBounds);
        }

        linkToggleableModes();

        if (handheld_defaultPowerPoleItemTemplate_str != "")
        {
            handheld_defaultPowerPoleItemTemplate = ItemTemplateManager.getItemTemplate(handheld_defaultPowerPoleItemTemplate_str);
            if (handheld_defaultPowerPoleItemTemplate == null)
            {
                Debug.LogError("ItemTemplate.onLoadPostprocess: could not get handheld_defaultPowerPoleItemTemplate (" + handheld_defaultPowerPoleItemTemplate_str + ") for it: " + identifier);
            }
        }

        // A null or empty list keeps the default empty array.
        if (railMiner_terrainTargetList_str != null && railMiner_terrainTargetList_str.Length != 0)
        {
            railMiner_terrainTargetList = new TerrainBlockType[railMiner_terrainTargetList_str.Length];
            for (int i = 0; i < railMiner_terrainTargetList_str.Length; i++)
            {
                string terrainIdentifier = railMiner_terrainTargetList_str[i];
                railMiner_terrainTargetList[i] = ItemTemplateManager.getTerrainBlockTemplate(TerrainBlockType.generateStringHash(terrainIdentifier));
                if (railMiner_terrainTargetList[i] == null)
                {
                    Debug.LogError("ItemTemplate.onLoadPostprocess: could not get railMiner_terrainTargetList template (" + terrainIdentifier + ") for it: " + identifier);
                }
            }
        }

        // Only logs; an even slot length is kept as it is.
        if (_isRailMiner() && railminer_slotLength % 2 == 0)
        {
            Debug.LogError("Rail Miner slot length has to be odd!");
        }

        if (_isTrainVehicle())
        {
            // The back-link below lets the vehicle template reach this item; if the lookup fails,
            // only the error is logged.
            trainVehicleTemplate = ItemTemplateManager.getTrainVehicleTemplate(trainVehicle_templateIdentifier);
            if (trainVehicleTemplate == null)
            {
                Debug.LogError("Train vehicle template not found (" + trainVehicle_templateIdentifier + ") for " + identifier);
            }
            // Skipped when the lookup above found no template.
            if (trainVehicleTemplate != null)
            {
                trainVehicleTemplate.parentItemTemplate = this;
            }
        }

        // Runs only when a residual item is named; the count check below runs even if the lookup
        // failed.
        if (_isBurnable() && burnable_residualItemTemplate_str != "")
        {
            burnable_residualItemTemplate = ItemTemplateManager.getItemTemplate(burnable_residualItemTemplate_str);
            if (burnable_residualItemTemplate == null)
            {
                Debug.LogError("ItemTemplate.onLoadPostprocess (" + identifier + "): could not find " + burnable_residualItemTemplate_str + " as burnable residual item template.");
            }
            if (burnable_residualItemTemplate_count < 1u)
            {
                burnable_residualItemTemplate_count = 1u;
                Debug.LogError("ItemTemplate.onLoadPostprocess (" + identifier + "): burnable_residualItemTemplate_count is < 1, set to 1.");
            }
        }

        // There is no empty check here, so an AL_STARTER item with an empty identifier logs an
        // error for that lookup.
        if (_isAL_Starter())
        {
            alStarter_alotTemplate = ItemTemplateManager.getAssemblyLineObjectTemplate(alStarter_alotIdentifier);
            if (alStarter_alotTemplate == null)
            {
                Debug.LogError("ItemTemplate.onLoadPostprocess (" + identifier + "): has invalid alot identifier: " + alStarter_alotIdentifier);
            }
            // Skipped when the lookup above logged an error.
            if (alStarter_alotTemplate != null)
            {
                alStarter_alotTemplate.parentItemTemplate = this;
            }

            alStarter_sellItemTemplate = ItemTemplateManager.getItemTemplate(alStarter_sellItemTemplateIdentifier);
            if (alStarter_sellItemTemplate == null)
            {
                Debug.LogError("ItemTemplate.onLoadPostprocess (" + identifier + "): has invalid sell item identifier: " + alStarter_sellItemTemplateIdentifier);
            }
        }

        // JET_PACK_FUEL without BURNABLE is reported but not changed.
        if (ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.JET_PACK_FUEL) && !_isBurnable())
        {
            Debug.LogError("ItemTemplate.onLoadPostprocess (" + identifier + "): jetpack fuel items also need the burnable flag.");
        }

        linkAutoProducerRecipes();

        // The currency must both exist and carry the SALES_CURRENCY flag; each failure logs its
        // own error.
        if (_isAnySalesItemType())
        {
            salesItem_currencyItemTemplate = ItemTemplateManager.getItemTemplate(salesItem_currencyIdentifier);
            if (salesItem_currencyItemTemplate == null)
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid salesItem_currencyIdentifier: " + salesItem_currencyIdentifier);
            }
            else if (!ExtensionMethods.HasFlagNonAlloc(salesItem_currencyItemTemplate.flags, ItemTemplateFlags.SALES_CURRENCY))
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has salesItem_currencyItemTemplate is not marked as currency: " + salesItem_currencyIdentifier);
            }

            if (!string.IsNullOrEmpty(salesItem_hiddenByResearchIdentifier))
            {
                salesItem_hiddenByResearchTemplate = ItemTemplateManager.getResearchTemplateById(salesItem_hiddenByResearchIdentifier);
                if (salesItem_hiddenByResearchTemplate == null)
                {
                    Debug.LogError("ItemTemplate (" + identifier + ") has invalid salesItem_hiddenByResearchTemplate value: " + salesItem_hiddenByResearchIdentifier);
                }
            }
        }

        if (_isAnySalesCurrencyType() && !string.IsNullOrEmpty(salesCurrency_hiddenByResearchIdentifier))
        {
            salesCurrency_hiddenByResearchTemplate = ItemTemplateManager.getResearchTemplateById(salesCurrency_hiddenByResearchIdentifier);
            if (salesCurrency_hiddenByResearchTemplate == null)
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid salesItem_hiddenByResearchTemplate value: " + salesCurrency_hiddenByResearchIdentifier);
            }
        }

        if (_isConstructionRubble())
        {
            rubble_recyclingResultTemplate = ItemTemplateManager.getItemTemplate(rubble_recyclingResultIdentifier);
            if (rubble_recyclingResultTemplate == null)
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid rubble_recyclingResultIdentifier value: " + rubble_recyclingResultIdentifier);
            }
        }

        if (includeInCreativeMode)
        {
            // An empty category becomes "_base_cmct_general" before hashing.
            string category = creativeModeCategory_str == "" ? "_base_cmct_general" : creativeModeCategory_str;
            creativeModeCategoryId = CreativeModeCategoryTemplate.generateStringHash(category);
        }

        if (_isCritter())
        {
            relatedCritterTemplate = ItemTemplateManager.getCritterTemplate(critter_templateIdentifier);
            if (relatedCritterTemplate == null)
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid critter template identifier: " + critter_templateIdentifier);
            }
        }
    }

    /// <summary>
    /// Writes go through toggleableModes[i] because ItemMode is a struct; a local copy would drop
    /// the assignments. For MultipleBuildings, parentItemTemplate is set only when it is still
    /// null, so the first item that links a building keeps it. For TrainTracks, it is overwritten
    /// every time, so the last item wins. The Default type links nothing.
    /// </summary>
    private void linkToggleableModes()
    {
        if (toggleableModeType == ItemTemplateToggleableModeTypes.MultipleBuildings)
        {
            for (int i = 0; i < toggleableModes.Length; i++)
            {
                toggleableModes[i].buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(toggleableModes[i].identifier);
                if (toggleableModes[i].buildableObjectTemplate == null)
                {
                    Debug.LogError("ItemTemplate.onLoadPostprocess: could not get buildableObjectTemplate for " + toggleableModes[i].name);
                }
                else if (toggleableModes[i].buildableObjectTemplate.parentItemTemplate == null)
                {
                    toggleableModes[i].buildableObjectTemplate.parentItemTemplate = this;
                }
            }
        }
        else if (toggleableModeType == ItemTemplateToggleableModeTypes.TrainTracks)
        {
            for (int i = 0; i < toggleableModes.Length; i++)
            {
                toggleableModes[i].trainTrackTemplate = ItemTemplateManager.getTrainTrackTemplate(toggleableModes[i].identifier);
                if (toggleableModes[i].trainTrackTemplate == null)
                {
                    Debug.LogError("ItemTemplate.onLoadPostprocess: could not get train track template for " + toggleableModes[i].name);
                }
                if (toggleableModes[i].trainTrackTemplate != null)
                {
                    toggleableModes[i].trainTrackTemplate.parentItemTemplate = this;
                }
            }
        }
    }

    /// <summary>
    /// Tags are compared by their 64-bit hash, and the first entry for each tag wins. For tags A,
    /// B, A, the third entry logs an error and is skipped, so its craftingRecipe and craftingTag
    /// stay unresolved. Entries with an empty tag are skipped the same way. Writes go through the
    /// array index because AutoProducerAction is a struct.
    /// </summary>
    private void linkAutoProducerRecipes()
    {
        if (autoProducerRecipes.Length == 0) return;

        HashSet<ulong> usedCraftingTags = new HashSet<ulong>();
        for (int i = 0; i < autoProducerRecipes.Length; i++)
        {
            string tagIdentifier = autoProducerRecipes[i].craftingTagIdentifier;
            if (tagIdentifier == "")
            {
                Debug.LogError("ItemTemplate (" + identifier + ") auto producer entry is missing craftingTagIdentifier!");
                continue;
            }

            ulong tagHash = GameRoot.generateStringHash64(tagIdentifier);
            if (usedCraftingTags.Contains(tagHash))
            {
                Debug.LogError("ItemTemplate (" + identifier + ") can only have one auto producer entry per craftingTagIdentifier!");
                continue;
            }
            usedCraftingTags.Add(tagHash);

            string recipeIdentifier = autoProducerRecipes[i].recipeIdentifier;
            // The recipe is looked up by CraftingRecipe.generateStringHash of its identifier; the
            // tag below is looked up by its plain identifier.
            autoProducerRecipes[i].craftingRecipe = ItemTemplateManager.getCraftingRecipeById(CraftingRecipe.generateStringHash(recipeIdentifier));
            CraftingRecipe recipe = autoProducerRecipes[i].craftingRecipe;
            if (recipe == null)
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid auto producer crafting recipe: " + recipeIdentifier);
            }
            // Only checked when the recipe was found.
            else if (recipe.input_elemental.Length != 0 || recipe.output_elemental.Length != 0)
            {
                // Only logged; the recipe stays assigned even when it has elemental inputs or
                // outputs.
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid auto producer crafting recipe: " + recipeIdentifier + ", MUST NOT HAVE ELEMENTAL INPUTS/OUTPUTS!");
            }

            autoProducerRecipes[i].craftingTag = ItemTemplateManager.getCraftingTag(tagIdentifier);
            if (autoProducerRecipes[i].craftingTag == null)
            {
                Debug.LogError("ItemTemplate (" + identifier + ") has invalid auto producer crafting tag: " + tagIdentifier);
            }
        }
    }

    /// <summary>
    /// Adds idHash_prefix before hashing, so item ids are hashed from "it_" plus the identifier.
    /// </summary>
    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    /// <summary>
    /// For MultipleBuildings, itemMode must be a valid index into toggleableModes; for other types
    /// it is ignored.
    /// </summary>
    public BuildableObjectTemplate getBuildableObjectTemplate(int itemMode)
    {
        if (toggleableModeType == ItemTemplateToggleableModeTypes.MultipleBuildings)
        {
            return toggleableModes[itemMode].buildableObjectTemplate;
        }
        return buildableObjectTemplate;
    }

    /// <summary>
    /// A skin's first-person override takes priority only when skinGroup and character are both set
    /// and the skin supplies one; otherwise handheldObjectPrefab is returned.
    /// </summary>
    public GameObject getHandheldObjectPrefab(Character character)
    {
        if (skinGroup != null && character != null)
        {
            SkinTemplate skin = character.getSkinTemplateForSkinGroup(skinGroup);
            if (skin != null && skin.model_firstPersonOverride != null)
            {
                return skin.model_firstPersonOverride;
            }
        }
        return handheldObjectPrefab;
    }

    /// <summary>
    /// Same lookup as getHandheldObjectPrefab, but it uses the third-person override and falls back
    /// to handheldObjectPrefab_droidOnly.
    /// </summary>
    public GameObject gethandheldObjectPrefabThirdPerson(Character character)
    {
        if (skinGroup != null && character != null)
        {
            SkinTemplate skin = character.getSkinTemplateForSkinGroup(skinGroup);
            if (skin != null && skin.model_thirdPersonOverride != null)
            {
                return skin.model_thirdPersonOverride;
            }
        }
        return handheldObjectPrefab_droidOnly;
    }

    /// <summary>
    /// Returns null for every type but TrainTracks; for TrainTracks, itemMode must index
    /// toggleableModes.
    /// </summary>
    public TrainTrackTemplate getTrackTemplate(int itemMode)
    {
        if (toggleableModeType == ItemTemplateToggleableModeTypes.TrainTracks)
        {
            return toggleableModes[itemMode].trainTrackTemplate;
        }
        return null;
    }

    /// <summary>
    /// True if any of the six listed flags is set; BURNABLE | SCIENCE_ITEM alone gives false.
    /// </summary>
    public bool isEquippable()
    {
        return flags.HasFlag(ItemTemplateFlags.BUILDABLE_OBJECT)
            || flags.HasFlag(ItemTemplateFlags.HANDHELD)
            || flags.HasFlag(ItemTemplateFlags.TRAIN_TRACKS)
            || flags.HasFlag(ItemTemplateFlags.MINING_TOOL)
            || flags.HasFlag(ItemTemplateFlags.TRAIN_VEHICLE)
            || flags.HasFlag(ItemTemplateFlags.CRITTER);
    }

    /// <summary>
    /// Items without a resolved entitlement are never locked.
    /// </summary>
    public bool isLockedByMissingEntitlement()
    {
        if (relatedEntitlement == null) return false;
        return !relatedEntitlement.IsUnlocked();
    }

    /// <summary>
    /// Visible when no hiding research was resolved; otherwise visibility follows isResearched on
    /// that template.
    /// </summary>
    public bool salesItem_shouldBeVisible()
    {
        if (salesItem_hiddenByResearchTemplate == null) return true;
        return salesItem_hiddenByResearchTemplate.isResearched(-1);
    }

    public bool salesCurrency_shouldBeVisible()
    {
        if (salesCurrency_hiddenByResearchTemplate == null) return true;
        return salesCurrency_hiddenByResearchTemplate.isResearched(-1);
    }

    /// <summary>
    /// Each helper tests one bit of flags with HasFlagNonAlloc; the dynamite helpers test
    /// handheldSubType instead.
    /// </summary>
    private bool _isBuildableObject()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.BUILDABLE_OBJECT);
    }

    private bool _isHandheldObject()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.HANDHELD);
    }

    private bool _isBurnable()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.BURNABLE);
    }

    private bool _isScienceItem()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.SCIENCE_ITEM);
    }

    private bool _isSalesItem()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.SALES_ITEM);
    }

    private bool _isSalesItemAssemblyLine()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.SALES_ITEM_ASSEMBLY_LINE);
    }

    private bool _isAnySalesItemType()
    {
        return _isSalesItem() || _isSalesItemAssemblyLine();
    }

    private bool _isAnySalesCurrencyType()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.SALES_CURRENCY);
    }

    private bool _isTrainVehicle()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.TRAIN_VEHICLE);
    }

    private bool _isMiningTool()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.MINING_TOOL);
    }

    private bool _isToggleableModeMultipleBuildings()
    {
        return toggleableModeType == ItemTemplateToggleableModeTypes.MultipleBuildings;
    }

    private bool _isRailMiner()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.RAIL_MINER);
    }

    private bool _isAL_Starter()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.AL_STARTER);
    }

    private bool _isTrainTracks()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.TRAIN_TRACKS);
    }

    private bool _isPlantSeed()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.PLANT_SEED);
    }

    private bool _isDynamite()
    {
        return ExtensionMethods.HasFlagNonAlloc(handheldSubType, HandheldSubType.DYNAMITE);
    }

    private bool _isDynamiteRemoteControl()
    {
        return ExtensionMethods.HasFlagNonAlloc(handheldSubType, HandheldSubType.DYNAMITE_REMOTE_CONTROL);
    }

    private bool _isMinecartItem()
    {
        return isMinecartItem;
    }

    private bool _isConstructionRubble()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.CONSTRUCTION_RUBBLE);
    }

    /// <summary>
    /// True for CONSTRUCTION_MATERIAL or CONSTRUCTION_RUBBLE items.
    /// </summary>
    private bool _isStoredInWarehouse()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.CONSTRUCTION_MATERIAL)
            || ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.CONSTRUCTION_RUBBLE);
    }

    private bool _isIncludeInCreativeMode()
    {
        return includeInCreativeMode;
    }

    private bool _isCritter()
    {
        return ExtensionMethods.HasFlagNonAlloc(flags, ItemTemplateFlags.CRITTER);
    }

    /// <summary>
    /// The IDataSignal members below return stored fields directly; getRunningIdx reports
    /// _dataSignalIdx_all, not _runningTypeIdx_all.
    /// </summary>
    public ulong getDataSignalId()
    {
        return id;
    }

    public Sprite getSprite()
    {
        return icon;
    }

    public string getName()
    {
        return name;
    }

    public int getRunningIdx()
    {
        return _dataSignalIdx_all;
    }

    public bool skipDataSignalForRunningIdxGeneration()
    {
        return skipForRunningIdxGeneration;
    }

    /// <summary>
    /// The explicit cast wraps in the default unchecked context, so category hashes above
    /// long.MaxValue sort as negative numbers; items outside creative mode return 0.
    /// </summary>
    public long getCustomSortOrder()
    {
        return (long)creativeModeCategoryId;
    }

    /// <summary>
    /// The two identifiers are serialized; linkAutoProducerRecipes fills the recipe and tag fields
    /// at load time.
    /// </summary>
    [System.Serializable]
    public struct AutoProducerAction
    {
        [DoNotLocalize]
        public string craftingTagIdentifier;
        [DoNotLocalize]
        public string recipeIdentifier;
        [System.NonSerialized]
        public CraftingRecipe craftingRecipe;
        [System.NonSerialized]
        public CraftingTag craftingTag;
    }

    [System.Serializable]
    public struct GenericItemActionButtons
    {
        [Localize("Item Template > Item Action > Description")]
        public string action;
        [Localize("Item Template > Item Action > Hotkey (keep this as short version)")]
        public string hotkey;
    }

    /// <summary>
    /// Values are single bits, so _isDynamite and _isDynamiteRemoteControl can test them with
    /// HasFlagNonAlloc.
    /// </summary>
    public enum HandheldSubType : int
    {
        MINING_TOOL = 1,
        PLUMBER_TOOL = 2,
        CABLE_TOOL = 4,
        DYNAMITE = 8,
        DYNAMITE_REMOTE_CONTROL = 16,
        BLUEPRINT_TOOL = 32,
        ORE_VEIN_SCANNER = 64,
        MODULAR_BUILDING_PLANNER = 128,
        COLOR_TOOL = 256,
    }

    public enum ItemDestroyFlags : uint
    {
        Regular = 0u,
        Disallow = 1u,
        DisallowLastInInventory = 2u,
    }

    /// <summary>
    /// identifier names a building or a train track, depending on the owning item's
    /// toggleableModeType; FormerlySerializedAs lets data saved under buildableObject_id load into
    /// it.
    /// </summary>
    [System.Serializable]
    public struct ItemMode
    {
        [Localize("Item mode")]
        public string name;
        public Sprite icon;
        [FormerlySerializedAs("buildableObject_id")]
        [DoNotLocalize]
        public string identifier;
        public bool isDefault;
        [System.NonSerialized]
        public BuildableObjectTemplate buildableObjectTemplate;
        [System.NonSerialized]
        public TrainTrackTemplate trainTrackTemplate;
    }

    /// <summary>
    /// Each member is a single bit starting at 2, so several can be combined in flags with bitwise
    /// OR.
    /// </summary>
    [System.Flags]
    public enum ItemTemplateFlags : int
    {
        BUILDABLE_OBJECT = 2,
        HANDHELD = 4,
        TRAIN_TRACKS = 8,
        BURNABLE = 16,
        MINING_TOOL = 32,
        SCIENCE_ITEM = 64,
        TRAIN_VEHICLE = 128,
        RAIL_MINER = 256,
        AL_STARTER = 512,
        JET_PACK_FUEL = 1024,
        EMOTE = 2048,
        CONSTRUCTION_MATERIAL = 4096,
        CONSTRUCTION_RUBBLE = 8192,
        PLANT_SEED = 16384,
        SALES_CURRENCY = 32768,
        SALES_ITEM = 65536,
        SALES_ITEM_ASSEMBLY_LINE = 131072,
        CRITTER = 262144,
    }

    /// <summary>
    /// Only MultipleBuildings and TrainTracks cause toggleableModes to be linked; Default leaves
    /// them unresolved.
    /// </summary>
    public enum ItemTemplateToggleableModeTypes : int
    {
        Default = 0,
        MultipleBuildings = 1,
        TrainTracks = 2,
    }
}
