/*
 * Research lab visual that exposes a screen panel manager. Its gizmo override does only the base
 * drawing.
 */
using UnityEngine;

public class ResearchLabGO : BuildableObjectGO, IHasScreenPanelManager {
    public ScreenPanelManager _screenPanelManager;

    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

    public override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
        if (!Application.isPlaying) {
            return;
        }
    }
}
