/*
 * Renders a loader building: its mesh or visual state-machine snapshot, status textpad material,
 * input/output body colours, beam materials, filter item icon and placement indicators. Poll
 * events go through the private visualUpdate. That method either sets a state on the visual
 * state-machine instance or swaps the mesh directly, then refreshes the textpad, pulse materials
 * and I/O arrow. It stores the input flag and filter id last, so updateTextpad compares against
 * the previous filter. setupVisualSM pre-builds one snapshot for every input/type/state
 * combination.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PDX;

public class LoaderGO : BuildableObjectGO, IHasInteractableObjectManager
{
	/// <summary>
	/// The state values 0 to 4 match the five textpad branches in updateTextpad. Loader types are
	/// 1-based elsewhere in this class, so state-machine type index 0 means loader type 1.
	/// </summary>
	const int STATE_COUNT = 5;
	const int TYPE_COUNT = 4;

	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;

	public MeshRenderer meshRenderer_ioIndicator;
	public MeshRenderer loaderBeamMeshRenderer;
	public MeshRenderer loaderStripMeshRenderer;
	public MeshFilter meshFilter_impostor;
	public MeshRenderer meshRenderer_impostor;
	public MeshRenderer meshRenderer_textpad;
	public SpriteRenderer spriteRenderer_filterItem;

	public GameObject ioIndicator;

	public InteractableObjectManager _interactableObjectManager;
	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

	private GameObject beltIndicatorSprite;
	private GameObject buildingIndicatorSprite;

	/// <summary>
	/// ulong.MaxValue means the filter has never been set, and 0 means no filter;
	/// getLastSetFilterTemplate returns null for both. Because MaxValue differs from any real id
	/// and from 0, the first visual update always redraws the filter icon.
	/// </summary>
	private ulong lastSetFilterTemplateId = ulong.MaxValue;
	/// <summary>
	/// 255 is neither 0 nor 1, so isInputLoader returns false until the first visual update.
	/// </summary>
	private byte lastIsInput = 255;	// to ensure it gets updated ASAP

	public bool isInputLoader() { return this.lastIsInput == 1; }
	public ItemTemplate getLastSetFilterTemplate()
	{
		if (this.lastSetFilterTemplateId == ulong.MaxValue || this.lastSetFilterTemplateId == 0)
		{
			return null;
		}

		return ItemTemplateManager.getItemTemplate(this.lastSetFilterTemplateId);
	}

	/// <summary>
	/// Only renderMode 1 creates the belt and building indicator sprites.
	/// drawPlaceholderHelperGeometry moves both sprites, so it needs init to have run in that mode.
	/// </summary>
	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

		if (renderMode == 1)
		{
			this.beltIndicatorSprite = Instantiate(ResourceDB.beltIndicator, this.transform, true);
			this.beltIndicatorSprite.transform.localPosition = (Vector3)buildableObjectTemplate.loader_localBeltOffset + new Vector3(0, 0.05f, 0);
			this.beltIndicatorSprite.transform.localScale = Vector3.one;

			this.buildingIndicatorSprite = Instantiate(ResourceDB.buildingIndicator, this.transform, true);
			this.buildingIndicatorSprite.transform.localPosition = new Vector3(-1, 0.05f, 0);
			this.buildingIndicatorSprite.transform.localScale = Vector3.one;
		}
	}

	public override VisualSM setupVisualSM(GameObject prefab)
	{
		// Builds 2 × 4 × 5 = 40 snapshots. For each combination, a temporary prefab copy is run
		// through visualUpdate with filter 0, snapshotted, then destroyed. Type is passed as type
		// + 1; for example, property type 0 becomes loader type 1, which selects the default mesh.
		return new VisualSM(false)
			.AddProperty("isInput", 2)
			.AddProperty("type", TYPE_COUNT)
			.AddProperty("state", STATE_COUNT)
			.ForEveryState((sm, isInput, type, state) =>
			{
				var gameObjectCopy = GameObject.Instantiate(prefab);
				gameObjectCopy.GetComponent<LoaderGO>().visualUpdate((byte)isInput, (byte)(type + 1), (sbyte)state, 0);
				sm.CreateGameObjectSnapshot(isInput, type, state, gameObjectCopy);
				Destroy(gameObjectCopy);
			});
	}

	public void visualUpdate(PollEventData_LoaderVisualUpdate pollEvent)
	{
		visualUpdate(pollEvent.isInput, pollEvent.loaderType, pollEvent.state, pollEvent.filterItemTemplate);
	}

	private void visualUpdate(byte isInput, byte type, sbyte state, ulong filterItemTemplate)
	{
		if (this.tryGetVisualSMI(out var visualSMI))
		{
			// Reverses the 1-based shift: loader type 1 maps back to state-machine type 0.
			visualSMI.SetState(isInput, (int)(type - 1), state);
		}
		else
		{
			setGameObjectType(type);
		}
		this.updateTextpad(state, isInput, filterItemTemplate);
		updatePulseMaterial(isInput);
		updateIOMesh(isInput);
		this.lastIsInput = isInput;
		this.lastSetFilterTemplateId = filterItemTemplate;
	}

	/// <summary>
	/// Types 1, 2 and 3 select the default, parallel and straight meshes. Any other value leaves
	/// the current mesh unchanged.
	/// </summary>
	void setGameObjectType(byte loaderType)
	{
		if (loaderType == 1/*loaderType_default*/)
		{
			this.meshFilter.sharedMesh = template.loader_meshDefault;
		}
		else if (loaderType == 2/*loaderType_parallel*/)
		{
			this.meshFilter.sharedMesh = template.loader_meshParallel;
		}
		else if (loaderType == 3/*loaderType_straight*/)
		{
			this.meshFilter.sharedMesh = template.loader_meshStraight;
		}
	}

	void updatePulseMaterial(byte isInput)
	{
		Material teleportPulseMaterial = isInput == 1 ? ResourceDB.inputTeleportPulseMaterial : ResourceDB.outputTeleportPulseMaterial;
		Material stripPulseMaterial = isInput == 1 ? ResourceDB.inputStripPulseMaterial : ResourceDB.outputStripPulseMaterial;
		this.loaderBeamMeshRenderer.sharedMaterial = teleportPulseMaterial;
		this.loaderStripMeshRenderer.sharedMaterial = stripPulseMaterial;
	}

	void updateIOMesh(byte isInput)
	{
		// Output loaders turn the I/O indicator 180° about Y; input loaders reset it to no
		// rotation.
		this.ioIndicator.transform.localRotation = isInput == 1 ? Quaternion.identity : Quaternion.Euler(0, 180, 0);
	}

	/// <summary>
	/// When a visual SMI exists, the textpad and body materials are skipped here and only the
	/// filter icon is handled. Otherwise, state picks the textpad material in its intake or output
	/// form: 0 plain, 1 no foundation, 2 no building, 3 no conveyor, 4 no power; any other value
	/// leaves it unchanged. isForPlaceholder returns right after the textpad step, and visualUpdate
	/// never sets it.
	/// </summary>
	void updateTextpad(sbyte state, byte isInput, ulong filterItemTemplateId, bool isForPlaceholder = false)
	{
		bool isAssemblyMode = tryGetVisualSMI(out var visualSMI);

		if (!isAssemblyMode)
		{
			if (state == 0)
			{
				if (isInput == 1)
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_intake;
				}
				else
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_output;
				}
			}
			else if (state == 1)
			{
				if (isInput == 1)
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_intake_noFoundation;
				}
				else
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_output_noFoundation;
				}
			}
			else if (state == 2)
			{
				if (isInput == 1)
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_intake_noBuilding;
				}
				else
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_output_noBuilding;
				}
			}
			else if (state == 3)
			{
				if (isInput == 1)
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_intake_noConveyor;
				}
				else
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_output_noConveyor;
				}
			}
			else if (state == 4)
			{
				if (isInput == 1)
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_intake_noPower;
				}
				else
				{
					this.meshRenderer_textpad.sharedMaterial = ResourceDB.resourceLinker.material_textpad_output_noPower;
				}
			}
		}

		if (isForPlaceholder) return;

		if (!isAssemblyMode)
		{
			if (isInput == 1)
			{
				this.meshRenderer.sharedMaterial = ResourceDB.resourceLinker.material_loader_default;
				this.meshRenderer_ioIndicator.sharedMaterial = ResourceDB.resourceLinker.material_loader_default;
				this.meshRenderer_impostor.sharedMaterial = template.loader_material_default_impostor;
			}
			else
			{
				this.meshRenderer.sharedMaterial = ResourceDB.resourceLinker.material_loader_orange;
				this.meshRenderer_ioIndicator.sharedMaterial = ResourceDB.resourceLinker.material_loader_orange;
				this.meshRenderer_impostor.sharedMaterial = template.loader_material_default_impostor_orange;
			}
		}

		// The icon is rewritten only for filter loaders, and only when the id differs from the
		// stored one. Id 0 shows the red "no filter" sprite; any other id looks up the item
		// template's 64-pixel icon.
		if (template.loader_isFilter && this.lastSetFilterTemplateId != filterItemTemplateId)
		{
			if (filterItemTemplateId == 0)
			{
				this.spriteRenderer_filterItem.sprite = ResourceDB.resourceLinker.sprite_noFilterSet64;
				this.spriteRenderer_filterItem.color = ResourceDB.resourceLinker.color_red;
			}
			else
			{
				var itemTemplate = ItemTemplateManager.getItemTemplate(filterItemTemplateId);
				this.spriteRenderer_filterItem.sprite = itemTemplate.icon_64;
				this.spriteRenderer_filterItem.color = Color.white;
			}
		}
	}


	/// <summary>
	/// Empty override: filter refresh updates change nothing here. The filter icon is updated only
	/// by visualUpdate.
	/// </summary>
	public override void processItemFilterRefreshUpdate(uint filterIdx, ulong itemTemplateId, bool isFixed)
	{
	}

	/// <summary>
	/// Computes two cells rotated by the build orientation: the belt cell at
	/// loader_localBeltOffset, and the cell at local (-1, 0, 0). It queries the quadtree at each
	/// cell. If a ConveyorGO sits there, the matching indicator's height goes from 0.05 to 0.30.
	/// </summary>
	public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode)
	{
		var transmitPos = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, 1, 1, 1, (int)buildOrientationY, bot.loader_localBeltOffset);
		var conveyorYValue = 0f;
		var buildableObjectGO = StreamingSystem.getBuildableObjectGOQuadtreeArray().queryPointXYZ(transmitPos);
		if (buildableObjectGO != null && buildableObjectGO is ConveyorGO)
		{
			conveyorYValue = 0.25f;
		}
		this.beltIndicatorSprite.transform.localPosition = (Vector3)bot.loader_localBeltOffset + new Vector3(0, 0.05f + conveyorYValue, 0);

		transmitPos = (Vector3Int)BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, 1, 1, 1, (int)buildOrientationY, new v3i(-1, 0, 0));
		conveyorYValue = 0f;
		buildableObjectGO = StreamingSystem.getBuildableObjectGOQuadtreeArray().queryPointXYZ(transmitPos);
		if (buildableObjectGO != null && buildableObjectGO is ConveyorGO)
		{
			conveyorYValue = 0.25f;
		}
		this.buildingIndicatorSprite.transform.localPosition = new Vector3(-1, 0.05f + conveyorYValue, 0);
	}
}
