/*
 * Holds the icon, texts and inset image that ScanIndicatorSystem fills in for each scan marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanIndicatorWidget : MonoBehaviour
{
    public Image icon;
    public UIText resourceText;
    public UIText locationText;
    public Image insetImage;
}
