/*
 * Swaps one image between an enabled and a disabled sprite-and-color pair, so a single bool sets
 * the button's whole on/off look.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraToolButton : MonoBehaviour
{
    public UIButton uiButton;
    public UIText uiText_btn;
    public Image uiImage;

    public Sprite sprite_enabled;
    public Color color_enabled;
    public Sprite sprite_disabled;
    public Color color_disabled;

    public void setVisualState(bool newState)
    {
        this.uiImage.sprite = newState ? this.sprite_enabled : this.sprite_disabled;
        this.uiImage.color = newState ? this.color_enabled : this.color_disabled;
    }
}
