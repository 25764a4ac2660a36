/*
 * Keeps a set of hashed template ids for buildable objects treated as tintable, stores it in the
 * save, and on load asks native code to fix up entity colors for tintable templates not seen
 * before. Loading first seeds the set with hashes of a fixed list of built-in template names and
 * then adds the ids from the save. Only after that does it scan every buildable template whose
 * prefab component implements IHasColorManager. Any such template whose id is still missing is
 * added, and unless this is the first game start its default color is sent to the native fixup.
 * Saving writes the set back, so a template recorded in a save is not fixed up again when that
 * save is loaded.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using MessagePack;
using UnityEngine;

public class TintableObjectPatchingSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Native entry point that takes a template id and a color as three 0 to 255 bytes. It is
    /// called on load for newly added templates and from the editor button.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void buildingManager_fixupEntityColors(ulong templateId, byte red, byte green, byte blue);

    /// <summary>
    /// Hashed template ids that are already handled. HashSet.Add returns false for an id already
    /// present, and that keeps an id from being fixed up twice.
    /// </summary>
    public HashSet<ulong> tintableTemplateIds = new HashSet<ulong>();

    /// <summary>
    /// Built-in template names. They are hashed at load and seeded into the set first, so templates
    /// matching these hashes are never passed to the color fixup.
    /// </summary>
    private static string[] PRE_EXISTING_TINTABLE_IDS = new string[]
        {
            "_base_decor_ac_i",
            "_base_decor_chimney_i",
            "_base_decor_chimney_ii",
            "_base_decor_pillar_i",
            "_base_decor_pillar_ii",
            "_base_decor_pillar_iii",
            "_base_decor_wall_i",
            "_base_decor_wall_ii",
            "_base_decor_window_straight_i",
            "_base_decor_window_straight_ii",
            "_base_decor_window_straight_iii",
            "_base_decor_window_slope_i",
            "_base_decor_window_slope_ii",
            "_base_decor_window_slope_iii",
            "_base_decor_window_center",
            "_base_decor_window_corner_inside",
            "_base_decor_window_corner_outside",
            "_base_decor_window_edge",
            "_base_decor_window_round_edge",
            "_base_decor_window_round_edge_center",
            "_base_decor_window_sharp_edge",
            "_base_decor_window_sharp_edge_center",
            "_base_decor_base_slope",
            "_base_decor_base_slope_ii",
            "_base_decor_base_inside_corner",
            "_base_decor_base_inside_corner_iii",
            "_base_decor_base_inside_corner_ii",
            "_base_decor_base_outside_corner",
            "_base_decor_base_outside_corner_iii",
            "_base_decor_base_outside_corner_ii",
            "_base_decor_support_cap",
            "_base_decor_support_corner",
            "_base_decor_support_slope_over",
            "_base_decor_support_slope_under",
            "_base_decor_support_straight",
            "_base_decor_base_cube",
            "_base_decor_base_round_corner",
            "_base_decor_base_round_edge",
            "_base_decor_base_round_inside_corner",
            "_base_office_decor_plain_wallblock_i",
            "_base_office_decor_plain_wallblock_ii",
            "_base_office_decor_plain_wallblock_round_corner",
            "_base_office_decor_plain_wallblock_round_edge",
            "_base_office_decor_plain_wallblock_round_insidecorner",
            "_base_office_decor_wallblock_i",
            "_base_office_decor_wallblock_ii",
            "_base_office_decor_wallblock_round_corner",
            "_base_office_decor_wallblock_round_edge",
            "_base_office_decor_wallblock_round_insidecorner",
            "_base_office_decor_chair_ii",
            "_base_office_decor_couch_ii",
            "_base_office_decor_desk_ii",
            "_base_office_decor_filecabinet_ii",
            "_base_office_decor_plant_ii",
            "_base_office_decor_statue",
            "_base_office_decor_table_ii",
            "_base_office_decor_wallplaque",
            "_base_office_decor_chair_i",
            "_base_office_decor_couch_i",
            "_base_office_decor_desk_i",
            "_base_office_decor_filecabinet_i",
            "_base_office_decor_plant_i",
            "_base_office_decor_table_i",
            "_base_reactor_test",
            "_base_decor_truss_4way",
            "_base_decor_truss_6way",
            "_base_decor_truss_cap",
            "_base_decor_truss_corner",
            "_base_decor_truss_slope_1x1_i",
            "_base_decor_truss_slope_1x1_ii",
            "_base_decor_truss_slope_1x1_iii",
            "_base_decor_truss_slope_1x1_iv",
            "_base_decor_truss_slope_1x2_i",
            "_base_decor_truss_slope_1x2_ii",
            "_base_decor_truss_slope_1x2_iii",
            "_base_decor_truss_straight",
            "_base_decor_truss_t_joint",
            "_base_decor_window_slope_mod_edge_left",
            "_base_decor_window_slope_mod_edge_lower",
            "_base_decor_window_slope_mod_edge_open_inside",
            "_base_decor_window_slope_mod_edge_open_L",
            "_base_decor_window_slope_mod_edge_open_R",
            "_base_decor_window_slope_mod_edge_right",
            "_base_decor_window_slope_mod_edge_upper",
            "_base_decor_window_slope_mod_inside",
            "_base_decor_window_slope_mod_corner_inside_LL",
            "_base_decor_window_slope_mod_corner_inside_LR",
            "_base_decor_window_slope_mod_corner_inside_UL",
            "_base_decor_window_slope_mod_corner_inside_UR",
            "_base_decor_window_slope_mod_corner_outside_LL",
            "_base_decor_window_slope_mod_corner_outside_LR",
            "_base_decor_window_slope_mod_corner_outside_UL",
            "_base_decor_window_slope_mod_corner_outside_UR",
            "_base_decor_window_wedge_corner_i",
            "_base_decor_window_wedge_corner_ii",
            "_base_decor_window_wedge_corner_iii",
            "_base_decor_window_wedge_slope_i",
            "_base_decor_window_wedge_slope_ii",
            "_base_decor_window_wedge_slope_iiI",
        };

    /// <summary>
    /// The save data refers to this same set instance, not a copy.
    /// </summary>
    [EventHandler]
    void Handle(OnSaveGame evt)
    {
        SaveData saveData = new SaveData();
        saveData.tintableTemplateIds = tintableTemplateIds;
        evt.save.tintableObjectPatchingSystemSaveData = saveData;
    }

    [EventHandler]
    void Handle(OnLoadGame evt)
    {
        // Add the initial patched built-ins.
        foreach (string tintableId in PRE_EXISTING_TINTABLE_IDS)
        {
            // Hashed with the BuildableObjectTemplate type so the result can be compared with
            // template.id in the scan below. A name with no matching template only adds an unused
            // id.
            tintableTemplateIds.Add(AssetManager.generateStringHash<BuildableObjectTemplate>(tintableId));
        }

        // Register the saved template ids.
        if (evt.save.tintableObjectPatchingSystemSaveData != null)
        {
            // Save data is null for saves without this section, and then only the built-ins seed
            // the set before the scan.
            foreach (ulong tintableId in evt.save.tintableObjectPatchingSystemSaveData.tintableTemplateIds)
            {
                tintableTemplateIds.Add(tintableId);
            }
        }

        // The scan must run after both seeding steps, because any color-managed template still
        // missing from the set at this point is treated as new.
        foreach (BuildableObjectTemplate template in AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values)
        {
            // A prefab without this component yields null, and the is-check is false for null, so
            // such templates are skipped.
            BuildableObjectGO buildableObjectGO = template.prefabOnDisk.GetComponent<BuildableObjectGO>();
            if (buildableObjectGO is IHasColorManager)
            {
                // Add records the id, so it is written on the next save, and returns true only the
                // first time, which gates the fixup.
                if (tintableTemplateIds.Add(template.id))
                {
                    // We need to patch the colors.

                    // On game first start we don't want to patch colors from players who don't even use mods.
                    if (!evt.save.isFirstGameStart)
                    {
                        // The id was added above even on first game start, so those templates are
                        // recorded without a fixup and are not fixed up on later loads. Each
                        // channel is scaled to 0 to 255 and rounded: a red of 0.2 becomes 51.
                        buildingManager_fixupEntityColors(template.id,
                            (byte)Mathf.RoundToInt(template.defaultObjectColor.r * 255f),
                            (byte)Mathf.RoundToInt(template.defaultObjectColor.g * 255f),
                            (byte)Mathf.RoundToInt(template.defaultObjectColor.b  * 255f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Serialized with MessagePack under the integer keys shown. The keys fix the stored layout, so
    /// existing saves depend on them staying the same.
    /// </summary>
    [MessagePackObject]
    public class SaveData
    {
        /// <summary>
        /// Written into every save through the field initializer below.
        /// </summary>
        public const int SAVE_DATA_VERSION = 1;
        [Key(0)]
        public int saveDataVersion = SAVE_DATA_VERSION;
        [Key(1)]
        public HashSet<ulong> tintableTemplateIds = new HashSet<ulong>();
    }
    
    public override void DrawEditor(EditorGUI gui)
    {
        // Debug action that runs the native fixup for every color-managed template, whether or not
        // its id is in the set. It leaves the set unchanged.
        if (gui.Button("Test Tint Patching"))
        {
            foreach (BuildableObjectTemplate template in AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values)
            {
                BuildableObjectGO buildableObjectGO = template.prefabOnDisk.GetComponent<BuildableObjectGO>();
                if (buildableObjectGO is IHasColorManager)
                {
                
                    buildingManager_fixupEntityColors(template.id,
                        (byte)Mathf.RoundToInt(template.defaultObjectColor.r * 255f),
                        (byte)Mathf.RoundToInt(template.defaultObjectColor.g * 255f),
                        (byte)Mathf.RoundToInt(template.defaultObjectColor.b  * 255f));
                }
            }
        }
    }
}
