/*
 * Client editor controls for the sky platforms in the active scene. A day-visibility value is
 * written into each platform material's _DayVisibility, and a uniform scale is applied to each
 * platform's size and local position. Both search the scene again each time their value changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[AddSystemToGameClient]
public class SkyPlatformTweaks : RENMETIX.SystemManager.System {
	float dayVisiblity = 1.0f;
	float scale = 1.0f;
	/// <summary>
	/// Keyed by platform component; holds each platform's local position from the first time it is
	/// scaled.
	/// </summary>
	Dictionary<SkyPlatformPrefab, Vector3> unscaledPositions = new Dictionary<SkyPlatformPrefab, Vector3>();

	public override void DrawEditor(RENMETIX.EditorGUI gui) {
		if (gui.Float("Day Visibility", ref dayVisiblity)) {
			Scene s = SceneManager.GetActiveScene();
			foreach (GameObject go in s.GetRootGameObjects()) {
				SkyPlatformPrefab[] sppList = go.GetComponentsInChildren<SkyPlatformPrefab>();
				foreach (SkyPlatformPrefab spp in sppList) {
					MeshRenderer[] meshRenderers = spp.GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer mr in meshRenderers) {
						// Reading renderer.materials gives per-renderer material instances, so the
						// value does not change the shared material assets.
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
					// Position is the platform's unscaled position, kept when it is first scaled,
					// times the current scale, so changes don't compound and a zero scale can be undone.
					if (!unscaledPositions.TryGetValue(spp, out Vector3 unscaledPosition)) {
						unscaledPosition = spp.transform.localPosition;
						unscaledPositions.Add(spp, unscaledPosition);
					}
					spp.transform.localPosition = unscaledPosition * scale;
					// Uniform scale, so a value of 2 doubles the size on every axis along with the
					// distance from the parent.
					spp.transform.localScale = new Vector3(scale, scale, scale);
				}
			}
		}
	}
}
