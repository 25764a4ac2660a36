/*
 * Camera rig that moves freely in its own frame while a child container, _camContainer, is turned
 * every frame to face a point-of-interest marker cube. Start creates the marker at the rounded
 * camera position unless a save load already made one, and movePOI nudges the marker one unit
 * along an axis. Saves hold the rig position, the container's world rotation and the marker
 * position; the rig's own rotation is not stored.
 */
using UnityEngine;

public class PCT_GhostCamPOI : PCT_GhostCamBase
{
	public GameObject _camContainer;

	private GameObject poiMarker;

	private bool isSavegameLoad;

	/// <summary>
	/// Kept so the wanted visibility can be applied once the marker exists.
	/// </summary>
	private bool poiVisible = true;

	private void Start()
	{
		if (poiMarker == null)
		{
			createPOIMarker(new Vector3(Mathf.RoundToInt(base.transform.position.x), Mathf.RoundToInt(base.transform.position.y), Mathf.RoundToInt(base.transform.position.z)));
			setVisibilityStateForPOI(poiVisible);
		}
		// Unless a saved pose was loaded, backs the rig three units along its local −Z and faces
		// it toward the marker.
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
		// There are no distance or pitch limits here. The rig's own rotation changes only in
		// Start, so the movement axes do not follow the aim.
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
		base.transform.position += base.transform.rotation * (direction * Time.deltaTime * camSpeed);
		// Only the container turns toward the marker.
		_camContainer.transform.LookAt(poiMarker.transform.position);
		base.LateUpdate();
	}

	/// <summary>
	/// Uses the ePOIMoveDir mapping through its int value; any other value does nothing.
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
			// Hidden markers go on the CustomSnapModeTrigger layer instead of Default.
			poiMarker.layer = LayerMask.NameToLayer("CustomSnapModeTrigger");
		}
	}

	public void populateSaveData(Character.ClientData.CameraToolData.SavedCameraPos data)
	{
		data.pos = base.transform.position;
		// Saves the container's world rotation in w, x, y, z order.
		data.rot_sublevel[0] = _camContainer.transform.rotation.w;
		data.rot_sublevel[1] = _camContainer.transform.rotation.x;
		data.rot_sublevel[2] = _camContainer.transform.rotation.y;
		data.rot_sublevel[3] = _camContainer.transform.rotation.z;
		data.poiMarkerPos[0] = poiMarker.transform.position.x;
		data.poiMarkerPos[1] = poiMarker.transform.position.y;
		data.poiMarkerPos[2] = poiMarker.transform.position.z;
	}

	public void initFromSavegame(Character.ClientData.CameraToolData.SavedCameraPos data)
	{
		if (data.includePosData)
		{
			base.transform.position = data.pos;
			// Restored as a world rotation, reordered for Quaternion's x, y, z, w constructor.
			_camContainer.transform.rotation = new Quaternion(data.rot_sublevel[1], data.rot_sublevel[2], data.rot_sublevel[3], data.rot_sublevel[0]);
			createPOIMarker(new Vector3(data.poiMarkerPos[0], data.poiMarkerPos[1], data.poiMarkerPos[2]));
			setVisibilityStateForPOI(poiVisible);
			isSavegameLoad = true;
		}
	}
}
