/*
 * Renders one footprint cell of the placement grid and tints it each frame. The tint comes from
 * the stored buildable state and, for objects that must sit on a foundation, from the terrain
 * below the cell. Setup must run first: it names the cell, gives it its material, activates it and
 * hides both icons. SetTint only stores the state; LateUpdate applies it.
 */
using UnityEngine;

public class PlacementHelperElement : MonoBehaviour
{
	public MeshRenderer gridMesh;

	public GameObject gridIconValid;

	public MeshRenderer gridIconValidMesh;

	public GameObject gridIconInvalid;

	public MeshRenderer gridIconInvalidMesh;

	private bool hasToBeOnFoundation;

	private bool isSimple;

	private BuildableObjectGO.eBuildableTint currentTint;

	public void Setup(bool bgoHasToBeOnFoundation, string element_name, Material element_material, bool is_simple)
	{
		base.name = element_name;
		gridMesh.material = element_material;
		isSimple = is_simple;
		base.gameObject.SetActive(value: true);
		hasToBeOnFoundation = bgoHasToBeOnFoundation;
		gridIconInvalid.SetActive(value: false);
		gridIconValid.SetActive(value: false);
	}

	public void SetTint(BuildableObjectGO.eBuildableTint tint)
	{
		currentTint = tint;
	}

	public void LateUpdate()
	{
		// Rendering stops once exit to the main menu has been requested.
		if (!GameRoot.ExitToMainMenuCalled)
		{
			UpdateRendering();
		}
	}

	private bool CheckFoundationValid()
	{
		bool result = true;
		if (hasToBeOnFoundation)
		{
			Vector3 position = base.transform.position;
			int terrainVertexWorldCoordX = Mathf.FloorToInt(position.x);
			// Samples the terrain cell just below the element. The +0.1 keeps a y slightly under a
			// whole number from dropping a level: y = 5.95 and y = 6.0 both sample level 5.
			int terrainVertexWorldCoordY = Mathf.FloorToInt(position.y + 0.1f) - 1;
			int terrainVertexWorldCoordZ = Mathf.FloorToInt(position.z);
			// A terrain value of at least 128 counts as a valid foundation. Elements that do not
			// need a foundation always count as valid.
			result = ChunkManager.getTerrainDataForWorldCoord(terrainVertexWorldCoordX, terrainVertexWorldCoordY, terrainVertexWorldCoordZ, out Chunk _, out uint _) >= 128;
		}
		return result;
	}

	private void UpdateRendering()
	{
		bool canStartFoundation = CheckFoundationValid();
		// A buildable tint gives the buildable colour if the foundation is valid or not needed,
		// and the missing-foundation colour otherwise. Any other tint gives the not-buildable
		// colour.
		Color value = ((currentTint == BuildableObjectGO.eBuildableTint.BUILDABLE) ? ((canStartFoundation || !hasToBeOnFoundation) ? ResourceDB.resourceLinker.placementTintBuildable : ResourceDB.resourceLinker.placementTintMissingFoundation) : ResourceDB.resourceLinker.placementTintNotBuildable);
		gridMesh.material.SetColor(GlobalStaticCache.s_ShaderProperty_Color, value);
		if (hasToBeOnFoundation)
		{
			gridIconValidMesh.material.SetColor(GlobalStaticCache.s_ShaderProperty_Color, value);
			gridIconInvalidMesh.material.SetColor(GlobalStaticCache.s_ShaderProperty_Color, value);
			// When a foundation is required, the valid icon always shows and the invalid icon is
			// added only while the foundation is missing.
			gridIconInvalid.SetActive(!canStartFoundation);
			gridIconValid.SetActive(value: true);
		}
	}
}
