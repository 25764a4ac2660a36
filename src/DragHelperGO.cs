/*
 * Keeps five helper colliders with their objects; setMode turns on at most one of them to match
 * the current drag build setup, and disableAllCollider turns them all off. setMode chooses by
 * build type, drag mode, wall lock, pipe mode and camera flag, rescales the two horizontal planes
 * and their shared material from scales recorded in Awake, and orients the slope helper. Awake
 * must run before setMode, because it fills those scales and the shared material.
 */
using UnityEngine;

public class DragHelperGO : MonoBehaviour
{
	public BoxCollider collider_area_xz;
	public BoxCollider collider_area_xz_elevated;
	public BoxCollider collider_wall_x;
	public BoxCollider collider_wall_z;
	public BoxCollider collider_slope;

	public GameObject go_area_xz;
	public GameObject go_area_xz_elevated;
	public GameObject go_wall_x;
	public GameObject go_wall_z;
	public GameObject go_slope;

	/// <summary>
	/// Inputs of the last applied setMode call; the -1 starting values keep the first call from
	/// returning early unless every compared input matches them.
	/// </summary>
	int lastSetDragType = -1;
	int lastSetWallLock = -1;
	int lastSetDragMode = -1;
	int lastSetPipeMode = -1;
	bool lastSetCameraBelowDragArea = false;
	
	/// <summary>
	/// Prefab scales recorded in Awake; every rescale multiplies these rather than the current
	/// scale, so repeated calls do not compound.
	/// </summary>
	Vector3 scale_area_xz = Vector3.one;
	Vector3 scale_area_xz_elevated = Vector3.one;

	/// <summary>
	/// One material instance used by both horizontal planes, so a single SetTextureScale call
	/// retiles both.
	/// </summary>
	private Material material_scaled_plane_xz;
	
	void Awake ()
	{
		disableAllCollider ();

		scale_area_xz = go_area_xz.transform.localScale;
		scale_area_xz_elevated = go_area_xz_elevated.transform.localScale;
		
		// Reading .material gives this renderer its own copy; assigning that copy as
		// sharedMaterial on both planes makes them share one instance, so tiling changes stay off
		// the original asset.
		material_scaled_plane_xz = go_area_xz.GetComponent<MeshRenderer> ().material;
		go_area_xz.GetComponent<MeshRenderer> ().sharedMaterial = material_scaled_plane_xz;
		go_area_xz_elevated.GetComponent<MeshRenderer> ().sharedMaterial = material_scaled_plane_xz;
	}

	public void setMode (BuildableObjectTemplate bot, BuildingManager.BuildOrientation buildOrientationY, Quaternion buildOrientationUnlocked, BuildableObjectTemplate.DragBuildType dragBuildType, int dragWallLock, int dragMode, bool cameraBelowDragArea, int dragPipeMode, Quaternion dragSlopeAngle, int dragSlopeOrientationY, Quaternion dragSlopeOrientationUnlocked, float dragPlanScaleModifier)
	{
		// Only type, wall lock, drag mode, camera flag and pipe mode are compared; a change in
		// template, orientation, slope values or scale modifier alone keeps the current helpers.
		if (
			(int)dragBuildType == lastSetDragType &&
			lastSetWallLock == dragWallLock &&
			lastSetDragMode == dragMode &&
			lastSetCameraBelowDragArea == cameraBelowDragArea &&
			lastSetPipeMode == dragPipeMode
		) {
			return;
		}

		// Without a template the height stays 1; with one, BuildingManager supplies the oriented
		// height that lifts the elevated plane.
		int objectWidthX = 1;
		int objectHeight_y = 1;
		int objectWidthZ = 1;

		if (bot != null) {
			BuildingManager.getWidthFromOrientation (bot, buildOrientationY, buildOrientationUnlocked, out objectWidthX, out objectHeight_y, out objectWidthZ);
		}

		// Clearing everything first lets each branch enable only its own helper; a branch that
		// only logs a warning leaves all helpers off.
		disableAllCollider ();

		// With cameraBelowDragArea the elevated plane is shown and raised to the object height,
		// e.g. 3 for a template 3 high; otherwise the ground plane is shown.
		if (dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor && dragMode == 0) {
			if (cameraBelowDragArea) {
				collider_area_xz_elevated.enabled = true;
				go_area_xz_elevated.transform.localPosition = new Vector3 (0.0f, objectHeight_y, 0.0f);
				go_area_xz_elevated.SetActive (true);
			} else {
				collider_area_xz.enabled = true;
				go_area_xz.SetActive (true);
			}

			// Both planes are rescaled whichever is shown, and tiling follows the ground plane's
			// base scale: a base of 10 x 1 x 10 with modifier 2 gives 20 x 1 x 20 and tiling 20 by
			// 20.
			go_area_xz_elevated.transform.localScale = new Vector3 (scale_area_xz_elevated.x * dragPlanScaleModifier, scale_area_xz_elevated.y, scale_area_xz_elevated.z * dragPlanScaleModifier);
			go_area_xz.transform.localScale = new Vector3 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.y, scale_area_xz.z * dragPlanScaleModifier);
			material_scaled_plane_xz.SetTextureScale ("_TextureY", new Vector2 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.z * dragPlanScaleModifier));
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Line) {
			if (cameraBelowDragArea) {
				collider_area_xz_elevated.enabled = true;
				go_area_xz_elevated.transform.localPosition = new Vector3 (0.0f, objectHeight_y, 0.0f);
				go_area_xz_elevated.SetActive (true);
			} else {
				collider_area_xz.enabled = true;
				go_area_xz.SetActive (true);
			}

			go_area_xz_elevated.transform.localScale = new Vector3 (scale_area_xz_elevated.x * dragPlanScaleModifier, scale_area_xz_elevated.y, scale_area_xz_elevated.z * dragPlanScaleModifier);
			go_area_xz.transform.localScale = new Vector3 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.y, scale_area_xz.z * dragPlanScaleModifier);
			material_scaled_plane_xz.SetTextureScale ("_TextureY", new Vector2 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.z * dragPlanScaleModifier));
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor && dragMode == 1) {
			if (dragWallLock == 0) {
				collider_wall_x.enabled = true;
				go_wall_x.SetActive (true);
			} else if (dragWallLock == 1) {
				collider_wall_z.enabled = true;
				go_wall_z.SetActive (true);
			} else {
				Debug.LogWarning ("MISSING IMPLEMENTATION!");
			}
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Slope) {
			if (dragWallLock == 0) {
				collider_wall_x.enabled = true;
				go_wall_x.SetActive (true);
			} else if (dragWallLock == 1) {
				collider_wall_z.enabled = true;
				go_wall_z.SetActive (true);
			} else {
				Debug.LogWarning ("MISSING IMPLEMENTATION!");
			}
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.XYZ_Pipes) {
			// Pipe modes 0 and 2 drag on a horizontal plane and mode 1 on a wall; other modes only
			// log a warning.
			if (dragPipeMode == 0 || dragPipeMode == 2) {
				if (cameraBelowDragArea) {
					collider_area_xz_elevated.enabled = true;
					go_area_xz_elevated.transform.localPosition = new Vector3 (0.0f, objectHeight_y, 0.0f);
					go_area_xz_elevated.SetActive (true);
				} else {
					collider_area_xz.enabled = true;
					go_area_xz.SetActive (true);
				}
				go_area_xz_elevated.transform.localScale = new Vector3 (scale_area_xz_elevated.x * dragPlanScaleModifier, scale_area_xz_elevated.y, scale_area_xz_elevated.z * dragPlanScaleModifier);
				go_area_xz.transform.localScale = new Vector3 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.y, scale_area_xz.z * dragPlanScaleModifier);
				material_scaled_plane_xz.SetTextureScale ("_TextureY", new Vector2 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.z * dragPlanScaleModifier));
			} else if (dragPipeMode == 1) {
				if (dragWallLock == 0) {
					collider_wall_x.enabled = true;
					go_wall_x.SetActive (true);
				} else if (dragWallLock == 1) {
					collider_wall_z.enabled = true;
					go_wall_z.SetActive (true);
				} else {
					Debug.LogWarning ("MISSING IMPLEMENTATION!");
				}
			} else {
				Debug.LogWarning ("MISSING IMPLEMENTATION!");
			}
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope) {
			collider_slope.enabled = true;

			go_slope.transform.localPosition = Vector3.zero;
			go_slope.SetActive (true);
			// This branch reads bot, so a template is required. Fixed-rotation objects keep only
			// the slope's X angle plus 90 degrees of yaw per orientation step, e.g. step 3 gives
			// 270; others get the slope angle rotated by the unlocked orientation.
			if (!bot.canBeRotatedAroundXAxis) {
				go_slope.transform.rotation = Quaternion.Euler (dragSlopeAngle.eulerAngles.x, 90.0f * dragSlopeOrientationY, 0);
			} else {
				go_slope.transform.rotation = dragSlopeOrientationUnlocked * dragSlopeAngle;
			}
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.Y_Line) {
			if (dragWallLock == 0) {
				collider_wall_x.enabled = true;
				go_wall_x.SetActive (true);
			} else if (dragWallLock == 1) {
				collider_wall_z.enabled = true;
				go_wall_z.SetActive (true);
			} else {
				Debug.LogWarning ("MISSING IMPLEMENTATION!");
			}
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.Line) {

			// Fixed-rotation objects rebuild their orientation from the 90-degree step, e.g. step
			// 2 gives a 180-degree yaw, before the drag axis is rotated by it.
			if (!bot.canBeRotatedAroundXAxis) {
				buildOrientationUnlocked = Quaternion.Euler (0.0f, (int)buildOrientationY * 90.0f, 0.0f);
			}
			Vector3 lineDirection = Vector3.zero;
			if (bot.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.X) {
				lineDirection = buildOrientationUnlocked * new Vector3 (1, 0, 0);
			} else if (bot.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.Y) {
				lineDirection = buildOrientationUnlocked * new Vector3 (0, 1, 0);
			} else if (bot.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.Z) {
				lineDirection = buildOrientationUnlocked * new Vector3 (0, 0, 1);
			}
			// A rotated unit axis keeps length 1, so |y| above 0.9 means nearly vertical and picks
			// a wall; any other direction, including zero when the axis is none of X, Y, Z, picks
			// a horizontal plane.
			if (Mathf.Abs (lineDirection.y) > 0.9f) {
				if (dragWallLock == 0) {
					collider_wall_x.enabled = true;
					go_wall_x.SetActive (true);
				} else if (dragWallLock == 1) {
					collider_wall_z.enabled = true;
					go_wall_z.SetActive (true);
				} else {
					Debug.LogWarning ("MISSING IMPLEMENTATION!");
				}
			} else {
				if (cameraBelowDragArea) {
					collider_area_xz_elevated.enabled = true;
					go_area_xz_elevated.transform.localPosition = new Vector3 (0.0f, objectHeight_y, 0.0f);
					go_area_xz_elevated.SetActive (true);
				} else {
					collider_area_xz.enabled = true;
					go_area_xz.SetActive (true);
				}

				go_area_xz_elevated.transform.localScale = new Vector3 (scale_area_xz_elevated.x * dragPlanScaleModifier, scale_area_xz_elevated.y, scale_area_xz_elevated.z * dragPlanScaleModifier);
				go_area_xz.transform.localScale = new Vector3 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.y, scale_area_xz.z * dragPlanScaleModifier);
				material_scaled_plane_xz.SetTextureScale ("_TextureY", new Vector2 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.z * dragPlanScaleModifier));
			}
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.Plane) {
			Quaternion planeRotationOffset = Quaternion.identity;
			// Each flag finds the axis missing from the pair: no X selects a 90-degree turn about
			// Z, no Y no turn, no Z a 90-degree turn about X; the offset is then rotated by the
			// unlocked orientation.
			bool axesAreMixed = bot.dragModePlane_dragAxis01 != BuildableObjectTemplate.DragAxis.X && bot.dragModePlane_dragAxis02 != BuildableObjectTemplate.DragAxis.X;
			bool axis01IsXZ = bot.dragModePlane_dragAxis01 != BuildableObjectTemplate.DragAxis.Y && bot.dragModePlane_dragAxis02 != BuildableObjectTemplate.DragAxis.Y;
			bool axis02IsXZ = bot.dragModePlane_dragAxis01 != BuildableObjectTemplate.DragAxis.Z && bot.dragModePlane_dragAxis02 != BuildableObjectTemplate.DragAxis.Z;
			if (axesAreMixed) {
				planeRotationOffset = Quaternion.Euler (0, 0, 90);
			} else if (axis01IsXZ) {
				planeRotationOffset = Quaternion.Euler (0, 0, 0);
			} else if (axis02IsXZ) {
				planeRotationOffset = Quaternion.Euler (90, 0, 0);
			}
			collider_slope.enabled = true;
			// Rotation is set in world space, while the position, half a unit up, is local.
			go_slope.transform.rotation = buildOrientationUnlocked * planeRotationOffset;
			go_slope.transform.localPosition = new Vector3(0, 0.5f, 0);
			go_slope.SetActive (true);
		} else if (dragBuildType == BuildableObjectTemplate.DragBuildType.DataCables) {
			if (bot.canBeRotatedAroundXAxis) {
				Debug.LogError ("MISSING IMPLEMENTATION!");
			}

			if (!bot.canBeRotatedAroundXAxis) {
				buildOrientationUnlocked = Quaternion.Euler (0.0f, (int)buildOrientationY * 90.0f, 0.0f);
			}
			// Drag mode 0 follows the object's X axis and mode 1 its Y axis; other modes leave the
			// direction zero, which picks a horizontal plane below.
			Vector3 lineDirection = Vector3.zero;
			if (dragMode == 0) {
				lineDirection = buildOrientationUnlocked * new Vector3 (1, 0, 0);
			} else if (dragMode == 1) {
				lineDirection = buildOrientationUnlocked * new Vector3 (0, 1, 0);
			}
			if (Mathf.Abs (lineDirection.y) > 0.9f) {
				if (dragWallLock == 0) {
					collider_wall_x.enabled = true;
					go_wall_x.SetActive (true);
				} else if (dragWallLock == 1) {
					collider_wall_z.enabled = true;
					go_wall_z.SetActive (true);
				} else {
					Debug.LogWarning ("MISSING IMPLEMENTATION!");
				}
			} else {
				if (cameraBelowDragArea) {
					collider_area_xz_elevated.enabled = true;
					go_area_xz_elevated.transform.localPosition = new Vector3 (0.0f, objectHeight_y, 0.0f);
					go_area_xz_elevated.SetActive (true);
				} else {
					collider_area_xz.enabled = true;
					go_area_xz.SetActive (true);
				}
				go_area_xz_elevated.transform.localScale = new Vector3 (scale_area_xz_elevated.x * dragPlanScaleModifier, scale_area_xz_elevated.y, scale_area_xz_elevated.z * dragPlanScaleModifier);
				go_area_xz.transform.localScale = new Vector3 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.y, scale_area_xz.z * dragPlanScaleModifier);
				material_scaled_plane_xz.SetTextureScale ("_TextureY", new Vector2 (scale_area_xz.x * dragPlanScaleModifier, scale_area_xz.z * dragPlanScaleModifier));
			}
		} else {
			Debug.LogWarning ("MISSING IMPLEMENTATION!");
		}

		// Stored only after a helper has been set up, so the next call with the same compared
		// inputs returns early.
		lastSetDragType = (int)dragBuildType;
		lastSetWallLock = dragWallLock;
		lastSetDragMode = dragMode;
		lastSetCameraBelowDragArea = cameraBelowDragArea;
	}

	// disables simulation and renders invisible
	public void disableAllCollider ()
	{
		// Called from Awake and at the start of each applied setMode. A direct call hides
		// everything without clearing the stored inputs, so a following setMode with unchanged
		// inputs returns early and leaves all helpers hidden.
		collider_area_xz.enabled = false;
		collider_area_xz_elevated.enabled = false;
		collider_wall_x.enabled = false;
		collider_wall_z.enabled = false;
		collider_slope.enabled = false;

		go_area_xz.SetActive (false);
		go_area_xz_elevated.SetActive (false);
		go_wall_x.SetActive (false);
		go_wall_z.SetActive (false);
		go_slope.SetActive (false);
	}
}
