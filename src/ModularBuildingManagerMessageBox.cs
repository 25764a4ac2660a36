/*
 * Shows a single modal message box at a time and relays its buttons. showBox does nothing while a
 * box already exists, so the first caller's text and mode win. Each shown box adds one cursor
 * requirement, and OnDestroy removes it and clears the static reference, however the box is
 * closed. Only OK in mode 0 runs the stop-construction confirmation callback; cancel, hideBox and
 * frame-close just destroy the box.
 */
using UnityEngine;

#nullable disable
public class ModularBuildingManagerMessageBox : UIFrame
{
  /// <summary>
  /// Non-null only while a box exists; OnDestroy resets it.
  /// </summary>
  private static ModularBuildingManagerMessageBox singleton;
  public UIText uiText_message;
  /// <summary>
  /// Stored by showBox and reported by isCurrentlyVisible; onClick_ok acts only on 0.
  /// </summary>
  private int mode;

  public static void showBox(string title, string message, int mode)
  {
    if ((bool) ModularBuildingManagerMessageBox.singleton)
      return;
    GlobalStateManager.addCursorRequirement();
    ModularBuildingManagerMessageBox.singleton = GameObject.Instantiate<GameObject>(ResourceDB.ui_modularBuildingManagerMessagebox, GlobalStateManager.getDefaultUICanvasTransform(true), false).GetComponent<ModularBuildingManagerMessageBox>();
    ModularBuildingManagerMessageBox.singleton.uiText_message.setText(message);
    ModularBuildingManagerMessageBox.singleton.uiHeaderBar.setText(title);
    ModularBuildingManagerMessageBox.singleton.mode = mode;
  }

  public static void hideBox()
  {
    if (!(bool) ModularBuildingManagerMessageBox.singleton)
      return;
    ModularBuildingManagerMessageBox.singleton.onClick_cancel();
  }

  public static bool isCurrentlyVisible(out int out_mode)
  {
    // The out value is 0 when no box is shown, the same value as mode 0, so callers must check the
    // return value.
    out_mode = 0;
    if (!(bool) ModularBuildingManagerMessageBox.singleton)
      return false;
    out_mode = ModularBuildingManagerMessageBox.singleton.mode;
    return true;
  }

  public void OnDestroy()
  {
    // Balances the addCursorRequirement in showBox, so any destroy path keeps the count even.
    GlobalStateManager.removeCursorRequirement();
    ModularBuildingManagerMessageBox.singleton = null;
  }

  public void onClick_ok()
  {
    if (this.mode == 0)
      ModularBuildingManagerFrame.stopConstructionMessageBoxConfirmationCB();
    Object.Destroy(this.gameObject);
  }

  public void onClick_cancel() => Object.Destroy(this.gameObject);

  public override void iec_triggerFrameClose() => this.onClick_cancel();
}
