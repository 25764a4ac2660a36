/*
 * Shared state and behaviour for the ghost cameras. applyCamData copies a settings record into
 * speed, look sensitivity, movement type, auto-move flags and character options.
 * mouseWheelScrollSpeed turns wheel or controller button input into speed adjustment requests sent
 * to CameraTool. Derived LateUpdate methods move the camera and then call this LateUpdate, which
 * records the client character's pose on first use and then pins the character and its game camera
 * to this rig every frame. customOnDestroy puts the character back at the recorded pose unless it
 * is set to travel with the camera.
 */
using UnityEngine;

public abstract class PCT_GhostCamBase : MonoBehaviour
{
	public Camera _cam;

	protected float camSpeed = 5f;

	protected float camSpeedAdjustInterval = 0.5f;

	protected float mouseXSensitivity = 1f;

	protected float mouseYSensitivity = 1f;

	/// <summary>
	/// Each auto-move flag acts like a held key for its direction in the derived LateUpdate
	/// methods.
	/// </summary>
	protected bool autoSpeedUp;

	protected bool autoSpeedDown;

	protected bool autoSpeedLeft;

	protected bool autoSpeedRight;

	protected bool autoSpeedFwd;

	protected bool autoSpeedBwd;

	protected bool moveClientCharacterWithCamera;

	protected CameraTool.eCameraMovementType cameraMovementType;

	/// <summary>
	/// Set the first time LateUpdate finds a client character, so the original pose is recorded
	/// only once.
	/// </summary>
	private bool characterIsAttached;

	private Vector3 characterPosOriginal = Vector3.zero;

	private Quaternion characterRotOriginal = Quaternion.identity;

	public virtual void applyCamData(Character.ClientData.CameraToolData.CameraSettingsData cameraSettingsData)
	{
		setCamSpeed(cameraSettingsData.camSpeed);
		setCamSpeedAdjustInterval(cameraSettingsData.adjustInterval);
		// hideCharacters is inverted because toggleCharacterVisibility takes true to mean show.
		toggleCharacterVisibility(!cameraSettingsData.hideCharacters);
		setCamPanTiltSpeed(cameraSettingsData.tiltSpeed);
		// Stored as an int and cast directly to the enum.
		cameraMovementType = (CameraTool.eCameraMovementType)cameraSettingsData.movementType;
		setMoveClientCharacterWithCamera(cameraSettingsData.moveCharacterWithCamera);
		autoSpeedUp = cameraSettingsData.autoSpeedUp;
		autoSpeedDown = cameraSettingsData.autoSpeedDown;
		autoSpeedLeft = cameraSettingsData.autoSpeedLeft;
		autoSpeedRight = cameraSettingsData.autoSpeedRight;
		autoSpeedFwd = cameraSettingsData.autoSpeedFwd;
		autoSpeedBwd = cameraSettingsData.autoSpeedBwd;
	}

	private void setCamSpeed(float newSpeed)
	{
		camSpeed = newSpeed;
	}

	public float getCamSpeed()
	{
		return camSpeed;
	}

	/// <summary>
	/// One value drives both look axes.
	/// </summary>
	public void setCamPanTiltSpeed(float newSpeed)
	{
		mouseXSensitivity = newSpeed;
		mouseYSensitivity = newSpeed;
	}

	private void setCamSpeedAdjustInterval(float newInterval)
	{
		camSpeedAdjustInterval = newInterval;
	}

	public float getCamSpeedAdjustInterval()
	{
		return camSpeedAdjustInterval;
	}

	public void setMoveClientCharacterWithCamera(bool newState)
	{
		moveClientCharacterWithCamera = newState;
	}

	protected void mouseWheelScrollSpeed()
	{
		// Skipped while an input field is focused or the cursor is over UI, so scrolling there
		// leaves camera speed alone.
		if (GlobalStateManager.IsInputFieldFocused() || GlobalStateManager.isCursorOverUIElement())
		{
			return;
		}
		float mouseScrollDelta = Input.mouseScrollDelta.y;
		// With a controller, the next and previous hotbar buttons each count as one wheel notch up
		// or down.
		if (CursorManager.singleton.WasLastUsedController())
		{
			if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("HotKeyBar Next"))
			{
				mouseScrollDelta += 1f;
			}
			else if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("HotKeyBar Previous"))
			{
				mouseScrollDelta -= 1f;
			}
		}
		if (mouseScrollDelta != 0f)
		{
			// Scaled by the adjust interval: one notch with the default 0.5 requests a change of
			// 0.5.
			CameraTool.cb_adjustCamSpeedFromCamera(mouseScrollDelta * getCamSpeedAdjustInterval());
		}
	}

	/// <summary>
	/// Clears or sets the character layer bits in the main camera's culling mask, which hides or
	/// shows everything on those layers.
	/// </summary>
	public void toggleCharacterVisibility(bool newState)
	{
		Camera mainCamera = GameRoot.getMainCamera();
		if (!newState)
		{
			mainCamera.cullingMask &= ~GlobalStaticCache.s_LayerMask_Character;
		}
		else
		{
			mainCamera.cullingMask |= GlobalStaticCache.s_LayerMask_Character;
		}
	}

	public virtual void LateUpdate()
	{
		// Does nothing until a client character exists.
		RenderCharacter clientRenderCharacter = GameRoot.getClientRenderCharacter();
		if (clientRenderCharacter == null)
		{
			return;
		}
		if (!characterIsAttached)
		{
			characterPosOriginal = clientRenderCharacter.transform.position;
			characterRotOriginal = clientRenderCharacter.transform.rotation;
			characterIsAttached = true;
		}
		// The character is placed 1.65 units below the rig and takes its targets from the rig; the
		// character's own game camera is then copied to _cam's pose.
		clientRenderCharacter.transform.position = base.transform.position + new Vector3(0f, -1.65f, 0f);
		clientRenderCharacter.transform.rotation = base.transform.rotation;
		clientRenderCharacter.cameraTargetRot = _cam.transform.localRotation;
		clientRenderCharacter.characterTargetRot = base.transform.rotation;
		GameRoot.getClientRenderCharacter().LocalGameCamera.transform.position = _cam.transform.position;
		GameRoot.getClientRenderCharacter().LocalGameCamera.transform.rotation = _cam.transform.rotation;
	}

	public virtual void customOnDestroy()
	{
		// Restores only when a character was attached and is not meant to stay where the camera
		// left it.
		if (characterIsAttached && !moveClientCharacterWithCamera)
		{
			resetAttachedCharacterPos();
			characterIsAttached = false;
		}
	}

	private void resetAttachedCharacterPos()
	{
		RenderCharacter clientRenderCharacter = GameRoot.getClientRenderCharacter();
		if (clientRenderCharacter == null)
		{
			return;
		}
		clientRenderCharacter.transform.position = characterPosOriginal;
		clientRenderCharacter.transform.rotation = characterRotOriginal;
		// The stored rotation is split into pitch for the camera target and yaw for the body
		// target.
		clientRenderCharacter.cameraTargetRot = Quaternion.Euler(characterRotOriginal.eulerAngles.x, 0f, 0f);
		clientRenderCharacter.characterTargetRot = Quaternion.Euler(0f, characterRotOriginal.eulerAngles.y, 0f);
		// Movement is then disabled for 2.5 seconds.
		clientRenderCharacter.disableMovementForXSeconds(2.5f);
	}
}
