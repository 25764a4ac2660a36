///
/// CursorManger
///
/// Workings
///		One Player Mouse is used to emulate the mouse and verify that
///		Rewired Has completed it's mouse process calculations
///
///
/// Notes
///		We cannot feed Rewired Controller input in to Unity and have Unity emulate the mouse in any way so we must
///			always feed the mouse screenpoint data in


using System.Collections.Generic;
using Rewired.Components;
using Rewired.Integration.UnityUI;
using Rewired.UI;
using Rewired;
using UnityEngine;

/// <summary>
/// Switches between the hardware cursor and a canvas-drawn cursor moved by a Rewired PlayerMouse.
/// The canvas cursor is used while a joystick was the last controller used, and in that mode the
/// PlayerMouse is registered as a mouse source of the pointer input module.
/// </summary>
public class CursorManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last instance to wake wins; the static mousePosition reads it.
    /// </summary>
    public static CursorManager singleton;
    public PlayerMouse playerMouse;
    public Canvas cursorCanvas;
    public GraphicalCursor graphicalCursor;
    public InputManager inputManager;
    public RewiredPointerInputModule rewiredPointerInputModule;

    private RectTransform cursorCanvasRect;
    private RectTransform graphicalCursorRectTransform;
    private bool usingGraphicalCursor;
    private bool cursorVisible = true;

    /// <summary>
    /// Stores the requested visibility and shows at most one cursor. In graphical mode with value
    /// true, Cursor.visible becomes false and the canvas is activated; with value false both are
    /// hidden.
    /// </summary>
    public bool visible {
        get { return cursorVisible; }
        set {
            cursorVisible = value;
            Cursor.visible = !usingGraphicalCursor && value;
            ShowGraphicalCursor(usingGraphicalCursor && value);
        }
    }

    public CursorLockMode lockState {
        get { return Cursor.lockState; }
        set {
            // The old lock state is compared before assignment, so the cursor is re-centred only
            // on the change into Locked while in graphical mode.
            if (Cursor.lockState != value && usingGraphicalCursor && value == CursorLockMode.Locked) {
                CenterCursor();
            }
            Cursor.lockState = value;
        }
    }

    /// <summary>
    /// Turns the graphical cursor's anchored position into screen-style coordinates. It adds half
    /// the canvas size, so anchored (0,0) maps to the middle, then scales by the canvas localScale.
    /// On a 1920x1080 canvas at scale 1, anchored (0,0) gives (960,540,0). Without a singleton or
    /// outside graphical mode it falls back to Input.mousePosition.
    /// </summary>
    public static Vector3 mousePosition {
        get {
            if (singleton != null && singleton.usingGraphicalCursor) {
                var canvasSize = singleton.cursorCanvasRect.rect;
                var halfSize = canvasSize.size * 0.5f;
                return Vector3.Scale(
                        singleton.cursorCanvas.transform.localScale,
                        new Vector3(
                            singleton.graphicalCursorRectTransform.anchoredPosition.x + halfSize.x,
                            singleton.graphicalCursorRectTransform.anchoredPosition.y + halfSize.y,
                            0));
            }
            return Input.mousePosition;
        }
    }

    // New with 12.25.18 controllers
    private Player rewiredPlayer;
    /// <summary>
    /// Stays false until TryToActivateController sees a qualifying joystick button release. Until
    /// then no joystick is assigned and the graphical cursor is never chosen.
    /// </summary>
    private bool controllerActivated;
    private void Awake() {
        singleton = this;
        rewiredPlayer = ReInput.players.GetPlayer(0);
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        cursorCanvasRect = cursorCanvas.GetComponent<RectTransform>();
        graphicalCursorRectTransform = graphicalCursor.transform as RectTransform;
        // Starting from true makes the UseGraphicalCursor(false) call see a change. That removes
        // the PlayerMouse source and refreshes visibility instead of returning early.
        usingGraphicalCursor = true; // must be true for UseGraphicalCursor to set properly
        UseGraphicalCursor(false);

        // Runs the visible setter with the current hardware state so the canvas matches it from
        // the start.
        visible = Cursor.visible;

    }

    /// <summary>
    /// Maps a screen point to canvas-local coordinates through viewport space, offset by the canvas
    /// pivot. On a 1920x1080 canvas with pivot (0.5,0.5), viewport (0.75,0.5) gives (1440-960,
    /// 540-540) = (480,0). It does nothing when there is no main camera.
    /// </summary>
    public void OnScreenPositionChanged(Vector2 screenPosition) {
        if (Camera.main) {
            var canvasSize = cursorCanvasRect.rect;
            var pos = (Vector2)Camera.main.ScreenToViewportPoint(screenPosition);
            pos.x = (pos.x * canvasSize.width) - (cursorCanvasRect.pivot.x * canvasSize.width);
            pos.y = (pos.y * canvasSize.height) - (cursorCanvasRect.pivot.y * canvasSize.height);
            graphicalCursorRectTransform.anchoredPosition = pos;
        }
    }

    public void UseGraphicalCursor(bool to) {
        if (usingGraphicalCursor != to) {
            // The input module must hold the PlayerMouse only while the graphical cursor is in
            // use, so it is removed or added on each real mode change.
            if (usingGraphicalCursor) { rewiredPointerInputModule.RemoveMouseInputSource(playerMouse); } else { rewiredPointerInputModule.AddMouseInputSource(playerMouse); }
            usingGraphicalCursor = to;
            visible = visible; // update cursor states
        }
    }

    public void ShowGraphicalCursor(bool to) {
        
        // Unity's bool conversion also skips a destroyed canvas.
        if (cursorCanvas) {
            cursorCanvas.gameObject.SetActive(to);
        }
    }

    /// <summary>
    /// The order matters: first attempt activation, then choose the mode for this frame, then keep
    /// the graphical cursor centred while it is locked or hidden.
    /// </summary>
    private void Update() {
        if (!controllerActivated) { TryToActivateController(); }

        var controllerGraphicalCursor = WasLastUsedController();
        UseGraphicalCursor(controllerGraphicalCursor);

        if (usingGraphicalCursor) {
            if (lockState == CursorLockMode.Locked || !visible) { CenterCursor(); }
        }
    }

    public void CenterCursor() {
        var canvasSize = cursorCanvasRect.rect;
        // The canvas centre is scaled into screen units and written to the PlayerMouse, not to the
        // rect, so the normal position path moves the drawn cursor. A 1920x1080 canvas at scale 1
        // gives (960,540).
        var halfSize = canvasSize.size * 0.5f * (Vector2)this.cursorCanvas.transform.localScale;
        playerMouse.screenPosition = halfSize;
    }

    private bool _cachedLastUsedWasController;
    /// <summary>
    /// Returns false before activation. It switches to "controller" only when a joystick is the
    /// last active controller and one of its buttons is pressed above 0.25 in that same frame. It
    /// switches back as soon as a non-joystick becomes last active.
    /// </summary>
    public bool WasLastUsedController() {

        if (!controllerActivated) { return false; }


        var controller = rewiredPlayer.controllers.GetLastActiveController();
        var wasLastUsedController = (controller != null) && controller.type == ControllerType.Joystick;

        // The result is re-evaluated only when the raw answer differs from the cached one. A
        // joystick that became active without a button press keeps the cache false and is checked
        // again next frame.
        if (wasLastUsedController != _cachedLastUsedWasController) {
            if (wasLastUsedController) {
                bool pressedButton = false;
                float pressedThreshold = 0.25f;
                foreach (var button in controller.Buttons) {
                    if (button.pressure > pressedThreshold) {
                        pressedButton = true;
                        break;
                    }
                }
                _cachedLastUsedWasController = pressedButton;
            }
            else {
                _cachedLastUsedWasController = wasLastUsedController;
            }
        }

        return _cachedLastUsedWasController;

    }

    /// <summary>
    /// Marks activation and gives player 0 every joystick that no player owns yet.
    /// </summary>
    private void ActivateAndAssignController() {
        controllerActivated = true;

        // bind any joystick that doesnt already have a player assigned
        IList <Joystick> joysticks = ReInput.controllers.Joysticks;
        foreach (var joystick in joysticks) {
            if (!ReInput.controllers.IsJoystickAssigned(joystick)) {
                rewiredPlayer.controllers.AddController(joystick, true);
            }
        }
        
    }

    /// <summary>
    /// Non-joystick devices are ignored. Before activation a new joystick stays unassigned until
    /// TryToActivateController picks one up.
    /// </summary>
    private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
        if (args.controllerType != ControllerType.Joystick) { return; }


        if (controllerActivated) {
            ActivateAndAssignController();
        }

    }

    /// <summary>
    /// Activation needs a button released this frame whose previous pressure was at least 0.5. On
    /// success the cache is preset to true, so the same Update can switch to the graphical cursor
    /// while that joystick is still last active.
    /// </summary>
    private void TryToActivateController() {
        if (controllerActivated) { return; }

        // check for button release
        IList<Joystick> joysticks = ReInput.controllers.Joysticks;
        foreach (var joystick in joysticks) {
            foreach (var button in joystick.Buttons) {
                bool buttonReleased = button.pressurePrev >= 0.5f && button.justReleased;
                if (buttonReleased) {
                    ActivateAndAssignController();
                    _cachedLastUsedWasController = true;
                    return;
                }
            }
        }
    }

}
