/*
 * Plays the shared UI click sound on a left-button click and the hover sound when the pointer
 * enters. Both sounds are played only when isInteractable returns true, and subclasses may
 * override that method to suppress them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIClickable : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left &&
            isInteractable())
        {
            AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIButtonClick);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isInteractable())
        {
            AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIButtonEnter);
        }
    }

    /// <summary>
    /// Returns true here, so both sounds always play unless a subclass overrides this to return
    /// false.
    /// </summary>
    public virtual bool isInteractable()
    {
        return true;
    }
}
