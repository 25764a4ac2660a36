/*
 * On each LateUpdate, enables the target behaviour while the button is not interactable and
 * disables it while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleElementByButtonInteractable : MonoBehaviour
{
    public Button buttonToCheck;
    public MonoBehaviour toggleEnabledOn;

    private void LateUpdate()
    {
        toggleEnabledOn.enabled = !buttonToCheck.interactable;
    }
}
