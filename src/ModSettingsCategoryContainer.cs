/*
 * Category block: sets the header title, and the frame places setting rows under
 * uiContainer_settings.
 */
using UnityEngine;

public class ModSettingsCategoryContainer : MonoBehaviour
{
    public UIText uiText_header;
    public GameObject uiContainer_settings;

    public void init(string title)
    {
        uiText_header.setText(title);
    }
}
