/*
 * Construction drone port object that exposes its screen panel manager. On each native polling
 * update it refreshes queryData from the native entity state. machineUpdates is reached only after
 * a successful query and has an empty body, so the refreshed data is the poll's only effect.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ConstructionDronePortGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate {
  public ScreenPanelManager _screenPanelManager;

  /// <summary>
  /// Protected, so derived types can read it. It is overwritten by reference on every poll, so read
  /// it only after a poll has succeeded.
  /// </summary>
  protected ConstructionDronePortPollingUpdateData queryData;

  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(constructionDronePortEntity_queryPollingData))]
  public static extern IOBool constructionDronePortEntity_queryPollingData(ulong entityId, ref ConstructionDronePortPollingUpdateData data);

  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(constructionDronePortEntity_queryConstructionTargetEntityId))]
  public static extern ulong constructionDronePortEntity_queryConstructionTargetEntityId(ulong entityId);

  public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

  public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
    base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
  }

  public void nativePollingUpdate() {
    if (constructionDronePortEntity_queryPollingData(relatedEntityId, ref queryData).IsFalse()) {
      return;
    }

    machineUpdates();
  }

  private void machineUpdates() {

  }
}
