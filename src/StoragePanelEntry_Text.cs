/*
 * Holds the text element that a storage panel uses for its "+N" or "Empty" label.
 */
using UnityEngine;

public class StoragePanelEntry_Text : MonoBehaviour
{
    public UIText uiText;
}
