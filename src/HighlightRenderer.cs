/*
 * Draws placement highlights as overlay meshes with outlines. The overlay and outline are clipped
 * to an axis-aligned box through the shader bounds properties. The highlight type chooses the
 * tint, clipped material, fallback material and overlay material through parallel switch methods.
 * Init must run first, because it creates the shared property block and the material copies that
 * the draw methods read. RenderClipped and RenderPowerlineArray work out the inputs and pass each
 * draw to InternalRenderClipped.
 */
using UnityEngine;

public class HighlightRenderer
{
	public enum eHiglightType
	{
		VALID,
		INVALID,
		NEUTRAL
	}

	/// <summary>
	/// A single block is shared by every draw. InternalRenderHighlightOnly passes it on unchanged,
	/// so it carries whatever bounds the last clipped draw set.
	/// </summary>
	private static MaterialPropertyBlock reusedMPB;

	private static int shaderPropertyBoundsMin;

	private static int shaderPropertyBoundsMax;

	private static int defaultLayer;

	private static Material materialInteractableOverlay;

	private static Material materialNonInteractableOverlay;

	private static Material materialNeutralOverlay;

	public static void Init()
	{
		reusedMPB = new MaterialPropertyBlock();
		shaderPropertyBoundsMin = Shader.PropertyToID("_OutlineBoundsMin");
		shaderPropertyBoundsMax = Shader.PropertyToID("_OutlineBoundsMax");
		defaultLayer = GlobalStaticCache.s_Layer_Default;
		// Instantiate makes copies of the overlay materials, so changes to the copies do not alter
		// the shared assets.
		materialInteractableOverlay = Object.Instantiate(ResourceDB.material_interactable_overlay);
		materialNonInteractableOverlay = Object.Instantiate(ResourceDB.material_non_interactable_overlay);
		materialNeutralOverlay = Object.Instantiate(ResourceDB.material_neutral_overlay);
	}

	public static void RenderClipped(MeshFilter meshFilter, Bounds clippingBounds, eHiglightType highlightType = eHiglightType.VALID, int submeshIndex = 0)
	{
		// Without a mesh filter, a centre-pivot cube scaled to 1.1 times the bounds is drawn with
		// an unclipped placeholder material. For example, bounds of size (2,1,3) give a cube of
		// size (2.2,1.1,3.3).
		if ((bool)meshFilter)
		{
			Color outlineColor = getOutlineColor(highlightType);
			Material clippedOverlayMaterial = getClippedOverlayMaterial(highlightType);
			InternalRenderClipped(meshFilter.sharedMesh, meshFilter.transform.localToWorldMatrix, clippingBounds, clippedOverlayMaterial, outlineColor, submeshIndex);
			return;
		}
		Material fallbackMaterial = getFallbackMaterial(highlightType);
		Matrix4x4 matrix = Matrix4x4.TRS(clippingBounds.center, Quaternion.identity, clippingBounds.size * 1.1f);
		Graphics.DrawMesh(ResourceDB.mesh_cubeCenterPivot, matrix, fallbackMaterial, defaultLayer);
	}

	public static void RenderPowerlineArray(BuildableObjectGO[] gameObjects, Mesh meshContainer, Matrix4x4[] matrices, int count, eHiglightType highlightType)
	{
		// The call is skipped if the arrays differ in length or count is larger than them. Null
		// objects, and objects without a connector mesh, are skipped one by one.
		if (gameObjects.Length != matrices.Length)
		{
			return;
		}
		if (count > gameObjects.Length)
		{
			return;
		}
		Bounds bounds = meshContainer.bounds;
		Vector3[] points = new Vector3[2] { bounds.min, bounds.max };
		Color outlineColor = getOutlineColor(highlightType);
		Material clippedOverlayMaterial = getClippedOverlayMaterial(highlightType);
		for (int i = 0; i < count; i++)
		{
			BuildableObjectGO buildableObjectGO = gameObjects[i];
			if (!(buildableObjectGO == null))
			{
				MeshFilter powerlineConnectorMeshFilter = buildableObjectGO.GetPowerlineConnectorMeshFilter();
				if (!(powerlineConnectorMeshFilter == null))
				{
					// Each clipping box is the axis-aligned box around the container mesh's min
					// and max corners after transformation by that entry's matrix.
					Bounds clippingBounds = GeometryUtility.CalculateBounds(points, matrices[i]);
					if ((bool)powerlineConnectorMeshFilter)
					{
						InternalRenderClipped(powerlineConnectorMeshFilter.sharedMesh, powerlineConnectorMeshFilter.transform.localToWorldMatrix, clippingBounds, clippedOverlayMaterial, outlineColor);
					}
				}
			}
		}
	}

	public static void InternalRenderClipped(Mesh mesh, Matrix4x4 matrix, Bounds clippingBounds, Material clipped_overlay_material, Color outlineColor, int submeshIndex = 0)
	{
		reusedMPB.SetVector(shaderPropertyBoundsMin, clippingBounds.min);
		reusedMPB.SetVector(shaderPropertyBoundsMax, clippingBounds.max);
		// Draws with no shadows in the default layer for the current camera, then draws the
		// outline with the same clipping bounds and submesh.
		Graphics.DrawMesh(mesh, matrix, clipped_overlay_material, defaultLayer, Camera.current, submeshIndex, reusedMPB, castShadows: false, receiveShadows: false);
		Knife.PostProcessing.OutlineRenderer.DrawOutlineClipped(mesh, matrix, outlineColor, clippingBounds, submeshIndex);
	}

	public static void InternalRenderHighlightOnly(Mesh mesh, Matrix4x4 matrix, Material overlay_material, int submeshIndex = 0)
	{
		Graphics.DrawMesh(mesh, matrix, overlay_material, defaultLayer, Camera.current, submeshIndex, reusedMPB, castShadows: false, receiveShadows: false);
	}

	public static Color getOutlineColor(eHiglightType highlightType)
	{
		switch (highlightType)
		{
		case eHiglightType.VALID:
			return ResourceDB.resourceLinker.placementTintBuildable;
		case eHiglightType.INVALID:
			return ResourceDB.resourceLinker.placementTintNotBuildable;
		// Any type other than VALID or INVALID gets the neutral tint. The fallback default is
		// green, while the clipped and overlay defaults are neutral.
		default:
			return ResourceDB.resourceLinker.placementTintNeutral;
		}
	}

	public static Material getFallbackMaterial(eHiglightType highlightType)
	{
		return highlightType switch
		{
			eHiglightType.VALID => ResourceDB.material_placeholder_green, 
			eHiglightType.INVALID => ResourceDB.material_placeholder_red, 
			eHiglightType.NEUTRAL => ResourceDB.material_placeholder_yellow, 
			_ => ResourceDB.material_placeholder_green, 
		};
	}

	public static Material getClippedOverlayMaterial(eHiglightType highlightType)
	{
		return highlightType switch
		{
			eHiglightType.VALID => ResourceDB.material_clipped_interactable_overlay, 
			eHiglightType.INVALID => ResourceDB.material_clipped_non_interactable_overlay, 
			eHiglightType.NEUTRAL => ResourceDB.material_clipped_neutral_overlay, 
			_ => ResourceDB.material_clipped_neutral_overlay, 
		};
	}

	public static Material getOverlayMaterial(eHiglightType highlightType)
	{
		return highlightType switch
		{
			eHiglightType.VALID => materialInteractableOverlay, 
			eHiglightType.INVALID => materialNonInteractableOverlay, 
			eHiglightType.NEUTRAL => materialNeutralOverlay, 
			_ => materialNeutralOverlay, 
		};
	}
}
