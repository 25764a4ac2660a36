/*
 * Tints every Graphic under the button with the current selection-state color, instead of tinting
 * a single target graphic. The color choice mirrors the button's ColorBlock, and unknown states
 * fall back to white.
 */
using UnityEngine;
using UnityEngine.UI;

#nullable disable
public class MultiImageButton : Button
{
  protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
  {
    Color color;
    switch (state)
    {
      case Selectable.SelectionState.Normal:
        color = this.colors.normalColor;
        break;
      case Selectable.SelectionState.Highlighted:
        color = this.colors.highlightedColor;
        break;
      case Selectable.SelectionState.Pressed:
        color = this.colors.pressedColor;
        break;
      case Selectable.SelectionState.Selected:
        color = this.colors.selectedColor;
        break;
      case Selectable.SelectionState.Disabled:
        color = this.colors.disabledColor;
        break;
      default:
        color = Color.white;
        break;
    }
    Color targetColor = color;
    // GetComponentsInChildren also returns a Graphic on this object itself and skips inactive
    // children. Fades ignore time scale and include alpha, and instant transitions use zero
    // duration.
    foreach (Graphic componentsInChild in this.GetComponentsInChildren<Graphic>())
      componentsInChild.CrossFadeColor(targetColor, instant ? 0.0f : this.colors.fadeDuration, true, true);
  }
}
