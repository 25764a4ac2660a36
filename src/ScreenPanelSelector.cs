/*
 * Moves one world-space screen panel at a time into a screen overlay and back, and fades in an
 * emission highlight on the panel being looked at. SetSelectedScreenPanel saves the panel canvas's
 * local transform and size and switches the canvas to ScreenSpaceOverlay above overlayCanvas. It
 * then shows screenPanelFrame and scales the canvas's children into
 * selectedPanelContainer_Content. UnselectCurrentScreenPanel restores the saved values and hides
 * the frame. The selection, the looked-at panel and the saved transform are static, while the
 * timers live on the instance that Awake stores, so SetSelectedScreenPanel needs that instance to
 * exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenPanelSelector : MonoBehaviour
{
    /// <summary>
    /// SetMaterialEmissionTint writes the emission multiplier through this cached property id.
    /// </summary>
    public static int EMISSION_MULTIPLIER_SHADER_ID = Shader.PropertyToID("_EmissionMultiplier");

    public Canvas overlayCanvas;
    public CanvasScaler overlayCanvasScaler;
    public ScreenPanelFrame screenPanelFrame;
    public RectTransform selectedPanelContainer_Content;

    public static PanelBase selectedScreenPanel;
    public static PanelBase lookingAtScreenPanel;
    private static ScreenPanelSelector singleton;

    /// <summary>
    /// Only one set of saved values exists, so it matches whichever panel is selected at the
    /// moment. It is captured only when a different panel becomes selected.
    /// </summary>
    private static Vector3 initialLocalPosition;
    private static Quaternion initialLocalRotation;
    private static Vector3 initialLocalScale;
    private static Vector2 initialSizeDelta;

    private float elapsedSelectedTime = 0;
    private float elapsedLookingAtTime = 0;

    /// <summary>
    /// One block is reused for every renderer. GetPropertyBlock first loads that renderer's own
    /// values, so any other overrides on it are kept.
    /// </summary>
    private static MaterialPropertyBlock sharedMaterialPropertyBlock;

    public void Awake()
    {
        singleton = this;

        sharedMaterialPropertyBlock = new MaterialPropertyBlock();

        overlayCanvasScaler.enabled = true;
        
        // Any panel still held in the static selection goes back to world space, and the frame is
        // hidden if it is active.
        UnselectCurrentScreenPanel();
    }

    public void OnDestroy()
    {
        singleton = null;
        selectedScreenPanel = null;
    }

    public static void SetLookingAtScreenPanel(PanelBase screen_panel)
    {
        if (singleton)
        {
            // Only a change of target resets the timer and drops the previous panel's emission to
            // 0. Calling this every frame with the same panel lets the fade in Update keep
            // running.
            if (lookingAtScreenPanel != screen_panel)
            {
                singleton.elapsedLookingAtTime = 0;
                if (lookingAtScreenPanel)
                {
                    SetMaterialEmissionTint(lookingAtScreenPanel.meshRenderer, 0);
                }
            }
            lookingAtScreenPanel = screen_panel;
        }
    }

    /// <summary>
    /// Sets the current screen panel and shows it scaled inside the screen panel frame.
    /// </summary>
    /// <param name="screen_panel"></param>
    public static void SetSelectedScreenPanel(PanelBase screen_panel)
    {
        // Reselecting the same panel skips the unselect and the capture below, so the saved
        // world-space values are not overwritten with the overlay-mode ones.
        bool isNewPanel = selectedScreenPanel != screen_panel;
        if (isNewPanel)
        {
            UnselectCurrentScreenPanel();
        }
        selectedScreenPanel = screen_panel;
        if (screen_panel)
        {
            Transform canvasTransform = screen_panel.canvas.transform;
            RectTransform pred_transform = screen_panel.canvas.GetComponent<RectTransform>();
            if (isNewPanel)
            {
                initialLocalPosition = canvasTransform.localPosition;
                initialLocalScale = canvasTransform.localScale;
                initialLocalRotation = canvasTransform.localRotation;
                initialSizeDelta = pred_transform.sizeDelta;
            }

            singleton.screenPanelFrame.showFrame();

            screen_panel.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            screen_panel.canvas.sortingOrder = singleton.overlayCanvas.sortingOrder + 1;

            // The overlay scaler's current scale is read from its transform's y scale, which the
            // size factor below is multiplied by.
            float currentUIScale = singleton.overlayCanvasScaler.transform.localScale.y;
            Vector2 currentRect = singleton.selectedPanelContainer_Content.sizeDelta;

            // The fit factor keeps the 1920x1080 layout's aspect. For example, a 960x540 container
            // gives min(0.5, 0.5) = 0.5, and a 960x1080 container gives min(0.5, 1) = 0.5, so the
            // layout fits by width.
            float desiredWorldScale = Mathf.Min(currentRect.x / 1920f, currentRect.y / 1080f);

            CanvasScaler new_scaler = screen_panel.canvas.GetComponent<CanvasScaler>();
            if (!new_scaler)
            {
                // A panel canvas without a CanvasScaler gets one added, and it stays on the canvas
                // after unselecting.
                new_scaler = screen_panel.canvas.gameObject.AddComponent<CanvasScaler>();
            }
            new_scaler.screenMatchMode = singleton.overlayCanvasScaler.screenMatchMode;
            new_scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            // For example, a fit of 0.5 and an overlay scale of 2 give a scale factor of 1.
            new_scaler.scaleFactor = desiredWorldScale * currentUIScale;

            // Each direct child is forced to a centred 1920x1080 rectangle, which the scale factor
            // above then shrinks into the container.
            foreach (RectTransform rt in selectedScreenPanel.canvas.transform)
            {
                ResizeToFit(singleton.selectedPanelContainer_Content, rt);
            }
        }
    }

    private static void ResizeToFit(RectTransform sourceTransform, RectTransform targetRectTransform)
    {
        // Children get a fixed 1920x1080 size centred on the canvas; the canvas scale factor then
        // shrinks them into the container.
        targetRectTransform.sizeDelta = new Vector2(1920, 1080);
        targetRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        targetRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        targetRectTransform.pivot = new Vector2(0.5f, 0.5f);
        targetRectTransform.anchoredPosition = Vector2.zero;
    }


    /// <summary>
    /// Removes the current screen panel from the selection state.
    /// </summary>
    public static void UnselectCurrentScreenPanel()
    {
        // Restores the selected canvas to world space, puts back the transform and size saved at
        // selection, and re-stretches its children.
        if (selectedScreenPanel)
        {
            selectedScreenPanel.canvas.renderMode = RenderMode.WorldSpace;
            selectedScreenPanel.canvas.sortingOrder = 0;

            if (selectedScreenPanel.graphicRaycaster)
            {
                // The raycaster is switched off when the panel goes back to world space.
                selectedScreenPanel.graphicRaycaster.enabled = false;
            }

            Transform tr = selectedScreenPanel.canvas.transform;
            tr.SetLocalPositionAndRotation(initialLocalPosition, initialLocalRotation);
            tr.localScale = initialLocalScale;

            selectedScreenPanel.canvas.GetComponent<RectTransform>().sizeDelta = initialSizeDelta;

            // Undoes ResizeToFit by re-anchoring every direct child to fill the canvas.
            StretchChildrenToFullScreen(selectedScreenPanel.canvas);

            selectedScreenPanel = null;
        }
        if (singleton)
        {
            singleton.elapsedSelectedTime = 0;
            // The frame is hidden only if it is active, so calling this with no frame shown does
            // not replay the close sound or remove a cursor requirement twice.
            if (singleton.screenPanelFrame.gameObject.activeSelf)
            {
                singleton.screenPanelFrame.hideFrame();
            }
        }
    }

    protected static void SetMaterialEmissionTint(MeshRenderer mr, float value)
    {
        if (mr)
        {
            mr.GetPropertyBlock(sharedMaterialPropertyBlock);
            sharedMaterialPropertyBlock.SetFloat(EMISSION_MULTIPLIER_SHADER_ID, value);
            mr.SetPropertyBlock(sharedMaterialPropertyBlock);
        }
    }

    public void Update()
    {
        if (lookingAtScreenPanel)
        {
            elapsedLookingAtTime += Time.deltaTime;
            // The tint ramps from 0 to 1 over 0.25 s. For example, 0.125 s elapsed gives 0.5.
            float val = Mathf.Clamp01(elapsedLookingAtTime * 4);//4 equals 250 ms for the animation
            SetMaterialEmissionTint(lookingAtScreenPanel.meshRenderer, val);
        }
        if (selectedScreenPanel)
        {
            elapsedSelectedTime += Time.deltaTime;
            // If the panel's canvas was disabled elsewhere, the selection is dropped and the frame
            // is hidden.
            if (!selectedScreenPanel.canvas.enabled)
            {
                UnselectCurrentScreenPanel();
            }
        }
    }

    private static void StretchChildrenToFullScreen(Canvas canvas)
    {
        foreach (RectTransform child in canvas.transform)
        {
            StretchRectTransformToFullScreen(child);
        }
    }

    /// <summary>
    /// Anchors at 0 and 1 with a zero sizeDelta make the rectangle match its parent exactly.
    /// </summary>
    private static void StretchRectTransformToFullScreen(RectTransform target)
    {
        target.anchorMin = new Vector2(0f, 0f);
        target.anchorMax = new Vector2(1f, 1f);
        target.pivot = new Vector2(0.5f, 0.5f);
        target.sizeDelta = Vector2.zero;
        target.anchoredPosition = Vector2.zero;
    }
}
