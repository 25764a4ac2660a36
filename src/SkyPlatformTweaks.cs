using UnityEngine;
using UnityEngine.SceneManagement;

[AddSystemToGameClient]
public class SkyPlatformTweaks : RENMETIX.SystemManager.System {
	float dayVisiblity = 1.0f;
	float scale = 1.0f;

	public override void DrawEditor(RENMETIX.EditorGUI gui) {
		if (gui.Float("Day Visibility", ref dayVisiblity)) {
			Scene s = SceneManager.GetActiveScene();
			foreach (GameObject go in s.GetRootGameObjects()) {
				SkyPlatformPrefab[] sppList = go.GetComponentsInChildren<SkyPlatformPrefab>();
				foreach (SkyPlatformPrefab spp in sppList) {
					MeshRenderer[] meshRenderers = spp.GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer mr in meshRenderers) {
						// Reading .materials gives per-renderer material instances, so the value
						// never reaches the shared material assets.
						foreach (Material material in mr.materials) {
							material.SetFloat("_DayVisibility", dayVisiblity);
						}
					}
				}
			}
		}

		if (gui.Float("Platform Scale", ref scale)) {
			Scene s = SceneManager.GetActiveScene();
			foreach (GameObject go in s.GetRootGameObjects()) {
				SkyPlatformPrefab[] sppList = go.GetComponentsInChildren<SkyPlatformPrefab>();
				foreach (SkyPlatformPrefab spp in sppList) {
					// Position is multiplied by the current scale each time the field changes, so
					// changes compound, for example 2 then 3 moves a platform six times outward.
					spp.transform.localPosition *= scale;
					spp.transform.localScale = new Vector3(scale, scale, scale);
				}
			}
		}
	}
}
