/*
 * Orbit camera around a point-of-interest marker cube. Start places the marker at the rounded
 * camera position and backs the camera off three units. Each LateUpdate moves the camera in its
 * own frame, re-aims it at the marker and, when no forward or back input was given, pulls it back
 * to the distance it had before the move. Forward motion stops within one unit of the marker, and
 * up or down motion stops when the view is nearly vertical. movePOI shifts the marker one unit
 * along an axis, and saves store the camera pose plus the marker position.
 */
using UnityEngine;

public class PCT_GhostCamCircle : PCT_GhostCamBase
{
	/// <summary>
	/// The directions of movePOI.
	/// </summary>
	public enum ePOIMoveDir
	{
		POSITIVE_X = 0,
		NEGATIVE_X = 1,
		POSITIVE_Y = 2,
		NEGATIVE_Y = 3,
		POSITIVE_Z = 4,
		NEGATIVE_Z = 5,
	}

	private GameObject poiMarker;

	/// <summary>
	/// Set by initFromSavegame so that Start keeps the loaded pose instead of backing the camera
	/// off.
	/// </summary>
	private bool isSavegameLoad;

	/// <summary>
	/// Remembered so the visibility can be applied once a marker exists, because
	/// setVisibilityStateForPOI does nothing before then.
	/// </summary>
	private bool poiVisible = true;

	private void Start()
	{
		// A marker already exists here when initFromSavegame ran before Start.
		if (poiMarker == null)
		{
			createPOIMarker(new Vector3(Mathf.RoundToInt(base.transform.position.x), Mathf.RoundToInt(base.transform.position.y), Mathf.RoundToInt(base.transform.position.z)));
			setVisibilityStateForPOI(poiVisible);
		}
		if (!isSavegameLoad)
		{
			Vector3 position = default(Vector3);
			position.z = -3f;
			base.transform.position += base.transform.rotation * position;
			base.transform.LookAt(poiMarker.transform.position);
		}
	}

	public override void applyCamData(Character.ClientData.CameraToolData.CameraSettingsData cameraSettingsData)
	{
		base.applyCamData(cameraSettingsData);
		poiVisible = cameraSettingsData.showPOI;
		setVisibilityStateForPOI(cameraSettingsData.showPOI);
	}

	private void createPOIMarker(Vector3 pos)
	{
		if (poiMarker != null)
		{
			Debug.LogError("poi marker already created!");
		}
		// Spawns a copy of the shared cube and gives it the glow material.
		poiMarker = Object.Instantiate(ResourceDB.unityCube);
		poiMarker.transform.position = pos;
		poiMarker.GetComponent<MeshRenderer>().sharedMaterial = ResourceDB.material_glow_green;
	}

	public override void customOnDestroy()
	{
		Object.Destroy(poiMarker);
		base.customOnDestroy();
	}

	public override void LateUpdate()
	{
		mouseWheelScrollSpeed();
		Vector3 direction = default(Vector3);
		bool aboveMin = false;
		// Distance before any movement, used afterwards to hold the orbit radius.
		float poi = Vector3.Distance(poiMarker.transform.position, base.transform.position);
		if (Input.GetKey(KeyCode.Keypad8) || Input.GetKey(KeyCode.UpArrow) || autoSpeedFwd)
		{
			if (Vector3.Distance(poiMarker.transform.position, base.transform.position) > 1f)
			{
				direction.z += 1f;
				aboveMin = true;
			}
		}
		if (Input.GetKey(KeyCode.Keypad2) || Input.GetKey(KeyCode.DownArrow) || autoSpeedBwd)
		{
			direction.z -= 1f;
			aboveMin = true;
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
			// Euler X is wrapped into 0 to 360. A value between 85 and 95 means the camera looks
			// almost straight down at the marker, and moving further up is refused there; 265 to
			// 275 means it looks almost straight up, and downward moves are refused.
			float cameraXAngle = (base.transform.rotation.eulerAngles.x + 360f) % 360f;
			if (cameraXAngle < 85f || cameraXAngle > 95f)
			{
				direction.y += 1f;
			}
		}
		if (Input.GetKey(KeyCode.Keypad7) || Input.GetKey(KeyCode.PageDown) || autoSpeedDown)
		{
			float num = (base.transform.rotation.eulerAngles.x + 360f) % 360f;
			if (num < 265f || num > 275f)
			{
				direction.y -= 1f;
			}
		}
		base.transform.position += base.transform.rotation * (direction * Time.deltaTime * camSpeed);
		base.transform.LookAt(poiMarker.transform.position);
		if (!aboveMin)
		{
			// Sideways or vertical moves along the local axes push the camera off the orbit
			// sphere. After LookAt, local +Z points at the marker, so moving by the negative
			// difference restores the radius. If a radius of 10 drifts to 10.05, the factor is
			// −0.05 and the camera moves 0.05 toward the marker.
			float distanceFactor = poi - Vector3.Distance(poiMarker.transform.position, base.transform.position);
			base.transform.position += base.transform.rotation * new Vector3(0f, 0f, distanceFactor * -1f);
		}
		base.LateUpdate();
	}

	/// <summary>
	/// Takes an ePOIMoveDir value as an int; any value outside 0 to 5 leaves the marker in place.
	/// </summary>
	public void movePOI(int moveDir)
	{
		switch (moveDir)
		{
		case 0:
			poiMarker.transform.position += new Vector3(1f, 0f, 0f);
			break;
		case 1:
			poiMarker.transform.position += new Vector3(-1f, 0f, 0f);
			break;
		case 2:
			poiMarker.transform.position += new Vector3(0f, 1f, 0f);
			break;
		case 3:
			poiMarker.transform.position += new Vector3(0f, -1f, 0f);
			break;
		case 4:
			poiMarker.transform.position += new Vector3(0f, 0f, 1f);
			break;
		case 5:
			poiMarker.transform.position += new Vector3(0f, 0f, -1f);
			break;
		}
	}

	/// <summary>
	/// Visible markers go on the Default layer and hidden ones on the Handheld layer.
	/// </summary>
	public void setVisibilityStateForPOI(bool newState)
	{
		if (poiMarker == null)
		{
			return;
		}
		if (newState)
		{
			poiMarker.layer = LayerMask.NameToLayer("Default");
		}
		else
		{
			poiMarker.layer = LayerMask.NameToLayer("Handheld");
		}
	}

	/// <summary>
	/// Saves only the base rotation, w first, in rot_base, plus the marker position.
	/// </summary>
	public void populateSaveData(Character.ClientData.CameraToolData.SavedCameraPos data)
	{
		data.pos = base.transform.position;
		data.rot_base[0] = base.transform.rotation.w;
		data.rot_base[1] = base.transform.rotation.x;
		data.rot_base[2] = base.transform.rotation.y;
		data.rot_base[3] = base.transform.rotation.z;
		data.poiMarkerPos[0] = poiMarker.transform.position.x;
		data.poiMarkerPos[1] = poiMarker.transform.position.y;
		data.poiMarkerPos[2] = poiMarker.transform.position.z;
	}

	public void initFromSavegame(Character.ClientData.CameraToolData.SavedCameraPos data)
	{
		if (data.includePosData)
		{
			base.transform.position = data.pos;
			// Creating the marker here makes Start skip its own placement, and isSavegameLoad also
			// stops Start from backing the camera off.
			base.transform.rotation = new Quaternion(data.rot_base[1], data.rot_base[2], data.rot_base[3], data.rot_base[0]);
			createPOIMarker(new Vector3(data.poiMarkerPos[0], data.poiMarkerPos[1], data.poiMarkerPos[2]));
			setVisibilityStateForPOI(poiVisible);
			isSavegameLoad = true;
		}
	}
}
