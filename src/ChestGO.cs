/*
 * Sets up a chest's storage panels. In gameplay-main mode every panel gets one shared data object
 * for the entity and is registered with the world-space panel update system. In placement-preview
 * mode an indicator is spawned beside each panel instead. cleanUp unregisters and cleans the
 * panels only in gameplay-main mode, matching init, so a preview chest has nothing to undo there.
 */
using UnityEngine;

public class ChestGO : BuildableObjectGO, IHasInteractableObjectManager {
  public InteractableObjectManager _interactableObjectManager;
  public StoragePanelGO[] _storagePanels;

  /// <summary>
  /// Created once per chest and handed to every panel, so all panels of one entity share the same
  /// state.
  /// </summary>
  private StoragePanelSharedData storagePanelSharedData;

  public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

  public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
    base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    if (renderMode == 10) { // RENDER_MODE_GAMEPLAY_MAIN
      WorldSpacePanelUpdateSystem wspuSys = GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>();
      storagePanelSharedData = new StoragePanelSharedData(relatedEntityId);
      foreach (StoragePanelGO spgo in _storagePanels) {
        spgo.init(storagePanelSharedData);
        wspuSys.RegisterPanel(spgo, spgo.canvas, spgo.maskObject, spgo.maskImage);
      }
    } else if (renderMode == 1) { // RENDER_MODE_PLACEMENT_PREVIEW
      createStoragePanelPlaceholder();
    }
    // Runs in every render mode, after the panel setup for that mode.
    VisualSMHelpers.SetDefaultSMIState(this);
  }

  public override VisualSM setupVisualSM(GameObject prefab) {
    return VisualSMHelpers.CreateDefaultSM(prefab);
  }

  protected void createStoragePanelPlaceholder() {
    foreach (StoragePanelGO spgo in _storagePanels) {
      GameObject go = Instantiate(ResourceDB.screenPanelIndicator, transform, true);
      // Keeps the panel's local coordinate on the axis it does not face and zeroes the faced axis.
      // It then steps opposite the panel's forward by half the footprint plus 0.3, raised by 0.05.
      // Example: for a panel facing +x on a template 2 wide, x becomes -(1 + 0.3) = -1.3 and z
      // stays the panel's local z.
      go.transform.localPosition = new Vector3(Mathf.Approximately(spgo.transform.forward.x, 0) ? spgo.transform.localPosition.x : 0f, 0f, Mathf.Approximately(spgo.transform.forward.z, 0) ? spgo.transform.localPosition.z : 0f) + new Vector3(-Mathf.RoundToInt(spgo.transform.forward.x) * (template.size.x / 2f + 0.3f), 0.05f, -Mathf.RoundToInt(spgo.transform.forward.z) * (template.size.z / 2f + 0.3f));
      // The 90-degree tilt on x lays the indicator flat, turned to the panel's world yaw.
      go.transform.localRotation = Quaternion.Euler(90f, spgo.transform.rotation.eulerAngles.y, 0);
      go.transform.localScale = Vector3.one;
    }
  }

  public override void cleanUp() {
    base.cleanUp();

    if (renderMode == 10) { // RENDER_MODE_GAMEPLAY_MAIN
      WorldSpacePanelUpdateSystem wspuSys = GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>();
      foreach (StoragePanelGO spgo in _storagePanels) {
        wspuSys.UnregisterPanel(spgo);
        spgo.cleanup();
      }
    }
  }
}
