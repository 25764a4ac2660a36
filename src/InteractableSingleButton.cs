/*
 * A single button that can set its world-space label in Awake, from either the literal text or its
 * localized lookup. On an interactible click it sends the base event and plays a press animation
 * relative to its resting local position.
 */
using TMPro;
using UnityEngine;

public class InteractableSingleButton : InteractableObject {

    public bool useTextMeshOnButton;
    public Canvas canvas;
    public TextMeshProUGUI tmp_button;
    public string buttonText = "";
    public Color buttonTextColor = Color.white;
    public bool buttonTextIsPOT;

    [SerializeField] private ButtonAnimatorSystem.LocalAnimationVector animationVector;
    private Vector3 initialPosition;

    protected override void Awake() {
        base.Awake();
        if (this.useTextMeshOnButton) {
            if (this.canvas != null) {
                // Gives the world-space canvas the main camera as its event camera.
                this.canvas.worldCamera = GameRoot.getMainCamera();
            }

            if (this.tmp_button != null) {
                if (!this.buttonTextIsPOT) {
                    this.tmp_button.text = this.buttonText;
                } else {
                    this.tmp_button.text = POT_texts.getString(
                        GameRoot.generateStringHash64(
                            this.buttonText));
                }
                this.tmp_button.color = this.buttonTextColor;
            }
        }

        // store the initial position
        initialPosition = transform.localPosition;
    }

    public override void onClick() {
        // This check keeps a disabled button from animating. An unbound button (entity id 0) still
        // animates, because only base.onClick returns early in that case.
        if (!this.isInteractible) {
            return;
        }

        base.onClick();

        // Call the ButtonAnimatorSystem to start the animation
        GameRoot.World.Systems.Get<ButtonAnimatorSystem>().StartAnimation(transform, initialPosition, animationVector);
    }

    public bool _useTextMeshOnButton() {
        return this.useTextMeshOnButton;
    }
}
