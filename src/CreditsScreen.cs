/*
 * Turns on the scroll view mask and sets its image to white when the credits screen wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour
{
    public Image uiImage_mask;
    public Mask scrollViewMask;

    void Awake()
    {
        scrollViewMask.enabled = true;
        uiImage_mask.color = Color.white;
    }
}
