/*
 * Opens the data-system panel for one building entity. It resolves the entity's template,
 * activates the configured container whose building type matches, and hands it the entity through
 * DSF_Base.init. While the panel is open, data-write callbacks are forwarded to that container.
 * Closing the panel also closes both signal selection frames.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataSystemFrame : UIFrame {
	private static DataSystemFrame singleton;

	/// <summary>
	/// Set in the inspector; showAndInitContainer activates the first entry whose type matches the
	/// template.
	/// </summary>
	public DSC_Container[] containers;

	/// <summary>
	/// Container last passed to init, which receives onDataWriteCB.
	/// </summary>
	private DSF_Base lastActivatedContainer;
	
	[Serializable]
	public struct DSC_Container {
		public BuildableObjectTemplate.BuildableObjectType type;
		public GameObject container;
	}
	
	//called only on client :)
	public static void Init() {
		singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_dataSystemFrame, GameRoot.getDefaultCanvas().transform, false).GetComponent<DataSystemFrame>();
		singleton.gameObject.SetActive(false);
	}
	
	public static void showFrame(ulong entityId) {
		if (singleton.gameObject.activeSelf) {
			// If the panel is already open, the call is ignored, so another entity can't be shown
			// until it is closed.
			return;
		}
		if (GameRoot.getClientCharacter() == null) {
			return;
		}

		BuildableEntity.BuildableEntityGeneralData generalData = default(BuildableEntity.BuildableEntityGeneralData);
		if (BuildingManager.buildingManager_getBuildableEntityGeneralData(entityId, ref generalData) == IOBool.iofalse) {
			Debug.LogWarning("DataSystemFrame.showFrame: entity is null");
			return;
		}

		BuildableObjectTemplate template = ItemTemplateManager.getBuildableObjectTemplate(generalData.buildableObjectTemplateId);
		
		// A module of a modular building is shown with its base building's template, looked up
		// from the entity id.
		if (template.isModularBuilding && template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module) {
			template = ItemTemplateManager.getBuildableObjectTemplate(ModularEntityModuleManager.modularEntityModule_getBaseBotId(entityId));
			if (template == null) {
				return;
			}
		}

		singleton.showAndInitContainer(entityId, template);
		
		singleton.gameObject.SetActive(true);
		GlobalStateManager.addCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
	}

	public static void hideFrame() {
		if (!singleton.gameObject.activeSelf) {
			return;
		}
		singleton.gameObject.SetActive(false);
		GlobalStateManager.removeCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
		
		// Closing the panel also closes any selection frame that was opened from it.
		DataSignalSelectionFrame.hideFrame();
		DataSignalSourceSelectionFrame.hideFrame();
	}
	
	private void showAndInitContainer(ulong entityId, BuildableObjectTemplate bot) {
		hideAllContainers();
		
		foreach (DSC_Container dscContainer in containers) {
			// Only the first match is activated and initialized; if no entry matches, every
			// container stays hidden.
			if (dscContainer.type == bot.type) {
				dscContainer.container.SetActive(true);
				lastActivatedContainer = dscContainer.container.GetComponent<DSF_Base>();
				lastActivatedContainer.init(entityId, bot);
				return;
			}
		}
	}

	private void hideAllContainers() {
		foreach (DSC_Container dscContainer in containers) {
			dscContainer.container.SetActive(false);
		}
	}

	/// <summary>
	/// Ignored while the panel is closed or before any container has been activated.
	/// </summary>
	public static void onDataWriteCB() {
		if (!singleton.gameObject.activeSelf) {
			return;
		}

		if (singleton.lastActivatedContainer == null) {
			return;
		}

		singleton.lastActivatedContainer.onDataWriteCB();
	}
	
	public void onClick_closeFrame() {
		hideFrame();
	}
	public override void iec_triggerFrameClose() {
		hideFrame();
	}
}
