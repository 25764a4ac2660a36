/*
 * Editor panel that collects every SkyPlatformPrefab in the active scene and lets them be toggled
 * active and in-sky as a group. It also adds up the vertex and triangle counts of their meshes on
 * every draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SkyPlatformProfilingSystem : RENMETIX.SystemManager.System {
	List<SkyPlatformPrefab> skyPlatformPrefabs = new List<SkyPlatformPrefab>();
	List<MeshRenderer> renderers = new List<MeshRenderer>();
	/// <summary>
	/// Makes the first draw gather prefabs without needing the button to be pressed.
	/// </summary>
	bool firstOpen = true;
	bool isInSky = true;
	bool enablePrefabs = true;

	public override void DrawEditor(RENMETIX.EditorGUI gui) {
		if (gui.Button("Gather SkyPlatform Prefabs") || firstOpen == true)	{
			skyPlatformPrefabs.Clear();
			Scene s = SceneManager.GetActiveScene();
			foreach (GameObject go in s.GetRootGameObjects()) {
				SkyPlatformPrefab[] sppList = go.GetComponentsInChildren<SkyPlatformPrefab>();
				foreach(SkyPlatformPrefab spp in sppList) {
					skyPlatformPrefabs.Add(spp);
				}
			}
			firstOpen = false;
		}
		gui.Text($"Prefabs: {skyPlatformPrefabs.Count}");
		// Applied only when the checkbox reports a change, so the loops do not run on every draw.
		if(gui.Checkbox("Enable Prefabs:", ref enablePrefabs)) {
			foreach (SkyPlatformPrefab prefab in skyPlatformPrefabs) {
				prefab.gameObject.SetActive(enablePrefabs);
			}
		}
		if(gui.Checkbox("Is In Sky:", ref isInSky)) {
			foreach(SkyPlatformPrefab prefab in skyPlatformPrefabs) {
				prefab.SetIsInSky(isInSky);
			}
		}
		
		int vertices = 0;
		int triangles = 0;
		foreach (SkyPlatformPrefab prefab in skyPlatformPrefabs) {
			// One list is reused for each prefab to avoid allocating per prefab; it must be
			// cleared because the call fills it.
			renderers.Clear();
			prefab.GetComponentsInChildren<MeshRenderer>(renderers);
			foreach (MeshRenderer renderer in renderers) {
				if (renderer.TryGetComponent<MeshFilter>(out MeshFilter meshFilter) && meshFilter.sharedMesh != null) {
					for(int i = 0; i < meshFilter.sharedMesh.subMeshCount; i++) {
						vertices += meshFilter.sharedMesh.GetSubMesh(i).vertexCount;
						// Counts three indices per triangle, e.g. a submesh with 36 indices adds
						// 12 triangles.
						triangles += meshFilter.sharedMesh.GetSubMesh(i).indexCount / 3;
					}
				}
			}
		}
		gui.Text($"Vertices: {vertices}");
		gui.Text($"Triangles: {triangles}");
	}
}
