/*
 * Shows the sky platform's completed upgrades by instantiating their prefabs under a container,
 * either as skybox scenery or for a UI view. In skybox mode, Update polls native upgrade data
 * about once a second and calls rebuildSkyPlatform when the finished-upgrade counter changes.
 * rebuildSkyPlatform picks one viz object per prefab hash and creates or replaces the matching
 * GameObject through instantiateModule. The two dictionaries share keys and track each live object
 * and its priority.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SkyPlatformViz : MonoBehaviour
{
	Dictionary<ulong, GameObject> dict_goByHash = new Dictionary<ulong, GameObject>();
	Dictionary<ulong, int> dict_goPriorityByHash = new Dictionary<ulong, int>();

	public enum VizType {
		SkyBox,
		UI,
	}
	public VizType vizType = VizType.SkyBox;

	public GameObject container;

	public Shader skyBoxShaderOverride;
	public Shader uiShaderOverride;

	private bool gameHasInitialized = false;
	private float timer = 0;

	private ulong _cache_finishedUpgradeCounter = ulong.MaxValue;

	public void rebuildSkyPlatform()
	{
		Dictionary<ulong, SkyPlatformUpgradeTemplate.PrefabVizObject> activeTemplates = new Dictionary<ulong, SkyPlatformUpgradeTemplate.PrefabVizObject>();

		foreach (var kvp in ItemTemplateManager.getAllSkyPlatformUpgradeTemplates()) {
			var templateValue = kvp.Value;
			foreach (var prefabVizObject in templateValue.prefabVizObjects) {
				int currentAmount = 0;
				// A zero return forces the amount to 0, so only viz objects requiring 0 or less
				// count as unlocked for that template.
				if (SkyPlatformFrame.skyPlatformManager_isUpgradeCompleted(templateValue.id, ref currentAmount) == 0) {
					currentAmount = 0;
				}

				if (prefabVizObject.amountCompleteRequired <= currentAmount) {
					// For each prefab hash the highest priority wins; on a tie the first one seen
					// is kept.
					if (!activeTemplates.TryGetValue(prefabVizObject.prefabIdentifierHash, out SkyPlatformUpgradeTemplate.PrefabVizObject existingTemplate)) {
						activeTemplates.Add(prefabVizObject.prefabIdentifierHash, prefabVizObject);
					} else {
						if (existingTemplate.prefabPriority < prefabVizObject.prefabPriority) {
							activeTemplates[prefabVizObject.prefabIdentifierHash] = prefabVizObject;
						}
					}
				}
			}
		}

		foreach (var kvp in activeTemplates) {
			int existingPriority;
			// An existing object is replaced only by a strictly higher priority, so a rebuild that
			// yields the same result creates nothing.
			if (!dict_goPriorityByHash.TryGetValue(kvp.Key, out existingPriority)) {
				GameObject instGo = instantiateModule(kvp.Value.stationPrefab, kvp.Value.stationPrefab_offset, kvp.Value.stationPrefab_orientation);
				dict_goByHash.Add(kvp.Key, instGo);
				dict_goPriorityByHash.Add(kvp.Key, kvp.Value.prefabPriority);

			} else if (existingPriority < kvp.Value.prefabPriority) {
				Destroy(dict_goByHash[kvp.Key]);
				GameObject instGo = instantiateModule(kvp.Value.stationPrefab, kvp.Value.stationPrefab_offset, kvp.Value.stationPrefab_orientation);
				dict_goByHash[kvp.Key] = instGo;
				dict_goPriorityByHash[kvp.Key] = kvp.Value.prefabPriority;
			}
		}
	}

	GameObject instantiateModule(GameObject stationPrefab, Vector3 stationPrefab_offset, Vector3 stationPrefab_orientation)
	{
		GameObject instGo = Instantiate(stationPrefab, container.transform);
		instGo.transform.localPosition = stationPrefab_offset;
		instGo.transform.localRotation = Quaternion.Euler(stationPrefab_orientation);
		// SkyBox mode switches the prefab to its in-sky meshes; UI mode passes false, which leaves
		// the meshes as authored.
		if (!instGo.TryGetComponent<SkyPlatformPrefab>(out SkyPlatformPrefab skyPlatPrefab)) {
			Debug.LogError("Sky platform prefab '" + stationPrefab.name + "' needs a "+nameof(SkyPlatformPrefab) + " component and you should probably generate lods for it as well.", stationPrefab);
		} else {
			skyPlatPrefab.SetIsInSky(vizType == VizType.SkyBox);
		}
		if ((vizType == VizType.SkyBox && skyBoxShaderOverride != null) || (vizType == VizType.UI && uiShaderOverride != null)) {
			// Renderers are collected from this component's whole hierarchy, so the override
			// reaches every renderer below it, not only those of the new instance;
			// renderer.materials works on per-renderer material copies.
			Renderer[] renderers = base.gameObject.GetComponentsInChildren<Renderer>();

			if (renderers != null) {
				foreach (Renderer renderer in renderers) {
					foreach (Material mat in renderer.materials) {
						mat.shader = vizType == VizType.SkyBox ? skyBoxShaderOverride : uiShaderOverride;
					}
				}
			}
		}
		return instGo;
	}

	void Update()
	{
		if (vizType != VizType.SkyBox) return;
		if (GameRoot.ExitToMainMenuCalled) return;
		timer += Time.deltaTime;
		// Work runs at most about once per second; the first ticks only wait for a client
		// character before polling starts.
		if (timer > 1f) {
			if (gameHasInitialized) {
				ulong skyPlat_templHash = 0;
				uint finishedUpgradeCounter = uint.MaxValue;
				int skyplatMonolith_maxRespSlots = 0;
				int skyplatMonolith_activeRespSlots = 0;
				int unusedPlaceholderIntValue = 0;
				float unusedPlaceholderFloatValue = 0;
				SkyPlatformFrame.skyPlatformManager_getSkyPlatformInfoData(ref skyPlat_templHash, ref finishedUpgradeCounter, ref skyplatMonolith_maxRespSlots, ref skyplatMonolith_activeRespSlots, ref unusedPlaceholderIntValue, ref unusedPlaceholderFloatValue);
				// The cache starts at ulong.MaxValue, which a uint counter widened to ulong can
				// never equal, so the first poll always rebuilds.
				if (_cache_finishedUpgradeCounter != finishedUpgradeCounter) {
					rebuildSkyPlatform();
					_cache_finishedUpgradeCounter = finishedUpgradeCounter;
				}
			} else if (GameRoot.getClientCharacter() != null) {
				gameHasInitialized = true;
			}
			timer = 0;
		}
	}
}
