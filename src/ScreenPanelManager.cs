/*
 * Holds an object's screen panels and profile objects; disableCanvases turns off the canvas of
 * every screen panel.
 */
using UnityEngine;

[System.Serializable]
public class ScreenPanelManager {
  public ScreenPanel[] screenPanels;
  public GameObject[] sp_profiles;

  public void disableCanvases() {
    foreach (ScreenPanel sp in screenPanels) {
      sp.canvas.enabled = false;
    }
  }
}
