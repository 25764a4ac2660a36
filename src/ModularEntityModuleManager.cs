/*
 * Runtime support for one module of a modular building. It records which base entity and template
 * the module belongs to. In gameplay-main mode it registers and unregisters the module with
 * BuildingManager under that base id. init registers under whatever base id setBaseEntityData
 * stored, or under 0 if it has not been called.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public interface IHasModularEntityModuleManager {
  public ModularEntityModuleManager ModularEntityModuleManager { get; }

  public ModularEntityUnderConstructionHelper ModularEntityUnderConstructionHelper => ModularEntityModuleManager.underConstructionHelper;
}

[System.Serializable]
public class ModularEntityModuleManager {
  [System.NonSerialized] // Hiding here since we populate it at runtime
  public ModularEntityUnderConstructionHelper underConstructionHelper = new ModularEntityUnderConstructionHelper();

  /// <summary>
  /// Zero means not yet linked; setBaseEntityData treats any non-zero value as already set.
  /// </summary>
  private ulong relatedBaseEntityId;
  private BuildableObjectTemplate relatedBaseEntityBOT;

  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(modularEntityModule_getBaseBotId))]
  public static extern ulong modularEntityModule_getBaseBotId(ulong entityId);

  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(modularEntityModule_getBaseEntityId))]
  public static extern ulong modularEntityModule_getBaseEntityId(ulong entityId);

  public ulong getBaseEntityId() {
    return relatedBaseEntityId;
  }

  public BuildableObjectTemplate getBaseEntityBOT() {
    return relatedBaseEntityBOT;
  }

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
    if (renderMode == 10) {
      // The cast throws if parentGO does not implement IHasModularEntityModuleManager.
      BuildingManager.registerModule(parentGO, relatedBaseEntityId, (IHasModularEntityModuleManager)parentGO);
    }
  }

  public void setBaseEntityData(BuildableObjectGO parentGO, ulong baseEntityId, BuildableObjectTemplate baseEntityBOT) {
    // A second call logs an error but still overwrites both values.
    if (relatedBaseEntityId != 0) {
      Debug.LogError("ModularEntityModuleManager.setBaseEntityData: relatedBaseEntityId already set!");
    }

    relatedBaseEntityId = baseEntityId;
    relatedBaseEntityBOT = baseEntityBOT;
  }

  public void cleanUp(BuildableObjectGO parentGO, int renderMode) {
    if (renderMode == 10) { //RENDER_MODE_GAMEPLAY_MAIN
      // Uses the same base id as registration, so the base link must not change between init and
      // cleanUp.
      BuildingManager.unregisterModule(parentGO, relatedBaseEntityId, (IHasModularEntityModuleManager)parentGO);
      underConstructionHelper.cleanUp();
    }
  }
}
