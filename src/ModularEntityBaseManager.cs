/*
 * Runtime support for the base of a modular building. In gameplay-main mode, init registers the
 * base with BuildingManager and keeps the returned container of spawned objects. cleanUp
 * unregisters the base, drops the container and destroys any construction struts.
 * generateModuleOverviewString builds a rich-text summary of module counts against the template's
 * limits. ModularEntityUnderConstructionHelper places or removes strut prefabs on the shell of an
 * object's bounding box.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public interface IHasModularEntityBaseManager {
  public ModularEntityBaseManager ModularEntityBaseManager { get; }

  /// <summary>
  /// Default interface member, so implementers supply only the manager and get its strut helper
  /// from it.
  /// </summary>
  public ModularEntityUnderConstructionHelper ModularEntityUnderConstructionHelper => ModularEntityBaseManager.underConstructionHelper;
}

[System.Serializable]
public class ModularEntityBaseManager {
  [System.NonSerialized] // Hiding here since we populate it at runtime
  public BuildingManager.ModularBuildingSpawnedGOs container_spawnedGOs;
  [System.NonSerialized] // Hiding here since we populate it at runtime
  public ModularEntityUnderConstructionHelper underConstructionHelper = new ModularEntityUnderConstructionHelper();

  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(modularEntityBase_populateModuleCountArray))]
  public static extern IOBool modularEntityBase_populateModuleCountArray(ulong entityId, int[] moduleCountArray, int moduleCountArraySize, ulong lastHash, ref ulong currentHash_out);

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
    if (renderMode == 10) //RENDER_MODE_GAMEPLAY_MAIN
    {
      container_spawnedGOs = BuildingManager.registerModularBase(relatedEntityId);
    }
  }

  public void cleanUp(BuildableObjectGO parentGO, int renderMode) {
    if (renderMode == 10) //RENDER_MODE_GAMEPLAY_MAIN
    {
      // Unregisters by the parent's entity id, which has to match the id registered at init.
      BuildingManager.unregisterModularBase(parentGO.relatedEntityId);
      container_spawnedGOs = null;
      underConstructionHelper.cleanUp();
    }
  }

  /// <summary>
  /// Example: take limits A (min 1, max 2) and P (PCM power, min 0, max 1) with counts [0, 2]. The
  /// result is an orange "A: 0 (min: 1, max: 2)" line, then "P: 2 (min: 0, max: 1)", then a red
  /// warning because 2 power modules exceed 1. moduleCountArray needs an entry for every limit.
  /// </summary>
  public static string generateModuleOverviewString(BuildableObjectTemplate relatedBaseEntityBOT, int[] moduleCountArray) {
    string str_descriptionParagraph = "";
    bool isFirstLine = true;
    // Totals the modules whose template has a PCM power component.
    int hasSpecialModuleCount = 0; //Power
    for (int i = 0; i < relatedBaseEntityBOT.modularBuildingLimits.Length; i++) {
      // A newline goes before every line except the first, so the text has no trailing newline.
      if (isFirstLine) {
        isFirstLine = false;
      } else {
        str_descriptionParagraph += "\n";
      }
      // Lines below the minimum are wrapped in orange. Lines above the maximum get no colour.
      if(moduleCountArray[i] < relatedBaseEntityBOT.modularBuildingLimits[i].minAmount) {
        str_descriptionParagraph += "<color=#ff8000>";
      }
      str_descriptionParagraph += PoMgr._po("MODULAR_ENTITY_OVERVIEW", "{0}: {1} (min: {2}, max: {3})"
        , relatedBaseEntityBOT.modularBuildingLimits[i].bot.modularBuildingModule_descriptionName
        , moduleCountArray[i]
        , relatedBaseEntityBOT.modularBuildingLimits[i].minAmount
        , relatedBaseEntityBOT.modularBuildingLimits[i].maxAmount
      );
      if(moduleCountArray[i] < relatedBaseEntityBOT.modularBuildingLimits[i].minAmount) {
        str_descriptionParagraph += "</color>";
      }

      if (relatedBaseEntityBOT.modularBuildingLimits[i].bot.powerComponentType == BuildableObjectTemplate.PowerComponentType.PCM) {
        hasSpecialModuleCount += moduleCountArray[i];
      }
    }
    // The too-many warning wins. The forced-requirement line appears only when at most one power
    // module is present.
    if (hasSpecialModuleCount > 1) {
      str_descriptionParagraph += "\n<color=red>" + PoMgr._po("MODULAR_ENTITY_OVERVIEW_TOO_MANY_PWR_SOURCE", "Only one power source module can be used at once.") + "</color>";
    } else if(relatedBaseEntityBOT.modularBuilding_forceRequirePCM) {
      // The requirement line is red when no power module is present and green when exactly one is.
      if(hasSpecialModuleCount < 1) {
        str_descriptionParagraph += "<color=red>";
      } else {
        str_descriptionParagraph += "<color=green>";
      }
      str_descriptionParagraph += "\n" + PoMgr._po("MODULAR_ENTITY_OVERVIEW_REQ_PWR_SOURCE", "Requires at least one power source module.");
      str_descriptionParagraph += "</color>";
    }
    return str_descriptionParagraph;
  }
}

public class ModularEntityUnderConstructionHelper {
  private List<GameObject> list_struts = new List<GameObject>();

  /// <summary>
  /// Calling with true while struts already exist does nothing, so repeated calls do not stack
  /// copies. Calling with false destroys the struts and forgets them.
  /// </summary>
  public void setConstructionState(BuildableObjectGO parentGO, bool isUnderConstruction, bool skipAnimations) {
    if (isUnderConstruction) {
      if (list_struts.Count > 0) {
        return;
      }

      List<Vector3Int> list = new List<Vector3Int>();
      // Bounds are half-open: x runs from x0 to x1 - 1, and the same holds for y and z.
      for (int x = parentGO.aabb.x0; x < parentGO.aabb.x1; x++) {
        for (int y = parentGO.aabb.y0; y < parentGO.aabb.y1; y++) {
          for (int z = parentGO.aabb.z0; z < parentGO.aabb.z1; z++) {
            // Keeps only cells on the outer faces. Example: a 3x3x3 box yields 26 cells, all but
            // the centre. A box one cell tall keeps every cell, since each cell touches y0.
            if (x == parentGO.aabb.x0 || x == parentGO.aabb.x1 - 1 || y == parentGO.aabb.y0 || y == parentGO.aabb.y1 - 1 || z == parentGO.aabb.z0 || z == parentGO.aabb.z1 - 1) {
              list.Add(new Vector3Int(x, y, z));
            }
          }
        }
      }

      foreach (Vector3Int coordinates in list) {
        // Each strut sits at the cell corner plus half a cell in x and z, centring it on the
        // cell's floor. Struts are spawned without a parent, so this helper must destroy them
        // itself.
        GameObject go = GameObject.Instantiate(ResourceDB.resourceLinker.prefab_1x1x1_struts, (Vector3)coordinates + new Vector3(0.5f, 0, 0.5f), Quaternion.identity);
        list_struts.Add(go);
      }
    } else {
      foreach (GameObject go in list_struts) {
        GameObject.Destroy(go);
      }
      list_struts.Clear();
    }
  }

  /// <summary>
  /// Same teardown as the false branch; the managers' cleanUp calls it.
  /// </summary>
  public void cleanUp() {
    foreach (GameObject go in list_struts) {
      GameObject.Destroy(go);
    }
    list_struts.Clear();
  }
}
