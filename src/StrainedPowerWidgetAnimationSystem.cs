/*
 * Blinks every registered UI Image between two colours, switching all of them together each time
 * stateTime seconds have passed. Registration paints a widget with the current colour at once, so
 * widgets added late stay in phase.
 */
using System.Collections.Generic;
using RENMETIX;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class StrainedPowerWidgetAnimationSystem : SystemManager.System
{
    #region Variables

    private float stateTime = 1.5f;
    private Color                    colorA     = new Color(1, (float)143 / 255, 0);
    private Color                    colorB     = new Color(1, (float)57 / 255, 0);
    private float                    timeLeftInState;
    private Color                    currentColor;
    private bool                     isUsingColorA;
    private HashSet<Image> widgets = new HashSet<Image>();

    public override void OnAddedToWorld()
    {
        timeLeftInState = stateTime;
        currentColor = colorA;
    }

    public void registerWidget(Image widget)
    {
        widgets.Add(widget);
        widget.color = currentColor;
    }

    public void unregisterWidget(Image widget)
    {
        widgets.Remove(widget);
    }

    #endregion

    #region Event Handlers

    [EventHandler]
    void handle(OnLateUpdate a)
    {
        // The timer is clamped at zero and reset to the full stateTime on expiry, so leftover
        // frame time is dropped; e.g. at 0.02 s per frame, a 1.5 s state lasts 75 frames.
        timeLeftInState = Mathf.Max(timeLeftInState - Time.deltaTime, 0);
        if (timeLeftInState > 0)
            return;
        timeLeftInState = stateTime;
        if (isUsingColorA)
            currentColor = colorB;
        else
            currentColor = colorA;

        isUsingColorA = !isUsingColorA;
        
        foreach (Image image in widgets)
        {
            // Destroyed Images compare equal to null under Unity's equality, so they are skipped
            // but stay in the set until unregistered.
            if(image == null) continue;
            image.color = currentColor;
        }
    }

    #endregion
    
    public override void DrawEditor(EditorGUI gui)
    {
        gui.Text($"Widgets: {widgets.Count} ");
        gui.Text($"TimeLeftInState: {timeLeftInState}");
        gui.Float("State Time: ", ref stateTime);
        gui.Color("Color A:", ref colorA);
        gui.Color("Color B:", ref colorB);
    }
}
