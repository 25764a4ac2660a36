/*
 * Moves a free-flying camera each frame: the base class gathers input and syncs the main camera,
 * then this class pans and applies mouse look. Yaw lives on this transform and pitch on
 * cameraSubContainer, each accumulated in its own target quaternion so that the pitch can be
 * clamped alone. The save methods store both rotations as w,x,y,z arrays, and loading restores the
 * transforms and reseeds the targets from them.
 */
using Rewired;
using UnityEngine;

public class FoundryGhostCam : FoundryGhostCamBase
{
    public GameObject cameraSubContainer;

    /// <summary>
    /// Both target rotations are the accumulated look state; transforms are overwritten from them
    /// every look frame.
    /// </summary>
    private Quaternion targetRotUpDown = Quaternion.identity;
    private Quaternion targetRot = Quaternion.identity;

    private float zRotation = 0;

    private const float minCameraXRotation = -85f;
    private const float maxCameraXRotation = 85f;

    //================
    // Unity Functions
    //================
    
    public void LateUpdate()
    {

        Update();

        mouseWheelScrollSpeed();

        Vector3 motionVector = new Vector3();
        BaseMovementControls(ref motionVector, ref zRotation);

        //Pan the camera
        switch (cameraMovementType) {
            case CameraTool.eCameraMovementType.RELATIVE:
                // RELATIVE moves along _cam's world rotation; FIXED_PLANE moves along this
                // transform's rotation instead. For example, camSpeed 5, deltaTime 0.02 and
                // forward input give 0.1 units per frame.
                transform.position += _cam.transform.rotation * (motionVector * Time.deltaTime * camSpeed);
                break;
            case CameraTool.eCameraMovementType.FIXED_PLANE:
                transform.position += transform.rotation * (motionVector * Time.deltaTime * camSpeed);
                break;
        }

        //If the game is in pause mode, the mouselook is done by the main camera.
        if (!CameraTool.isFrameOpen() && !GlobalStateManager.checkIfCursorIsRequired(false))
        {
            mouseLookRotation();
        }
    }

    //=================
    // Private methods
    //=================
    
    private void mouseLookRotation()
    {
        Player player = GlobalStateManager.getRewiredPlayer0();
        // With a controller, the axis is scaled by deltaTime*50 (1.0 at 50 fps) so the turn rate
        // per second is frame-rate independent; mouse deltas are used as-is.
        float timeSensitivity = CursorManager.singleton.WasLastUsedController() ? Time.deltaTime * 50f : 1f;
        // A look_sense setting of 10 gives a scalar of 1.0.
        float lookPaceScalar = GlobalStateManager.getSettingsData().look_sense / 10f;
        
        float lookValueHorizontal = player.GetAxis("Mouse X") * timeSensitivity * mouseXSensitivity * lookPaceScalar;
        float lookValueVertical = player.GetAxis("Mouse Y") * timeSensitivity * mouseYSensitivity* lookPaceScalar;

        SettingsSaveData settings = GlobalStateManager.getSettingsData();
        
        if (settings.invert_mouse_y == 1)
        {
            lookValueVertical *= -1.0f;
        }

        if (settings.invert_mouse_x == 1)
        {
            lookValueHorizontal *= -1.0f;
        }

        targetRot *= Quaternion.Euler(0, lookValueHorizontal, 0);
        targetRotUpDown *= Quaternion.Euler(-lookValueVertical, 0, 0);

        // Pitch is held within ±85 degrees.
        targetRotUpDown = RenderCharacter.ClampRotationAroundXAxis(targetRotUpDown, minCameraXRotation, maxCameraXRotation);

        transform.rotation = targetRot;
        cameraSubContainer.transform.localRotation = targetRotUpDown;
    }

    public void populateSaveData(Character.ClientData.CameraToolData.SavedCameraPos data)
    {
        data.pos = transform.position;
        data.rot_base[0] = transform.rotation.w;
        data.rot_base[1] = transform.rotation.x;
        data.rot_base[2] = transform.rotation.y;
        data.rot_base[3] = transform.rotation.z;
        
        // The sublevel values are the container's world rotation, not its local one;
        // initFromSavegame restores them the same way.
        data.rot_sublevel[0] = cameraSubContainer.transform.rotation.w;
        data.rot_sublevel[1] = cameraSubContainer.transform.rotation.x;
        data.rot_sublevel[2] = cameraSubContainer.transform.rotation.y;
        data.rot_sublevel[3] = cameraSubContainer.transform.rotation.z;
    }

    public void initFromSavegame(Character.ClientData.CameraToolData.SavedCameraPos data) {
        if (data.includePosData) {
            transform.position = data.pos;
            // Quaternion's constructor takes x,y,z,w, so the stored order w,x,y,z is read as
            // indices 1,2,3,0.
            transform.rotation = new Quaternion(data.rot_base[1], data.rot_base[2], data.rot_base[3], data.rot_base[0]);
            cameraSubContainer.transform.rotation = new Quaternion(data.rot_sublevel[1], data.rot_sublevel[2], data.rot_sublevel[3], data.rot_sublevel[0]);
            // Targets are reseeded from the restored transforms, or the next mouse-look frame
            // would snap back to the old rotation.
            targetRotUpDown = cameraSubContainer.transform.localRotation;
            targetRot = transform.rotation;
        }
    }
}
