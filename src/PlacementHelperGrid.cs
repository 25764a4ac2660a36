/*
 * Builds and drives the placement preview. A grid of footprint elements is parented under the
 * previewed object, a light grows with its size, a separate helper marks the surface hit, and
 * highlight boxes mark the objects it touches. InstantiatePlacementGrid creates the grid and calls
 * SetBuildable. Collision reports then spawn or refresh PlacementHelperCollision boxes. LateUpdate
 * fades in the light, hides the helper when no collision came this frame and removes expired
 * boxes. OnDestroy cleans up the boxes and helper, which are not children of the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlacementHelperGrid : MonoBehaviour
{
	public PlacementHelperElement placementHelperElementTemplate;

	public MeshRenderer placementHelperVolumeTemplate;

	public PlacementHelperCollision placementHelperCollisionTemplate;

	public Material defaultPlacementGridMaterial;

	public Material simplifiedPlacementGridMaterial;

	public Light placementLight;

	public Transform placementGridHelper;

	private Vector3Int elementSize;

	private PlacementHelperElement[,] placementHelperGridElements;

	public BuildableObjectTemplate originTemplate;

	private bool hasOriginBoGO;

	private float lightIntensity;

	private bool isSimple;

	private List<PlacementHelperCollision> activeCollisions = new List<PlacementHelperCollision>();

	private float lastCollisionTime;

	public void Awake()
	{
		placementHelperElementTemplate.gameObject.SetActive(value: false);
		// The helper is moved to the scene root so it can be placed in world space. OnDestroy
		// removes it only if it is still unparented.
		if ((bool)placementGridHelper)
		{
			placementGridHelper.transform.SetParent(null);
		}
	}

	public static PlacementHelperGrid InstantiatePlacementGrid(BuildableObjectTemplate originTemplate, GameObject buildableToPreview)
	{
		if ((bool)originTemplate)
		{
			PlacementHelperGrid placementHelperGrid = Object.Instantiate(ResourceDB.resourceLinker.placementHelperGrid);
			placementHelperGrid.name = ResourceDB.resourceLinker.placementHelperGrid.name;
			// The prefab's light intensity is saved and the light starts at zero. LateUpdate sets
			// it back to the saved value times the grid's X scale.
			placementHelperGrid.lightIntensity = placementHelperGrid.placementLight.intensity;
			placementHelperGrid.placementLight.intensity = 0f;
			placementHelperGrid.placementLight.gameObject.SetActive(value: true);
			placementHelperGrid.SetBuildable(originTemplate, buildableToPreview);
			placementHelperGrid.originTemplate = originTemplate;
			return placementHelperGrid;
		}
		return null;
	}

	public static PlacementHelperGrid InstantiatePlacementGridForTablet()
	{
		PlacementHelperGrid placementHelperGrid = Object.Instantiate(ResourceDB.resourceLinker.placementHelperGrid);
		placementHelperGrid.name = ResourceDB.resourceLinker.placementHelperGrid.name + " - For Tablet";
		// The tablet variant skips SetBuildable. It has no elements, a saved light intensity of 0
		// and hasOriginBoGO false, so its collision boxes get the full-volume keyword.
		Object.Destroy(placementHelperGrid.placementGridHelper.gameObject);
		placementHelperGrid.placementGridHelper = null;
		return placementHelperGrid;
	}

	public void OnBuildableObjectCollision(BuildableObjectGO buildableCollision, Vector3 position, Vector3 normal)
	{
		lastCollisionTime = Time.time;
		bool flag = false;
		foreach (PlacementHelperCollision activeCollision in activeCollisions)
		{
			// A buildable that already has boxes only gets its time refreshed. Every active box,
			// whatever it belongs to, moves to the new hit point and normal.
			if (activeCollision.buildableObject == buildableCollision)
			{
				activeCollision.collisionTime = lastCollisionTime;
				flag = true;
			}
			activeCollision.SetCollision(position, normal);
		}
		Vector3 v = SnapToCardinalDirection(normal);
		if ((bool)placementGridHelper)
		{
			placementGridHelper.rotation = Quaternion.FromToRotation(Vector3.up, v);
			// The helper's up axis is turned to the snapped normal and the helper is pushed half a
			// unit out from the hit point.
			placementGridHelper.position = position + placementGridHelper.transform.up * 0.5f;
			placementGridHelper.gameObject.SetActive(value: true);
		}
		if (!flag)
		{
			// New boxes are created one per AABB in the buildable's linked chain. A null buildable
			// produces none. They are instantiated without a parent, so this grid tracks and
			// destroys them.
			for (AABB3D aABB3D = (buildableCollision ? buildableCollision.aabb : null); aABB3D != null; aABB3D = aABB3D.next)
			{
				PlacementHelperCollision placementHelperCollision = Object.Instantiate(placementHelperCollisionTemplate);
				placementHelperCollision.gameObject.SetActive(value: true);
				placementHelperCollision.SetBuildable(buildableCollision, hasOriginBoGO, aABB3D);
				placementHelperCollision.SetCollision(position, normal);
				placementHelperCollision.collisionTime = lastCollisionTime;
				activeCollisions.Add(placementHelperCollision);
			}
		}
	}

	/// <summary>
	/// Returns the unit axis of the largest component, keeping its sign. Ties go to the later axis:
	/// (1,1,0) gives (0,1,0) and (0.5,0.2,0.5) gives (0,0,1). A zero vector gives (0,0,1), because
	/// Mathf.Sign(0) is 1.
	/// </summary>
	public static Vector3 SnapToCardinalDirection(Vector3 v)
	{
		if (Mathf.Abs(v.x) > Mathf.Abs(v.y))
		{
			if (Mathf.Abs(v.x) > Mathf.Abs(v.z))
			{
				return new Vector3(Mathf.Sign(v.x), 0f, 0f);
			}
			return new Vector3(0f, 0f, Mathf.Sign(v.z));
		}
		if (Mathf.Abs(v.y) > Mathf.Abs(v.z))
		{
			return new Vector3(0f, Mathf.Sign(v.y), 0f);
		}
		return new Vector3(0f, 0f, Mathf.Sign(v.z));
	}

	protected void SetBuildable(BuildableObjectTemplate originTemplate, GameObject buildableToPreview)
	{
		hasOriginBoGO = true;
		Vector3Int size = originTemplate.size;
		elementSize = size;
		isSimple = size.x <= 1 && size.y <= 1 && size.z <= 1;
		if (buildableToPreview != null)
		{
			base.transform.SetParent(buildableToPreview.transform);
		}
		base.transform.localRotation = Quaternion.identity;
		// Centres the footprint on the parent. For size.x = 3 the offset is -1, so cells placed at
		// 0, 1 and 2 end up at -1, 0 and 1.
		base.transform.localPosition = new Vector3((float)size.x * -0.5f + 0.5f, 0f, (float)size.z * -0.5f + 0.5f);
		if (!originTemplate.canBeRotatedAroundXAxis)
		{
			Material element_material = (isSimple ? simplifiedPlacementGridMaterial : defaultPlacementGridMaterial);
			// Elements are built only for templates that cannot rotate around X, with one per x,z
			// cell. Otherwise the array stays null, and SetTint checks for that.
			placementHelperGridElements = new PlacementHelperElement[size.x, size.z];
			float y = placementHelperElementTemplate.transform.localPosition.y;
			for (int i = 0; i < size.x; i++)
			{
				for (int j = 0; j < size.z; j++)
				{
					Vector3 localPosition = new Vector3(i, y, j);
					PlacementHelperElement placementHelperElement = Object.Instantiate(placementHelperElementTemplate, Vector3.zero, placementHelperElementTemplate.transform.localRotation, base.transform);
					placementHelperElement.transform.localPosition = localPosition;
					string element_name = string.Concat("[", i, "][", j, "] ", placementHelperElementTemplate.name);
					placementHelperElement.Setup(originTemplate.hasToBeOnFoundation, element_name, element_material, isSimple);
					placementHelperGridElements[i, j] = placementHelperElement;
				}
			}
		}
		// The light range grows by half the largest dimension, capped at 3. Size (4,2,8) adds 3
		// and size (2,1,2) adds 1. A 1×1×1 template adds nothing.
		float num = (isSimple ? 0f : Mathf.Min(3f, (float)Mathf.Max(size.x, size.y, size.z) * 0.5f));
		placementLight.range += num;
		if (isSimple)
		{
			placementLight.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		}
		else
		{
			// Places the light at the centre of the footprint volume in local space. Size (4,2,8)
			// gives (1.5,1,3.5).
			placementLight.transform.localPosition = new Vector3((float)size.x * 0.5f - 0.5f, (float)size.y * 0.5f, (float)size.z * 0.5f - 0.5f);
		}
	}

	public void LateUpdate()
	{
		float num = lightIntensity * base.transform.lossyScale.x;
		placementLight.intensity = num;
		// Time.time is fixed within a frame, so a collision reported earlier in the same frame
		// gives a difference of 0 and keeps the helper visible. Any frame without a report hides
		// it.
		if ((bool)placementGridHelper && Time.time - lastCollisionTime > float.Epsilon && placementGridHelper.gameObject.activeSelf)
		{
			placementGridHelper.gameObject.SetActive(value: false);
		}
		foreach (PlacementHelperCollision activeCollision in activeCollisions)
		{
			if (Time.time - activeCollision.collisionTime > activeCollision.collisionLife)
			{
				Object.Destroy(activeCollision.gameObject);
				// Removing an item inside foreach would break the enumerator, so the loop stops at
				// once. At most one expired box is removed per frame.
				activeCollisions.Remove(activeCollision);
				break;
			}
		}
	}

	public void OnDestroy()
	{
		foreach (PlacementHelperCollision activeCollision in activeCollisions)
		{
			if ((bool)activeCollision && (bool)activeCollision.gameObject)
			{
				Object.Destroy(activeCollision.gameObject);
			}
		}
		// A helper that was re-parented elsewhere is left alone. The tablet variant has already
		// cleared it.
		if ((bool)placementGridHelper && placementGridHelper.transform.parent == null)
		{
			Object.Destroy(placementGridHelper.gameObject);
			placementGridHelper = null;
		}
	}

	public void SetTint(BuildableObjectGO.eBuildableTint tint)
	{
		Color value = ((tint == BuildableObjectGO.eBuildableTint.BUILDABLE) ? ResourceDB.resourceLinker.placementTintBuildable : ResourceDB.resourceLinker.placementTintNotBuildable);
		placementLight.color = value;
		foreach (PlacementHelperCollision activeCollision in activeCollisions)
		{
			if ((bool)activeCollision)
			{
				activeCollision.SetTint(value);
			}
		}
		// Simple grids, and grids without elements, only update the light and the collision boxes.
		if (isSimple || placementHelperGridElements == null)
		{
			return;
		}
		for (int i = 0; i < elementSize.x; i++)
		{
			for (int j = 0; j < elementSize.z; j++)
			{
				PlacementHelperElement placementHelperElement = placementHelperGridElements[i, j];
				if ((bool)placementHelperElement)
				{
					placementHelperElement.SetTint(tint);
				}
			}
		}
	}
}
