/*
 * An interactable whose lever mesh rotates about one chosen local axis to show a value from 0 to
 * 1. Its highlight outlines the lever renderer's bounds rather than the collider.
 */
using UnityEngine;

public class InteractableLever : InteractableObject {

    public enum LeverAxis : byte {
        X,
        Y,
        Z
    };

    public GameObject leverGO;
    public MeshRenderer leverRenderer;
    public LeverAxis leverAxis;



    /// <summary>
    /// The angle is 45 - 90p: p = 0 gives 45°, 0.5 gives 0° and 1 gives -45°.
    /// </summary>
    public void setLeverState(float leverPercentage) {
        if (leverAxis == LeverAxis.X) {
            leverGO.transform.localRotation = Quaternion.Euler(45f - (90f * leverPercentage), 0f, 0f);
        } else if (leverAxis == LeverAxis.Y) {
            leverGO.transform.localRotation = Quaternion.Euler(0f, 45f - (90f * leverPercentage), 0f);
        } else if (leverAxis == LeverAxis.Z) {
            leverGO.transform.localRotation = Quaternion.Euler(0f, 0f, 45f - (90f * leverPercentage));
        }
    }

    public override void renderHighlighter() {
        Bounds bounds = this.leverRenderer.bounds;
        // Expand grows the total size by 0.1, which is 0.05 on each side.
        bounds.Expand(0.1f);
        HighlightRenderer.RenderClipped(this.interactionPreview, bounds, HighlightRenderer.eHiglightType.VALID, 0);
    }
}
