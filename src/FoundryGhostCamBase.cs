/*
 * Holds the state and per-frame input shared by the ghost camera variants: move speed, speed step,
 * look sensitivity, six auto-move flags and the movement mode, all set from saved settings by
 * applyCamData. Subclasses call BaseMovementControls each LateUpdate. It builds a motion vector
 * from input axes and auto-move flags, switches rendering to the main camera and moves the
 * GameCamera's parent to this object's pose. mouseWheelScrollSpeed turns hotkey-bar presses into
 * speed-change requests sent to CameraTool.
 */
using System;
using Rewired;
using UnityEngine;

public abstract class FoundryGhostCamBase : MonoBehaviour
{
    public Camera _cam;

    protected float camSpeed = 5;
    protected float camSpeedAdjustInterval = 0.5f;
    
    protected float mouseXSensitivity = 1f;
    protected float mouseYSensitivity = 1f;
    
    protected bool autoSpeedUp = false;
    protected bool autoSpeedDown = false;
    protected bool autoSpeedLeft = false;
    protected bool autoSpeedRight = false;
    protected bool autoSpeedFwd = false;
    protected bool autoSpeedBwd = false;

    protected CameraTool.eCameraMovementType cameraMovementType = CameraTool.eCameraMovementType.RELATIVE;

    public void Update()
    {
    }
    
    public void applyCamData(Character.ClientData.CameraToolData.CameraSettingsData cameraSettingsData) {
        setCamSpeed(cameraSettingsData.camSpeed);
        setCamSpeedAdjustInterval(cameraSettingsData.adjustInterval);
        toggleCharacterVisibility(!cameraSettingsData.hideCharacters);
        
        //pan/tilt speed
        setCamPanTiltSpeed(cameraSettingsData.tiltSpeed);
        // The stored int is cast straight to the enum, so its value must match one of the
        // eCameraMovementType members.
        cameraMovementType = (CameraTool.eCameraMovementType) cameraSettingsData.movementType;
        autoSpeedUp = cameraSettingsData.autoSpeedUp;
        autoSpeedDown = cameraSettingsData.autoSpeedDown;
        autoSpeedLeft = cameraSettingsData.autoSpeedLeft;
        autoSpeedRight = cameraSettingsData.autoSpeedRight;
        autoSpeedFwd = cameraSettingsData.autoSpeedFwd;
        autoSpeedBwd = cameraSettingsData.autoSpeedBwd;
    }
    
    public void setCamSpeed(float newSpeed)
    {
        camSpeed = newSpeed;
    }

    public void setCamPanTiltSpeed(float newSpeed) {
        mouseXSensitivity = newSpeed;
        mouseYSensitivity = newSpeed;
    }

    public float getCamSpeed()
    {
        return camSpeed;
    }
    
    public void setCamSpeedAdjustInterval(float newInterval)
    {
        camSpeedAdjustInterval = newInterval;
    }

    public float getCamSpeedAdjustInterval()
    {
        return camSpeedAdjustInterval;
    }

    /// <summary>
    /// Adds to the caller's vector instead of resetting it. Forward minus Back fills z and Right
    /// minus Left fills x, each in the range -1 to 1 for full axis input.
    /// </summary>
    public void BaseMovementControls(ref Vector3 motionVector, ref float zRotation) {

        Camera staticCam = GameRoot.getMainCamera();
        Player player = GlobalStateManager.getRewiredPlayer0();
        
        motionVector.z += player.GetAxis("Forward") - player.GetAxis("Back");
        motionVector.x += player.GetAxis("Right") - player.GetAxis("Left");

        bool updateCameraState = true;//update only if the Camera is in use
        if (_cam)
        {
            if (updateCameraState)
            {
                // The ghost's own camera is disabled, and the main camera is enabled and made
                // active. Rendering is then done by the main camera, which is placed at the
                // ghost's pose below.
                _cam.enabled = false;
                staticCam.enabled = true;
                
                GameRoot.trySetActiveCamera(staticCam);
            }
            else
            {
                _cam.enabled = true;
                staticCam.enabled = false;
                GameRoot.trySetActiveCamera(_cam);
            }
        }
        
        //up down
        if (updateCameraState)
        {
            bool cameraFrameClosed = !CameraTool.isFrameOpen();
            bool isControllerActive = CursorManager.singleton.WasLastUsedController();
            // Vertical input only comes from the controller path, with Sprint raising and Action
            // lowering the camera.
            if (cameraFrameClosed && isControllerActive)
            {
                //kb/m has archive key and sprint = shift whereas in gamepads default layout is sprint = y/^ and archive = x/less than equal
                motionVector.y += player.GetAxis("Sprint");
                motionVector.y -= player.GetAxis("Action");
            }

            GameCamera gameCamera = staticCam.GetComponent<GameCamera>();
            if (gameCamera && gameCamera.transform.parent != null)
            {
                // The GameCamera's parent takes this object's position and rotation, and the
                // camera itself copies _cam's local rotation, so the main camera matches the ghost
                // view.
                gameCamera.transform.parent.position = transform.position;
                gameCamera.transform.parent.rotation = transform.rotation;
                gameCamera.transform.localRotation = _cam.transform.localRotation;
            }
            
            _cam.nearClipPlane = staticCam.nearClipPlane;
            _cam.farClipPlane = staticCam.farClipPlane;
        }
        
        //Alternative movemant for blocked keys, but now obbsolet because blocked keys are tryed to avoid
        //This will stay for fun
        if (autoSpeedFwd) motionVector.z++; //Forwards fixed
        if (autoSpeedBwd) motionVector.z--; //Backwards fixed
        if (autoSpeedLeft) motionVector.x--; //Left fixed
        if (autoSpeedRight) motionVector.x++; //Right fixed
        if (autoSpeedUp) motionVector.y++; //Up fixed
        if (autoSpeedDown) motionVector.y--; //Down Fixed


        // Brackets change zRotation by one unit per second, and backslash resets it to zero.
        if (Input.GetKey(KeyCode.LeftBracket))
            zRotation += 1f * Time.deltaTime;

        if (Input.GetKey(KeyCode.RightBracket))
            zRotation += -1f * Time.deltaTime;

        if (Input.GetKey(KeyCode.Backslash))
            zRotation = 0;

    }
    
    
    //Toggles	
    public void toggleCharacterVisibility(bool newState) {

        if (newState) {
            // The two character layer masks are OR-ed in to show characters and cleared with
            // AND-NOT to hide them; other culling bits are left unchanged.
            _cam.cullingMask |= GlobalStaticCache.s_LayerMask_Character;
            _cam.cullingMask |= GlobalStaticCache.s_LayerMask_ClientCharacter;
        } else {
            _cam.cullingMask &= ~GlobalStaticCache.s_LayerMask_Character;
            _cam.cullingMask &= ~GlobalStaticCache.s_LayerMask_ClientCharacter;
        }
    }
    
    
    protected void mouseWheelScrollSpeed()
    {
        //avoid using at non movable UI elements
        if (GlobalStateManager.IsInputFieldFocused() || GlobalStateManager.isCursorOverUIElement())
        {
            return;
        }
        
        //scroll wheel speed
        float mouseWheelDir = 0;
            // Next is checked first, so if both buttons are pressed in one frame the direction is
            // +1. The step sent is ±camSpeedAdjustInterval, for example 0.5 per press with the
            // defaults.
            if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("HotKeyBar Next"))
            {
                mouseWheelDir += 1;
            }
            else if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("HotKeyBar Previous"))
            {
                mouseWheelDir -= 1;
            }

            if (mouseWheelDir != 0)
            {
                CameraTool.cb_adjustCamSpeedFromCamera(mouseWheelDir * getCamSpeedAdjustInterval());
            }
    }
    
    
    public void setAutoSpeed(int moveDir)
    {
        // Toggles one auto-move flag: 0 up, 1 down, 2 left, 3 right, 4 forward, 5 backward. Other
        // values change nothing.
        switch(moveDir)
        {
         case 0:
             autoSpeedUp = !autoSpeedUp;
             break;
         case 1:
             autoSpeedDown = !autoSpeedDown;
             break;
         case 2:
             autoSpeedLeft = !autoSpeedLeft;
             break;
         case 3:
             autoSpeedRight = !autoSpeedRight;
             break;
         case 4: 
             autoSpeedFwd = !autoSpeedFwd;
             break;
         case 5:
             autoSpeedBwd = !autoSpeedBwd;
             break;
        }
    }
}
