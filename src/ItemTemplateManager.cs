/*
 * Loads every template asset type from AssetManager in a fixed sequence of stages, indexes most of
 * them into static dictionaries keyed by their ulong id, and links templates that refer to each
 * other by identifier, such as row groups to crafting categories, research unlocks to recipes and
 * items to buildable objects. After loading, it runs onLoadPostprocess over the indexed sets, and
 * then everything else only reads the dictionaries through the getters below. Some getters return
 * null on a missing id, while others index the dictionary directly and throw instead. The class
 * also keeps pools for managed prefabs, ids for minecart materials and a table of assembly line
 * mesh and material pairs. InitOnApplicationStart must finish before any lookup or before
 * applySessionSettings. registerManagedGO must come before createObjectPoolsOnSceneStartup, which
 * must come before getRegisteredManagedGO.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENMETIX;
using UnityEngine;

/// <summary>
/// All state is static and no member clears it. The loading stages use Dictionary.Add, which throws
/// on an existing key, so InitOnApplicationStart can only run once per process.
/// </summary>
public static class ItemTemplateManager
{
    /// <summary>
    /// Each dictionary maps a template's id to the template. The loading stages fill them, and the
    /// getters hand out the same instances, not copies.
    /// </summary>
    static Dictionary<ulong, BiomeTemplate> dict_biomeTemplates = new Dictionary<ulong, BiomeTemplate>();
    static Dictionary<ulong, BiomeLayerTemplate> dict_biomeLayerTemplates = new Dictionary<ulong, BiomeLayerTemplate>();
    static Dictionary<ulong, OreVeinTemplate> dict_oreVeinTemplates = new Dictionary<ulong, OreVeinTemplate>();
    /// <summary>
    /// These five item subsets are chosen by ItemTemplateFlags bits in InitOnApplicationStart. One
    /// item can appear in several subsets, while getItemTemplate looks in AssetManager and so sees
    /// every item.
    /// </summary>
    static Dictionary<ulong, ItemTemplate> dict_itemTemplates_sciencePacks = new Dictionary<ulong, ItemTemplate>();
    static Dictionary<ulong, ItemTemplate> dict_itemTemplates_constructionMaterial = new Dictionary<ulong, ItemTemplate>();
    static Dictionary<ulong, ItemTemplate> dict_itemTemplates_constructionRubble = new Dictionary<ulong, ItemTemplate>();
    /// <summary>
    /// Items flagged SALES_ITEM and items flagged SALES_ITEM_ASSEMBLY_LINE both go into this one
    /// dictionary.
    /// </summary>
    static Dictionary<ulong, ItemTemplate> dict_itemTemplates_salesItems = new Dictionary<ulong, ItemTemplate>();
    static Dictionary<ulong, ItemTemplate> dict_itemTemplates_salesCurrencies = new Dictionary<ulong, ItemTemplate>();
    static Dictionary<ulong, BuildableObjectTemplate> dict_buildingPartTemplates = new Dictionary<ulong, BuildableObjectTemplate>();
    static Dictionary<ulong, AssemblyLineObjectTemplate> dict_assemblyLineObjectTemplates = new Dictionary<ulong, AssemblyLineObjectTemplate>();
    static Dictionary<ulong, AssemblyLineProducerActionTemplate> dict_assemblyLineProducerActionTemplates = new Dictionary<ulong, AssemblyLineProducerActionTemplate>();
    static Dictionary<ulong, ElementTemplate> dict_elementTemplates = new Dictionary<ulong, ElementTemplate>();
    static Dictionary<ulong, LiquidTemplate> dict_liquidTemplates = new Dictionary<ulong, LiquidTemplate>();
    static Dictionary<ulong, SpecialWorldObjectTemplate> dict_specialWorldObjectTemplates = new Dictionary<ulong, SpecialWorldObjectTemplate>();
    static Dictionary<ulong, ReservoirTemplate> dict_reservoirTemplates = new Dictionary<ulong, ReservoirTemplate>();
    /// <summary>
    /// Holds every TerrainBlockType after loading, reordered by name once the fixed ore patch check
    /// is done.
    /// </summary>
    static List<TerrainBlockType> list_terrainBlockTypesSorted = new List<TerrainBlockType>();
    /// <summary>
    /// The recipe, category and row group dictionaries are filled only through
    /// registerCraftingRecipe, registerCraftingCategory and registerCraftingRecipeRowGroup.
    /// InitOnApplicationStart itself never adds to them, so its linking loops see only what was
    /// registered before they run.
    /// </summary>
    static Dictionary<ulong, CraftingRecipe> dict_craftingRecipes = new Dictionary<ulong, CraftingRecipe>();
    static Dictionary<ulong, CraftingRecipeCategory> dict_craftingRecipeCategories = new Dictionary<ulong, CraftingRecipeCategory>();
    /// <summary>
    /// Maps the 64-bit hash of a recipe tag string to every registered recipe that carries that
    /// tag. registerCraftingRecipe builds it, and validateProducerTags checks producer tags against
    /// it.
    /// </summary>
    static Dictionary<ulong, List<CraftingRecipe>> dict_craftingRecipesByTag = new Dictionary<ulong, List<CraftingRecipe>>();
    static Dictionary<ulong, CraftingRecipeRowGroup> dict_craftingRecipeRowGroups = new Dictionary<ulong, CraftingRecipeRowGroup>();
    static Dictionary<ulong, CraftingTag> dict_craftingTags = new Dictionary<ulong, CraftingTag>();
    static Dictionary<ulong, BlastFurnaceModeTemplate> dict_blastFurnaceModeTemplates = new Dictionary<ulong, BlastFurnaceModeTemplate>();
    static Dictionary<ulong, TrainTrackTemplate> dict_trainTrackTemplates = new Dictionary<ulong, TrainTrackTemplate>();
    static Dictionary<ulong, TrainTrackSetTemplate> dict_trainTrackSetTemplates = new Dictionary<ulong, TrainTrackSetTemplate>();
    static Dictionary<ulong, TrainVehicleTemplate> dict_trainVehicleTemplates = new Dictionary<ulong, TrainVehicleTemplate>();
    static Dictionary<ulong, ResearchTemplate> dict_researchTemplates = new Dictionary<ulong, ResearchTemplate>();
    static Dictionary<ulong, BuildableObjectConversionGroup> dict_conversionGroups = new Dictionary<ulong, BuildableObjectConversionGroup>();
    static Dictionary<ulong, MapColorPriority> dict_mapColorPriorities = new Dictionary<ulong, MapColorPriority>();
    static Dictionary<ulong, TerrainBlockScratchGroup> dict_terrainBlockScratchGroups = new Dictionary<ulong, TerrainBlockScratchGroup>();
    static Dictionary<ulong, InfoDatabaseCategoryTemplate> dict_infoDbCategories = new Dictionary<ulong, InfoDatabaseCategoryTemplate>();
    static Dictionary<ulong, InfoDatabaseTemplate> dict_infoDbTemplates = new Dictionary<ulong, InfoDatabaseTemplate>();
    static Dictionary<ulong, NoiseTemplate> dict_noiseTemplates = new Dictionary<ulong, NoiseTemplate>();
    static Dictionary<ulong, SplineDataContainer> dict_splineDataContainers = new Dictionary<ulong, SplineDataContainer>();
    static Dictionary<ulong, VoiceLineTemplate> dict_voiceLineTemplates = new Dictionary<ulong, VoiceLineTemplate>();
    static Dictionary<ulong, QuestTemplate> dict_questTemplates = new Dictionary<ulong, QuestTemplate>();
    /// <summary>
    /// Milestone quests are kept apart from regular quests. getQuestTemplate searches the regular
    /// set first and this set second.
    /// </summary>
    static Dictionary<ulong, QuestTemplate> dict_milstoneQuestTemplates = new Dictionary<ulong, QuestTemplate>();
    static Dictionary<ulong, SkinTemplate> dict_skins = new Dictionary<ulong, SkinTemplate>();
    static Dictionary<ulong, SkinGroupTemplate> dict_skinGroups = new Dictionary<ulong, SkinGroupTemplate>();
    static Dictionary<ulong, SkyPlatformCategoryTemplate> dict_skyPlatformCategories = new Dictionary<ulong, SkyPlatformCategoryTemplate>();
    static Dictionary<ulong, SkyPlatformUpgradeTemplate> dict_skyPlatformUpgrades = new Dictionary<ulong, SkyPlatformUpgradeTemplate>();
    static Dictionary<ulong, SessionSettingsCategoryTemplate> dict_sessionSettingsCategroies = new Dictionary<ulong, SessionSettingsCategoryTemplate>();
    static Dictionary<ulong, SessionSettingsTemplate> dict_sessionSettings = new Dictionary<ulong, SessionSettingsTemplate>();
    static Dictionary<ulong, CreativeModeCategoryTemplate> dict_creativeModeCategories = new Dictionary<ulong, CreativeModeCategoryTemplate>();
    static Dictionary<ulong, CritterTemplate> dict_critterTemplates = new Dictionary<ulong, CritterTemplate>();
    static Dictionary<ulong, DataSignalTemplate> dict_dataSignalTemplates = new Dictionary<ulong, DataSignalTemplate>();

    /// <summary>
    /// A coroutine-style loader. Each yield return null hands control back to whoever drives the
    /// enumerator, so the stages can be spread over several steps. Later stages look up templates
    /// loaded by earlier ones, so reordering the stages can turn a lookup into a null link or a
    /// logged error.
    /// </summary>
    public static IEnumerator InitOnApplicationStart()
    {
        // Registers the construction site prefab as a managed game object. The returned list index
        // is kept for later pool access and cast to uint for storage.
        MANAGED_GO_IDX_MODULAR_CONSTRUCTION_STRUTS = (uint) ItemTemplateManager.registerManagedGO(ResourceDB.resourceLinker.prefab_managedGO_constructionSite);

        foreach (SplineDataContainer sdc in AssetManager.getAllAssetsOfType<SplineDataContainer>().Values)
        {
            sdc.onLoad();
            // Add throws on a repeated id, which aborts the rest of the loader. The same holds for
            // every stage below that does not test ContainsKey first.
            dict_splineDataContainers.Add(sdc.id, sdc);
        }
        yield return null;

        foreach (BuildableObjectConversionGroup cg in AssetManager.getAllAssetsOfType<BuildableObjectConversionGroup>().Values)
        {
            dict_conversionGroups.Add(cg.id, cg);
        }
        yield return null;

        foreach (CraftingTag ct in AssetManager.getAllAssetsOfType<CraftingTag>().Values)
        {
            ct.onLoad();
            dict_craftingTags.Add(ct.id, ct);
        }
        yield return null;

        // World decor assets are only initialised here. They are not kept in any dictionary of
        // this class.
        foreach (WorldDecor pd in AssetManager.getAllAssetsOfType<WorldDecor>().Values)
        {
            pd.onLoad();
        }
        yield return null;


        foreach (BiomeTemplate bt in AssetManager.getAllAssetsOfType<BiomeTemplate>().Values)
        {
            bt.onLoad();
            dict_biomeTemplates.Add(bt.id, bt);
        }
        yield return null;


        foreach (BiomeLayerTemplate blt in AssetManager.getAllAssetsOfType<BiomeLayerTemplate>().Values)
        {
            // Biome layers with includeInGame false are skipped entirely. They never get onLoad,
            // never enter the dictionary, and so also miss the postprocess pass later.
            if (blt.includeInGame)
            {
                blt.onLoad();
                dict_biomeLayerTemplates.Add(blt.id, blt);
            }
        }
        yield return null;


        // Every terrain block type is initialised and collected. The list is sorted by name only
        // after the ore patch check below.
        foreach (KeyValuePair<ulong, TerrainBlockType> kv in AssetManager.getAllAssetsOfType<TerrainBlockType>())
        {
            TerrainBlockType tbt = kv.Value;
            tbt.onLoad();
            list_terrainBlockTypesSorted.Add(tbt);
        }
        yield return null;


        foreach (OreVeinTemplate t in AssetManager.getAllAssetsOfType<OreVeinTemplate>().Values)
        {
            t.onLoad();
            dict_oreVeinTemplates.Add(t.id, t);
        }
        yield return null;


        // r maps a running patch number to that patch's chunk rectangle, and rr maps the same
        // number back to the terrain type that owns it. Together they let an overlap be reported
        // by name.
        Dictionary<uint, AABB3D> r = new Dictionary<uint, AABB3D>();
        Dictionary<uint, TerrainBlockType> rr = new Dictionary<uint, TerrainBlockType>();

        // One counter runs across all terrain types, so patch numbers stay unique even when
        // several types each have several patches.
        uint tbt_it = 0;
        foreach (KeyValuePair<ulong, TerrainBlockType> kv in AssetManager.getAllAssetsOfType<TerrainBlockType>())
        {
            // Only ore types that carry the StartLocation spawn flag take part in the fixed patch
            // overlap check.
            if ((kv.Value.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore) && kv.Value.oreSpawnFlags.HasFlagNonAlloc(TerrainBlockType.OreSpawnFlags.StartLocation)))
            {
                TerrainBlockType tbt = kv.Value;
                for (int i = 0; i < tbt.fixedOrePatchDataArray.Length; i++)
                {
                    // Min and max let start and end be given in either order. For example, a start
                    // X of 5 and an end X of 2 give x0 = 2 and x1 = 5.
                    int x0 = Mathf.Min(tbt.fixedOrePatchDataArray[i].ore_startChunkX, tbt.fixedOrePatchDataArray[i].ore_endChunkX);
                    int x1 = Mathf.Max(tbt.fixedOrePatchDataArray[i].ore_startChunkX, tbt.fixedOrePatchDataArray[i].ore_endChunkX);
                    int z0 = Mathf.Min(tbt.fixedOrePatchDataArray[i].ore_startChunkZ, tbt.fixedOrePatchDataArray[i].ore_endChunkZ);
                    int z1 = Mathf.Max(tbt.fixedOrePatchDataArray[i].ore_startChunkZ, tbt.fixedOrePatchDataArray[i].ore_endChunkZ);

                    // The box starts at (x0, 0, z0) with extents x1 - x0 and z1 - z0 and a fixed
                    // height of 1. The check below only tests XZ points against it.
                    r.Add(tbt_it, new AABB3D(x0, 0, z0, x1 - x0, 1, z1 - z0));
                    rr.Add(tbt_it, tbt);

                    tbt_it++;
                }
            }
        }

        // CHECK FOR INTERSECTING AABBs
        foreach (KeyValuePair<uint, AABB3D> kv_outer in r)
        {
            // Every ordered pair of patches is compared, one cell of the outer rectangle at a
            // time. Overlaps are only logged and loading carries on, and one overlap usually shows
            // up from both sides and once per shared cell.
            foreach (KeyValuePair<uint, AABB3D> kv_inner in r)
            {
                // Skips comparing a patch with itself, which would always report an overlap.
                if (kv_outer.Key != kv_inner.Key)
                {
                    AABB3D a = kv_outer.Value;
                    AABB3D b = kv_inner.Value;

                    // Both loops use inclusive bounds over the outer box's x0..x1 and z0..z1, so
                    // the edge chunks are tested too.
                    for (int x = a.x0; x <= a.x1; x++)
                    {
                        for (int z = a.z0; z <= a.z1; z++)
                        {
                            if (b.containsXZPoint(x, z))
                            {
                                Debug.LogError("TerrainBlockType " + rr[kv_outer.Key].name + " and " + rr[kv_inner.Key].name + " have intersecting fixed ore patch areas! Coords: ( " + x + " / " + z + " )");
                            }
                        }
                    }
                }
            }
        }

        // SORT terrain block type list
        list_terrainBlockTypesSorted = list_terrainBlockTypesSorted.OrderBy(o => o.name).ToList();

        // Element templates are initialised and indexed before liquids, reservoirs and items.
        foreach (ElementTemplate e in AssetManager.getAllAssetsOfType<ElementTemplate>().Values)
        {
            e.onLoad(false);
            dict_elementTemplates.Add(e.id, e);
        }
        yield return null;

        foreach (KeyValuePair<ulong, LiquidTemplate> kv in AssetManager.getAllAssetsOfType<LiquidTemplate>())
        {
            LiquidTemplate l = kv.Value;
            l.onLoad();
            dict_liquidTemplates.Add(l.id, l);
        }
        yield return null;

        foreach (ReservoirTemplate sot in AssetManager.getAllAssetsOfType<ReservoirTemplate>().Values)
        {
            sot.onLoad();
            dict_reservoirTemplates.Add(sot.id, sot);
        }
        yield return null;

        uint item_template_construction_material_count = 0;

        // Each item is initialised once and then sorted into the flag-based subsets. Any
        // combination of flags puts it into several dictionaries at once.
        foreach (ItemTemplate it in AssetManager.getAllAssetsOfType<ItemTemplate>().Values)
        {
            it.onLoad(false);
            // Each flag is tested on its own, not as an else-chain, so no flag hides another.
            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SCIENCE_ITEM))
                dict_itemTemplates_sciencePacks.Add(it.id, it);

            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_MATERIAL))
                dict_itemTemplates_constructionMaterial.Add(it.id, it);

            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_RUBBLE))
                dict_itemTemplates_constructionRubble.Add(it.id, it);

            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_ITEM))
                dict_itemTemplates_salesItems.Add(it.id, it);

            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_ITEM_ASSEMBLY_LINE))
                dict_itemTemplates_salesItems.Add(it.id, it);

            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_CURRENCY))
                dict_itemTemplates_salesCurrencies.Add(it.id, it);

            if (it.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_MATERIAL))
                item_template_construction_material_count++;
        }
        yield return null;

        foreach (BlastFurnaceModeTemplate bfm in AssetManager.getAllAssetsOfType<BlastFurnaceModeTemplate>().Values)
        {
            bfm.onLoad();
            dict_blastFurnaceModeTemplates.Add(bfm.id, bfm);
        }
        yield return null;

        foreach (TrainTrackSetTemplate tvt in AssetManager.getAllAssetsOfType<TrainTrackSetTemplate>().Values)
        {
            tvt.onLoad();
            dict_trainTrackSetTemplates.Add(tvt.id, tvt);
        }
        yield return null;

        foreach (TrainTrackTemplate tvt in AssetManager.getAllAssetsOfType<TrainTrackTemplate>().Values)
        {
            tvt.onLoad();
            dict_trainTrackTemplates.Add(tvt.id, tvt);
        }
        yield return null;

        foreach (TrainVehicleTemplate tvt in AssetManager.getAllAssetsOfType<TrainVehicleTemplate>().Values)
        {
            tvt.onLoad();
            dict_trainVehicleTemplates.Add(tvt.id, tvt);
        }
        yield return null;

        // Research templates are only indexed here. Their recipe unlocks are resolved much later,
        // after recipes exist and after their own postprocess.
        foreach (ResearchTemplate rt in AssetManager.getAllAssetsOfType<ResearchTemplate>().Values)
        {
            rt.onLoad();
            dict_researchTemplates.Add(rt.id, rt);
        }
        yield return null;

        // Categories and row groups are only initialised here. They reach
        // dict_craftingRecipeCategories and dict_craftingRecipeRowGroups through the register
        // methods, which the loops below read.
        foreach (CraftingRecipeCategory cc in AssetManager.getAllAssetsOfType<CraftingRecipeCategory>().Values)
        {
            cc.onLoad();
        }
        yield return null;

        foreach (CraftingRecipeRowGroup rg in AssetManager.getAllAssetsOfType<CraftingRecipeRowGroup>().Values)
        {
            rg.onLoad();
        }
        yield return null;

        // Attaches each row group to the category named by identifier_category, found by hashing
        // that identifier. This must run before the next loop, because that loop sorts each
        // category's list_rowGroups.
        foreach (KeyValuePair<ulong, CraftingRecipeRowGroup> kv in dict_craftingRecipeRowGroups)
        {
            // assigning RowGroup to RecipeCategory
            CraftingRecipeCategory tmp_cat = getCraftingRecipeCategoryById(CraftingRecipeCategory.generateStringHash(kv.Value.identifier_category));
            // A missing category only logs a warning. craftingCategory is still set to null and
            // the row group is added to no list.
            if (tmp_cat == null)
                Debug.LogWarning("ItemTemplateManager: crafting recipe category not found: " + kv.Value.identifier_category);

            kv.Value.craftingCategory = tmp_cat;
            if (tmp_cat != null)
                kv.Value.craftingCategory.list_rowGroups.Add(kv.Value);
        }
        yield return null;

        // Resolves each category's default row group by hashed identifier. A missing group logs a
        // warning and leaves defaultRowGroup null.
        foreach (KeyValuePair<ulong, CraftingRecipeCategory> kv in dict_craftingRecipeCategories)
        {
            CraftingRecipeRowGroup tmp_row_group = getCraftingRecipeRowGroupById(CraftingRecipeRowGroup.generateStringHash(kv.Value.identifier_defaultRowGroup));
            if (tmp_row_group == null)
                Debug.LogWarning("ItemTemplateManager: crafting recipe(" + kv.Value.identifier + ") row group not found: " + kv.Value.identifier_defaultRowGroup);

            kv.Value.defaultRowGroup = tmp_row_group;

            // The comparator sorts in ascending sortingOrder. For example, row groups with orders
            // 3, 1 and 2 end up as 1, 2, 3.
            kv.Value.list_rowGroups.Sort((a, b) => { return a.sortingOrder - b.sortingOrder; });  // sorting row group list by sorting order
        }
        yield return null;

        // Recipes are initialised here. dict_craftingRecipes and dict_craftingRecipesByTag only
        // grow through registerCraftingRecipe.
        foreach (CraftingRecipe cr in AssetManager.getAllAssetsOfType<CraftingRecipe>().Values)
        {
            cr.onLoad();
        }
        yield return null;

        // Every buildable object is initialised, but only the BuildingPart kind goes into
        // dict_buildingPartTemplates. The other kinds are found through AssetManager in
        // getBuildableObjectTemplate.
        foreach (BuildableObjectTemplate mot in AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values)
        {
            mot.onLoad();
            if (mot.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
            {
                dict_buildingPartTemplates.Add(mot.id, mot);
            }
        }
        yield return null;

        foreach (SpecialWorldObjectTemplate swot in AssetManager.getAllAssetsOfType<SpecialWorldObjectTemplate>().Values)
        {
            swot.onLoad();
            dict_specialWorldObjectTemplates.Add(swot.id, swot);
        }
        yield return null;

        foreach (AssemblyLineObjectTemplate alot in AssetManager.getAllAssetsOfType<AssemblyLineObjectTemplate>().Values)
        {
            alot.onLoad();
            dict_assemblyLineObjectTemplates.Add(alot.id, alot);
        }
        yield return null;

        foreach (AssemblyLineProducerActionTemplate alpat in AssetManager.getAllAssetsOfType<AssemblyLineProducerActionTemplate>().Values)
        {
            alpat.onLoad();
            dict_assemblyLineProducerActionTemplates.Add(alpat.id, alpat);
        }
        yield return null;

        foreach (SessionSettingsCategoryTemplate ssc in AssetManager.getAllAssetsOfType<SessionSettingsCategoryTemplate>().Values)
        {
            ssc.onLoad();
            dict_sessionSettingsCategroies.Add(ssc.id, ssc);
        }
        yield return null;

        foreach (SessionSettingsTemplate ss in AssetManager.getAllAssetsOfType<SessionSettingsTemplate>().Values)
        {
            ss.onLoad();
            dict_sessionSettings.Add(ss.id, ss);
        }
        yield return null;

        foreach (CreativeModeCategoryTemplate cmc in AssetManager.getAllAssetsOfType<CreativeModeCategoryTemplate>().Values)
        {
            cmc.onLoad();
            dict_creativeModeCategories.Add(cmc.id, cmc);
        }
        yield return null;

        foreach (CritterTemplate cmc in AssetManager.getAllAssetsOfType<CritterTemplate>().Values)
        {
            cmc.onLoad();
            dict_critterTemplates.Add(cmc.id, cmc);
        }
        yield return null;

        // The data signal whose identifier is "_base_each" is also kept in dataSignal_each. If
        // none has that identifier, the field stays null.
        foreach (DataSignalTemplate cmc in AssetManager.getAllAssetsOfType<DataSignalTemplate>().Values)
        {
            cmc.onLoad(false);
            dict_dataSignalTemplates.Add(cmc.id, cmc);

            if (cmc.identifier == "_base_each")
                ItemTemplateManager.dataSignal_each = cmc;
        }
        yield return null;


        // Links each buildable-object item to its BuildableObjectTemplate and sets the back
        // reference parentItemTemplate. This has to come after the buildable object stage so that
        // the lookup can succeed.
        foreach (KeyValuePair<ulong, ItemTemplate> kv in AssetManager.getAllAssetsOfType<ItemTemplate>())
        {
            if (kv.Value.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
            {
                kv.Value.buildableObjectTemplate = getBuildableObjectTemplate(kv.Value.buildableObjectIdentifer);
                if (kv.Value.buildableObjectTemplate == null)
                {
                    // An unknown buildableObjectIdentifer only logs an error, with the item passed
                    // as the log context. The item keeps a null buildableObjectTemplate.
                    Debug.LogError("Item " + kv.Value.identifier + " has invalid buildableObjectTemplate: " + kv.Value.buildableObjectIdentifer, kv.Value);
                }
                else
                    kv.Value.buildableObjectTemplate.parentItemTemplate = kv.Value;
            }
        }
        yield return null;

        // Signals that the load stages are done, before any postprocess pass runs.
        AssetProcessorManager.OnAllAssetsLoaded();

        // Each research template is postprocessed before its unlock strings are resolved and
        // before the sort keys, which read list_researchDependencies, are computed.
        foreach (KeyValuePair<ulong, ResearchTemplate> kv in dict_researchTemplates)
        {
            kv.Value.onLoadPostprocess();
        }
        yield return null;

        // Turns each research's list_craftingUnlocks_str into recipe references. A recipe can be
        // claimed by only one research: the first one met in dictionary order takes it, and any
        // later research that names it only gets a warning.
        foreach (KeyValuePair<ulong, ResearchTemplate> kv in dict_researchTemplates)
        {
            foreach (string tmp_crafting_recipe_identifier in kv.Value.list_craftingUnlocks_str)
            {
                CraftingRecipe tmp_cr = getCraftingRecipeById(CraftingRecipe.generateStringHash(tmp_crafting_recipe_identifier));

                // An unknown recipe identifier is skipped with a warning. Nothing is added for it.
                if (tmp_cr == null)
                {
                    Debug.LogWarning("[WARNING] Crafting recipe identifier \"" + tmp_crafting_recipe_identifier + "\" does not exist. Research template: " + kv.Value.identifier);
                }
                else
                {
                    if (tmp_cr.relatedResearchTemplate != null)
                    {
                        Debug.LogWarning("[WARNING] Crafting recipe \"" + tmp_crafting_recipe_identifier + "\" is already research by \"" + tmp_cr.relatedResearchTemplate.identifier + "\" and research template wants to unlock it too: " + kv.Value.identifier);
                    }
                    else
                    {
                        kv.Value.list_craftingUnlocks.Add(tmp_cr);
                        tmp_cr.relatedResearchTemplate = kv.Value;
                    }
                }
            }
        }

        // The sort keys are computed once, after all research links exist. See
        // calculateResearchTemplateSortKey.
        calculateResearchTreeSortKeys();
        yield return null;

        foreach (MapColorPriority mp in AssetManager.getAllAssetsOfType<MapColorPriority>().Values)
        {
            mp.onLoad();
            dict_mapColorPriorities.Add(mp.id, mp);
        }
        yield return null;

        foreach (TerrainBlockScratchGroup sg in AssetManager.getAllAssetsOfType<TerrainBlockScratchGroup>().Values)
        {
            sg.onLoad();
            dict_terrainBlockScratchGroups.Add(sg.id, sg);
        }
        yield return null;

        foreach (InfoDatabaseCategoryTemplate idc in AssetManager.getAllAssetsOfType<InfoDatabaseCategoryTemplate>().Values)
        {
            idc.onLoad();
            dict_infoDbCategories.Add(idc.id, idc);
        }
        yield return null;

        // Each info database template is indexed and then attached to its category, found by
        // hashing category_identifier. Categories are loaded in the stage before this one, so that
        // lookup can succeed.
        foreach (InfoDatabaseTemplate idt in AssetManager.getAllAssetsOfType<InfoDatabaseTemplate>().Values)
        {
            idt.onLoad();
            dict_infoDbTemplates.Add(idt.id, idt);
            InfoDatabaseCategoryTemplate tmpTemp;
            if (dict_infoDbCategories.TryGetValue(InfoDatabaseCategoryTemplate.generateStringHash(idt.category_identifier), out tmpTemp))
            {
                idt.category = tmpTemp;
                tmpTemp.dict_templates.Add(idt.id, idt);
            }
            else
            {
                // Without a matching category, the template stays in dict_infoDbTemplates, but its
                // category field is not set and no category lists it.
                Debug.LogError("Could not find info db category \"" + idt.category_identifier + "\" for \"" + idt.identifier + "\".");
            }
        }
        yield return null;

        // Noise templates are only indexed. No onLoad is called for them.
        foreach (NoiseTemplate nt in AssetManager.getAllAssetsOfType<NoiseTemplate>().Values)
        {
            dict_noiseTemplates.Add(nt.id, nt);
        }
        yield return null;

        // Unlike most stages, skin groups, skins, sky platform categories, sky platform upgrades
        // and voice lines test ContainsKey first. A repeated id logs an error and keeps the first
        // template rather than throwing.
        foreach (SkinGroupTemplate st in AssetManager.getAllAssetsOfType<SkinGroupTemplate>().Values)
        {
            st.onLoad();
            if (!dict_skinGroups.ContainsKey(st.id))
            {
                dict_skinGroups.Add(st.id, st);
            }
            else
            {
                Debug.LogError("SkinGroupTemplate already existing! identifier: " + st.identifier);
            }
        }
        yield return null;
        foreach (SkinTemplate st in AssetManager.getAllAssetsOfType<SkinTemplate>().Values)
        {
            st.onLoad();
            if (!dict_skins.ContainsKey(st.id))
            {
                dict_skins.Add(st.id, st);
            }
            else
            {
                Debug.LogError("SkinTemplate already existing! identifier: " + st.identifier);
            }
        }
        yield return null;

        foreach (SkyPlatformCategoryTemplate spt in AssetManager.getAllAssetsOfType<SkyPlatformCategoryTemplate>().Values)
        {
            spt.onLoad();
            if (!dict_skyPlatformCategories.ContainsKey(spt.id))
            {
                dict_skyPlatformCategories.Add(spt.id, spt);
            }
            else
            {
                Debug.LogError("SkyPlatformCategoryTemplate already existing! identifier: " + spt.identifier);
            }
        }
        yield return null;

        foreach (SkyPlatformUpgradeTemplate spt in AssetManager.getAllAssetsOfType<SkyPlatformUpgradeTemplate>().Values)
        {
            spt.onLoad();
            if (!dict_skyPlatformUpgrades.ContainsKey(spt.id))
            {
                dict_skyPlatformUpgrades.Add(spt.id, spt);
            }
            else
            {
                Debug.LogError("SkyPlatformUpgradeTemplate already existing! identifier: " + spt.identifier);
            }
        }
        yield return null;

        foreach (VoiceLineTemplate vt in AssetManager.getAllAssetsOfType<VoiceLineTemplate>().Values)
        {
            vt.onLoad();
            if (!dict_voiceLineTemplates.ContainsKey(vt.id))
                dict_voiceLineTemplates.Add(vt.id, vt);
            else
                Debug.LogError("Duplicate voice lines with id: " + vt.identifier + " detected.");
        }
        yield return null;

        // Quests are split by isMilestoneQuest into the two quest dictionaries. A repeated id in
        // either one throws.
        foreach (QuestTemplate qt in AssetManager.getAllAssetsOfType<QuestTemplate>().Values)
        {
            qt.onLoad();
            if (!qt.isMilestoneQuest)
                dict_questTemplates.Add(qt.id, qt);
            else
                dict_milstoneQuestTemplates.Add(qt.id, qt);
        }
        yield return null;

        // Texture arrays are built only after every load stage and before any template postprocess
        // pass.
        ResourceDB.createTextureArrays();
        yield return null;

        // Item postprocess goes over every ItemTemplate asset. Most passes below go over the
        // filtered dictionaries instead, so excluded biome layers are skipped.
        foreach (ItemTemplate it in AssetManager.getAllAssetsOfType<ItemTemplate>().Values)
        {
            it.onLoadPostprocess();
        }
        yield return null;
        foreach (ElementTemplate et in dict_elementTemplates.Values)
        {
            et.onLoadPostprocess();
        }
        yield return null;
        foreach (BiomeLayerTemplate blt in dict_biomeLayerTemplates.Values)
        {
            blt.onLoadPostprocess();
        }
        yield return null;
        // Terrain and buildable object postprocess read AssetManager directly, so they cover every
        // asset of those types.
        foreach (KeyValuePair<ulong, TerrainBlockType> kv in AssetManager.getAllAssetsOfType<TerrainBlockType>())
        {
            kv.Value.onLoadPostprocess();
        }
        yield return null;

        foreach (BuildableObjectTemplate mot in AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values)
        {
            mot.onLoadPostprocess();
        }
        yield return null;
        foreach (InfoDatabaseTemplate idt in dict_infoDbTemplates.Values)
        {
            idt.onLoadPostprocess();
        }
        yield return null;
        foreach (AssemblyLineObjectTemplate alot in dict_assemblyLineObjectTemplates.Values)
        {
            alot.onLoadPostprocess();
        }
        yield return null;
        foreach (CraftingRecipe cr in dict_craftingRecipes.Values)
        {
            cr.onLoadPostprocess();
        }
        yield return null;
        foreach (OreVeinTemplate ot in dict_oreVeinTemplates.Values)
        {
            ot.onLoadPostprocess();
        }
        yield return null;
        foreach (SpecialWorldObjectTemplate ot in dict_specialWorldObjectTemplates.Values)
        {
            ot.onLoadPostprocess();
        }
        yield return null;
        foreach (SkinGroupTemplate ss in dict_skinGroups.Values)
        {
            ss.onLoadPostprocess();
        }
        yield return null;
        foreach (SkyPlatformUpgradeTemplate ss in dict_skyPlatformUpgrades.Values)
        {
            ss.onLoadPostprocess();
        }
        yield return null;
        foreach (SkyPlatformCategoryTemplate ss in dict_skyPlatformCategories.Values)
        {
            ss.onLoadPostprocess();
        }
        yield return null;
        // Both regular and milestone quests get postprocessed.
        foreach (QuestTemplate qt in dict_questTemplates.Values)
        {
            qt.onLoadPostprocess();
        }
        foreach (QuestTemplate qt in dict_milstoneQuestTemplates.Values)
        {
            qt.onLoadPostprocess();
        }
        yield return null;
        foreach (CritterTemplate critter in dict_critterTemplates.Values)
        {
            critter.onLoadPostprocess();
        }
        yield return null;

        // minecart meshMaterial is null because result of onLoad is not included in the asset bundle
        ItemTemplateManager.minecartMaterialArray[0] = ResourceDB.resourceLinker.minecart_meshMaterial;

        // Recipe tags are checked only now, after every recipe has been registered into
        // dict_craftingRecipesByTag.
        validateProducerTags();

        // Final notice that all loading and postprocessing is done.
        AssetProcessorManager.OnAllAssetsPostProcessed();
        yield break;
    }
    /// <summary>
    /// Pushes the session's resource frequency and richness values into every ore terrain type, ore
    /// vein and reservoir. Each template's setting is looked up under an id derived from its own
    /// id, and 100 is used when the session has no entry.
    /// </summary>
    public static void applySessionSettings()
    {
        Dictionary<ulong, long> tmpSessionSettings = SessionSettingsManager.getSessionSettings();
        long freq_prediv = 100;
        long rich_prediv = 100;

        // Non-ore terrain types are skipped, so they never get onSessionSettingsApply.
        foreach (TerrainBlockType tbt in getAllTerrainTemplates().Values)
        {
            if (tbt.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore))  // for example concept doesn't apply for non-ore
            {
                // Resetting both values for each template stops one template's setting from
                // carrying over to the next. For example, an ore with a frequency entry of 150 and
                // no richness entry gets (150, 100).
                freq_prediv = 100;
                rich_prediv = 100;
                if (tmpSessionSettings.ContainsKey(SessionSettingsManager.getIdForResourceFrequency(tbt.id)))
                {
                    freq_prediv = tmpSessionSettings[SessionSettingsManager.getIdForResourceFrequency(tbt.id)];
                }
                if (tmpSessionSettings.ContainsKey(SessionSettingsManager.getIdForResourceRichness(tbt.id)))
                {
                    rich_prediv = tmpSessionSettings[SessionSettingsManager.getIdForResourceRichness(tbt.id)];
                }
                tbt.onSessionSettingsApply(freq_prediv, rich_prediv);
            }
        }
        // Ore veins use the same lookup for every entry, with no flag filter.
        foreach (OreVeinTemplate ot in getOreVeinTemplateDictionary().Values)
        {
            freq_prediv = 100;
            rich_prediv = 100;
            if (tmpSessionSettings.ContainsKey(SessionSettingsManager.getIdForResourceFrequency(ot.id)))
            {
                freq_prediv = tmpSessionSettings[SessionSettingsManager.getIdForResourceFrequency(ot.id)];
            }
            if (tmpSessionSettings.ContainsKey(SessionSettingsManager.getIdForResourceRichness(ot.id)))
            {
                rich_prediv = tmpSessionSettings[SessionSettingsManager.getIdForResourceRichness(ot.id)];
            }
            ot.onSessionSettingsApply(freq_prediv, rich_prediv);
        }
        // Reservoirs use the same lookup for every entry, with no flag filter.
        foreach (ReservoirTemplate rt in getAllReservoirTemplates().Values)
        {
            freq_prediv = 100;
            rich_prediv = 100;
            if (tmpSessionSettings.ContainsKey(SessionSettingsManager.getIdForResourceFrequency(rt.id)))
            {
                freq_prediv = tmpSessionSettings[SessionSettingsManager.getIdForResourceFrequency(rt.id)];
            }
            if (tmpSessionSettings.ContainsKey(SessionSettingsManager.getIdForResourceRichness(rt.id)))
            {
                rich_prediv = tmpSessionSettings[SessionSettingsManager.getIdForResourceRichness(rt.id)];
            }
            rt.onSessionSettingsApply(freq_prediv, rich_prediv);
        }
    }
    /// <summary>
    /// Gives a research its depth in the dependency tree, where -1 means not yet computed. A
    /// research with no dependencies gets 0, and any other gets one more than its deepest
    /// dependency. For example, A with none gets 0, B needing A gets 1, and C needing A and B gets
    /// max(1, 2) = 2. The result is cached on the template, so each one is computed only once.
    /// Dependencies must be acyclic, because a key is stored only after all its dependencies
    /// return.
    /// </summary>
    static int calculateResearchTemplateSortKey(ResearchTemplate researchTemplate)
    {
        if (researchTemplate.researchTreeSortKey != -1)
            return researchTemplate.researchTreeSortKey;

        int key = 0;

        foreach (ResearchTemplate r in researchTemplate.list_researchDependencies)
        {
            key = Math.Max(key, 1 + calculateResearchTemplateSortKey(r));
        }

        researchTemplate.researchTreeSortKey = key;
        return key;
    }
    /// <summary>
    /// Walks every research so that each one gets its cached key. The order does not matter,
    /// because the recursion fills in dependencies first.
    /// </summary>
    static void calculateResearchTreeSortKeys()
    {
        foreach (var kv in dict_researchTemplates)
        {
            calculateResearchTemplateSortKey(kv.Value);
        }
    }
    /// <summary>
    /// Logs one warning listing every producer tag hash on a buildable object that no registered
    /// recipe carries. When there is at least one such tag, the warning ends with a sorted list of
    /// all recipe tag strings. Nothing is changed, and loading goes on.
    /// </summary>
    static void validateProducerTags()
    {
        bool hasError = false;
        string buffer = "Unknown producer recipe tags detected:\n";

        foreach (BuildableObjectTemplate bot in RENMETIX.AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values)
        {
            if (bot.producer_rt_tags != null)
            {
                // producer_rt_tags holds hashes and producer_recipeType_tags holds the matching
                // strings at the same index. The message reads the string at index i, so the two
                // arrays must line up.
                for (int i = 0; i < bot.producer_rt_tags.Length; i++)
                {
                    ulong hash = bot.producer_rt_tags[i];
                    if (!dict_craftingRecipesByTag.ContainsKey(hash))
                    {
                        buffer += "Bot '" + bot.identifier + "' references unknown producer recipe type tag '" + bot.producer_recipeType_tags[i] + "'\n";
                        hasError = true;
                    }
                }
            }
        }

        if (hasError)
        {
            HashSet<string> tags = new HashSet<string>();

            foreach (CraftingRecipe cr in RENMETIX.AssetManager.getAllAssetsOfType<CraftingRecipe>().Values)
            {
                foreach (string tag in cr.tags)
                {
                    tags.Add(tag);
                }
            }

            // HashSet removes repeated tags, and the sort gives a stable, readable order for the
            // warning.
            List<string> sortedList = tags.ToList();
            sortedList.Sort();

            buffer += "\nAll Recipe Tags:\n";
            foreach (string tag in sortedList)
            {
                buffer += tag + "\n";
            }

            Debug.LogWarning(buffer);
        }
    }
    /// <summary>
    /// Adds a recipe by id and appends it to the list for each of its tags. A tag's list is created
    /// the first time that tag is seen. The tag key is GameRoot.generateStringHash64 of the tag
    /// string, the same hash that callers of getCraftingRecipesByTag and getCraftingTag must use. A
    /// repeated recipe id throws.
    /// </summary>
    public static void registerCraftingRecipe(CraftingRecipe cr)
    {
        dict_craftingRecipes.Add(cr.id, cr);
        if (cr.tags.Length > 0)
        {
            foreach (var item in cr.tags)
            {
                ulong tag = GameRoot.generateStringHash64(item);
                if (!dict_craftingRecipesByTag.ContainsKey(tag))
                    dict_craftingRecipesByTag.Add(tag, new List<CraftingRecipe>());

                dict_craftingRecipesByTag[tag].Add(cr);
            }
        }
    }
    /// <summary>
    /// Throws on a repeated category id, which aborts the loader if it is called during loading.
    /// </summary>
    public static void registerCraftingCategory(CraftingRecipeCategory cc)
    {
        dict_craftingRecipeCategories.Add(cc.id, cc);
    }
    public static void registerCraftingRecipeRowGroup(CraftingRecipeRowGroup rg)
    {
        dict_craftingRecipeRowGroups.Add(rg.id, rg);
    }
    public static Dictionary<ulong, SplineDataContainer> getAllSplineDataContainers() { return dict_splineDataContainers; }
    /// <summary>
    /// The TryGetValue getters in this class return null for an unknown id instead of throwing.
    /// </summary>
    public static AssemblyLineObjectTemplate getAssemblyLineObjectTemplate(ulong id)
    {
        AssemblyLineObjectTemplate tmpTemp;
        if (dict_assemblyLineObjectTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    /// <summary>
    /// The string overloads hash the identifier with the matching template type's
    /// generateStringHash and delegate to the id overload.
    /// </summary>
    public static AssemblyLineObjectTemplate getAssemblyLineObjectTemplate(string identifier)
    {
        return getAssemblyLineObjectTemplate(AssemblyLineObjectTemplate.generateStringHash(identifier));
    }
    public static Dictionary<ulong, AssemblyLineObjectTemplate> getAllAssemblyLineObjectTemplates() { return dict_assemblyLineObjectTemplates; }
    public static AssemblyLineProducerActionTemplate getAssemblyLineProducerActionTemplate(ulong id)
    {
        AssemblyLineProducerActionTemplate tmpTemp;
        if (dict_assemblyLineProducerActionTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static AssemblyLineProducerActionTemplate getAssemblyLineProducerActionTemplate(string identifier)
    {
        return getAssemblyLineProducerActionTemplate(AssemblyLineProducerActionTemplate.generateStringHash(identifier));
    }
    public static Dictionary<ulong, AssemblyLineProducerActionTemplate> getAllAssemblyLineProducerActionTemplates() { return dict_assemblyLineProducerActionTemplates; }
    /// <summary>
    /// Reads from AssetManager rather than a local dictionary, so every item asset can be found,
    /// whatever its flags.
    /// </summary>
    public static ItemTemplate getItemTemplate(ulong id) 
    {
        ItemTemplate tmpTemp;
        if (AssetManager.tryGetAsset<ItemTemplate>(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static ItemTemplate getItemTemplate(string identifier) { return getItemTemplate(ItemTemplate.generateStringHash(identifier)); }
    /// <summary>
    /// Returns the AssetManager's own dictionary of item assets, not a subset built here.
    /// </summary>
    public static Dictionary<ulong, ItemTemplate> getAllItemTemplates() { return AssetManager.getAllAssetsOfType<ItemTemplate>(); }
    public static Dictionary<ulong, BuildableObjectTemplate> getAllBuildableObjectTemplates() { return AssetManager.getAllAssetsOfType<BuildableObjectTemplate>(); }
    public static Dictionary<ulong, ItemTemplate> getAllConstructionMaterialItemTemplates() { return dict_itemTemplates_constructionMaterial; }
    public static Dictionary<ulong, ItemTemplate> getAllConstructionRubbleItemTemplates() { return dict_itemTemplates_constructionRubble; }
    public static Dictionary<ulong, ItemTemplate> getAllSalesItemTemplates() { return dict_itemTemplates_salesItems; }
    public static Dictionary<ulong, ItemTemplate> getAllSalesCurrencyTemplates() { return dict_itemTemplates_salesCurrencies; }
    public static TerrainBlockType getTerrainBlockTemplate(ulong id) 
    {
        TerrainBlockType tmpTemp;
        if (AssetManager.tryGetAsset<TerrainBlockType>(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static TerrainBlockType getTerrainBlockTemplate(string identifier) { return getTerrainBlockTemplate(TerrainBlockType.generateStringHash(identifier)); }
    /// <summary>
    /// Translates a one-byte terrain index into a terrain id through
    /// GameRoot.TerrainIdxLookupTable, then looks that id up as usual.
    /// </summary>
    public static TerrainBlockType getTerrainBlockTemplateByByteIdx(byte idx) { return getTerrainBlockTemplate(GameRoot.TerrainIdxLookupTable.table[idx]); }
    public static Dictionary<ulong, TerrainBlockType> getAllTerrainTemplates() { return AssetManager.getAllAssetsOfType<TerrainBlockType>(); }
    public static BuildableObjectTemplate getBuildableObjectTemplate(string identifier) { return getBuildableObjectTemplate(BuildableObjectTemplate.generateStringHash(identifier)); }
    public static BuildableObjectTemplate getBuildableObjectTemplate(ulong identifierHash)
    {
        BuildableObjectTemplate tmpTemp;
        if (AssetManager.tryGetAsset<BuildableObjectTemplate>(identifierHash, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    /// <summary>
    /// Only finds BuildingPart templates. Other buildable objects return null here even though
    /// getBuildableObjectTemplate finds them.
    /// </summary>
    public static BuildableObjectTemplate getBuildingPartTemplate(ulong id) 
    {
        BuildableObjectTemplate tmpTemp;
        if (dict_buildingPartTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static Dictionary<ulong, BuildableObjectTemplate> getAllBuildingParts() { return dict_buildingPartTemplates; }
    public static ElementTemplate getElementTemplate(ulong id) 
    {
        ElementTemplate tmpTemp;
        if (dict_elementTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static ElementTemplate getElementTemplate(string identifier) { return getElementTemplate(ElementTemplate.generateStringHash(identifier)); }
    public static Dictionary<ulong, ElementTemplate> getAllElementTemplates() { return dict_elementTemplates; }
    public static LiquidTemplate getLiquidTemplate(ulong id) 
    {
        LiquidTemplate tmpTemp;
        if (dict_liquidTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static LiquidTemplate getLiquidTemplate(string identifier) { return getLiquidTemplate(LiquidTemplate.generateStringHash(identifier)); }
    public static ReservoirTemplate getReservoirTemplate(ulong id) 
    {
        ReservoirTemplate tmpTemp;
        if (dict_reservoirTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static Dictionary<ulong, ReservoirTemplate> getAllReservoirTemplates() { return dict_reservoirTemplates; }
    public static CraftingRecipe getCraftingRecipeById(ulong id)
    {
        CraftingRecipe tmpTemp;
        if (dict_craftingRecipes.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    /// <summary>
    /// Indexes the dictionary directly, so an unregistered tag hash throws KeyNotFoundException
    /// instead of returning null or an empty list.
    /// </summary>
    public static List<CraftingRecipe> getCraftingRecipesByTag(ulong tagHash) { return dict_craftingRecipesByTag[tagHash]; }
    public static Dictionary<ulong, CraftingRecipe> getAllCraftingRecipes() { return dict_craftingRecipes; }
    public static Dictionary<ulong, BlastFurnaceModeTemplate> getAllBlastFurnaceModeTemplates()
    {
        return dict_blastFurnaceModeTemplates;
    }
    /// <summary>
    /// This getter and the train getters below index the dictionary directly and throw
    /// KeyNotFoundException on an unknown id or identifier.
    /// </summary>
    public static BlastFurnaceModeTemplate getBlastFurnaceModeTemplate(ulong id)
    {
        return dict_blastFurnaceModeTemplates[id];
    }
    public static TrainVehicleTemplate getTrainVehicleTemplate(string identifier)
    {
        return dict_trainVehicleTemplates[TrainVehicleTemplate.generateStringHash(identifier)];
    }
    public static Dictionary<ulong, TrainVehicleTemplate> getAllTrainVehicleTemplates()
    {
        return dict_trainVehicleTemplates;
    }
    public static TrainVehicleTemplate getTrainVehicleTemplate(ulong id)
    {
        return dict_trainVehicleTemplates[id];
    }
    public static TrainTrackSetTemplate getTrainTrackSetTemplate(string identifier)
    {
        return dict_trainTrackSetTemplates[TrainTrackSetTemplate.generateStringHash(identifier)];
    }
    public static Dictionary<ulong, TrainTrackTemplate> getAllTrainTrackTemplates()
    {
        return dict_trainTrackTemplates;
    }
    public static TrainTrackTemplate getTrainTrackTemplate(ulong id)
    {
        return dict_trainTrackTemplates[id];
    }
    public static TrainTrackTemplate getTrainTrackTemplate(string identifier)
    {
        return dict_trainTrackTemplates[TrainTrackTemplate.generateStringHash(identifier)];
    }
    public static CraftingRecipeCategory getCraftingRecipeCategoryById(ulong id)
    {
        CraftingRecipeCategory tmpTemp;
        if (dict_craftingRecipeCategories.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static Dictionary<ulong, CraftingRecipeCategory> getCraftingRecipeCategoryDictionary() { return dict_craftingRecipeCategories; }
    public static CraftingRecipeRowGroup getCraftingRecipeRowGroupById(ulong id)
    {
        CraftingRecipeRowGroup tmpTemp;
        if (dict_craftingRecipeRowGroups.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    /// <summary>
    /// Collects the recipes that have the given item in any output slot, comparing by reference.
    /// With forCharacterCrafting true, only recipes whose tagHashes contain the hash of "character"
    /// are kept. With false, every producing recipe is kept.
    /// </summary>
    public static List<CraftingRecipe> getCharacterCraftingRecipeForItemTemplate(ItemTemplate itemTemplate, bool forCharacterCrafting = true)
    {
        List<CraftingRecipe> tmpList = new List<CraftingRecipe>();
        foreach (CraftingRecipe cr in dict_craftingRecipes.Values)
        {
            CraftingRecipe.CraftingRecipeIO[] crios = cr.output;
            for (int i = 0; i < crios.Length; i++)
            {
                if (crios[i].itemTemplate == itemTemplate)
                {
                    if (!forCharacterCrafting || cr.tagHashes._Contains(GameRoot.generateStringHash64("character"))) // character recipe
                        tmpList.Add(cr);
                }
            }
        }

        // Sorts by recipePriority from high to low, because the arguments are swapped. A priority
        // 5 recipe comes before a priority 2 recipe.
        tmpList.Sort((u1, u2) => u2.recipePriority.CompareTo(u1.recipePriority));

        return tmpList;
    }
    public static ResearchTemplate getResearchTemplateById(ulong id)
    {
        ResearchTemplate tmpTemp;
        if (dict_researchTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static ResearchTemplate getResearchTemplateById(string identifier)
    {
        return getResearchTemplateById(ResearchTemplate.generateStringHash(identifier));
    }
    public static Dictionary<ulong, ResearchTemplate> getResearchTemplateDictionary() { return dict_researchTemplates; }
    /// <summary>
    /// Indexes directly, so an unknown biome identifier throws.
    /// </summary>
    public static BiomeTemplate getBiomeTemplateById(string identifier) { return dict_biomeTemplates[BiomeTemplate.generateStringHash(identifier)]; }
    public static Dictionary<ulong, BiomeTemplate> getAllBiomeTemplates() { return dict_biomeTemplates; }
    public static Dictionary<ulong, BiomeLayerTemplate> getBiomeLayerTemplateDictionary() { return dict_biomeLayerTemplates; }
    public static Dictionary<ulong, SpecialWorldObjectTemplate> getAllSpecialWorldObjectTemplates()
    {
        return dict_specialWorldObjectTemplates;
    }
    public static OreVeinTemplate getOreVeinTemplateById(ulong id)
    {
        OreVeinTemplate tmpTemp;
        if (dict_oreVeinTemplates.TryGetValue(id, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static Dictionary<ulong, OreVeinTemplate> getOreVeinTemplateDictionary() { return dict_oreVeinTemplates; }
    /// <summary>
    /// Gives the tag's name, or a localised "(Unknown)" text when the hash is not registered, so
    /// callers always get a string.
    /// </summary>
    public static string getCraftingTagNameByTagHash(ulong tagHash)
    {
        CraftingTag tmpTemp;
        if (dict_craftingTags.TryGetValue(tagHash, out tmpTemp))
            return tmpTemp.name;
        else
            return PoMgr._po("ITEM_TEMPLATE_UNKNOWN", "(Unknown)");
    }
    public static CraftingTag getCraftingTag(ulong tagHash)
    {
        CraftingTag tmpTemp;
        if (dict_craftingTags.TryGetValue(tagHash, out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static CraftingTag getCraftingTag(string tagIdentifier) { return getCraftingTag(GameRoot.generateStringHash64(tagIdentifier)); }
    public static Dictionary<ulong, CraftingTag> getAllCraftingTags() { return dict_craftingTags; }
    public static BuildableObjectConversionGroup getConversionGroupById(string identifier)
    {
        BuildableObjectConversionGroup tmpTemp;
        if (dict_conversionGroups.TryGetValue(BuildableObjectConversionGroup.generateStringHash(identifier), out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static Dictionary<ulong, MapColorPriority> getAllMapColorPriorities() { return dict_mapColorPriorities; }
    /// <summary>
    /// The terrain type's identifier is hashed with the scratch group hash function. A scratch
    /// group is only found when its id equals that hash.
    /// </summary>
    public static TerrainBlockScratchGroup getTerrainBlockScratchGroupByTerrainBlockType(TerrainBlockType tbt)
    {
        TerrainBlockScratchGroup tmpTemp;
        if (dict_terrainBlockScratchGroups.TryGetValue(TerrainBlockScratchGroup.generateStringHash(tbt.identifier), out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    public static VoiceLineTemplate getVoiceLineTemplate(string identifier)
    {
        VoiceLineTemplate tmpTemp;
        if (dict_voiceLineTemplates.TryGetValue(VoiceLineTemplate.generateStringHash(identifier), out tmpTemp))
            return tmpTemp;
        else
            return null;
    }
    /// <summary>
    /// Looks in the regular quests first and only then in the milestone quests. If both hold the
    /// id, the regular quest wins.
    /// </summary>
    public static QuestTemplate getQuestTemplate(string identifier)
    {
        ulong hash = QuestTemplate.generateStringHash(identifier);
        QuestTemplate qt;
        if (dict_questTemplates.TryGetValue(hash, out qt))
            return qt;
        else if (dict_milstoneQuestTemplates.TryGetValue(hash, out qt))
            return qt;
        return null;
    }
    public static QuestTemplate getQuestTemplate(ulong id)
    {
        QuestTemplate qt;
        if (dict_questTemplates.TryGetValue(id, out qt))
            return qt;
        else if (dict_milstoneQuestTemplates.TryGetValue(id, out qt))
            return qt;
        return null;
    }
    public static Dictionary<ulong, QuestTemplate> getAllQuestTemplates()
    {
        return dict_questTemplates;
    }
    public static Dictionary<ulong, QuestTemplate> getAllMilestoneQuestTemplates()
    {
        return dict_milstoneQuestTemplates;
    }
    public static Dictionary<ulong, InfoDatabaseTemplate> getAllInfoDbTemplates()
    {
        return dict_infoDbTemplates;
    }
    public static InfoDatabaseTemplate getInfoDbTemplate(string identifier)
    {
        InfoDatabaseTemplate tmpTemp;
        if (!dict_infoDbTemplates.TryGetValue(InfoDatabaseTemplate.generateStringHash(identifier), out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static InfoDatabaseTemplate getInfoDbTemplate(ulong id)
    {
        InfoDatabaseTemplate tmpTemp;
        if(!dict_infoDbTemplates.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static Dictionary<ulong, InfoDatabaseCategoryTemplate> getAllInfoDbCategoryTemplates()
    {
        return dict_infoDbCategories;
    }
    /// <summary>
    /// Counter for minecart material ids. Slot 0 is set in InitOnApplicationStart, so the first
    /// generated id is 1.
    /// </summary>
    static uint idGen_minecartMaterials = 0;
    /// <summary>
    /// Indexed by minecart material id. With 256 slots, ids 1 to 255 fit, and the 256th call to
    /// generateNewMinecartMaterialId would index past the end.
    /// </summary>
    public static Material[] minecartMaterialArray = new Material[256];
    /// <summary>
    /// Increments before storing, so the ids handed out are 1, 2, 3 and so on, and slot 0 is never
    /// overwritten here.
    /// </summary>
    public static uint generateNewMinecartMaterialId(Material m)
    {
        idGen_minecartMaterials++;
        minecartMaterialArray[idGen_minecartMaterials] = m;
        return idGen_minecartMaterials;
    }
    /// <summary>
    /// Returns the number of filled slots, counting slot 0. After two generated ids (1 and 2), this
    /// returns 3.
    /// </summary>
    public static uint getMinecartMaterialCount()
    {
        return idGen_minecartMaterials + 1;
    }
    /// <summary>
    /// Set during loading to the data signal with identifier "_base_each". It stays null if no such
    /// signal exists.
    /// </summary>
    public static DataSignalTemplate dataSignal_each = null;
    public static Dictionary<ulong, NoiseTemplate> getAllNoiseTemplates()
    {
        return dict_noiseTemplates;
    }
    public static Dictionary<ulong, CritterTemplate> getAllCritterTemplates()
    {
        return dict_critterTemplates;
    }
    public static CritterTemplate getCritterTemplate(string identifier)
    {
        return getCritterTemplate(CritterTemplate.generateStringHash(identifier));
    }
    public static CritterTemplate getCritterTemplate(ulong id)
    {
        CritterTemplate tmpTemp;
        if (!dict_critterTemplates.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static Dictionary<ulong, DataSignalTemplate> getAllDataSignalTemplates()
    {
        return dict_dataSignalTemplates;
    }
    public static DataSignalTemplate getDataSignalTemplate(ulong id)
    {
        DataSignalTemplate tmpTemp;
        if (!dict_dataSignalTemplates.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    /// <summary>
    /// Entries are only ever appended, so the index returned by registerManagedGO stays valid for
    /// that prefab.
    /// </summary>
    public static List<ManagedGameObjectData> list_managedGameObjectPrefabs = new List<ManagedGameObjectData>();
    /// <summary>
    /// Pairs a prefab with its pool. pool stays null until createObjectPoolsOnSceneStartup runs.
    /// </summary>
    public class ManagedGameObjectData
    {
        public GameObject go;
        public GameObjectPool pool;
        public ManagedGameObjectData(GameObject go)
        {
            this.go = go;
        }
    }
    /// <summary>
    /// Returns the index of the newly appended entry, which is the handle for
    /// getRegisteredManagedGO and returnRegisteredManagedGO.
    /// </summary>
    public static int registerManagedGO(GameObject prefab)
    {
        ManagedGameObjectData mgod = new ManagedGameObjectData(prefab);
        list_managedGameObjectPrefabs.Add(mgod);
        return list_managedGameObjectPrefabs.Count - 1;
    }
    /// <summary>
    /// Takes an instance from the prefab's pool and sets its parent to null, which puts it at the
    /// root of the scene hierarchy. The pool must already exist, because pool is null until
    /// createObjectPoolsOnSceneStartup runs.
    /// </summary>
    public static GameObject getRegisteredManagedGO(int idx)
    {
        GameObject go = list_managedGameObjectPrefabs[idx].pool.getObject();
        go.transform.parent = null;
        return go;
    }
    /// <summary>
    /// The index must be the one the object was taken with, so that it goes back to the same pool.
    /// </summary>
    public static void returnRegisteredManagedGO(int idx, GameObject go)
    {
        list_managedGameObjectPrefabs[idx].pool.returnObject(go);
    }
    /// <summary>
    /// Set by InitOnApplicationStart to the construction site prefab's managed index.
    /// </summary>
    public static uint MANAGED_GO_IDX_MODULAR_CONSTRUCTION_STRUTS = 0;
    public static VisualVariationsManager visualVariationsManager = new VisualVariationsManager();
    /// <summary>
    /// Builds a new pool, with arguments 50 and true, for every registered prefab. Prefabs
    /// registered after this call have no pool until it runs again, and each call replaces the
    /// existing pools.
    /// </summary>
    public static void createObjectPoolsOnSceneStartup()
    {
        foreach (ManagedGameObjectData mgod in list_managedGameObjectPrefabs)
        {
            mgod.pool = GameObjectPool.CreateNewObjectPool(mgod.go, 50, true);
        }
    }
    public static Dictionary<ulong, SkinGroupTemplate> getAllSkinGroupTemplates()
    {
        return dict_skinGroups;
    }
    public static SkinTemplate getSkinTemplate(ulong id)
    {
        SkinTemplate tmpTemp;
        if (!dict_skins.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static SkinTemplate getSkinTemplate(string identifier)
    {
        return getSkinTemplate(SkinTemplate.generateStringHash(identifier));
    }
    public static SkinGroupTemplate getSkinGroupTemplate(ulong id)
    {
        SkinGroupTemplate tmpTemp;
        if (!dict_skinGroups.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static SkinGroupTemplate getSkinGroupTemplate(string identifier)
    {
        return getSkinGroupTemplate(SkinGroupTemplate.generateStringHash(identifier));
    }
    /// <summary>
    /// Scans every skin and keeps those whose relatedSkinGroupTemplate has the same id as the given
    /// group. The list is built anew on each call.
    /// </summary>
    public static List<SkinTemplate> getAllSkinTemplatesOfSkinGroup(SkinGroupTemplate sgt)
    {
        List<SkinTemplate> returnList = new List<SkinTemplate>();
        foreach (var kv in dict_skins)
        {
            if (kv.Value.relatedSkinGroupTemplate.id == sgt.id)
                returnList.Add(kv.Value);
        }
        return returnList;
    }
    public static SkyPlatformCategoryTemplate getSkyPlatformCategoryTemplate(ulong id)
    {
        SkyPlatformCategoryTemplate tmpTemp;
        if (!dict_skyPlatformCategories.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static SkyPlatformCategoryTemplate getSkyPlatformCategoryTemplate(string identifier)
    {
        return getSkyPlatformCategoryTemplate(SkyPlatformCategoryTemplate.generateStringHash(identifier));
    }
    public static Dictionary<ulong, SkyPlatformCategoryTemplate> getAllSkyPlatformCategories()
    {
        return dict_skyPlatformCategories;
    }
    public static Dictionary<ulong, SkyPlatformUpgradeTemplate> getAllSkyPlatformUpgradeTemplates()
    {
        return dict_skyPlatformUpgrades;
    }
    public static SkyPlatformUpgradeTemplate getSkyPlatformUpgradeTemplate(ulong id)
    {
        SkyPlatformUpgradeTemplate tmpTemp;
        if (!dict_skyPlatformUpgrades.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static SkyPlatformUpgradeTemplate getSkyPlatformUpgradeTemplate(string identifier)
    {
        return getSkyPlatformUpgradeTemplate(SkyPlatformUpgradeTemplate.generateStringHash(identifier));
    }
    public static Dictionary<ulong, SessionSettingsCategoryTemplate> getAllSessionSettingsCategoryTemplates()
    {
        return dict_sessionSettingsCategroies;
    }
    public static SessionSettingsCategoryTemplate getSessionSettingsCategoryTemplate(ulong id)
    {
        SessionSettingsCategoryTemplate tmpTemp;
        if (!dict_sessionSettingsCategroies.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static SessionSettingsCategoryTemplate getSessionSettingsCategoryTemplate(string identifier)
    {
        return getSessionSettingsCategoryTemplate(SessionSettingsCategoryTemplate.generateStringHash(identifier));
    }
    public static SessionSettingsTemplate getSessionSettingsTemplate(ulong id)
    {
        SessionSettingsTemplate tmpTemp;
        if (!dict_sessionSettings.TryGetValue(id, out tmpTemp))
            return null;
        return tmpTemp;
    }
    public static Dictionary<ulong, SessionSettingsTemplate> getAllSessionSettingsTemplates()
    {
        return dict_sessionSettings;
    }
    public static Dictionary<ulong, CreativeModeCategoryTemplate> getAllCreativeModeCategoryTemplates() { return dict_creativeModeCategories; }
    /// <summary>
    /// Id of the power line item, hashed once when the class is first initialised.
    /// </summary>
    public static ulong IT_POWERLINE = ItemTemplate.generateStringHash("_base_power_line_i");

    #region assembly line mesh(+material) combination lookup

    /// <summary>
    /// Highest slot filled in the mesh and material table, where -1 means none is filled yet.
    /// </summary>
    static int runningIdxTable_assemblyLineMeshMaterialCombination_all_highestUsedIdx = -1;
    public static AssemblyLineObjectMeshMaterialCombination[] RunningIdxTable_assemblyLineMeshMaterialCombination_all
    {
        get
        {
            return runningIdxTable_assemblyLineMeshMaterialCombination_all;
        }
    }
    public static int RunningIdxTable_assemblyLineMeshMaterialCombination_all_highestUsedIdx
    {
        get
        {
            return runningIdxTable_assemblyLineMeshMaterialCombination_all_highestUsedIdx;
        }
    }
    public class AssemblyLineObjectMeshMaterialCombination
    {
        public Mesh mesh;
        public Material material;
    }
    /// <summary>
    /// Fixed capacity of 32 * 16 = 512 pairs. registerAssemblyLineMeshMaterialCombination scans the
    /// same bound.
    /// </summary>
    static AssemblyLineObjectMeshMaterialCombination[] runningIdxTable_assemblyLineMeshMaterialCombination_all = new AssemblyLineObjectMeshMaterialCombination[32 * 16];  // yes this is a hardcoded maximum

    /// <summary>
    /// Gives an index for a mesh and material pair, and reuses an existing index when the same pair
    /// was registered before. Slots fill from 0 upward, and entries are created lazily, so a slot
    /// whose mesh is null marks the end of the used part. For example, registering (M1, A) gives 0,
    /// then (M2, A) gives 1, and then (M1, A) again gives 0. When all 512 slots hold other pairs,
    /// it logs an error and returns -1.
    /// </summary>
    public static int registerAssemblyLineMeshMaterialCombination(Mesh mesh, Material material)
    {
        for (int i = 0; i < 32 * 16; i++)
        {
            if (ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i] == null)
            {
                ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i] = new AssemblyLineObjectMeshMaterialCombination();
            }

            // The first empty slot is claimed. Since slots are filled in order, i is also the new
            // highest used index.
            if (ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i].mesh == null)
            {
                ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i].mesh = mesh;
                ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i].material = material;
                ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all_highestUsedIdx = i;
                return i;
            }
            else if (ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i].mesh == mesh && ItemTemplateManager.runningIdxTable_assemblyLineMeshMaterialCombination_all[i].material == material)
            {
                return i;
            }
        }
        Debug.LogError("ItemTemplateManager.registerAssemblyLineMeshMaterialCombination: failed to insert combination!");
        return -1;
    }
    #endregion
}
