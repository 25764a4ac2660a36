/*
 * Train loading station object. nativePollingUpdate calls the virtual machineUpdates hook without
 * querying native data first, so subclasses decide what to do. When selected in play mode, it
 * draws cubes at the two track-search positions from its template.
 */
using UnityEngine;


public class TrainLoadingStationGO : BuildableObjectGO, IHasNativePollingUpdate, IHasScreenPanelManager {
    public ScreenPanelManager _screenPanelManager;
    public ScreenPanelManager ScreenPanelManager { get => _screenPanelManager; }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public void nativePollingUpdate() {
        machineUpdates();
    }

    /// <summary>
    /// Override point for subclasses; the base version does nothing on each polling update.
    /// </summary>
    protected virtual void machineUpdates() {

    }

    public override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();

        // Skips drawing until the object is bound to an entity and a template and the game is
        // running.
        if (relatedEntityId == 0) return;
        if (template == null) return;
        if (!Application.isPlaying) return;

        Gizmos.color = UnityEngine.Color.blue;
        // Adding 0.5 on each axis centres the unit cube on the block cell found at the world
        // position.
        Gizmos.DrawCube((Vector3)BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.trainLoadingStation_trackSearchOffset01, buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.DrawCube((Vector3)BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.trainLoadingStation_trackSearchOffset02, buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
    }
}
