/*
 * Lets the local character use world-space UI panels by looking at them. Each Update casts the
 * character's look ray against the screen-panel layer and enables the GraphicRaycaster of the
 * nearest panel hit. It then runs an EventSystem raycast from the screen centre and sends enter,
 * exit, down, up and click events by hand. The pick-up button selects or releases a panel through
 * ScreenPanelSelector, and the Action button, gated by a keyboard-modifier check, drives presses.
 * Hover and press lists carry state across frames, and a static instance lets other code ask
 * whether the character is looking at a screen panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using Debug = UnityEngine.Debug;

public class ScreenPanelRaycaster : MonoBehaviour
{
    /// <summary>
    /// Reach of the look ray in world units. Panels farther away are never hit, so they can't be
    /// hovered, pressed or selected.
    /// </summary>
    private const float SCREEN_PANEL_MAX_INTERACTION_DISTANCE = 4.5f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the static query returns false whenever no
    /// instance is alive. A second instance replaces the first.
    /// </summary>
    private static ScreenPanelRaycaster singleton;

    private PointerEventData ped;
    /// <summary>
    /// Fixed buffer of 16 for RaycastNonAlloc, which fills no more entries than the array holds, so
    /// hits past the sixteenth are dropped without allocating.
    /// </summary>
    private RaycastHit[] hitResults;

    /// <summary>
    /// True while the nearest panel hit is a ScreenPanelBase, and also on the frame where a press
    /// releases the current selection.
    /// </summary>
    private bool currentFrameLookingAtScreenPanel;
    /// <summary>
    /// The panel whose GraphicRaycaster this component last enabled, kept so that raycaster can be
    /// turned off again when the look moves away.
    /// </summary>
    private PanelBase currentlyLookingAtScreenPanel;

    private void Awake()
    {
        singleton = this;

        ped = new PointerEventData(EventSystem.current);
        hitResults = new RaycastHit[16];
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    public static bool isClientCharacterLookingAtScreenPanel()
    {
        if(singleton == null)
        {
            return false;
        }

        return singleton.currentFrameLookingAtScreenPanel;
    }
    private List<RaycastResult> list_raycastResult = new List<RaycastResult>();
    /// <summary>
    /// UI objects that got pointer-enter and are waiting for pointer-exit. The loop after the
    /// raycast keeps at most the one object under the screen centre.
    /// </summary>
    private List<GameObject> list_hover = new List<GameObject>();
    /// <summary>
    /// Objects sent pointer-down that are waiting for their pointer-up when Action is released.
    /// </summary>
    private List<GameObject> list_pointerDown = new List<GameObject>();
    private void Update()
    {
        // Set before the early return below, so a frame that releases a selection still counts as
        // looking at a screen panel.
        currentFrameLookingAtScreenPanel = true;
        bool shouldPressDown = false;
        if(GlobalStateManager.getRewiredPlayer0().GetButtonDown("Conveyor Belt Item Pick Up") && !GlobalStateManager.IsInputFieldFocused())
        {
            shouldPressDown = true;
        }
        if (ScreenPanelSelector.selectedScreenPanel)
        {
            // If the player presses the conveyor belt button, we will release the selection.
            if (shouldPressDown)
            {
                ScreenPanelSelector.UnselectCurrentScreenPanel();
                return;
            }
        }
        currentFrameLookingAtScreenPanel = false;
        GameObject currentLook = null;
        int layer = GlobalStaticCache.s_LayerMask_ScreenPanelCanvas;
        PanelBase currentlyLookingAtPanel = null;
        if (GameRoot.getClientRenderCharacter() != null)
        {
            if (GameRoot.SubState == GameRoot.GameSubState.None)
            {
                // Runs only with a render character and no sub-state. It casts along the look ray
                // against the screen-panel canvas layer, trigger colliders included.
                int hits = Physics.RaycastNonAlloc(GameRoot.getClientRenderCharacter().getLookRay(), hitResults, SCREEN_PANEL_MAX_INTERACTION_DISTANCE, layer, QueryTriggerInteraction.Collide);
                if (hits > 0)
                {
                    int nearestIdx = hitResults.findNearestHit(hits);
                    currentlyLookingAtPanel = hitResults[nearestIdx].collider.transform.GetComponent<PanelBase>();
                }
            }
        }
        // Reported every frame, null included, so the selector learns when the look leaves all
        // panels.
        ScreenPanelSelector.SetLookingAtScreenPanel(currentlyLookingAtPanel);
        if (currentlyLookingAtPanel != null && GlobalStateManager.checkIfCursorIsRequired() == false)
        {
            // Moving straight from one panel to another turns off the old panel's
            // GraphicRaycaster, so only the looked-at panel answers the UI raycast.
            if (currentlyLookingAtScreenPanel != null && currentlyLookingAtScreenPanel != currentlyLookingAtPanel && currentlyLookingAtScreenPanel.graphicRaycaster)
            {
                currentlyLookingAtScreenPanel.graphicRaycaster.enabled = false;
            }
            currentlyLookingAtScreenPanel = currentlyLookingAtPanel;

            if (currentlyLookingAtScreenPanel.graphicRaycaster != null && currentlyLookingAtScreenPanel.graphicRaycaster.enabled == false)
            {
                currentlyLookingAtScreenPanel.graphicRaycaster.enabled = true;
            }
            if (currentlyLookingAtPanel is ScreenPanelBase)
            {
                currentFrameLookingAtScreenPanel = true;
            }
            else
            {
                currentFrameLookingAtScreenPanel = false;
            }

            // Pressing pick-up on a visible canvas selects the panel and ends the frame early,
            // skipping the hover, pointer and cleanup steps until the next Update.
            if (currentlyLookingAtScreenPanel.canvas.enabled && shouldPressDown)
            {
                ScreenPanelSelector.SetSelectedScreenPanel(currentlyLookingAtScreenPanel);
                return;
            }

            // The UI raycast starts from the screen centre, so the crosshair acts as the pointer.
            // The shared ped object is reused for hover events.
            ped.position = new Vector2(Screen.width / 2f, Screen.height / 2f);
            EventSystem.current.RaycastAll(ped, list_raycastResult);
            if (list_raycastResult.Count > 0)
            {
                int nearestIdx = list_raycastResult.findNearestHit();
                RaycastResult firstResult = list_raycastResult[nearestIdx];
                currentLook = firstResult.gameObject;

                // Handle HOVER
                if (list_hover.Contains(firstResult.gameObject) == false)
                {
                    // Pointer-enter fires once per object. While the object stays in list_hover it
                    // is not entered again on later frames.
                    ExecuteEvents.Execute(firstResult.gameObject, ped, ExecuteEvents.pointerEnterHandler);
                    list_hover.Add(firstResult.gameObject);
                }

                // Handle PRESS DOWN
                if (GlobalStateManager.checkForKeyboardModifier() && GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action"))
                {
                    // Presses get a fresh PointerEventData marked as a single left click instead
                    // of reusing ped.
                    PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                    pointerEventData.button = PointerEventData.InputButton.Left;
                    pointerEventData.clickCount = 1;

                    ExecuteEvents.Execute(firstResult.gameObject, pointerEventData, ExecuteEvents.pointerDownHandler);
                    list_pointerDown.Add(firstResult.gameObject);
                }
            }
        }
        // Removes destroyed objects (Unity's null check) and sends pointer-exit to every hovered
        // object other than currentLook, which is null when nothing was hit. The index steps back
        // after each removal so no entry is skipped.
        for(int i = 0; i < list_hover.Count; i++)
        {
            GameObject hover = list_hover[i];
            if(hover == null)
            {
                list_hover.RemoveAt(i);
                i--;
                continue;
            }

            bool release = false;
            if (currentLook == hover )
            {
                release = true;
            }
            if(release == false)
            {
                ExecuteEvents.Execute(hover, ped, ExecuteEvents.pointerExitHandler);
                list_hover.RemoveAt(i);
                i--;
            }
        }
        if (GlobalStateManager.checkForKeyboardModifier() && GlobalStateManager.getRewiredPlayer0().GetButtonUp("Action"))
        {
            for(int i = 0; i < list_pointerDown.Count; i++)
            {
                GameObject pointerDown = list_pointerDown[i];
                if(pointerDown == null)
                {
                    list_pointerDown.Remove(pointerDown);
                    i--;
                    continue;
                }

                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.button = PointerEventData.InputButton.Left;
                pointerEventData.clickCount = 1;

                ExecuteEvents.Execute(pointerDown, pointerEventData, ExecuteEvents.pointerUpHandler);
                // A click fires only if the pressed object is still among this frame's UI hits.
                // Pressing a button and releasing elsewhere sends pointer-up but no click.
                foreach (RaycastResult res in list_raycastResult)
                {
                    if (pointerDown == res.gameObject)
                    {
                        ExecuteEvents.Execute(pointerDown, pointerEventData, ExecuteEvents.pointerClickHandler);

                        // Play the button click sfx for this button.
                        if (res.gameObject.CompareTag("SP_BUTTON"))
                        {
                            UnityEngine.UI.Button uiButton = res.gameObject.GetComponent<UnityEngine.UI.Button>();
                            if (uiButton.isActiveAndEnabled && uiButton.interactable)
                            {
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_panelButtonClick);
                            }
                        }
                    }
                }
                // Each pressed object is removed after its pointer-up, so the list is empty once
                // Action is released.
                list_pointerDown.RemoveAt(i);
                i--;
            }
        }
        // Cleared only after the release check above, which reads this frame's results.
        if(list_raycastResult.Count > 0)
        {
            list_raycastResult.Clear();
        }

        // When the look is not on a ScreenPanelBase, the remembered panel's raycaster is turned
        // off, unless that same panel is still the one hit this frame.
        if(currentFrameLookingAtScreenPanel == false)
        {
            if(currentlyLookingAtScreenPanel != null)
            {
                if(currentlyLookingAtScreenPanel != currentlyLookingAtPanel)
                {
                    if (currentlyLookingAtScreenPanel.graphicRaycaster)
                    {
                        currentlyLookingAtScreenPanel.graphicRaycaster.enabled = false;
                    }
                    currentlyLookingAtScreenPanel = null;
                }
            }
        }
        // The selection is dropped as soon as the player looks at any other panel or at nothing.
        if (ScreenPanelSelector.selectedScreenPanel)
        {
            if(ScreenPanelSelector.selectedScreenPanel != currentlyLookingAtPanel)
            {
                ScreenPanelSelector.UnselectCurrentScreenPanel();
            }
        }

        return;
    }
}
