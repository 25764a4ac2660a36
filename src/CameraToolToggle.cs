/*
 * Replaces the button's whole ColorBlock with a selected or an unselected set, so one bool sets
 * its highlight look.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraToolToggle : MonoBehaviour
{
    public UIButton uiButton;
    public UIText uiText_btn;
    public Image uiImage;
    public ColorBlock cb_selected;
    public ColorBlock cb_noneSelected;

    public void setSelectedState(bool newState)
    {
        this.uiButton.button.colors = newState ? this.cb_selected : this.cb_noneSelected;
    }
}
