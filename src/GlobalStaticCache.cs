/*
 * Looks up the project's named physics layers and a few shader property names once, and keeps the
 * results in public static fields that any code can read without repeating string lookups.
 * Initialize fills the layer indices first, then derives each mask from its index, then fetches
 * the shader property IDs; until it runs every field reads as zero. SetLayerRecursively does not
 * use that cache and reassigns the layer of a GameObject and of every object in its hierarchy that
 * carries a component of the given type.
 */
using UnityEngine;

public class GlobalStaticCache
{
	/// <summary>
	/// Layer indices as returned by LayerMask.NameToLayer: 0 to 31 for a defined layer, or -1 when
	/// the name is not defined in the project's layer settings.
	/// </summary>
	public static int s_Layer_Default;

	public static int s_Layer_TransparentFX;

	public static int s_Layer_IgnoreRaycast;

	public static int s_Layer_Water;

	public static int s_Layer_UI;

	public static int s_Layer_PostProcessing;

	public static int s_Layer_Terrain;

	public static int s_Layer_Character;

	public static int s_Layer_TerrainTileCollider;

	public static int s_Layer_BuildableObjectFullSize;

	public static int s_Layer_BuildableObjectPartialSize;

	public static int s_Layer_Dynamite;

	public static int s_Layer_ScreenPanelCanvas;

	public static int s_Layer_ClientCharacter;

	public static int s_Layer_InteractableObject;

	public static int s_Layer_TrainTracks;

	public static int s_Layer_WorldDecor;

	public static int s_Layer_Decoration;

	public static int s_Layer_Handheld;

	public static int s_Layer_CustomSnapModeTrigger;

	public static int s_Layer_DynamicEntity;

	public static int s_Layer_NoInteraction;

	public static int s_Layer_DragHelper;

	public static int s_Layer_NoCharacterCollision;

	public static int s_Layer_AlternateCameraMask;

	public static int s_Layer_Critter;

	/// <summary>
	/// Single-bit masks matching the indices above, usable directly as a layerMask argument or
	/// combined with |; for example a layer index of 8 gives 1 &lt;&lt; 8 = 256.
	/// </summary>
	public static int s_LayerMask_Default;

	public static int s_LayerMask_TransparentFX;

	public static int s_LayerMask_IgnoreRaycast;

	public static int s_LayerMask_Water;

	public static int s_LayerMask_UI;

	public static int s_LayerMask_PostProcessing;

	public static int s_LayerMask_Terrain;

	public static int s_LayerMask_Character;

	public static int s_LayerMask_TerrainTileCollider;

	public static int s_LayerMask_BuildableObjectFullSize;

	public static int s_LayerMask_BuildableObjectPartialSize;

	public static int s_LayerMask_Dynamite;

	public static int s_LayerMask_ScreenPanelCanvas;

	public static int s_LayerMask_ClientCharacter;

	public static int s_LayerMask_InteractableObject;

	public static int s_LayerMask_TrainTracks;

	public static int s_LayerMask_WorldDecor;

	public static int s_LayerMask_Decoration;

	public static int s_LayerMask_Handheld;

	public static int s_LayerMask_CustomSnapModeTrigger;

	public static int s_LayerMask_DynamicEntity;

	public static int s_LayerMask_NoInteraction;

	public static int s_LayerMask_DragHelper;

	public static int s_LayerMask_NoCharacterCollision;

	public static int s_LayerMask_AlternateCameraMask;

	public static int s_LayerMask_Critter;

	/// <summary>
	/// Integer IDs for material property names, which Material methods accept in place of the
	/// string names.
	/// </summary>
	public static int s_ShaderProperty_Color;

	public static int s_ShaderProperty_MainTex;

	public static int s_ShaderProperty_TopTex;

	public static int s_ShaderProperty_TextureIndices;

	public static int s_ShaderProperty_txA_albedo;

	/// <summary>
	/// Must run before any field is read: until then every layer index is 0 and every mask is 0,
	/// not the Default layer bit. Calling it again recomputes everything from the current layer
	/// settings.
	/// </summary>
	public static void Initialize()
	{
		s_Layer_Default = LayerMask.NameToLayer("Default");
		s_Layer_TransparentFX = LayerMask.NameToLayer("TransparentFX");
		// Names must match the project's layer names exactly, including the space in this one; a
		// mismatch yields -1 without throwing.
		s_Layer_IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
		s_Layer_Water = LayerMask.NameToLayer("Water");
		s_Layer_UI = LayerMask.NameToLayer("UI");
		s_Layer_PostProcessing = LayerMask.NameToLayer("PostProcessing");
		s_Layer_Terrain = LayerMask.NameToLayer("Terrain");
		s_Layer_Character = LayerMask.NameToLayer("Character");
		s_Layer_TerrainTileCollider = LayerMask.NameToLayer("TerrainTileCollider");
		s_Layer_BuildableObjectFullSize = LayerMask.NameToLayer("BuildableObjectFullSize");
		s_Layer_BuildableObjectPartialSize = LayerMask.NameToLayer("BuildableObjectPartialSize");
		s_Layer_Dynamite = LayerMask.NameToLayer("Dynamite");
		s_Layer_ScreenPanelCanvas = LayerMask.NameToLayer("ScreenPanelCanvas");
		s_Layer_ClientCharacter = LayerMask.NameToLayer("ClientCharacter");
		s_Layer_InteractableObject = LayerMask.NameToLayer("InteractableObject");
		s_Layer_TrainTracks = LayerMask.NameToLayer("TrainTracks");
		s_Layer_WorldDecor = LayerMask.NameToLayer("WorldDecor");
		s_Layer_Decoration = LayerMask.NameToLayer("Decoration");
		s_Layer_Handheld = LayerMask.NameToLayer("Handheld");
		s_Layer_CustomSnapModeTrigger = LayerMask.NameToLayer("CustomSnapModeTrigger");
		s_Layer_DynamicEntity = LayerMask.NameToLayer("DynamicEntity");
		s_Layer_NoInteraction = LayerMask.NameToLayer("NoInteraction");
		s_Layer_DragHelper = LayerMask.NameToLayer("DragHelper");
		s_Layer_NoCharacterCollision = LayerMask.NameToLayer("NoCharacterCollision");
		s_Layer_AlternateCameraMask = LayerMask.NameToLayer("AlternateCameraMask");
		s_Layer_Critter = LayerMask.NameToLayer("Critter");
		// Masks are built only after all indices are set, since each depends on its index. An
		// undefined layer's -1 becomes 1 << 31 (int.MinValue), because C# uses only the low five
		// bits of an int shift count.
		s_LayerMask_Default = 1 << s_Layer_Default;
		s_LayerMask_TransparentFX = 1 << s_Layer_TransparentFX;
		s_LayerMask_IgnoreRaycast = 1 << s_Layer_IgnoreRaycast;
		s_LayerMask_Water = 1 << s_Layer_Water;
		s_LayerMask_UI = 1 << s_Layer_UI;
		s_LayerMask_PostProcessing = 1 << s_Layer_PostProcessing;
		s_LayerMask_Terrain = 1 << s_Layer_Terrain;
		s_LayerMask_Character = 1 << s_Layer_Character;
		s_LayerMask_TerrainTileCollider = 1 << s_Layer_TerrainTileCollider;
		s_LayerMask_BuildableObjectFullSize = 1 << s_Layer_BuildableObjectFullSize;
		s_LayerMask_BuildableObjectPartialSize = 1 << s_Layer_BuildableObjectPartialSize;
		s_LayerMask_Dynamite = 1 << s_Layer_Dynamite;
		s_LayerMask_ScreenPanelCanvas = 1 << s_Layer_ScreenPanelCanvas;
		s_LayerMask_ClientCharacter = 1 << s_Layer_ClientCharacter;
		s_LayerMask_InteractableObject = 1 << s_Layer_InteractableObject;
		s_LayerMask_TrainTracks = 1 << s_Layer_TrainTracks;
		s_LayerMask_WorldDecor = 1 << s_Layer_WorldDecor;
		s_LayerMask_Decoration = 1 << s_Layer_Decoration;
		s_LayerMask_Handheld = 1 << s_Layer_Handheld;
		s_LayerMask_CustomSnapModeTrigger = 1 << s_Layer_CustomSnapModeTrigger;
		s_LayerMask_DynamicEntity = 1 << s_Layer_DynamicEntity;
		s_LayerMask_NoInteraction = 1 << s_Layer_NoInteraction;
		s_LayerMask_DragHelper = 1 << s_Layer_DragHelper;
		s_LayerMask_NoCharacterCollision = 1 << s_Layer_NoCharacterCollision;
		s_LayerMask_AlternateCameraMask = 1 << s_Layer_AlternateCameraMask;
		s_LayerMask_Critter = 1 << s_Layer_Critter;
		s_ShaderProperty_Color = Shader.PropertyToID("_Color");
		s_ShaderProperty_MainTex = Shader.PropertyToID("_MainTex");
		s_ShaderProperty_TopTex = Shader.PropertyToID("_TopTex");
		s_ShaderProperty_TextureIndices = Shader.PropertyToID("_TextureIndices");
		s_ShaderProperty_txA_albedo = Shader.PropertyToID("_txA_albedo");
	}

	/// <summary>
	/// Sets the root's layer, then the layer of each object holding a T anywhere in the hierarchy,
	/// including inactive ones; objects without a T keep their layer, so passing Transform covers
	/// the whole hierarchy.
	/// </summary>
	public static void SetLayerRecursively<T>(GameObject go, int layer) where T : Component
	{
		go.layer = layer;
		T[] componentsInChildren = go.GetComponentsInChildren<T>(true);
		foreach (T component in componentsInChildren)
		{
			component.gameObject.layer = layer;
		}
	}
}
