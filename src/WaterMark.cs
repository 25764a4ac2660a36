/*
 * Shows or hides the watermark by toggling its own GameObject's active state.
 */
using UnityEngine;

public class WaterMark : MonoBehaviour
{
    public void setVisibility(bool newState)
    {
        gameObject.SetActive(newState);
    }
}
