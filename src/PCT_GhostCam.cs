/*
 * Free-flying camera: each LateUpdate turns keyboard keys, auto-move flags and controller axes
 * into a local movement vector, moves the rig, applies mouse or stick look, and then lets the base
 * class move the client character and game camera along with it. Yaw lives on this transform and
 * pitch on cameraSubContainer, each kept in its own target quaternion so that pitch can be clamped
 * on its own. populateSaveData and initFromSavegame store and restore both rotations, and the load
 * reseeds the targets so look input continues from the loaded pose.
 */
using System;
using UnityEngine;

public class PCT_GhostCam : PCT_GhostCamBase
{
	public GameObject cameraSubContainer;

	/// <summary>
	/// Accumulated pitch, applied as cameraSubContainer's local rotation and clamped to ±85 degrees
	/// on each look step.
	/// </summary>
	public Quaternion targetRotUpDown = Quaternion.identity;

	/// <summary>
	/// Accumulated yaw, applied as this transform's rotation.
	/// </summary>
	public Quaternion targetRot = Quaternion.identity;

	private const float minCameraXRotation = -85f;

	private const float maxCameraXRotation = 85f;

	public override void LateUpdate()
	{
		mouseWheelScrollSpeed();
		Vector3 direction = default(Vector3);
		if (Input.GetKey(KeyCode.Keypad8) || Input.GetKey(KeyCode.UpArrow) || autoSpeedFwd)
		{
			direction.z += 1f;
		}
		if (Input.GetKey(KeyCode.Keypad2) || Input.GetKey(KeyCode.DownArrow) || autoSpeedBwd)
		{
			direction.z -= 1f;
		}
		if (Input.GetKey(KeyCode.Keypad4) || Input.GetKey(KeyCode.LeftArrow) || autoSpeedLeft)
		{
			direction.x -= 1f;
		}
		if (Input.GetKey(KeyCode.Keypad6) || Input.GetKey(KeyCode.RightArrow) || autoSpeedRight)
		{
			direction.x += 1f;
		}
		if (Input.GetKey(KeyCode.Keypad9) || Input.GetKey(KeyCode.PageUp) || autoSpeedUp)
		{
			direction.y += 1f;
		}
		if (Input.GetKey(KeyCode.Keypad7) || Input.GetKey(KeyCode.PageDown) || autoSpeedDown)
		{
			direction.y -= 1f;
		}
		// Controller axes add on top of key input only while the controller was the last device
		// used and no cursor is needed, so a held key plus a stick can sum to more than 1.
		if (CursorManager.singleton.WasLastUsedController() && !GlobalStateManager.checkIfCursorIsRequired(false))
		{
			Rewired.Player rewiredPlayer = GlobalStateManager.getRewiredPlayer0();
			direction.z += rewiredPlayer.GetAxis("Forward") - rewiredPlayer.GetAxis("Back");
			direction.x += rewiredPlayer.GetAxis("Right") - rewiredPlayer.GetAxis("Left");
			direction.y += rewiredPlayer.GetAxis("Sprint");
			direction.y -= rewiredPlayer.GetAxis("Action");
		}
		// RELATIVE moves along the camera's full orientation, pitch included; FIXED_PLANE uses
		// this transform's rotation, which mouse look only ever yaws, so forward stays level. Any
		// other movement type applies no translation.
		switch (cameraMovementType)
		{
		case CameraTool.eCameraMovementType.RELATIVE:
			base.transform.position += _cam.transform.rotation * (direction * Time.deltaTime * camSpeed);
			break;
		case CameraTool.eCameraMovementType.FIXED_PLANE:
			base.transform.position += base.transform.rotation * (direction * Time.deltaTime * camSpeed);
			break;
		}
		if (!CameraTool.isFrameOpen() && !GlobalStateManager.checkIfCursorIsRequired(false))
		{
			mouseLookRotation();
		}
		// Runs last so the character follows the pose computed above.
		base.LateUpdate();
	}

	private void mouseLookRotation()
	{
		bool num = CursorManager.singleton.WasLastUsedController();
		// Stick values are rates, so they are scaled by frame time (about 0.83 at 60 fps); mouse
		// deltas are already per frame and use 1.
		float num2 = (num ? (Time.deltaTime * 50f) : 1f);
		SettingsSaveData settingsData = GlobalStateManager.getSettingsData();
		// A look_sense of 10 gives a multiplier of 1; a look_sense of 5 gives 0.5.
		float num3 = settingsData.look_sense / 10f;
		float num4 = 0f;
		float num5 = 0f;
		if (!num)
		{
			num4 = Input.GetAxis("Mouse X") * mouseXSensitivity * num3;
			num5 = Input.GetAxis("Mouse Y") * mouseYSensitivity * num3;
		}
		else
		{
			Rewired.Player rewiredPlayer = GlobalStateManager.getRewiredPlayer0();
			num4 = rewiredPlayer.GetAxis("Mouse X") * num2 * mouseXSensitivity * num3;
			num5 = rewiredPlayer.GetAxis("Mouse Y") * num2 * mouseYSensitivity * num3;
		}
		if (settingsData.invert_mouse_y == 1)
		{
			num5 *= -1f;
		}
		if (settingsData.invert_mouse_x == 1)
		{
			num4 *= -1f;
		}
		targetRot *= Quaternion.Euler(0f, num4, 0f);
		// Pitch is negated because a positive X rotation in Unity tips the view downward.
		targetRotUpDown *= Quaternion.Euler(0f - num5, 0f, 0f);
		targetRotUpDown = ClampRotationAroundXAxis(targetRotUpDown);
		base.transform.rotation = targetRot;
		cameraSubContainer.transform.localRotation = targetRotUpDown;
	}

	/// <summary>
	/// Divides through by w so that a pure X rotation becomes (tan(θ/2), y, z, 1). It recovers θ as
	/// 2·atan(x), clamps it and writes tan(θ/2) back. For 100 degrees, x/w = sin50/cos50 ≈ 1.19;
	/// atan gives 50, doubled to 100, clamped to 85, and the stored x ≈ 0.916 with w = 1.
	/// </summary>
	private Quaternion ClampRotationAroundXAxis(Quaternion q)
	{
		q.x /= q.w;
		q.y /= q.w;
		q.z /= q.w;
		q.w = 1f;
		float num = 2f * (180f / (float)Math.PI) * Mathf.Atan(q.x);
		num = Mathf.Clamp(num, -85f, 85f);
		q.x = Mathf.Tan(((float)Math.PI / 180f) * num / 2f);
		return q;
	}

	public void populateSaveData(Character.ClientData.CameraToolData.SavedCameraPos data)
	{
		// Rotations are saved in w, x, y, z order; the sub-container's rotation is saved as its
		// world rotation, not its local one.
		data.pos = base.transform.position;
		data.rot_base[0] = base.transform.rotation.w;
		data.rot_base[1] = base.transform.rotation.x;
		data.rot_base[2] = base.transform.rotation.y;
		data.rot_base[3] = base.transform.rotation.z;
		data.rot_sublevel[0] = cameraSubContainer.transform.rotation.w;
		data.rot_sublevel[1] = cameraSubContainer.transform.rotation.x;
		data.rot_sublevel[2] = cameraSubContainer.transform.rotation.y;
		data.rot_sublevel[3] = cameraSubContainer.transform.rotation.z;
	}

	public void initFromSavegame(Character.ClientData.CameraToolData.SavedCameraPos data)
	{
		if (data.includePosData)
		{
			base.transform.position = data.pos;
			// Reorders the saved w, x, y, z into Quaternion's x, y, z, w constructor order. The
			// base rotation is restored first, so the localRotation read below is relative to the
			// restored parent.
			base.transform.rotation = new Quaternion(data.rot_base[1], data.rot_base[2], data.rot_base[3], data.rot_base[0]);
			cameraSubContainer.transform.rotation = new Quaternion(data.rot_sublevel[1], data.rot_sublevel[2], data.rot_sublevel[3], data.rot_sublevel[0]);
			targetRotUpDown = cameraSubContainer.transform.localRotation;
			targetRot = base.transform.rotation;
		}
	}
}
