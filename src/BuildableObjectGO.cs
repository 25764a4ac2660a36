/*
 * Sets up, drives and tears down the scene object of one buildable entity. init takes a render
 * mode and picks one setup. The full world mode builds a visual state machine instance and any
 * intra-building walkways. The placement and demolition previews keep only the highest LOD, swap
 * the shader, add outlines and switch off interaction. The two dissolve modes swap in dissolve
 * materials. After that, init starts whichever optional managers the subclass or template calls
 * for, and cleanUp undoes them per mode. Other methods draw one-frame helper meshes and decide
 * where a loader may snap. The static scratch lists are shared by every instance and must be
 * cleared after each use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for a placed building's GameObject. Id reports the owning entity's id, and aabb
/// exposes the world box that callers write into _aabb.
/// </summary>
public abstract class BuildableObjectGO : MonoBehaviour, IHasUlongId, IHasAABB3D {
	/// <summary>
	/// The render modes under the names that the derived objects use (see CullingGroupMode_Base).
	/// </summary>
	public static class RenderMode {
		/// <summary>
		/// STANDARD_MODE and World both equal the full render mode, and Buildings equals the
		/// placement placeholder mode. The code in this file compares against the
		/// CullingGroupMode_Base constants directly.
		/// </summary>
		public const int STANDARD_MODE = CullingGroupMode_Base.RENDER_MODE_FULL_NEW;
		public const int World = CullingGroupMode_Base.RENDER_MODE_FULL_NEW;
		public const int Buildings = CullingGroupMode_Base.RENDER_MODE_PLACEMENT_PLACEHOLDER;
		/// <summary>
		/// Equals the literal tag that every renderer loop in this class skips when it walks child
		/// renderers.
		/// </summary>
		public const string IMPOSTOR_TAG = "IMPOSTOR";
	}

	/// <summary>
	/// The production state that the native polling data reports for the machine sound.
	/// </summary>
	public enum ProductionAudioState : byte {
		OFF = 0,
		ON = 1,
	}

	/// <summary>
	/// Holds -1 until init assigns it. cleanUp, the gizmos and setBuildableTint branch on it, so it
	/// must not be changed between init and cleanUp.
	/// </summary>
	protected int renderMode = -1;

	/// <summary>
	/// Not to be confused with the IHasUlongId Id - this is the id of the entity that owns this GO.
	/// </summary>
	[NonSerialized]
	public ulong relatedEntityId;
	
	/// <summary>
	/// Scratch lists shared by all instances and by the static methods, to save an allocation per
	/// call. Each user fills a list through the GetComponentsInChildren overload that refills it,
	/// and clears it afterwards so no component references are kept. A method must finish with a
	/// list before calling anything else that fills the same list.
	/// </summary>
	private static List<Renderer> childRenderers = new List<Renderer>();
	private static List<Collider> childColliders = new List<Collider>();

	/// <summary>
	/// Gates setLightState and gatherStreamableTextures. Both also need lightGroups to be filled.
	/// </summary>
	public bool hasLights;

	/// <summary>
	/// Each group swaps one material slot between an off material (index 0) and an on material
	/// (index 1).
	/// </summary>
	public LightGroup[] lightGroups;

	/// <summary>
	/// When false, GetPowerlineConnectorMeshFilter returns null even if meshFilter_hvgConnector is
	/// assigned.
	/// </summary>
	public bool hasHVGConnector;

	public MeshFilter meshFilter_hvgConnector;

	/// <summary>
	/// Indexed directly by the filterIdx passed to the filter refresh methods.
	/// </summary>
	public FilterControlPanel[] filterControlPanels;

	/// <summary>
	/// Assigned by init. Almost every method here reads it, so they all need init to have run
	/// first.
	/// </summary>
	[HideInInspector]
	public BuildableObjectTemplate template;

	/// <summary>
	/// Stored, and forwarded unchanged to every manager's init.
	/// </summary>
	[NonSerialized]
	public int itemMode;

	[NonSerialized]
	public Chunk anchoredChunk;

	/// <summary>
	/// The dissolve branches of init read this id, so it must be set before init runs in a dissolve
	/// mode.
	/// </summary>
	[NonSerialized]
	public int placeholderId; //When placed down we register placeholders and we store the skeleton id used for it's creation here.
	
	/// <summary>
	/// Built only by init in full mode when the template has intra-building walkways, with one slot
	/// per walkway data entry in the same order. It stays null in every other case.
	/// </summary>
	private WalkwayGO[] intraBuildingWalkwayArray;
	
	/// <summary>
	/// Returns null for buildings without an HVG connector. Callers must handle that case.
	/// </summary>
	public MeshFilter GetPowerlineConnectorMeshFilter()
	{
		if (!hasHVGConnector)
		{
			return null;
		}
		return meshFilter_hvgConnector;
	}
	
	public int getRenderMode() {
		return renderMode;
	}

	/// <summary>
	/// Needs init to have run in full mode on a template with intra-building walkways, because only
	/// that path assigns the array.
	/// </summary>
	public int getIntraBuildingWalkwayCount() {
		return intraBuildingWalkwayArray.Length;
	}
	
	/// <summary>
	/// The world box this object occupies. It is written directly by whoever spawns the object, as
	/// init does for each walkway, and init's walkway placement needs it set before init runs.
	/// </summary>
	[NonSerialized] 
	public AABB3D _aabb;
	/// <summary>
	/// Combined with _aabb to turn template-local offsets into world cells for walkways, loader
	/// checks, connectors and gizmos.
	/// </summary>
	[NonSerialized] 
	public BuildingManager.BuildOrientation buildOrientation;
	/// <summary>
	/// The last tint applied by setBuildableTint. It defaults to NONE, so a first call that passes
	/// NONE changes nothing.
	/// </summary>
	private eBuildableTint buildableTint;

	public enum eBuildableTint {
		NONE = 0,
		BUILDABLE = 1,
		NOT_BUILDABLE = 2,
	}

	/// <summary>
	/// Created lazily by refreshDataCabelConnectors, with slot i matching template locator i. A
	/// null slot means that connector is not present, and _visualizeDataSystemManager draws a ghost
	/// mesh for every null slot.
	/// </summary>
	protected DataCableConnectorLocator[] dataCableConnectors;
	/// <summary>
	/// Once true it stays true, so later calls with no flags still run and can destroy connectors
	/// that exist.
	/// </summary>
	private bool hadAnyPreviousDataCableConnectorInstantiated;

	/// <summary>
	/// Set only by initSMI, and only when the template has a visual state machine. Otherwise it
	/// stays null, and tryGetVisualSMI reports false.
	/// </summary>
	private VisualSMI visualSMI;

	// ---
	
	public ulong Id {
		get { return relatedEntityId; }
	}

	/// <summary>
	/// The setter discards its value. To move the box, write _aabb.
	/// </summary>
	public AABB3D aabb {
		get { return _aabb; }
		set { }
	}

	// ---

	public static void initMaterials(GameObject gameObject, Dictionary<int, int> dict_materialIdByIdx, Dictionary<int, Material> dict_materialsByInstanceId) {
		gameObject.GetComponentsInChildren<Renderer>(false, childRenderers);
		
		foreach (Renderer r in childRenderers) {
			if (r is MeshRenderer || r is SkinnedMeshRenderer) {
				// This filter must match the one in resetDefaultMaterial and setDissolveMaterials,
				// or the flat indices point at the wrong slots.
				if (!r.CompareTag("IMPOSTOR") && r.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly) {
					foreach (Material mat in r.sharedMaterials) {
						if (mat == null) {
							//No material is present in that slot anymore. We use instance id 0 to represent no material instance.
							if (!dict_materialsByInstanceId.ContainsKey(0)) {
								dict_materialsByInstanceId.Add(0, null);
							}
							dict_materialIdByIdx.Add(dict_materialIdByIdx.Count, 0);
							continue;
						}
						int instanceId = mat.GetInstanceID();
						// Written through the indexer rather than Add, so a material shared by
						// several slots is stored once and does not throw on the repeated id.
						dict_materialsByInstanceId[instanceId] = mat;
						dict_materialIdByIdx.Add(dict_materialIdByIdx.Count, instanceId);
					}
				}
			}
		}
		
		childRenderers.Clear();
	}

	/// <summary>
	/// Order matters. The fields come first, then the mode-specific setup, then the optional
	/// managers, and the streamed-in or preview event last, so that event listeners see a fully
	/// built object.
	/// </summary>
	public virtual void init(int render_mode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
		template = buildableObjectTemplate;
		this.relatedEntityId = relatedEntityId;
		renderMode = render_mode;
		this.itemMode = itemMode;
		this.anchoredChunk = anchoredChunk;
		
		// In full mode the state machine instance exists before any manager or listener asks for
		// it. Walkways build their own in the loop below.
		if (renderMode == CullingGroupMode_Base.RENDER_MODE_FULL_NEW) {
			initSMI();
		}

		// Preview branch. It covers both placement and demolition previews, and they differ only
		// in the shader and later in the tint.
		if (renderMode == CullingGroupMode_Base.RENDER_MODE_PLACEMENT_PLACEHOLDER || 
		    renderMode == CullingGroupMode_Base.RENDER_MODE_DEMOLITION_PLACEHOLDER) {
			// Drops the renderers that appear only in lower LODs before the shader swap, so the
			// preview shows and recolours the LOD0 geometry alone.
			forceHighestLOD(true);
			Shader placeholderShader = renderMode == CullingGroupMode_Base.RENDER_MODE_PLACEMENT_PLACEHOLDER
				? ResourceDB.resourceLinker.placeholderShader
				: ResourceDB.resourceLinker.blueprintShader;
			setPlaceholderShader(placeholderShader);

			// Unlike the material loops, this one takes renderers of every type. It skips
			// impostor, collider-tagged and shadows-only renderers.
			Renderer[] renderers = base.gameObject.GetComponentsInChildren<Renderer>();
			if (renderers != null) {
				foreach (Renderer r in renderers) {
					if (!r.CompareTag("IMPOSTOR") && !r.CompareTag("COLLIDER") && r.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly) {
						r.gameObject.AddComponent<Knife.PostProcessing.OutlineRegister>();
					}
				}
			}

			// while in preview mode we want no physical colliders.
			int placeholder_layer = GlobalStaticCache.s_Layer_NoInteraction;
			base.gameObject.layer = placeholder_layer;
			base.gameObject.GetComponentsInChildren<Collider>(false, childColliders);
			foreach (Collider col in childColliders) {
				col.gameObject.layer = placeholder_layer;
			}
			childColliders.Clear();

			// The screen panel indicators, loader slot markers and placement grid are added only
			// to previews. The scale-in animation then starts from the current local scale.
			createScreenPanelPlaceholder();
			createLoaderSlotIndicatorsForSuperBuildings();
			PlacementHelperGrid.InstantiatePlacementGrid(template, base.gameObject);
			
			base.StartCoroutine(ScaleAnimation(ResourceDB.resourceLinker.scaleInCurvePreview));
		} else if (renderMode == CullingGroupMode_Base.RENDER_MODE_DISSOLVE_PLACEHOLDER_SHOW) {
			// The dictionaries are made fresh on each call. setDissolveMaterials uses Add on the
			// dissolve dictionary and would throw on a key that is already present.
			Dictionary<int, int> dictMaterialIdByIdx = new Dictionary<int, int>();
			Dictionary<int, Material> dictMaterialsByInstanceId = new Dictionary<int, Material>();
			Dictionary<int, Material> dictDissolveMaterialsByInstanceId = new Dictionary<int, Material>();
			initMaterials(base.gameObject, dictMaterialIdByIdx, dictMaterialsByInstanceId);
			setDissolveMaterials(false, this, placeholderId, base.gameObject, dictMaterialIdByIdx, dictMaterialsByInstanceId, dictDissolveMaterialsByInstanceId, buildableObjectTemplate.defaultObjectColor);

			base.StartCoroutine(ScaleAnimation(ResourceDB.resourceLinker.scaleCurvePlacement));

			// The root is retagged, and so is each collider except those carrying one of the four
			// listed tags, which keep theirs.
			base.gameObject.tag = "BUILDING_PLACEHOLDER_DISSOLVE";
			base.gameObject.GetComponentsInChildren<Collider>(false, childColliders);
			foreach (Collider col in childColliders) {
				if (!col.gameObject.CompareTag("CSM_MINECART_TRACKS_DEPOT") &&
				    !col.gameObject.CompareTag("CSM_MINECART_TRACKS_MINER") &&
				    !col.gameObject.CompareTag("CSM_MINECART_DEPOT") &&
				    !col.gameObject.CompareTag("NO_TTC_INTERACTION")) {
					col.gameObject.tag = "BUILDING_PLACEHOLDER_DISSOLVE";
				}
			}

			childColliders.Clear();
		} else if (renderMode == CullingGroupMode_Base.RENDER_MODE_DISSOLVE_PLACEHOLDER_DESTROY) {
			Dictionary<int, int> dictMaterialIdByIdx = new Dictionary<int, int>();
			Dictionary<int, Material> dictMaterialsByInstanceId = new Dictionary<int, Material>();
			Dictionary<int, Material> dictDissolveMaterialsByInstanceId = new Dictionary<int, Material>();
			initMaterials(base.gameObject, dictMaterialIdByIdx, dictMaterialsByInstanceId);
			setDissolveMaterials(true, this, placeholderId, base.gameObject, dictMaterialIdByIdx, dictMaterialsByInstanceId, dictDissolveMaterialsByInstanceId, buildableObjectTemplate.defaultObjectColor);
			
			base.StartCoroutine(ScaleAnimation(ResourceDB.resourceLinker.removeCurvePlacement));
			
			// while in preview mode we want no physical colliders.
			int placeholder_layer = GlobalStaticCache.s_Layer_NoInteraction;
			base.gameObject.layer = placeholder_layer;
			base.gameObject.GetComponentsInChildren<Collider>(false, childColliders);
			foreach (Collider col in childColliders) {
				col.gameObject.layer = placeholder_layer;
			}
			childColliders.Clear();
		} else if (renderMode == CullingGroupMode_Base.RENDER_MODE_FULL_NEW && template.hasIntraBuildingWalkways) {
			intraBuildingWalkwayArray = new WalkwayGO[template.intraBuildingWalkwayData.Length];

			int x = 0;
			// The two walkway templates are looked up once, before the loop, and each data entry
			// picks stairs or platform by its type.
			BuildableObjectTemplate platform_template = AssetManager.getAsset<BuildableObjectTemplate>("_base_walkway_platform");
			BuildableObjectTemplate stairs_template = AssetManager.getAsset<BuildableObjectTemplate>("_base_walkway_stairs");
			Transform go_parent = base.transform;
			foreach (var v3_pos in template.intraBuildingWalkwayData) {
				BuildableObjectTemplate temp =
					v3_pos.type == BuildableObjectTemplate.IntraBuildingWalkwayData.IntraBuildingWalkwayType.Stairs
						? stairs_template
						: platform_template;

				// The template-local offset is mapped to a world cell through this object's _aabb
				// and orientation. Adding 0.5 on x and z centres the walkway in that cell. It gets
				// no rotation and is parented to this transform.
				GameObject go = Instantiate(temp.prefab,
					BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(v3_pos.pos.toUnityV3I(), aabb,
						buildOrientation) + new Vector3(0.5f, 0, 0.5f), Quaternion.identity, go_parent);

				WalkwayGO walkway_go = go.GetComponent<WalkwayGO>();
				// The walkway's own box is the single 1×1×1 cell at the unshifted world position.
				Vector3Int worldBuildPos = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(v3_pos.pos.toUnityV3I(), aabb,
					buildOrientation);
				walkway_go._aabb = new AABB3D(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, 1, 1, 1, null);
				walkway_go.template = temp;
				// initSMI runs before SetActive(true), so OnEnable finds the state machine
				// instance and reports the activation to it.
				walkway_go.initSMI();
				
				go.SetActive(true);
				// The back link and the array slot let intraBuildingWalkwayRefresh reach this
				// walkway later by its data index.
				walkway_go.intraWalkwayParent = this;
				intraBuildingWalkwayArray[x] = walkway_go;
				x++;
			}
		}
		
		// Each manager is started only when the object supports it, and each start is timed under
		// its own profiler marker.
		if (this is IHasInteractableObjectManager hasInteractableObjectManager) {
			using (Markers.interactableObjectManager.Auto()) {
				hasInteractableObjectManager.InteractableObjectManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}
		
		// The modular managers are chosen by template flags rather than by type checks. A template
		// marked modular base or module therefore needs a class that implements the matching
		// interface, or the cast throws InvalidCastException.
		if (template != null && template.isModularBuilding && template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base) {
			using (Markers.modularEntityBaseManager.Auto()) {
				((IHasModularEntityBaseManager)this).ModularEntityBaseManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}
		
		if (template != null && template.isModularBuilding && template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module) {
			using (Markers.modularEntityModuleManager.Auto()) {
				((IHasModularEntityModuleManager)this).ModularEntityModuleManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}
		
		if (this is IHasParticleSystemManager hasParticleSystemManager) {
			using (Markers.particleManager.Auto()) {
				hasParticleSystemManager.ParticleSystemManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}
		
		if (this is IHasAudioSourceFaderManager hasAudioSourceFaderManager) {
			using (Markers.audioSourceFaderManager.Auto()) {
				hasAudioSourceFaderManager.AudioSourceFaderManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}
		
		// The animation manager is started only if it has animations set up for this render mode.
		// cleanUp checks the same condition, so the two stay paired.
		if (this is IHasAnimationManager hasAnimationManager && hasAnimationManager.AnimationManager.HasAnyAnimationsConfigured(renderMode)) {
			using (Markers.animationManager.Auto()) {
				hasAnimationManager.AnimationManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}

		if (this is IHasFluidBoxManager hasFluidBoxManager) {
			using (Markers.fluidboxManager.Auto()) {
				hasFluidBoxManager.FluidBoxManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk);
			}
		}

		// Only the colour manager also receives the colour argument.
		if (this is IHasColorManager hasColorManager)
		{
			using (Markers.colorManager.Auto())
			{
				hasColorManager.ColorManager.init(this, renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
			}
		}
		
		if (renderMode == CullingGroupMode_Base.RENDER_MODE_FULL_NEW) {
			//ONLY AFTER EVERYTHING ELSE. THIS WILL TRIGGER ANY EVENT SYSTEMS.
			BuildableEntityEventDispatchingSystem.TriggerEntityStreamedIn(this);
		} else if (renderMode == CullingGroupMode_Base.RENDER_MODE_PLACEMENT_PLACEHOLDER) {
			BuildableEntityEventDispatchingSystem.TriggerEntityPreviewCreated(this);	
		}
	}

	/// <summary>
	/// Public because init also calls it on freshly spawned walkways. It captures the active flag
	/// and the local-to-world matrix at call time, so later transform changes are not picked up
	/// here.
	/// </summary>
	public void initSMI() {
		if (template.visualSM != null) {
			visualSMI = new VisualSMI(template.visualSM, base.gameObject.activeSelf, base.gameObject.transform.localToWorldMatrix);
		}
	}

	/// <summary>
	/// Empty hook that subclasses may override to check their template.
	/// </summary>
	public virtual void validateOnGameStartup(BuildableObjectTemplate bot) {
	}
	
	/// <summary>
	/// Forwards the enable and disable callbacks to the state machine instance when there is one,
	/// so it follows the GameObject's active state.
	/// </summary>
	private void OnEnable() {
		if (tryGetVisualSMI(out VisualSMI visual_sm)) {
			visual_sm.SetIsGameObjectActive(true);
		}
	}

	private void OnDisable() {
		if (tryGetVisualSMI(out VisualSMI visual_sm)) {
			visual_sm.SetIsGameObjectActive(false);
		}
	}

	/// <summary>
	/// Returns false when there is no LODGroup or it has no LODs. Otherwise it pins LOD 0 and can
	/// destroy every renderer's GameObject, with its children, that is listed only in lower LODs.
	/// For example, LOD0 {A} and LOD1 {A, B} destroy B's object. Null entries are skipped.
	/// </summary>
	private bool forceHighestLOD(bool delete_lower_lods) {
		LODGroup lod_group = GetComponent<LODGroup>();
		if (lod_group && lod_group.lodCount > 0) {
			lod_group.ForceLOD(0);

			if (delete_lower_lods) {
				LOD[] lods = lod_group.GetLODs();

				HashSet<Renderer> all_lod0_renderers = new HashSet<Renderer>(lods[0].renderers);
				for (int j = 1; j < lods.Length; j++) {
					foreach (Renderer r in lods[j].renderers) {
						if (r == null) continue;

						if (!all_lod0_renderers.Contains(r)) {
							Destroy(r.gameObject);
						}
					}
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns null when no active child carries a PlacementHelperGrid.
	/// </summary>
	public PlacementHelperGrid getPlacementHelperGridIfExists() {
		return base.GetComponentInChildren<PlacementHelperGrid>();
	}

	/// <summary>
	/// Requires the subclass to implement IHasModularEntityModuleManager, or the cast throws.
	/// </summary>
	public virtual void initModularEntityModule(ulong baseEntityId, BuildableObjectTemplate baseEntityBOT) {
		((IHasModularEntityModuleManager)this).ModularEntityModuleManager.setBaseEntityData(this, baseEntityId, baseEntityBOT);
	}

	/// <summary>
	/// Does nothing when the template has no walkways, the array was never built, or the index is
	/// past the end.
	/// </summary>
	public void intraBuildingWalkwayRefresh(int walkwayIdx, byte railingsFlags) {
		if (!template.hasIntraBuildingWalkways || intraBuildingWalkwayArray == null || intraBuildingWalkwayArray.Length <= walkwayIdx) {
			return;
		}
		intraBuildingWalkwayArray[walkwayIdx].refreshRailings(railingsFlags);
	}
	
	/// <summary>
	/// Scales from the starting local scale by the curve value over the curve's length, which is
	/// the time of its last key. For a length of 0.5 s, the scale factor at 0.25 s is curve(0.5).
	/// The loop runs while elapsed &lt;= length, so the last frame is clamped to curve(1). It uses
	/// Time.time, so it follows the time scale.
	/// </summary>
	private IEnumerator ScaleAnimation(AnimationCurve curve) {
		Vector3 scaleOri = transform.localScale;
		float showAnimationLength = curve.keys[curve.length - 1].time;
		float elapsedTime = 0;
		float startTime = Time.time;

		transform.localScale = scaleOri * ResourceDB.resourceLinker.scaleInCurvePreview.Evaluate(0);

		do {
			yield return new WaitForEndOfFrame();
			elapsedTime = Time.time - startTime;

			var perc = Mathf.Clamp01(elapsedTime / showAnimationLength);
			var newScale = curve.Evaluate(perc);
			transform.localScale = scaleOri * newScale;
		} while (elapsedTime <= showAnimationLength);
	}

	/// <summary>
	/// Mirrors init. The streamed-out or placeholder-destroyed event fires before the managers are
	/// cleaned up, and the same per-manager conditions as in init decide which ones run.
	/// </summary>
	public virtual void cleanUp() {
		if (renderMode == CullingGroupMode_Base.RENDER_MODE_FULL_NEW) {
			BuildableEntityEventDispatchingSystem.TriggerEntityStreamedOut(this);
		} else if (renderMode == CullingGroupMode_Base.RENDER_MODE_PLACEMENT_PLACEHOLDER) {
			BuildableEntityEventDispatchingSystem.TriggerEntityPlaceholderDestroyed(this);
		}
		
		if(this is IHasInteractableObjectManager hasInteractableObjectManager) {
			hasInteractableObjectManager.InteractableObjectManager.cleanUp(renderMode);
		}
		
		if (template != null && template.isModularBuilding && template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base) {
			((IHasModularEntityBaseManager)this).ModularEntityBaseManager.cleanUp(this, renderMode);
		}
		
		if (template != null && template.isModularBuilding && template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module) {
			((IHasModularEntityModuleManager)this).ModularEntityModuleManager.cleanUp(this, renderMode);
		}
		
		if (this is IHasParticleSystemManager hasParticleSystemManager) {
			hasParticleSystemManager.ParticleSystemManager.cleanUp(renderMode);
		}
		
		if (this is IHasAudioSourceFaderManager hasAudioSourceFaderManager) {
			hasAudioSourceFaderManager.AudioSourceFaderManager.cleanUp(renderMode);
		}
		
		if (this is IHasAnimationManager hasAnimationManager && hasAnimationManager.AnimationManager.HasAnyAnimationsConfigured(renderMode)) {
			hasAnimationManager.AnimationManager.cleanUp(renderMode);
		}
		
		if (this is IHasColorManager hasColorManager) {
			hasColorManager.ColorManager.cleanUp(renderMode);
		}
	}

	/// <summary>
	/// Returns at once on a null or destroyed shader. Reading r.materials gives each renderer its
	/// own material instances, so the swap does not change the shared assets.
	/// </summary>
	public void setPlaceholderShader(Shader s) {
		if (!s) return;

		// grab all renderers with a material we want to change
		base.gameObject.GetComponentsInChildren<Renderer>(false, childRenderers);
		
		// change shader
		foreach (Renderer r in childRenderers) {
			if (r is MeshRenderer || r is SkinnedMeshRenderer) {
				if (!r.CompareTag("IMPOSTOR") && r.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly) {
					for (int x = 0; x < r.materials.Length; x++) {
						r.materials[x].shader = s;
					}
				}
			}
		}
		
		// clearup
		childRenderers.Clear();
	}

	/// <summary>
	/// Repeated calls with the same tint do nothing. Only BUILDABLE picks the buildable colours, so
	/// NOT_BUILDABLE and NONE both get the not-buildable colours. The demolition preview always
	/// uses white.
	/// </summary>
	public void setBuildableTint(eBuildableTint tint) {
		if (buildableTint == tint) {
			return;
		}
		
		// if the tint is buildable, the outline should have the same color
		bool good_tint = tint == eBuildableTint.BUILDABLE;
		Color mat_color = tint == eBuildableTint.BUILDABLE ? ResourceDB.resourceLinker.placementTintBuildable : ResourceDB.resourceLinker.placementTintNotBuildable;
		Color outline_color = good_tint ? ResourceDB.resourceLinker.placementOutlineTintBuildable : ResourceDB.resourceLinker.placementOutlineTintNotBuildable;
		if (renderMode == CullingGroupMode_Base.RENDER_MODE_DEMOLITION_PLACEHOLDER) {
			mat_color = Color.white;
			outline_color = Color.white;
		}
		
		// grab all renderers with a material we want to tint
		base.gameObject.GetComponentsInChildren<Renderer>(false, childRenderers);
		
		// change color
		foreach (Renderer r in childRenderers) {
			if (r is MeshRenderer || r is SkinnedMeshRenderer) {
				// On top of the usual filter, renderers tagged NO_TINT keep their colour.
				if (!r.CompareTag("IMPOSTOR") && !r.CompareTag("NO_TINT") && r.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly) {
					for (int x = 0; x < r.materials.Length; x++) {
						r.materials[x].SetColor(GlobalStaticCache.s_ShaderProperty_Color, mat_color);
					}

					// The outline component is turned off and back on around the colour change, so
					// whatever it does on enable runs with the new colour.
					Knife.PostProcessing.OutlineRegister outlineGo = r.gameObject.GetComponent<Knife.PostProcessing.OutlineRegister>();
					if (outlineGo) {
						outlineGo.enabled = false;
						outlineGo.SetTintColor(outline_color);
						outlineGo.enabled = true;
					}
				}
			}
		}

		PlacementHelperGrid placementHelperGrid = getPlacementHelperGridIfExists();
		if (placementHelperGrid) {
			placementHelperGrid.SetTint(tint);
		}

		// clearup
		childRenderers.Clear();

		// Stored only after all renderers and the grid are updated, so the early return above
		// matches what is shown.
		buildableTint = tint;
	}

	/// <summary>
	/// Puts back the shared materials that initMaterials recorded, using the same flat index walk.
	/// A slot recorded as empty gets null again. If renderers were added since the recording, the
	/// lookup runs past the stored indices and throws KeyNotFoundException.
	/// </summary>
	public static void resetDefaultMaterial(GameObject gameObject, Dictionary<int, int> dict_materialIdByIdx, Dictionary<int, Material> dict_materialsByInstanceId) {
		int x = 0;
		gameObject.GetComponentsInChildren<Renderer>(false, childRenderers);

		foreach (Renderer r in childRenderers) {
			if (r is MeshRenderer || r is SkinnedMeshRenderer) {
				if (!r.CompareTag("IMPOSTOR") && r.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly) {
					Material[] mats = new Material[r.sharedMaterials.Length];			

					for (int i = 0; i < r.sharedMaterials.Length; i++) {
						int instanceId = dict_materialIdByIdx[x];
						mats[i] = dict_materialsByInstanceId[instanceId];
						x++;
					}

					r.sharedMaterials = mats;
				}
			}
		}
		
		childRenderers.Clear();
	}

	/// <summary>
	/// Demolition is checked first and wins: it uses the demolition type with ZeroToOne. Terrain
	/// placeholders and building parts get the terrain type with OneToZero. Everything else uses
	/// the default type with OneToZero.
	/// </summary>
	public static Material getDissolveMaterial(object baseObject, int placeholderId, Material baseMat, bool isDemolition, Color default_color) {
		ResourceDB.DissolveMaterialInstance.DissolveType dissolveType = ResourceDB.DissolveMaterialInstance.DissolveType.Default;
		ResourceDB.DissolveMaterialInstance.DissolveDirection dissolveDirection = ResourceDB.DissolveMaterialInstance.DissolveDirection.OneToZero;
		if (isDemolition) {
			dissolveType = ResourceDB.DissolveMaterialInstance.DissolveType.Demolition;
			dissolveDirection = ResourceDB.DissolveMaterialInstance.DissolveDirection.ZeroToOne;
		} else if (baseObject is TerrainPlaceholderGO || baseObject is BuildingPartGO) {
			dissolveType = ResourceDB.DissolveMaterialInstance.DissolveType.Terrain;
		}
		
		return ResourceDB.getDissolveMaterial(placeholderId, baseMat, dissolveDirection, dissolveType, default_color, false);
	}

	/// <summary>
	/// Makes one dissolve material per recorded instance id, including id 0, whose base material is
	/// null. It then writes them into the slots in the same order as initMaterials. The dissolve
	/// dictionary must be empty on entry, because Add throws on a repeated key.
	/// </summary>
	public static void setDissolveMaterials(bool isDemolition, object baseObject, int placeholderId, GameObject gameObject, Dictionary<int, int> dict_materialIdByIdx, Dictionary<int, Material> dict_materialsByInstanceId, Dictionary<int, Material> dict_dissolveMaterialsByInstanceId, Color default_color) {
		foreach (var kvPair in dict_materialsByInstanceId) {
			dict_dissolveMaterialsByInstanceId.Add(kvPair.Key, getDissolveMaterial(baseObject, placeholderId, kvPair.Value, isDemolition, default_color));
		}
		
		int x = 0;
		gameObject.GetComponentsInChildren<Renderer>(false, childRenderers);
		
		foreach (Renderer r in childRenderers) {
			if (r is MeshRenderer || r is SkinnedMeshRenderer) {
				if (!r.CompareTag("IMPOSTOR") && r.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly) {
					Material[] mats = new Material[r.sharedMaterials.Length];

					for (int i = 0; i < r.sharedMaterials.Length; i++) {
						int instanceId = dict_materialIdByIdx[x];
						mats[i] = dict_dissolveMaterialsByInstanceId[instanceId];
						x++;
					}

					r.sharedMaterials = mats;
				}
			}
		}
		
		childRenderers.Clear();
	}

	/// <summary>
	/// cleanUp runs first, so the placeholder's events and managers are released before the object
	/// is destroyed.
	/// </summary>
	public void removeDissolvePlaceholder() {
		cleanUp();
		Destroy(base.gameObject);
	}

	/// <summary>
	/// Refreshes the panel at filterIdx in element mode. The item version below differs only in the
	/// mode it passes.
	/// </summary>
	public virtual void processElementFilterRefreshUpdate(uint filterIdx, ulong elementTemplateId, bool isFixed) {
		filterControlPanels[filterIdx].updatePanel((int)FilterControlPanel.FilterControlPanelMode.Element, elementTemplateId, isFixed);
	}
	
	public virtual void processItemFilterRefreshUpdate(uint filterIdx, ulong itemTemplateId, bool isFixed) {
		filterControlPanels[filterIdx].updatePanel((int)FilterControlPanel.FilterControlPanelMode.Item, itemTemplateId, isFixed);
	}

	/// <summary>
	/// Empty hooks for subclasses that build or remove their own helper geometry around placement.
	/// </summary>
	public virtual void createPlaceholderHelperGeometry() {}

	/// <summary>
	/// Everything here is drawn through Graphics.DrawMesh, which lasts a single frame, so the
	/// caller must repeat this each frame. Since the placeholder is not placed yet, fluid box
	/// highlights use a box built from worldBuildPos and the rotated size instead of _aabb.
	/// </summary>
	public virtual void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode) {
		//Render Highlight for the IOFluidBoxes
		if (bot.hasFluidBoxManager && template.hasFluidBoxManager) {
			foreach (BuildableObjectTemplate.IOFluidBoxData fbData in template.fbm_ioFluidBoxes) {
				foreach (BuildableObjectTemplate.IOFluidBoxData.IOFluidBoxConnectionData conData in fbData.connectors) {
					AABB3D mockedAabb = new AABB3D(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z,
						placeholderSizeAfterRotation.x, placeholderSizeAfterRotation.y, placeholderSizeAfterRotation.z, null);
					_renderIOFBHighlighters(template, mockedAabb, fbData.isInput, conData.localOffset_origin, conData.localOffset_target, buildOrientationY, orientationUnlocked);
				}
			}
		}
		
		//Render Highlight for the PIPES
		if (bot.hasFluidBoxManager && template.hasFluidBoxManager) {
			foreach (BuildableObjectTemplate.FluidBoxData fbData in template.fbm_fluidBoxes) {
				foreach (var conData in fbData.connectors) {
					AABB3D mockedAabb = new AABB3D(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z,
						placeholderSizeAfterRotation.x, placeholderSizeAfterRotation.y, placeholderSizeAfterRotation.z, null);
					_renderFBHighlighters(template, mockedAabb, conData.localOffset, conData.connectorFlag, buildOrientationY, orientationUnlocked);
				}
			}
		}

		// Returns before the drag arrows when there is no client character or it has no render
		// object yet. The fluid highlights above are still drawn.
		Character c = GameRoot.getClientCharacter();
		if (c == null || c.renderCharacter == null) {
			return;
		}
		
		// GAP FILLING IMPLEMENTATION

		c.getDragMode(template, out var dragMode);
		
		// Every drag arrow uses this object's local scale, so it grows along with the scale
		// animation.
		Vector3 scale = base.transform.localScale;
		// Wall-and-floor mode 1: the arrows are lifted by half the height unless the object can
		// rotate around X. Character yaw between 45–135 or 225–315 draws the z-axis pair, and any
		// other yaw draws the x pair. For example, 90° gives z arrows and 0° gives x arrows. Each
		// arrow sits half the size plus one unit out, so a rotated size x of 3 puts it 2.5 units
		// away.
		if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor && dragMode == 1) {
			float yOffset = 0;
			if (!template.canBeRotatedAroundXAxis) {
				yOffset = placeholderSizeAfterRotation.y / 2.0f;
			}
			
			float angle = c.renderCharacter.transform.rotation.eulerAngles.y % 360;
			if ((angle > 45 && angle < 135) ||
				(angle > 225 && angle < 315)) {
				DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset,  placeholderSizeAfterRotation.z / 2.0f + 1), Quaternion.Euler(0, 90, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, (placeholderSizeAfterRotation.z / 2.0f + 1) * -1), Quaternion.Euler(0, 90 * 3, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			} else {
				DrawHelperArrow(transform.position + new Vector3(placeholderSizeAfterRotation.x / 2.0f + 1, 0 + yOffset, 0), Quaternion.Euler(0, 90 * 2, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				DrawHelperArrow(transform.position + new Vector3((placeholderSizeAfterRotation.x / 2.0f + 1) * -1, 0 + yOffset, 0), Quaternion.Euler(0, 0, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			}
			
			// The up and down arrows are always added in this mode, offset from the lifted centre.
			DrawHelperArrow(transform.position + new Vector3(0,  yOffset + placeholderSizeAfterRotation.y / 2.0f + 1, 0), Quaternion.Euler(0, 0, 90 * 3), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + new Vector3(0,  yOffset - (placeholderSizeAfterRotation.y / 2.0f + 1), 0), Quaternion.Euler(0, 0, 90 * 1), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor && dragMode == 0 ||
		           template.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Line) {
			float yOffset = 0;
			if (!template.canBeRotatedAroundXAxis) {
				yOffset = placeholderSizeAfterRotation.y / 2.0f;
			}
			DrawHelperArrow(transform.position + new Vector3(placeholderSizeAfterRotation.x / 2.0f + 1, 0 + yOffset, 0), Quaternion.Euler(0, 90 * 2, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + new Vector3((placeholderSizeAfterRotation.x / 2.0f + 1) * -1, 0 + yOffset, 0), Quaternion.Euler(0, 0, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, placeholderSizeAfterRotation.z / 2.0f + 1), Quaternion.Euler(0, 90, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, (placeholderSizeAfterRotation.z / 2.0f + 1) * -1), Quaternion.Euler(0, 90 * 3, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Slope) {
			if (buildOrientationY == BuildingManager.BuildOrientation.zNeg ||
			    buildOrientationY == BuildingManager.BuildOrientation.zPos) {
				DrawHelperArrow(transform.position + new Vector3(0, 0, template.size.x / 2.0f) + new Vector3(0, 0, 1), Quaternion.Euler(0, 90, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
				DrawHelperArrow(transform.position - new Vector3(0, 0, template.size.x / 2.0f) - new Vector3(0, 0, 1), Quaternion.Euler(0, 90 * 3, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
			} else {
				DrawHelperArrow(transform.position + new Vector3(template.size.x / 2.0f, 0, 0) + new Vector3(1, 0, 0), Quaternion.Euler(0, 90 * 2, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
				DrawHelperArrow(transform.position - new Vector3(template.size.x / 2.0f, 0, 0) - new Vector3(1, 0, 0), Quaternion.Euler(0, 0, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
			}
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.XYZ_Pipes) {
			// The pipe case builds a temporary box from the orientation-adjusted widths. It maps
			// the local cells (floor(sx/2), floor(sy/2), -2) and (floor(sx/2), floor(sy/2), sz+1)
			// to world space. For a size of (1,1,3), those are (0,0,-2) and (0,0,4).
			BuildingManager.getWidthFromUnlockedOrientation(template, orientationUnlocked, out int wx, out int wy, out int wz);

			AABB3D temp_aabb = ObjectPoolManager.aabb3ds.getObject();
			temp_aabb.reinitialize(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, wx, wy, wz, null);
			
			Vector3 offset1 = orientationUnlocked * new Vector3(0.0f, 0,  0.5f);
			Vector3 offset2 = orientationUnlocked * new Vector3(0.0f, 0, -0.5f);
			
			Vector3Int builtPipeWorldPosPostion = BuildableEntity.getWorldPositionByLocalOffset(template, temp_aabb, new Vector3Int(Mathf.FloorToInt(template.size.x / 2.0f) + 0, Mathf.FloorToInt(template.size.y / 2.0f) + 0, -2), buildOrientationY, orientationUnlocked);
			Vector3Int placedPipeOperationPosition = BuildableEntity.getWorldPositionByLocalOffset(template, temp_aabb, new Vector3Int(Mathf.FloorToInt(template.size.x / 2.0f) + 0, Mathf.FloorToInt(template.size.y / 2.0f) + 0, template.size.z + 1), buildOrientationY, orientationUnlocked);
			
			Quaternion rot1 = Quaternion.identity;
			Quaternion rot2 = Quaternion.identity;
			
			// The arrow rotation depends on the unlocked pitch. At 0 or 180 it yaws ±90 around the
			// object's yaw. At 90 or 270 it rolls ±90 around the pitch. Any other pitch leaves
			// both rotations at identity.
			if (Mathf.Approximately(orientationUnlocked.eulerAngles.x, 0) ||
			    Mathf.Approximately(orientationUnlocked.eulerAngles.x, 180)) {
				rot1 = Quaternion.Euler(0, -90, 0) * Quaternion.Euler(0, orientationUnlocked.eulerAngles.y, 0);
				rot2 = Quaternion.Euler(0,  90, 0) * Quaternion.Euler(0, orientationUnlocked.eulerAngles.y, 0);
			} else if (Mathf.Approximately(orientationUnlocked.eulerAngles.x, 90)) {
				rot1 = Quaternion.Euler(0, 0, -90) * Quaternion.Euler(orientationUnlocked.eulerAngles.x, 0, 0);
				rot2 = Quaternion.Euler(0, 0,  90) * Quaternion.Euler(orientationUnlocked.eulerAngles.x, 0, 0);
			} else if (Mathf.Approximately(orientationUnlocked.eulerAngles.x, 270)) {
				rot1 = Quaternion.Euler(0, 0,  90) * Quaternion.Euler(orientationUnlocked.eulerAngles.x, 0, 0);
				rot2 = Quaternion.Euler(0, 0, -90) * Quaternion.Euler(orientationUnlocked.eulerAngles.x, 0, 0);
			}
			// The pooled box is returned before drawing, because only the two computed cells are
			// needed after this point.
			ObjectPoolManager.aabb3ds.returnObject(temp_aabb);
			
			DrawHelperArrow((Vector3)builtPipeWorldPosPostion      + new Vector3(0.5f, 0.5f, 0.5f) + offset1, rot1, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow((Vector3)placedPipeOperationPosition + new Vector3(0.5f, 0.5f, 0.5f) + offset2, rot2, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope) {
			//  ^ 0
			// 3+1
			//  2

			float yOffset = 0;
			// An object that can rotate around X gets its arrows lowered by half the template
			// height.
			if (template.canBeRotatedAroundXAxis) {
				yOffset = template.size.y / -2.0f;
			}
			
			bool drawArrowAtPosX = true;
			bool drawArrowAtNegX = true;
			bool drawArrowAtPosZ = true;
			bool drawArrowAtNegZ = true;
			
			// When sideways dragging is not allowed, only one axis pair is kept. The modifier,
			// plus the orientation if rotation is allowed, is taken mod 4. An even result hides
			// the X arrows and an odd one hides the Z arrows. For example, orientation 1 with
			// modifier 0 gives 1 and keeps X. A negative remainder such as -1 also hides Z.
			if (!template.dragModeOrientationSlope_allowSideways) {
				int yOrientationMod = template.dragModeOrientationSlope_yOrientationModifier % 4;
				if (template.rotationAllowed) {
					yOrientationMod = ((int)buildOrientationY + template.dragModeOrientationSlope_yOrientationModifier) % 4;
				}

				if (yOrientationMod == 0 || yOrientationMod == 2) {
					drawArrowAtPosX = false;
					drawArrowAtNegX = false;
				} else {
					drawArrowAtPosZ = false;
					drawArrowAtNegZ = false;
				}
			}
			
			if (drawArrowAtPosX) {
				DrawHelperArrow(transform.position + new Vector3(template.size.x / 2.0f, 0 + yOffset, 0) + new Vector3(1, 0, 0), Quaternion.Euler(0, 90 * 2, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
			}

			if (drawArrowAtNegX) {
				// Subtracting (…, 0 - yOffset, …) adds yOffset, so the negative-side arrows sit at
				// the same height as the positive ones.
				DrawHelperArrow(transform.position - new Vector3(template.size.x / 2.0f, 0 - yOffset, 0) - new Vector3(1, 0, 0), Quaternion.Euler(0, 0, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
			}

			if (drawArrowAtPosZ) {
				DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, template.size.z / 2.0f) + new Vector3(0, 0, 1), Quaternion.Euler(0, 90, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
			}

			if (drawArrowAtNegZ) {
				DrawHelperArrow(transform.position - new Vector3(0, 0 - yOffset, template.size.z / 2.0f) - new Vector3(0, 0, 1), Quaternion.Euler(0, 90 * 3, 0), scale, ResourceDB.resourceLinker.mesh_arrow);
			}
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.Line) {
			// An object that cannot rotate around X uses its snapped yaw instead of the free
			// orientation, and is lifted by half the build template's height plus its line
			// correction.
			Vector3 offset = Vector3.zero;
			if (!template.canBeRotatedAroundXAxis) {
				orientationUnlocked = Quaternion.Euler(0, (int)buildOrientationY * 90, 0);
				offset = new Vector3(0, bot.size.y / 2 + bot.dragModeLine_nonUnlockedYCorrection, 0);
			}
			
			float dragArrowExtraSpace = 1;
			Vector3 offset1 = Vector3.zero;
			Vector3 offset2 = Vector3.zero;
			Quaternion rot1 = Quaternion.identity;
			Quaternion rot2 = Quaternion.identity;

			if (template.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.X) {
				offset1 = new Vector3(template.size.x / 2.0f + dragArrowExtraSpace, 0, 0);
				offset2 = new Vector3((template.size.x / 2.0f + dragArrowExtraSpace) * -1, 0, 0);
				rot1 = Quaternion.Euler(0, 90 * 2, 0);
				rot2 = Quaternion.Euler(0, 0, 0);
			} else if (template.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.Y) {
				offset1 = new Vector3(0, template.size.y / 2.0f + dragArrowExtraSpace, 0);
				offset2 = new Vector3(0, (template.size.y / 2.0f + dragArrowExtraSpace) * -1, 0);
				rot1 = Quaternion.Euler(0, 0, 90 * 3);
				rot2 = Quaternion.Euler(0, 0, 90 * 1);
			} else if (template.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.Z) {
				offset1 = new Vector3(0, 0, template.size.z / 2.0f + dragArrowExtraSpace);
				offset2 = new Vector3(0, 0, (template.size.z / 2.0f + dragArrowExtraSpace) * -1);
				rot1 = Quaternion.Euler(0, 90, 0);
				rot2 = Quaternion.Euler(0, 90 * 3, 0);
			}
			
			// The axis offsets and base rotations are turned into the unlocked orientation, so the
			// arrows follow a tilted object.
			offset1 = orientationUnlocked * offset1;
			offset2 = orientationUnlocked * offset2;
			
			rot1 = orientationUnlocked * rot1;
			rot2 = orientationUnlocked * rot2;
			
			DrawHelperArrow(transform.position + offset + offset1, rot1, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + offset + offset2, rot2, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.Plane) {
			// An object that cannot rotate around X logs an error but still draws its arrows from
			// the unlocked orientation.
			if (!template.canBeRotatedAroundXAxis) {
				Debug.LogError("MISSING IMPLEMENTATION!");
			}
			
			float dragArrowExtraSpace = 1;
			
			Vector3 offset1 = Vector3.zero;
			Vector3 offset2 = Vector3.zero;
			Vector3 offset3 = Vector3.zero;
			Vector3 offset4 = Vector3.zero;
			
			Quaternion rot1 = Quaternion.identity;
			Quaternion rot2 = Quaternion.identity;
			Quaternion rot3 = Quaternion.identity;
			Quaternion rot4 = Quaternion.identity;

			// Each of the two plane axes gives one pair of arrows in the same way as the line
			// mode, so four arrows are drawn in all.
			if (template.dragModePlane_dragAxis01 == BuildableObjectTemplate.DragAxis.X) {
				offset1 = new Vector3(template.size.x / 2.0f + dragArrowExtraSpace, 0, 0);
				offset2 = new Vector3((template.size.x / 2.0f + dragArrowExtraSpace) * -1, 0, 0);
				rot1 = Quaternion.Euler(0, 90 * 2, 0);
				rot2 = Quaternion.Euler(0, 0, 0);
			} else if (template.dragModePlane_dragAxis01 == BuildableObjectTemplate.DragAxis.Y) {
				offset1 = new Vector3(0, template.size.y / 2.0f + dragArrowExtraSpace, 0);
				offset2 = new Vector3(0, (template.size.y / 2.0f + dragArrowExtraSpace) * -1, 0);
				rot1 = Quaternion.Euler(0, 0, 90 * 3);
				rot2 = Quaternion.Euler(0, 0, 90 * 1);
			} else if (template.dragModePlane_dragAxis01 == BuildableObjectTemplate.DragAxis.Z) {
				offset1 = new Vector3(0, 0, template.size.z / 2.0f + dragArrowExtraSpace);
				offset2 = new Vector3(0, 0, (template.size.z / 2.0f + dragArrowExtraSpace) * -1);
				rot1 = Quaternion.Euler(0, 90, 0);
				rot2 = Quaternion.Euler(0, 90 * 3, 0);
			}
			
			
			
			if (template.dragModePlane_dragAxis02 == BuildableObjectTemplate.DragAxis.X) {
				offset3 = new Vector3(template.size.x / 2.0f + dragArrowExtraSpace, 0, 0);
				offset4 = new Vector3((template.size.x / 2.0f + dragArrowExtraSpace) * -1, 0, 0);
				rot3 = Quaternion.Euler(0, 90 * 2, 0);
				rot4 = Quaternion.Euler(0, 0, 0);
			} else if (template.dragModePlane_dragAxis02 == BuildableObjectTemplate.DragAxis.Y) {
				offset3 = new Vector3(0, template.size.y / 2.0f + dragArrowExtraSpace, 0);
				offset4 = new Vector3(0, (template.size.y / 2.0f + dragArrowExtraSpace) * -1, 0);
				rot3 = Quaternion.Euler(0, 0, 90 * 3);
				rot4 = Quaternion.Euler(0, 0, 90 * 1);
			} else if (template.dragModePlane_dragAxis02 == BuildableObjectTemplate.DragAxis.Z) {
				offset3 = new Vector3(0, 0, template.size.z / 2.0f + dragArrowExtraSpace);
				offset4 = new Vector3(0, 0, (template.size.z / 2.0f + dragArrowExtraSpace) * -1);
				rot3 = Quaternion.Euler(0, 90, 0);
				rot4 = Quaternion.Euler(0, 90 * 3, 0);
			}
			
			offset1 = orientationUnlocked * offset1;
			offset2 = orientationUnlocked * offset2;
			offset3 = orientationUnlocked * offset3;
			offset4 = orientationUnlocked * offset4;
			
			rot1 = orientationUnlocked * rot1;
			rot2 = orientationUnlocked * rot2;
			rot3 = orientationUnlocked * rot3;
			rot4 = orientationUnlocked * rot4;
			
			DrawHelperArrow(transform.position + offset1, rot1, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + offset2, rot2, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			
			DrawHelperArrow(transform.position + offset3, rot3, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			DrawHelperArrow(transform.position + offset4, rot4, scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
		} else if (template.dragBuildType == BuildableObjectTemplate.DragBuildType.DataCables) {
			// Data cables always lift the arrows by half the rotated height. Mode 1 matches the
			// wall-and-floor layout, mode 0 draws the four horizontal arrows, and other modes draw
			// nothing.
			if (dragMode == 1) {
				float yOffset = placeholderSizeAfterRotation.y / 2.0f;
				
				float angle = c.renderCharacter.transform.rotation.eulerAngles.y % 360;
				if ((angle > 45 && angle < 135) ||
				    (angle > 225 && angle < 315)) {
					DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset,  placeholderSizeAfterRotation.z / 2.0f + 1), Quaternion.Euler(0, 90, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
					DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, (placeholderSizeAfterRotation.z / 2.0f + 1) * -1), Quaternion.Euler(0, 90 * 3, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				} else {
					DrawHelperArrow(transform.position + new Vector3(placeholderSizeAfterRotation.x / 2.0f + 1, 0 + yOffset, 0), Quaternion.Euler(0, 90 * 2, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
					DrawHelperArrow(transform.position + new Vector3((placeholderSizeAfterRotation.x / 2.0f + 1) * -1, 0 + yOffset, 0), Quaternion.Euler(0, 0, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				}

				DrawHelperArrow(transform.position + new Vector3(0, yOffset + placeholderSizeAfterRotation.y / 2.0f + 1, 0),  Quaternion.Euler(0, 0, 90 * 3), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				DrawHelperArrow(transform.position + new Vector3(0, yOffset - (placeholderSizeAfterRotation.y / 2.0f + 1), 0), Quaternion.Euler(0, 0, 90 * 1), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			} else if (dragMode == 0) {
				float yOffset = placeholderSizeAfterRotation.y / 2.0f;

				DrawHelperArrow(transform.position + new Vector3(placeholderSizeAfterRotation.x / 2.0f + 1, 0 + yOffset, 0), Quaternion.Euler(0, 90 * 2, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				DrawHelperArrow(transform.position + new Vector3((placeholderSizeAfterRotation.x / 2.0f + 1) * -1, 0 + yOffset, 0), Quaternion.Euler(0, 0, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, placeholderSizeAfterRotation.z / 2.0f + 1), Quaternion.Euler(0, 90, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
				DrawHelperArrow(transform.position + new Vector3(0, 0 + yOffset, (placeholderSizeAfterRotation.z / 2.0f + 1) * -1), Quaternion.Euler(0, 90 * 3, 0), scale, ResourceDB.resourceLinker.mesh_arrow_centerPivot);
			}
		}
	}

	public virtual void removePlaceholderHelperGeometry() {}

	/// <summary>
	/// When the prepass material is set, the mesh is drawn twice, first with the prepass material.
	/// Camera.current limits drawing to the camera being rendered, and when it is null,
	/// Graphics.DrawMesh draws in every camera.
	/// </summary>
	protected void DrawHelperArrow(Vector3 position, Quaternion rotation, Vector3 scale, Mesh mesh) {
		Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, scale);
		if (ResourceDB.resourceLinker.material_dragArrowPrePass) {
			Graphics.DrawMesh(mesh, matrix, ResourceDB.resourceLinker.material_dragArrowPrePass, 0, Camera.current);
		}
		Graphics.DrawMesh(mesh, matrix, ResourceDB.resourceLinker.material_dragArrows, 0, Camera.current);
	}

	public virtual void _renderHelperGeometry(BuildableObjectTemplate triggeringItem) {
		
	}
	
	/// <summary>
	/// Fluid box and data cable highlights are drawn first, and the subclass's own helpers are
	/// added last.
	/// </summary>
	public void renderHelperGeometry(BuildableObjectTemplate triggeringItem) {
		_visualizeFluidBoxManager(triggeringItem);
		_visualizeDataSystemManager(triggeringItem);
		
		_renderHelperGeometry(triggeringItem);
	}

	/// <summary>
	/// A null triggeringItem draws everything. Otherwise fluid box connectors are shown only while
	/// a fluid box item is in hand.
	/// </summary>
	private void _visualizeFluidBoxManager(BuildableObjectTemplate triggeringItem) {
		if (triggeringItem == null || triggeringItem.hasFluidBoxManager) {
			//IOFB
			if (template.hasFluidBoxManager) {
				foreach (BuildableObjectTemplate.IOFluidBoxData fbData in template.fbm_ioFluidBoxes) {
					foreach (BuildableObjectTemplate.IOFluidBoxData.IOFluidBoxConnectionData conData in fbData.connectors) {
						_renderIOFBHighlighters(template, aabb, fbData.isInput, conData.localOffset_origin, conData.localOffset_target, buildOrientation, transform.rotation);
					}
				}
			}
		}

		if (triggeringItem == null || triggeringItem.hasFluidBoxManager) {
			//PIPES
			if (template.hasFluidBoxManager) {
				foreach (BuildableObjectTemplate.FluidBoxData fbData in template.fbm_fluidBoxes) {
					foreach (var conData in fbData.connectors) {
						_renderFBHighlighters(template, aabb, conData.localOffset, conData.connectorFlag, buildOrientation, transform.rotation);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Finds both the origin and target cells in world space and points the arrow along
	/// origin→target. Inputs are drawn red with an extra 270° yaw, and outputs green with 90°, each
	/// at the target cell's centre.
	/// </summary>
	private static void _renderIOFBHighlighters(BuildableObjectTemplate template, AABB3D aabb,
	                                            bool isInput, Vector3Int localOffset_origin, Vector3Int localOffset_target,
	                                            BuildingManager.BuildOrientation buildOrientation, 
	                                            Quaternion orientationUnlocked) {
		Vector3Int worldPosOrigin = BuildableEntity.getWorldPositionByLocalOffset(template, 
			aabb, localOffset_origin, buildOrientation, orientationUnlocked);
		
		Vector3Int worldPosTarget = BuildableEntity.getWorldPositionByLocalOffset(template, 
			aabb, localOffset_target, buildOrientation, orientationUnlocked);
		
		Quaternion rot = Quaternion.LookRotation(worldPosTarget - worldPosOrigin);

		if (isInput) {
			Matrix4x4 matrix_red = Matrix4x4.TRS((Vector3)worldPosTarget + new Vector3(0.5f, 0.5f, 0.5f), rot * Quaternion.Euler(0, 90 * 3, 0), Vector3.one);
			Graphics.DrawMesh(ResourceDB.resourceLinker.mesh_arrow_centerPivot, matrix_red, ResourceDB.material_glow_red, 0);
		} else {
			Matrix4x4 matrix_green = Matrix4x4.TRS((Vector3)worldPosTarget + new Vector3(0.5f, 0.5f, 0.5f), rot * Quaternion.Euler(0, 90 * 1, 0), Vector3.one);
			Graphics.DrawMesh(ResourceDB.resourceLinker.mesh_arrow_centerPivot, matrix_green, ResourceDB.material_glow_green, 0);
		}
	}

	/// <summary>
	/// The target cell is the connector's local offset moved by its flag. A quarter-size green cube
	/// is drawn at the target's centre, facing away from the origin.
	/// </summary>
	private static void _renderFBHighlighters(BuildableObjectTemplate template, AABB3D aabb,
	                                          Vector3Int localOffset, BuildableObjectTemplate.PipeConnectorFlags connectorFlag,
	                                          BuildingManager.BuildOrientation buildOrientation,
	                                          Quaternion orientationUnlocked) {
		Vector3Int origin = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, localOffset, buildOrientation, orientationUnlocked);
		
		Vector3Int targetLocalOffset = PipeGO.applyConnectorFlagToV3I(localOffset, connectorFlag);

		Vector3Int target = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, 
			targetLocalOffset, buildOrientation, orientationUnlocked);
		
		Matrix4x4 matrix = Matrix4x4.TRS((Vector3)target +  new Vector3(0.5f, 0.5f, 0.5f),
			Quaternion.LookRotation((Vector3)(target - origin), Vector3.up) * Quaternion.Euler(0, 90, 0), new Vector3(0.25f, 0.25f, 0.25f));
		Graphics.DrawMesh(ResourceDB.mesh_cubeCenterPivot, matrix, ResourceDB.material_placeholder_green, 0);
	}

	/// <summary>
	/// With connector locators, a ghost of each locator is drawn wherever the matching slot of
	/// dataCableConnectors is missing, matched by index. Otherwise a green cube stands on each
	/// plain connection cell.
	/// </summary>
	private void _visualizeDataSystemManager(BuildableObjectTemplate triggeringItem) {
		if (triggeringItem == null || triggeringItem.type == BuildableObjectTemplate.BuildableObjectType.DataCable) {
			//DataCable Connections
			if (template.hasDataSystemManager) {
				// CHECK IF ADVANCED
				if (template.dataCableConnectorLocators != null && template.dataCableConnectorLocators.Length > 0) {
					int checkForMissingIdx = 0;
					foreach (DataCableConnectorLocator conLo in template.dataCableConnectorLocators) {
						if (dataCableConnectors == null ||
						    dataCableConnectors.Length <= checkForMissingIdx ||
						    dataCableConnectors[checkForMissingIdx] == null) {
							Graphics.DrawMesh(conLo.mesh, 
								Matrix4x4.TRS(transform.TransformPoint(conLo.meshOffset), transform.rotation * conLo.meshRotation, conLo.meshScale),
								ResourceDB.material_placeholder_green, 0);
						}
						checkForMissingIdx++;
					}
				} else {
					foreach (BuildableObjectTemplate.DataSystemConnection conData in template.dsm_connections) {
						Vector3Int worldPosConnection = BuildableEntity.getWorldPositionByLocalOffset(template, aabb,
							conData.localOffset, buildOrientation, transform.rotation);
						Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
							Matrix4x4.TRS((Vector3)worldPosConnection + new Vector3(0.5f, 0, 0.5f), Quaternion.identity,
								Vector3.one), ResourceDB.material_placeholder_green, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves targetCube one cell out of the hit side face and accepts it only if super buildings
	/// allow a loader there and no blocked position matches. Both checks compare x and z only. On
	/// success it sets the facing and puts y at the base plus loaderLevel. For example, (10,5,3) on
	/// XPOS becomes (11, y0+loaderLevel, 3). On failure neither ref argument is touched.
	/// </summary>
	public bool populateCustomSnapModeForLoader(ref Vector3Int targetCube, ref BuildingManager.BuildOrientation buildOrientationY, int faceTarget) {
		//Top and Bottom never get accesspoints
		if (faceTarget == Loader.GridSnapMode.YPOS || faceTarget == Loader.GridSnapMode.YNEG) return false;
		
		// Create a new Vector3Int for the access point to modify which we will spit out if all checks pass
		Vector3Int accessPoint = targetCube;
		
		if (faceTarget == Loader.GridSnapMode.XPOS) {
			accessPoint[0] += 1;
		}
		if (faceTarget == Loader.GridSnapMode.XNEG) {
			accessPoint[0] -= 1;
		}
		if (faceTarget == Loader.GridSnapMode.YPOS) {
			accessPoint[1] += 1;
		}
		if (faceTarget == Loader.GridSnapMode.YNEG) {
			accessPoint[1] -= 1;
		}
		if (faceTarget == Loader.GridSnapMode.ZPOS) {
			accessPoint[2] += 1;
		}
		if (faceTarget == Loader.GridSnapMode.ZNEG) {
			accessPoint[2] -= 1;
		}
		
		// SuperBuilding (IS DropOffLoader)
		if (template.isSuperBuilding) {
			// A super building accepts only listed loader cells. If no allowed offset maps to this
			// x/z, snapping fails.
			bool foundValidLoaderPos = false;
			foreach (Vector3Int loader_offset in template.superBuilding_allowedLoaderPositions) {
				Vector3Int validPos = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(loader_offset, aabb, buildOrientation);
				if (accessPoint.x == validPos.x && accessPoint.z == validPos.z) {
					foundValidLoaderPos = true;
					break;
				}
			}
        				
			if (!foundValidLoaderPos) {
				return false;
			}
		}
        				
		// Generic Blocked Loader Positions
		if (template.blockedLoaderPositions != null && template.blockedLoaderPositions.Length > 0) {
			foreach (v3i offset in template.blockedLoaderPositions) {
				Vector3Int blockedPos = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(offset, aabb, buildOrientation);
				if (accessPoint.x == blockedPos.x && accessPoint.z == blockedPos.z) {
					return false;
				}
			}
		}
        				
		// Valid position for the intended loader -> set targetCube
		targetCube = accessPoint;
		
		if (faceTarget == Loader.GridSnapMode.XPOS) {
			buildOrientationY = BuildingManager.BuildOrientation.xPos;
		} else if (faceTarget == Loader.GridSnapMode.XNEG) {
			buildOrientationY = BuildingManager.BuildOrientation.xNeg;
		} else if (faceTarget == Loader.GridSnapMode.ZPOS) {
			buildOrientationY = BuildingManager.BuildOrientation.zPos;
		} else if (faceTarget == Loader.GridSnapMode.ZNEG) {
			buildOrientationY = BuildingManager.BuildOrientation.zNeg;

		}

		// The height comes from the building's bottom plus the template's loader level, not from
		// the clicked cube.
		targetCube.y = aabb.y0 + template.loaderLevel;
		return true;
	}

	/// <summary>
	/// Bit i of connectorFlags means connector i should exist. Flags 0b101, for example, create
	/// connectors 0 and 2 and destroy 1 if it exists. A fresh building with no flags returns before
	/// allocating. The loop stops at the smaller of the array length and the direction count.
	/// </summary>
	public void refreshDataCabelConnectors(byte connectorFlags, byte indicatorFlags) {
		if (template.dataCableConnectorLocators.Length == 0) {
			return;
		}
		if (!hadAnyPreviousDataCableConnectorInstantiated && connectorFlags == 0) {
			return; //Fresh Building WITHOUT Connections Set --> Don't create empty extraneous array.
		}
		
		if (dataCableConnectors == null) {
			dataCableConnectors = new DataCableConnectorLocator[template.dataCableConnectorLocators.Length];
		}

		int idxLimit = Mathf.Min(dataCableConnectors.Length, (byte)DataSystemConnection.ConnectDir.MAX);
		for (int i = 0; i < idxLimit; i++) {
			bool shouldBeInstantiated = connectorFlags.checkFlag((byte)(1 << i));
			if (shouldBeInstantiated && dataCableConnectors[i] == null) {
				// The instance copies the locator's local position and rotation, so it sits where
				// the template placed that locator relative to this object.
				dataCableConnectors[i] = Instantiate(template.dataCableConnectorLocators[i].gameObject, transform, false).GetComponent<DataCableConnectorLocator>();
				dataCableConnectors[i].transform.localPosition = template.dataCableConnectorLocators[i].transform.localPosition;
				dataCableConnectors[i].transform.localRotation = template.dataCableConnectorLocators[i].transform.localRotation;
				hadAnyPreviousDataCableConnectorInstantiated = true;
			} else if (!shouldBeInstantiated && dataCableConnectors[i] != null) {
				Destroy(dataCableConnectors[i].gameObject);
				dataCableConnectors[i] = null;
			}
			
			// Each present connector gets its indicator state on every call, including those that
			// already existed.
			if (shouldBeInstantiated) {
				dataCableConnectors[i].setIndicatorState(indicatorFlags.checkFlag((byte)DataSystemManager.INDICATOR_STATE_FLAG_NOT_ENOUGH_ENERGY),
														  indicatorFlags.checkFlag((byte)DataSystemManager.INDICATOR_STATE_FLAG_DOWNSTREAM_FULL),
														  getAlternateDataCableConnectorVersionIdx());
			}
		}
	}

	/// <summary>
	/// Version index passed to each connector's indicator state. Subclasses may override it, and
	/// the base returns 0.
	/// </summary>
	public virtual int getAlternateDataCableConnectorVersionIdx() {
		return 0;
	}

	/// <summary>
	/// Only objects with a screen panel manager get indicators, one per panel, placed flat just
	/// above the floor.
	/// </summary>
	protected void createScreenPanelPlaceholder() {
		if (!(this is IHasScreenPanelManager)) {
			return;
		}
		foreach (ScreenPanel iter in ((IHasScreenPanelManager)this).ScreenPanelManager.screenPanels) {
			GameObject go = Instantiate(ResourceDB.screenPanelIndicator, transform, true);
			if (!iter.useCustomScreenPanelIndicatorPosition) {
				// Keeps the panel's local coordinate on the axis across its facing, moves it out
				// behind the facing by half the size plus 0.3, and lifts it 0.05. For example,
				// facing +z at local (1,·,2) with size z 4 gives (1, 0.05, -2.3).
				go.transform.localPosition = 
					new Vector3(
						Mathf.Approximately(iter.transform.forward.x, 0.0f) ? iter.transform.localPosition.x : 0.0f, 
						0.0f, 
						Mathf.Approximately(iter.transform.forward.z, 0.0f) ? iter.transform.localPosition.z : 0.0f) +
					new Vector3(-Mathf.RoundToInt(iter.transform.forward.x) *  (template.size.x / 2.0f + 0.3f), 0.05f, -Mathf.RoundToInt(iter.transform.forward.z) *  (template.size.z / 2.0f + 0.3f));
			} else {
				go.transform.localPosition = iter.vec_customScreenPanelIndicatorPos;
			}
			
			go.transform.localRotation = Quaternion.Euler(90, iter.transform.rotation.eulerAngles.y, 0);
		}
	}
	
	/// <summary>
	/// Uses Gizmos, so it only draws when called from a gizmo callback. A full-size magenta cube
	/// marks each conveyor cell, and a quarter-size white cube marks its connection point.
	/// </summary>
	public static void _visualizeConveyorConnections(BuildableObjectTemplate template, AABB3D aabb, 
													 BuildingManager.BuildOrientation buildOrientation, 
		                                             Quaternion orientationUnlocked) {
		if (template.hasConveyorConnectionManager) {
			foreach (BuildableObjectTemplate.ModularBuildingConveyorConnectionData conData in template.ccm_connectionData) {
				Vector3Int conveyorPipeWorldPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, 
					conData.conveyorPosition, buildOrientation, orientationUnlocked);
				Vector3Int connectionPointWorldPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb,
					conData.localConnectionPoint, buildOrientation, orientationUnlocked);

				Gizmos.color = Color.magenta;
				Gizmos.DrawCube(conveyorPipeWorldPos + new Vector3(0.5f, 0.5f, 0.5f), 
					Vector3.one);

				Gizmos.color = Color.white;
				Gizmos.DrawCube(connectionPointWorldPos + new Vector3(0.5f, 0.5f, 0.5f), 
					Vector3.one * 0.25f);
			}
		}
	}
	
	/// <summary>
	/// The indicator positions are written relative to this object from the half-footprint offset
	/// plus the allowed loader offset. With a footprint 4 wide, x is -1.5 plus the offset's x.
	/// </summary>
	protected void createLoaderSlotIndicatorsForSuperBuildings() {
		if (!template.isSuperBuilding) return;
		foreach (Vector3Int iter in template.superBuilding_allowedLoaderPositions) {
			GameObject go = Instantiate(ResourceDB.loaderIndicator, transform, true);
			go.transform.localPosition = 
				new Vector3(-template.size.x / 2.0f + 0.5f, 0.01f, -template.size.z / 2.0f + 0.5f) + iter;
			// The indicator lies flat, turned by the template's fixed yaw rather than by this
			// object's orientation.
			go.transform.localRotation = Quaternion.Euler(90, template.superBuilding_loaderIndicator_rotY, 0);
		}
	}

	/// <summary>
	/// Index 1 of each material pair is on and index 0 is off. sharedMaterials returns a copy of
	/// the array, so the changed array has to be assigned back for the swap to show.
	/// </summary>
	public void setLightState(bool isEnabled) {
		if (!hasLights || lightGroups == null || lightGroups.Length == 0) {
			return;
		}

		foreach (BuildableObjectGO.LightGroup g in lightGroups) {
			Material[] light_materials = g.meshRenderer_light.sharedMaterials;
			light_materials[g.meshRendererMaterialIdx] = g.materials_light[isEnabled ? 1 : 0];
			g.meshRenderer_light.sharedMaterials = light_materials;

			if (g.meshRenderer_impostor != null) {
				g.meshRenderer_impostor.sharedMaterial = g.materials_impostor[isEnabled ? 1 : 0];
			}
		}
	}

	/// <summary>
	/// Draws only in play mode, for full-mode objects that are not building parts. Red marks the
	/// origin cell, yellow the pole grid connector, black the blocked loader cells, gray each box
	/// in the chain, cyan the allowed loader cells, and white the light emitters.
	/// </summary>
	public virtual void OnDrawGizmosSelected() {
		if (!Application.isPlaying) return;
		if (renderMode != CullingGroupMode_Base.RENDER_MODE_FULL_NEW) return; //RENDER_MODE_FULL = render full gameobject.

		if (this is BuildingPartGO) return;

		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(new Vector3(aabb.x0 + 0.5f, aabb.y0 + 0.5f, aabb.z0 + 0.5f), Vector3.one);
		if (template.hasPoleGridConnection) {
			Gizmos.color = Color.yellow;
			Vector3 gizmosPos = BuildableEntity.getWorldPositionByLocalOffset(template, _aabb, template.poleGrid_connectorOffset, buildOrientation, transform.rotation);
			Gizmos.DrawCube(new Vector3(gizmosPos.x + 0.5f, gizmosPos.y + 0.5f, gizmosPos.z + 0.5f), Vector3.one);
		}

		if (template.blockedLoaderPositions != null && template.blockedLoaderPositions.Length > 0) {
			Gizmos.color = Color.black;
			foreach (v3i blocked_loader_point in template.blockedLoaderPositions) {
				Vector3 blocked_loader_point_physical = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(blocked_loader_point, aabb, buildOrientation);
				Gizmos.DrawCube(new Vector3(blocked_loader_point_physical.x + 0.5f, blocked_loader_point_physical.y + 0.5f, blocked_loader_point_physical.z + 0.5f), Vector3.one);
			}
		}
		
		Gizmos.color = Color.gray;
		AABB3D tmp_aabb2 = aabb;
		// Follows the box chain through next until null, drawing one wire box per link.
		while (tmp_aabb2 != null) {
			Gizmos.DrawWireCube(tmp_aabb2.getCenter(), new Vector3(tmp_aabb2.wx, tmp_aabb2.wy, tmp_aabb2.wz));
			tmp_aabb2 = tmp_aabb2.next;
		}

		_visualizeConveyorConnections(template, aabb, buildOrientation, transform.rotation);
		_visualizeFluidBoxManager(null);

		if (template.isSuperBuilding) {
			foreach (Vector3Int s in template.superBuilding_allowedLoaderPositions) {
				Gizmos.color = Color.cyan;
				Vector3 gizmosPos = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(s, aabb, buildOrientation);
				Gizmos.DrawCube(new Vector3(gizmosPos.x + 0.5f, gizmosPos.y + 0.5f, gizmosPos.z + 0.5f),
					Vector3.one);
			}
		}


		if (template.hasLightSource) {
			Gizmos.color = Color.white;

			foreach (BuildableObjectTemplate.LightEmitter emitter in template.lightEmitters) {
				Gizmos.DrawWireCube(
					(Vector3)BuildableEntity.getWorldPositionByLocalOffset(template, aabb, emitter.localOffset, buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
			}
		}
	}

	/// <summary>
	/// Subclasses override this to build a state machine from a prefab. The base returns null, so
	/// no visual state machine is made.
	/// </summary>
	public virtual VisualSM setupVisualSM(GameObject prefab) {
		return null;
	}

	/// <summary>
	/// Returns false and null when initSMI never built an instance.
	/// </summary>
	public bool tryGetVisualSMI(out VisualSMI outVisualSMI) {
		if (visualSMI != null) {
			outVisualSMI = visualSMI;
			return true;
		}

		outVisualSMI = null;
		return false;
	}

	// ---
	
	public bool _hasLights() {
		return hasLights;
	}
	
	public bool _hasHVGConnector() {
		return hasHVGConnector;
	}

	/// <summary>
	/// Appends light and impostor material textures to the caller's list. It returns an array of
	/// the whole list, including any entries the caller already had.
	/// </summary>
	public Texture2D[] gatherStreamableTextures(List<Texture2D> textures, HashSet<Texture2D> texturesNotMarkedForStreaming) {
		if (hasLights && lightGroups.Length > 0) {
			foreach (BuildableObjectGO.LightGroup lightGroup in lightGroups) {
				if (lightGroup.materials_light != null) {
					foreach (Material light_mat in lightGroup.materials_light) {
						TextureStreamingProcessor.gatherMaterialStreamableTextures(light_mat, textures, texturesNotMarkedForStreaming);
					}
				}

				if (lightGroup.materials_impostor != null) {
					foreach (Material impostor_mat in lightGroup.materials_impostor) {
						TextureStreamingProcessor.gatherMaterialStreamableTextures(impostor_mat, textures, texturesNotMarkedForStreaming);
					}
				}
			}
		}

		return textures.ToArray();
	}

	/// <summary>
	/// Per-group light data. meshRendererMaterialIdx picks the slot to swap, the impostor renderer
	/// is optional, and both material arrays hold the off material at index 0 and the on material
	/// at index 1.
	/// </summary>
	[Serializable]
	public struct LightGroup {
		public MeshRenderer meshRenderer_light;
		public uint meshRendererMaterialIdx;
		public MeshRenderer meshRenderer_impostor;
		public Material[] materials_light;
		public Material[] materials_impostor;
	}

	/// <summary>
	/// Profiler markers that init uses to time each manager's start.
	/// </summary>
	private class Markers {
		public static readonly RENMETIX.Profiling.ProfilerMarker screenPanelManager = new("screenPanelManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker interactableObjectManager = new("interactableObjectManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker modularEntityBaseManager = new("modularEntityBaseManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker modularEntityModuleManager = new("modularEntityModuleManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker particleManager = new("particleManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker audioSourceFaderManager = new("audioSourceFaderManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker animationManager = new("animationManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker fluidboxManager = new("fluidboxManager");
		public static readonly RENMETIX.Profiling.ProfilerMarker colorManager = new("colorManager");
	}
}
