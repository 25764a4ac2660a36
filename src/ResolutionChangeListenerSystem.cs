using UnityEngine;

/// <summary>
/// Responsible for updating anything for which it is necessary to know
/// about screen size/aspect ratio, such as anchored icons. This is done
/// to prevent Panels from needing to directly depend on the GameRootCanvas.
/// </summary>
public class ResolutionChangeListenerSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Both start at 0, so the first update always fires the callback once.
    /// </summary>
    private int previousScreenWidth;
    private int previousScreenHeight;

    [EventHandler]
    void handle(OnUpdate _)
    {
        var currentScreenWidth = Screen.width;
        var currentScreenHeight = Screen.height;

        // Screen size is polled every update and the callback fires only when width or height
        // changes.
        if (currentScreenHeight != previousScreenHeight || currentScreenWidth != previousScreenWidth)
        {
            previousScreenWidth = currentScreenWidth;
            previousScreenHeight = currentScreenHeight;
            onScreenResolutionChangedCallback();
        }

    }

    private void onScreenResolutionChangedCallback()
    {
        IconShortcutHelper.RefreshBarLayout();
    }
}
