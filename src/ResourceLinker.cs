/*
 * Holds references to shared assets, such as fonts, colors, meshes, materials, textures, shaders,
 * sprites, sounds, animation curves and prefabs, in one ScriptableObject created from the FOUNDRY
 * asset menu. It has no methods: every value comes from the asset as set in the Unity editor, and
 * other code reads the public fields directly. Fields initialised with "= default" stay null, or
 * zero for colors, numbers and vectors, until assigned in the asset, while the character foley
 * clip arrays start as empty arrays. The nested struct lets a sprite and its two colors be stored
 * and edited as one serialized value.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering.PostProcessing;
using MessagePack;


//
// ////////////////////////////////////////////////////////////////////////////////////
//
//					**** WARNING: EDITING THESE FILES VIA WORD OR TEXT PAD ***
//		 			WILL CORRUPT THE .ASSET FILES. ONLY USE UNITY EDITOR!!!
//
// ////////////////////////////////////////////////////////////////////////////////////
//


[CreateAssetMenu(fileName = "NewResourceLinker", menuName = "FOUNDRY/ResourceLinker")]
public class ResourceLinker : ScriptableObject
{
    /// <summary>
    /// Marked Serializable so Unity stores it inside the asset and shows its three fields together
    /// in the Inspector. itemSlotGenericOverlay_disallowInsert at the end is the one field of this
    /// type.
    /// </summary>
    [System.Serializable]
    public struct InventorySlotGenericOverlayType
    {
        public Sprite sprite;
        public Color spriteColor;
        public Color bgColor;
    }

    /// <summary>
    /// Plain integers read from the asset; nothing in this class compares or checks them.
    /// </summary>
    public int version_major = default;
    public int version_minor = default;
    public int version_revision = default;
    public int lastSupportedCLToLoad = default;


    /// <summary>
    /// Four font assets, in default and outline variants of one family plus two further families.
    /// </summary>
    public FontAsset fa_opensans_default = default;
    public FontAsset fa_opensans_outline = default;
    public FontAsset fa_sourcecode_default = default;
    public FontAsset fa_iosevka_default = default;
    

    /// <summary>
    /// Color is a struct, so an unassigned entry is all zeros, which is fully transparent black
    /// rather than null.
    /// </summary>
    public Color color_orange = default;
    public Color color_blue = default;
    public Color color_green = default;
    public Color color_red = default;
    public Color color_yellow = default;

    /// <summary>
    /// Four conveyor mesh variants: straight, entering from the left, entering from the right and
    /// sloped.
    /// </summary>
    public Mesh mesh_conveyor_straight = default;
    public Mesh mesh_conveyor_fromLeft = default;
    public Mesh mesh_conveyor_fromRight = default;
    public Mesh mesh_conveyor_slope = default;

    /// <summary>
    /// One pipe texture for each content state: gas, liquid and empty.
    /// </summary>
    public Texture texture_pipe_gas = default;
    public Texture texture_pipe_liquid = default;
    public Texture texture_pipe_empty = default;

    public GameObject renderChunkPrefab = default;

    /// <summary>
    /// Profiles from Unity's post-processing package (UnityEngine.Rendering.PostProcessing), one
    /// default and one for underwater.
    /// </summary>
    public PostProcessProfile postProcessingProfile_default = default;
    public PostProcessProfile postProcessingProfile_underWater = default;

    public Material material_scanlinesOreScanner = default;
    public Mesh mesh_scanlinesOreScanner = default;

    /// <summary>
    /// Green and red wire-cube materials that share the bottom-center-pivot cube mesh below.
    /// </summary>
    public Material material_scanlinesWirecube_green = default;
    public Material material_scanlinesWirecube_red = default;
    public Mesh mesh_wirecubeBottomCenterPivot = default;

    /// <summary>
    /// Static red and green materials for drag placeholders.
    /// </summary>
    public Material material_dragPlaceholder_staticRed = default;
    public Material material_dragPlaceholder_staticGreen = default;

    /// <summary>
    /// Two dissolve materials, general and demolition, with a separate terrain variant and
    /// placeholder object below.
    /// </summary>
    public Material material_dissolve = default;
    public Material material_dissolve_demolition = default;

    public GameObject terrainDissolvePlaceholder = default;
    public Material material_dissolve_terrain = default;

    public Sprite sprite_mapMarker_player = default;

    public GameObject gameObject_pumpjackDrill = default;
    public GameObject gameObject_dragHelperXZ = default;

    /// <summary>
    /// Two arrow meshes that differ by pivot, plus a drag material and a pre-pass material.
    /// </summary>
    public Mesh mesh_arrow = default;
    public Mesh mesh_arrow_centerPivot = default;
    public Material material_dragArrows = default;
    public Material material_dragArrowPrePass = default;

    public Material material_assemblyLineInput = default;
    public Material material_assemblyLineOutput = default;

    /// <summary>
    /// Two assembly line sprites, one for the not-configured state and one for the
    /// painter-configured state.
    /// </summary>
    public Sprite sprite_al_notConfigured = default;
    public Sprite sprite_al_painterConfigured = default;

    /// <summary>
    /// Category lock sprites, one per category: burnable, rail miner and greenhouse.
    /// </summary>
    public Sprite sprite_categoryLock_burnable = default;
    public Sprite sprite_categoryLock_railMiner = default;
    public Sprite sprite_categoryLock_greenhouse = default;

    public Material material_loader_default = default;
    public Material material_loader_orange = default;

    public Sprite sprite_orange_bg = default;
    public Sprite sprite_ui_slot_bg = default;
    /// <summary>
    /// The same no-filter sprite in two sizes, 64 and 256.
    /// </summary>
    public Sprite sprite_noFilterSet64 = default;
    public Sprite sprite_noFilterSet256 = default;
    

    public Sprite sprite_input = default;
    public Sprite sprite_output = default;
    public Sprite sprite_input_output_both = default;
    public Sprite sprite_waypointMarker= default;
    public Sprite sprite_waypointArrow = default;
    public Sprite sprite_waypointShow = default;
    public Sprite sprite_waypointHide = default;
    public Sprite sprite_iconClock = default;
    public Sprite sprite_tickMark = default;
    public Sprite sprite_crossMark = default;
    public Sprite sprite_processingGreen = default;
    public Sprite sprite_processingRed = default;
    public Sprite sprite_rename = default;
    public Sprite sprite_trash = default;
    public Sprite sprite_curvedArrow = default;
    public Sprite sprite_wrench_120 = default;

    /// <summary>
    /// Input and output icons at size 256, plus icons for a residual slot and an empty tank.
    /// </summary>
    public Sprite icon_iofbFuelMgr_input_256 = default;
    public Sprite icon_iofbFuelMgr_output_256 = default;
    public Sprite icon_residualSlot = default;
    public Sprite icon_tankEmpty = default;

    
    

    public Sprite sprite_sound = default;
    public Sprite sprite_no_sound = default;

    /// <summary>
    /// Question and exclamation quest sprites, each in a default and a yellow variant.
    /// </summary>
    public Sprite sprite_quest_question = default;
    public Sprite sprite_quest_exclamation = default;
    public Sprite sprite_quest_exclamation_yellow = default;
    public Sprite sprite_quest_question_yellow = default;

    public GameObject prefab_1x1x1_struts = default;
    public GameObject prefab_managedGO_constructionSite = default;
    public Mesh mesh_constructionSiteStrut = default;
    public Material material_constructionSiteStrut = default;

    /// <summary>
    /// Minecart meshes for the empty and full states, which share one material.
    /// </summary>
    public Mesh minecart_mesh = default;
    public Mesh minecart_mesh_full = default;
    public Material minecart_meshMaterial = default;

    public Mesh freightContainer_mesh = default;
    public Material freightContainer_meshMaterial = default;

    public Mesh mesh_dbg_arrow = default;
    public Mesh mesh_dbg_line = default;

    /// <summary>
    /// Terrain materials built on texture arrays: in-game, trim, shadow and reflection proxy.
    /// </summary>
    public Material material_txarray_terrain_ingame = default;
    public Material material_txarray_terrain_ingame_trim = default;
    public Material material_txarray_terrain_ingame_shadow = default;
    public Material material_txarray_terrain_ingame_reflection_proxy = default;

    public Material terrain_tjunction_post_processing_material = default;
    
    public Material simpleDiffuseMaterial = default;

    /// <summary>
    /// Foley clips are split into mono and stereo sets for walking, running, jump and land. They
    /// start as empty arrays, so a fresh asset yields Length 0 instead of null.
    /// </summary>
    public AudioClip[] audioClips_characterFoley_walking_mono = new AudioClip[0];
    public AudioClip[] audioClips_characterFoley_walking_stereo = new AudioClip[0];

    public AudioClip[] audioClips_characterFoley_running_mono = new AudioClip[0];
    public AudioClip[] audioClips_characterFoley_running_stereo = new AudioClip[0];

    public AudioClip[] audioClips_characterFoley_jump_mono = new AudioClip[0];
    public AudioClip[] audioClips_characterFoley_jump_stereo = new AudioClip[0];

    public AudioClip[] audioClips_characterFoley_land_mono = new AudioClip[0];
    public AudioClip[] audioClips_characterFoley_land_stereo = new AudioClip[0];

    /// <summary>
    /// AnimationCurve is a class, so each of these stays null until a curve is set in the asset.
    /// </summary>
    public AnimationCurve scaleInCurveUI = default;
    public AnimationCurve scaleOutCurveUI = default;
    public AnimationCurve scaleInCurvePreview = default;
    public AnimationCurve infoMessageScaleInLow = default;
    public AnimationCurve infoMessageScaleInHigh = default;
    public AnimationCurve scaleCurvePlacement = default;
    public AnimationCurve removeCurvePlacement = default;

    public Shader placeholderShader = default;
    public Shader blueprintShader = default;

    public Shader firstPersonDepthShader = default;

    /// <summary>
    /// Placement tints for the buildable, not-buildable, neutral and missing-foundation states,
    /// plus two outline tints. The grid field placed between them only changes where it shows in
    /// the Inspector, which follows declaration order.
    /// </summary>
    public Color placementTintBuildable = default;
    public PlacementHelperGrid placementHelperGrid = default;
    public Color placementTintNotBuildable = default;
    public Color placementTintNeutral = default;
    public Color placementTintMissingFoundation = default;
    public Color placementOutlineTintBuildable = default;
    public Color placementOutlineTintNotBuildable = default;

    public GameObject warningFrame = default;

    public Sprite taskCompleteIcon = default;

    public Camera worldGenTestCamera = default;

    public Texture defaultTextureWhite = default;
    /// <summary>
    /// A float that defaults to 0, next to the cubemap it belongs with.
    /// </summary>
    public float skyboxRotation = default;
    public Cubemap skyboxTexture = default;

    public Texture globalWearTexture = default;

    public Shader batchRenderingTestShader = default;

    public Shader wireframeShader = default;
    public Shader wireframePreviewShader = default;

    public AnimationCurve decorationDespawnAnimationCurve = default;

    /// <summary>
    /// A component reference used as a template, plus two tint colors for mouse-over and selected
    /// previews.
    /// </summary>
    public ModularBuildingAttachmentPointPreview modularBuildingAttachmentPointPreviewTemplate = default;
    public Color tintMouseOverModularBuildingPreview = default;
    public Color tintSelectedModularBuildingPreview = default;
    

    public Sprite icon_miningForceUnlock = default;


    /// <summary>
    /// The default conveyor mesh, with a Vector3 size and a material stored beside it; the size is
    /// set by hand and not computed from the mesh.
    /// </summary>
    public Mesh conveyorMesh_default = default;
    public Vector3 conveyorMeshSize_default = default;
    public Material conveyorMeshMaterial_default = default;
    /// <summary>
    /// Text pad materials in intake/output pairs: a normal pair and one pair each for no power, no
    /// conveyor, no building and no foundation.
    /// </summary>
    public Material material_textpad_intake = default;
    public Material material_textpad_output = default;
    public Material material_textpad_intake_noPower = default;
    public Material material_textpad_output_noPower = default;
    public Material material_textpad_intake_noConveyor = default;
    public Material material_textpad_output_noConveyor = default;
    public Material material_textpad_intake_noBuilding = default;
    public Material material_textpad_output_noBuilding = default;
    public Material material_textpad_intake_noFoundation = default;
    public Material material_textpad_output_noFoundation = default;

    
    
    

    public AudioClip audioClip_UIOpen = default;
    public AudioClip audioClip_UIClose = default;
    public AudioClip audioClip_UIButtonClick = default;
    public AudioClip audioClip_UIButtonSelect = default;
    public AudioClip audioClip_UIButtonEnter = default;
    public AudioClip audioClip_UIIconTake = default;
    public AudioClip audioClip_UIIconReturn = default;
    public AudioClip audioClip_panelButtonClick = default;
    public AudioClip audioClip_placingObjects = default;
    public AudioClip audioClip_placingObjects_long = default;
    public AudioClip audioClip_demolishObjects = default;
    public AudioClip audioClip_bulkDemolishObjects = default; 
    public AudioClip audioClip_blockDestroy = default;
    public AudioClip audioClip_flashLight = default;
    public AudioClip audioClip_dig = default;
    public AudioClip audioClip_connectPowerline = default;
    public AudioClip audioClip_disConnectPowerline = default;
    public AudioClip audioClip_researchComplete = default;
    public AudioClip audioClip_openInventory = default;
    public AudioClip audioClip_closeInventory = default;
    public AudioClip audioClip_openMap = default;
    public AudioClip audioClip_closeMap = default;
    public AudioClip audioClip_openScreenPanelFrame = default;
    public AudioClip audioClip_closeScreenPanelFrame = default;
    public AudioClip audioClip_startCraftingAction = default;
    public AudioClip audioClip_craftingActionFinished = default;
    public AudioClip audioClip_taskCompleted = default;
    public AudioClip audioClip_construction = default;
    public AudioClip audioClip_plumbingFinished = default;
    public AudioClip audioClip_plumbingAction = default;
    public AudioClip audioClip_recipeCopyTool_copy = default;
    public AudioClip audioClip_recipeCopyTool_paste = default;
    public AudioClip audioClip_dynamiteExplosion = default;
    public AudioClip audioClip_dynamiteDetonator = default;
    public AudioClip audioClip_dynamiteThrow = default;
    public AudioClip audioClip_dynamiteLand = default;
    public AudioClip audioClip_transformerShutdown = default;
    public AudioClip audioClip_worldDecorSpecialDrop = default;
    public AudioClip audioClip_notification = default;
    public AudioClip audioClip_takeFromBelt = default;
    /// <summary>
    /// Unlike the foley arrays, these arrays are initialised with default, so they are null until
    /// assigned in the asset.
    /// </summary>
    public AudioClip[] audioClip_paintingStrokes = default;
    public AudioClip[] audioClip_liquidEnterSound = default;
    public AudioClip[] audioClip_liquidExitSound = default;
    public AudioClip[] audioClip_liquidStepSounds = default;
    public AudioClip audioClip_oreVeinScanner = default;

    public AudioClip[] audioClip_genericClips = default;

    /// <summary>
    /// Music is split into main menu and gameplay lists.
    /// </summary>
    public AudioClip[] audioClip_mainMenuMusic = default;
    public AudioClip[] audioClip_gameplayMusic = default;

    public Sprite[] sprite_blockScratches = default;

    /// <summary>
    /// Stored as identifier strings rather than object references, so turning them into templates
    /// is left to the code that reads them.
    /// </summary>
    public string[] debrisItemTemplate_identifier = default;
    

    public GameObject pct_ghostCam = default;
    public GameObject pct_ghostCamCircle = default;
    public GameObject pct_ghostCamPOI = default;


    /// <summary>
    /// Two separate arrays, one of meshes and one of materials; nothing in this class checks that
    /// their lengths match.
    /// </summary>
    public Mesh[] mrs_mesh_array = default;
    public Material[] mrs_material_array = default;







    public GameObject railTrackRenderingHelper = default;

    /// <summary>
    /// A GameObject and a mesh for the first straight rail track preview, followed by rail track
    /// prefabs held in an array.
    /// </summary>
    public GameObject railTrackStraightInitialPreview = default;
    public Mesh railTrackStraightInitialPreviewMesh = default;
    public GameObject[] railTrackPrefabsByType = default;

    public InventorySlotGenericOverlayType itemSlotGenericOverlay_disallowInsert = default;
}
