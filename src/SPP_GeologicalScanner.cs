/*
 * Drives the geological scanner's screen panel from state read directly off its
 * GeologicalScannerGO. It does not poll native data. init hides the scan results and fixes generic
 * panel data to enabled with a foundation present. updatePanel reacts only when state_go changes:
 * state 0 offers the scan button, state 1 disables it and clears old labels, and state 2
 * re-enables it and rebuilds the labels. The scanner's texture becomes the image sprite on the
 * first refresh. The labels are height entries per layer boundary, one legend entry per distinct
 * tbtId and three width marks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SPP_GeologicalScanner : ScreenPanelProfile_Native {
	public Button uiButton_startScan;
	public UIText uiText_startScan;
	public Image uiImage_scanData;
	public GameObject container_heightEntries;
	public RectTransform rectTransform_container_heightEntries;
	public GameObject container_widthEntries;
	public RectTransform rectTransform_container_widthEntries;
	public GameObject container_colorLegend;
	public GameObject text_height;
	public GameObject container_scannerImage;
	public UIText uiText_arrowLeft;
	public UIText uiText_arrowRight;

	private List<SP_GeologicalScannerHeightEntry> list_heightEntries = new List<SP_GeologicalScannerHeightEntry>();
	private List<SP_GeologicalScannerWidthEntry> list_widthEntries = new List<SP_GeologicalScannerWidthEntry>();
	private List<SP_GeologicalScannerLegendEntry> list_legendEntries = new List<SP_GeologicalScannerLegendEntry>();
	private GeologicalScannerGO scannerGO;
	private Texture2D scannerTexture;
	/// <summary>
	/// Starts at int.MaxValue so the first updatePanel always applies the current state.
	/// </summary>
	private int _cache_state_go = int.MaxValue;

	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel) {
		base.init(bgo, parentPanel);
		scannerGO = bgo as GeologicalScannerGO;
		// Both arrow labels read 5, matching the ±5 offsets used for the outer width marks in
		// refreshScanData.
		uiText_arrowLeft.setText(5.ToString());
		uiText_arrowRight.setText(5.ToString());
		//Set only scan results visibility to false at first
		uiImage_scanData.gameObject.SetActive(false);
		text_height.SetActive(false);
		container_scannerImage.SetActive(false);
		// The scanner has no polled generic data, so fixed values mark it enabled and not missing
		// a foundation.
		GenericPollingUpdateData gpd = new GenericPollingUpdateData();
		gpd.isEnabledFlags = 1;
		gpd.isMissingFoundation = 0;
		refreshGenericScreenPanelData(gpd);
	}

	public override void updatePanel() {

		// Any value of state_go other than 0, 1 or 2 only updates the cache, so nothing visible
		// changes.
		if (scannerGO.state_go != _cache_state_go) {
			if (scannerGO.state_go == 0)
			{
				uiText_startScan.setText(PoMgr._po("SPP_GEOLOGICAL_SCANNER_START_SCAN", "START SCAN"));
				uiButton_startScan.interactable = true;
			} else if (scannerGO.state_go == 1)
			{
				uiText_startScan.setText(PoMgr._po("SPP_GEOLOGICAL_SCANNER_SCANNING", "SCANNING"));
				uiButton_startScan.interactable = false;
				// While scanning, old labels are cleared and none are built, because
				// createLayerTexts is false.
				refreshScanData(scannerGO.list_layers, false);
			} else if (scannerGO.state_go == 2)
			{
				uiText_startScan.setText(PoMgr._po("SPP_GEOLOGICAL_SCANNER_START_SCAN", "START SCAN"));
				uiButton_startScan.interactable = true;
				text_height.SetActive(true);
				container_scannerImage.SetActive(true);
				refreshScanData(scannerGO.list_layers, true);
			}
			_cache_state_go = scannerGO.state_go;
		}
	}

	private void refreshScanData(List<GeologicalScannerGO.GeologicalScannerLayer> list_layers, bool createLayerTexts) {


		foreach (SP_GeologicalScannerHeightEntry heightEntry in list_heightEntries) {
			heightEntry.destroy();
		}
		foreach (SP_GeologicalScannerWidthEntry widthEntry in list_widthEntries) {
			widthEntry.destroy();
		}
		foreach (SP_GeologicalScannerLegendEntry legendEntry in list_legendEntries) {
			legendEntry.destroy();
		}
		// The lists are cleared after each entry has been destroyed, so each refresh starts empty.
		list_heightEntries.Clear();
		list_widthEntries.Clear();
		list_legendEntries.Clear();

		// The sprite is created only once, from the scanner's texture object. Later changes to
		// that same texture appear without a new sprite.
		if (scannerTexture == null) {
			scannerTexture = scannerGO.tex_dataScanTexture;
			uiImage_scanData.sprite = Sprite.Create(scannerTexture, new Rect(0, 0, scannerTexture.width, scannerTexture.height), new Vector2(0.5f, 0.5f));
			uiImage_scanData.gameObject.SetActive(true);
		}

		if (createLayerTexts) {
			for (int i = 0; i < list_layers.Count; i++) {
				SP_GeologicalScannerHeightEntry minSp;
				// For each layer the code adds its min, and adds its max only for the first layer
				// or when a gap separates it from the previous min. Layers 50–30 and 30–10 give
				// labels 50, 30 and 10. If the second layer instead spans 25–10, the labels are
				// 50, 30, 25 and 10.
				if (i == 0 || (i > 0 && list_layers[i - 1].minHeight > list_layers[i].maxHeight)) {
					SP_GeologicalScannerHeightEntry maxSp = Instantiate(ResourceDB.sppUI_geologicalScannerHeightText, container_heightEntries.transform).GetComponent<SP_GeologicalScannerHeightEntry>();
					maxSp.init(list_layers[i].maxHeight);
					list_heightEntries.Add(maxSp);
				}
				minSp = Instantiate(ResourceDB.sppUI_geologicalScannerHeightText, container_heightEntries.transform).GetComponent<SP_GeologicalScannerHeightEntry>();
				minSp.init(list_layers[i].minHeight);
				list_heightEntries.Add(minSp);
				// A legend entry is added only once per tbtId, however many layers share it.
				if (list_legendEntries.Find((x) => x.tbtId == list_layers[i].tbtId) == null) {
					SP_GeologicalScannerLegendEntry legendEntrySp = Instantiate(ResourceDB.sppUI_geologicalScannerLegendEntry, container_colorLegend.transform).GetComponent<SP_GeologicalScannerLegendEntry>();
					legendEntrySp.init(list_layers[i]);
					list_legendEntries.Add(legendEntrySp);
				}
			}
			// Maps world heights to container pixels. With a container height of 400 and aabb.y0
			// of 101, the scale is 4, so worldPos 50 is placed at 200.
			float yScale = rectTransform_container_heightEntries.sizeDelta.y / (scannerGO.aabb.y0 - 1);
			foreach (SP_GeologicalScannerHeightEntry heightEntry in list_heightEntries) {
				heightEntry.setAnchoredYPosition(heightEntry.worldPos * yScale);
			}
			// Three width marks are placed: centre minus 5, centre and centre plus 5, along the
			// axis across the facing side. For xNeg and zNeg the signs are swapped, so the
			// left-to-right order mirrors. An orientation outside the four listed leaves a mark
			// uninitialized.
			for (int i = 0; i < 3; i++) {
				SP_GeologicalScannerWidthEntry widthEntry = Instantiate(ResourceDB.sppUI_geologicalScannerWidthText, container_widthEntries.transform).GetComponent<SP_GeologicalScannerWidthEntry>();
				if (i == 0) {
					if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.xPos) {
						widthEntry.init(scannerGO.aabb.x0 + scannerGO.aabb.wx / 2 - 5, scannerGO.aabb.z0);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.xNeg) {
						widthEntry.init(scannerGO.aabb.x0 + scannerGO.aabb.wx / 2 + 5, scannerGO.aabb.z1);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.zPos) {
						widthEntry.init(scannerGO.aabb.x1, scannerGO.aabb.z0 + scannerGO.aabb.wz / 2 - 5);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.zNeg) {
						widthEntry.init(scannerGO.aabb.x0, scannerGO.aabb.z0 + scannerGO.aabb.wz / 2 + 5);
					}
				} else if (i == 1) {
					if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.xPos) {
						widthEntry.init(scannerGO.aabb.x0 + scannerGO.aabb.wx / 2, scannerGO.aabb.z0);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.xNeg) {
						widthEntry.init(scannerGO.aabb.x0 + scannerGO.aabb.wx / 2, scannerGO.aabb.z1);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.zPos) {
						widthEntry.init(scannerGO.aabb.x1, scannerGO.aabb.z0 + scannerGO.aabb.wz / 2);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.zNeg) {
						widthEntry.init(scannerGO.aabb.x0, scannerGO.aabb.z0 + scannerGO.aabb.wz / 2);
					}
				} else if (i == 2) {
					if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.xPos) {
						widthEntry.init(scannerGO.aabb.x0 + scannerGO.aabb.wx / 2 + 5, scannerGO.aabb.z0);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.xNeg) {
						widthEntry.init(scannerGO.aabb.x0 + scannerGO.aabb.wx / 2 - 5, scannerGO.aabb.z1);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.zPos) {
						widthEntry.init(scannerGO.aabb.x1, scannerGO.aabb.z0 + scannerGO.aabb.wz / 2 + 5);
					} else if (scannerGO.buildOrientation == BuildingManager.BuildOrientation.zNeg) {
						widthEntry.init(scannerGO.aabb.x0, scannerGO.aabb.z0 + scannerGO.aabb.wz / 2 - 5);
					}
				}
				list_widthEntries.Add(widthEntry);
			}
			// Each mark is positioned by its index and the container width, in the order the marks
			// were added.
			for (int x = 0; x < list_widthEntries.Count; x++) {
				list_widthEntries[x].setAnchoredXPosition(x, rectTransform_container_widthEntries.sizeDelta.x);
			}



		}
	}

	public void onClick_startScan() {
		GameRoot.addLockstepEvent(new GeologicalScannerInitializeScanEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId));
	}
}
