/*
 * Adds an in-editor debug panel as a world system. DrawEditor draws controls for time scale,
 * vsync, memory, autosave, profiler and crash tests, RPC tests, collider toggles, teleporting, CSV
 * asset reports and timing readouts, and most buttons act during the same draw. Tuning data is
 * loaded from Resources when the system joins the world and supplies the objects, count and
 * spacing for the instantiate performance test. That test does not run inside the draw: its button
 * sets a flag that the late-update handler consumes, and the stored timing lines are shown on
 * later draws.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using RENMETIX;
using C3.Profiling;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

[AddSystemToEditor]
public sealed class YogsToolsSystem : RENMETIX.SystemManager.System {

	/// <summary>
	/// Keeps the edited teleport target between draws, because the GUI field edits it by reference.
	/// </summary>
	Vector3 teleportLocation;

	float debugMoveUpAmount;
	float debugMoveForwardAmount;
	float debugMoveDownAmount;

	/// <summary>
	/// Kept as a number and turned back into text on each draw, so typed text that fails to parse
	/// is replaced by the last valid id on the next draw.
	/// </summary>
	ulong targetTeleportEntityId;

	/// <summary>
	/// Both entry points bind to the native plugin library; if that library can't be found, a call
	/// throws DllNotFoundException.
	/// </summary>
	[DllImport("FoundryNative")]
	static extern void enableCrtDebugHeap();

	[DllImport("FoundryNative")]
	static extern void debugLogTest();

	YogsToolsTuning tuning;
	/// <summary>
	/// Holds every clone from the last performance test so the next run can destroy them first.
	/// </summary>
	List<GameObject> instantiatedObjects = new List<GameObject>();

	public override void OnAddedToWorld() {
		tuning = Resources.Load<YogsToolsTuning>("YogsToolsTuning");
	}

	public override void DrawEditor(EditorGUI gui) {
		gui.Object(tuning);

		gui.Space(6f);

		//
		// Time Controls.
		//

		var pause = Time.timeScale == 0;
		// Pausing sets the scale to 0, and unpausing restores 1, not a custom scale entered below.
		if (gui.Checkbox("Pause Time:", ref pause)) {
			Time.timeScale = pause ? 0 : 1;
		}

		var timeScale = Time.timeScale;
		if (gui.Float("Time Scale: ", ref timeScale)) {
			Time.timeScale = timeScale;
		}

		// Edits the static lockstep scale in place through the reference.
		gui.Float("Lockstep Time Scale: ", ref GameRoot.lockstepTimeScale);

		//
		// Vsync controls.
		//

		var vsyncCount = QualitySettings.vSyncCount;
		if (gui.Int("VSync Count:", ref vsyncCount)) {
			QualitySettings.vSyncCount = vsyncCount;
		}

		//
		// Memory Controls.
		//

		if (gui.Button("Garbage Collect")) {
			Debug.Log("Garbage collection triggered.");
			GC.Collect();
		}

		if (gui.Button("Unload Unused Assets")) {
			Debug.Log("Resources.UnloadUnusedAssets()");
			Resources.UnloadUnusedAssets();
		}

		if (gui.Button("Validate Voxel Meshers")) {
			Debug.Log("Validate voxel meshers.");
			GameRoot.validateVoxelMeshers();
		}

		//
		// Save Controls
		//
		if (gui.Button("Autosave")) {
			// Only starts the prompt's countdown; the prompt queues the actual autosave when its
			// timer reaches zero.
			AutosavePrompt.singleton.BeginCountdown();
		}

		//
		// Profiler controls.
		//

		if (gui.Button("Create Push/Pop Profiler Error")) {
			// Calls Begin with no matching End, which leaves the profiler sample unbalanced, as
			// the button label describes.
			var profilerMarker = Markers.instantiateFromObject;
			profilerMarker.Begin();
		}

		//
		// Testing Controls.
		//

		if (gui.Button("Enable CRT Debug Heap")) {
			Debug.Log("Crt debug heap enabled. Memory checked!");
			enableCrtDebugHeap();
		}

		if (gui.Button("Toggle Reflection Probe")) {
			var environmentSystem = GameRoot.World.Systems.Get<EnvironmentSystem>();
			environmentSystem.toggleReflectionProbe();
		}

		nativeExceptionTest(gui);

		managedExceptionTest(gui);

		if (gui.Button("Native Debug Log Test")) {
			debugLogTest();
		}

		if (gui.Button("Instantiate Performance Test")) {
			// Only sets a flag; handle(OnLateUpdate) runs the test and clears the flag.
			runInstantiatePerformanceTest = true;
		}

		if (gui.Button("Launch Test Scene")) {
			SceneManager.LoadScene("SelrorelTestScene");
		}

		if (gui.Button("Launch Compute Test Scene")) {
			SceneManager.LoadScene("SelrorelComputeTestScene");
		}

		if (gui.Button("Disable Box Colliders")) {
			var boxColliders = UnityEngine.Object.FindObjectsOfType<BoxCollider>();
			foreach (var boxCollider in boxColliders) {
				boxCollider.enabled = false;
			}
		}

		if (gui.Button("Disable Mesh Colliders")) {
			var meshColliders = UnityEngine.Object.FindObjectsOfType<MeshCollider>();
			foreach (var meshCollider in meshColliders) {
				meshCollider.enabled = false;
			}
		}

		if (gui.Button("Disable Terrain Colliders")) {
			// Requires each RenderChunk to carry a MeshCollider on the same object; without one,
			// GetComponent returns null and the assignment throws.
			var renderChunkGOs = UnityEngine.Object.FindObjectsOfType<RenderChunk>();
			foreach (var renderChunkGO in renderChunkGOs) {
				renderChunkGO.GetComponent<MeshCollider>().enabled = false;
			}
		}

		if (gui.Button("TestLockstepRPC")) {
			// These three buttons send the same attributed method through the lockstep, server and
			// all-clients RPC paths, and the method only logs.
			Rpc.Lockstep.Run(testRPC);
		}

		if (gui.Button("TestServerRPC")) {
			Rpc.Server.Run(testRPC);
		}

		if (gui.Button("TestAllClientsRPC")) {
			Rpc.AllClients.Run(testRPC);
		}

		if (gui.Button("List Uncolored Mesh Renderers")) {
			ListUncoloredMeshRenderers();
		}

		//
		// Debug Move Controls.
		//

		DrawTeleportControls(gui);

		DrawDebugMoveControls(gui);

		if (gui.Button("Print Building QA CSV")) {
			AssetManager.initialize();
			AssetManager.getAllAssetsOfType<BuildableObjectTemplate>();
			var templates = AssetManager.getAllAssetsOfType<ItemTemplate>();
			// Creates or overwrites the file relative to the process working directory.
			using (var file = File.CreateText("building_list.csv")) {
				file.WriteLine("Identifier, Name, Type");
				foreach (var template in templates.Values) {
					// An item is written only if it passes every check: included in game and
					// build, not hidden, shown in creative mode, has a buildable identifier, and
					// has the buildable-object flag.
					if (!template.shouldIncludeInGame()) { continue; }
					if (!template.shouldIncludeInBuild()) { continue; }
					if (template.isHiddenItem) { continue; }
					if (!template.includeInCreativeMode) { continue; }
					if (string.IsNullOrEmpty(template.buildableObjectIdentifer)) { continue; }
					if (!template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT)) { continue; }

					var further_type = "Unknown";
					// The third column is the runtime type name of the prefab's BuildableObjectGO
					// component, or Unknown when no template matches the hashed identifier.
					if (AssetManager.tryGetAsset<BuildableObjectTemplate>(BuildableObjectTemplate.generateStringHash(template.buildableObjectIdentifer), out BuildableObjectTemplate builable_template)) {
						further_type = builable_template.prefabOnDisk.GetComponent<BuildableObjectGO>().GetType().Name;
					}
					file.WriteLine(template.identifier + ", " + template.name + ", " + further_type);
				}
			}
		}

		DrawTeleportToEntity(gui);

		if (gui.Button("Print World Decor CSV")) {
			AssetManager.initialize();
			var templates = AssetManager.getAllAssetsOfType<BuildableObjectTemplate>();
			using (var file = File.CreateText("world_decor_list.csv")) {
				file.WriteLine("Prefab, Identifier, Name");
				foreach (var template in templates.Values) {
					WorldDecor worldDecor;
					// Lists only templates whose prefab has a WorldDecor component.
					if (template.prefabOnDisk.TryGetComponent<WorldDecor>(out worldDecor)) {
						file.WriteLine(template.prefabOnDisk.name + ", " + template.identifier + ", " + template.name);
					}
				}
			}
		}

		printGPUCount(gui);

		//
		// Instantiate From Object v. Prefab testing results.
		//

		if (instantiateObjectTestResults != null) {
			gui.Text("Instantiate Timings:(From Object, From Prefab, Single Instance):");
			foreach (var result in instantiateObjectTestResults) {
				// Skips empty or null result lines.
				if (!string.IsNullOrEmpty(result)) {
					gui.Text(result);
				}
			}
		}

		DrawControlFP(gui);

		ListBrokenWorldDecorLods(gui);
	}

	void DrawTeleportControls(EditorGUI gui) {
		// Teleport controls are drawn only while a client render character exists.
		if (GameRoot.getClientRenderCharacter() == null) { return; }

		gui.Text(string.Format("Current Location: {0}", GameRoot.getClientRenderCharacter().transform.position));

		gui.Vector3("Teleport Pos:", ref teleportLocation);
		if (gui.Button("Teleport")) {
			// Writes the transform directly instead of moving through the character controller.
			GameRoot.getClientRenderCharacter().transform.position = teleportLocation;
		}
		if (gui.Button("Copy Current Position")) {
			teleportLocation = GameRoot.getClientRenderCharacter().transform.position;
		}
	}

	void DrawDebugMoveControls(EditorGUI gui) {
		var renderCharacter = GameRoot.getClientRenderCharacter();
		if (renderCharacter == null) { return; }

		gui.Text(string.Format("Current Location: {0}", renderCharacter.transform.position));

		//
		// Debug Move Controls.
		//

		gui.Float("Debug Move Up Amount:", ref debugMoveUpAmount);
		gui.Float("Debug Move Forward Amount:", ref debugMoveForwardAmount);
		gui.Float("Debug Move Down Amount:", ref debugMoveDownAmount);

		if (gui.Button("DebugMove")) {
			var transform = renderCharacter.transform;
			// Runs three separate controller moves (up, then forward, then down) so each one
			// collides on its own. SyncTransforms pushes transform changes to physics before the
			// forward move, which reads transform.forward at that time.
			renderCharacter.controller.Move(debugMoveUpAmount * Vector3.up);
			Physics.SyncTransforms();
			renderCharacter.controller.Move(debugMoveForwardAmount * transform.forward);
			renderCharacter.controller.Move(debugMoveDownAmount * Vector3.down);
		}
	}

	/// <summary>
	/// For each mineable decor prefab, finds the first direct child whose name starts with "(POLY
	/// ". If that child's local position differs from the decor model's, it snaps the child to the
	/// model's position, logs the prefab name, and marks the prefab dirty through the GUI.
	/// </summary>
	void ListBrokenWorldDecorLods(EditorGUI gui) {
		if (gui.Button("ListBrokenWorldDecor")) {
			var templates = AssetManager.getAllAssetsOfType<BuildableObjectTemplate>();
			foreach (var template in templates.Values) {
				WorldDecorMineAbleGO decor;
				if (template.prefabOnDisk.TryGetComponent<WorldDecorMineAbleGO>(out decor)) {
					Transform lod3 = null;
					var childCount = template.prefabOnDisk.transform.childCount;
					for (int i = 0; i < childCount; i++) {
						var child = template.prefabOnDisk.transform.GetChild(i);
						if (child.name.StartsWith("(POLY ")) {
							lod3 = child;
							break;
						}
					}
					// Unity's Vector3 inequality ignores very small float differences, so only
					// real offsets are moved.
					if (lod3 != null && lod3.transform.localPosition != decor.model.transform.localPosition) {
						Debug.Log(template.prefabOnDisk.name);
						lod3.transform.localPosition = decor.model.transform.localPosition;
						gui.SetDirty(template.prefabOnDisk);
					}
				}
			}
		}
	}

	void DrawControlFP(EditorGUI gui) {
		// Reads the floating-point control word and shows it as a number, as flag names, and with
		// the call's error code.
		gui.TreeNode("FPControl", () => {
			var control = (uint) 0;
			var errorCode = ControlFP.ControlFP_S(ref control, 0, 0);
			gui.Text(string.Format("Control Bit Mask: {0}", control));
			gui.Text("Control Flags: " + ControlFP.TranslateControlBitsToString(control));
			gui.Text(string.Format("Error code: {0}", errorCode));

			var debugstring = ControlFP.TranslateControlBits(control);
		});
	}

	void DrawTeleportToEntity(EditorGUI gui) {
		string targetTeleportEntityStr = targetTeleportEntityId.ToString();
		// The lookup and teleport run only on the draw where the text was edited and parses as an
		// unsigned 64-bit integer.
		if (gui.InputText("Target Teleport Entity", ref targetTeleportEntityStr) && ulong.TryParse(targetTeleportEntityStr, out ulong targetTeleportIdParsed)) {
			targetTeleportEntityId = targetTeleportIdParsed;

			var generalData = new BuildableEntity.BuildableEntityGeneralData();
			// Fills generalData by reference from the building manager; each position component is
			// then cast to float for the transform.
			BuildingManager.buildingManager_getBuildableEntityGeneralData(targetTeleportEntityId, ref generalData);
			var pos = new Vector3((float)generalData.pos.x, (float)generalData.pos.y, (float)generalData.pos.z);

			var renderCharacter = GameRoot.getClientRenderCharacter();
			renderCharacter.transform.position = pos;
			renderCharacter.forceUpdateLastNonCollisionPos();
		}
	}

	/// <summary>
	/// Logs each buildable prefab whose BuildableObjectGO implements IHasColorManager, paired with
	/// every child MeshRenderer missing from its color manager's colorMeshRenderers. The renderer
	/// is passed as log context, so clicking the console entry highlights it.
	/// </summary>
	void ListUncoloredMeshRenderers() {

		var meshRenderers = new List<MeshRenderer>();
		var templates = AssetManager.getAllAssetsOfType<BuildableObjectTemplate>();
		
		foreach (var template in templates.Values) {
			var buildableObject = template.prefabOnDisk.GetComponent<BuildableObjectGO>();
			var hasColorManager = buildableObject as IHasColorManager;
			if (hasColorManager != null) {
				// This template has a color manager, so check to see if it has any mesh renderers that
				// aren't accounted for.
				meshRenderers.Clear();
				// Gathers the renderers of the prefab and its children into the list, which is
				// reused across templates.
				buildableObject.GetComponentsInChildren(meshRenderers);
				foreach (var meshRenderer in hasColorManager.ColorManager.colorMeshRenderers) {
					// Each Remove drops one matching entry, so what remains are renderers the
					// color manager doesn't cover.
					meshRenderers.Remove(meshRenderer);
				}
				foreach (var meshRenderer in meshRenderers) {
					Debug.Log(buildableObject.name + "->" + meshRenderer.name, meshRenderer);
				}
			}
		}

	}

	[FoundryRPC]
	public void testRPC() {
		Debug.Log("HELLO!");
	}

	void printGPUCount(EditorGUI gui) {
		if (gui.Button("Print GPU Count")) {
			Debug.Log(string.Format("GPU Count: {0}", OSUtil.getGpuCount()));
		}
	}

	void managedExceptionTest(EditorGUI gui) {
		if (gui.Button("Trigger Managed Exception")) {
			Debug.Log("Managed null reference exception triggered.");
			RENMETIX.SystemManager.System system = null;
			// Calling through a null reference throws NullReferenceException.
			system.OnAddedToWorld();
		}
	}

	void nativeExceptionTest(EditorGUI gui) {
		if (gui.Button("Trigger Native Exception(Only Works In Backend)")) {
			Debug.Log("Native exception triggered.");
			// Hands the crash to the native error reporter; the label says it works only in the
			// backend.
			ErrorReporter.exceptionHandler_triggerException();
		}
	}

	bool runInstantiatePerformanceTest;
	/// <summary>
	/// One line per tested object: the name, the ms to clone the scene copy, the ms to clone the
	/// source, and the ms of that single first clone. It stays null until the first run.
	/// </summary>
	string[] instantiateObjectTestResults;

	[EventHandler]
	void handle(OnLateUpdate _) {
		if (runInstantiatePerformanceTest) {
			instantiatePerformanceTest();
			runInstantiatePerformanceTest = false;
		}
	}

	void instantiatePerformanceTest() {

		// Clears the previous run's clones so repeated runs don't pile up objects.
		foreach (var obj in instantiatedObjects) {
			UnityEngine.Object.Destroy(obj);
		}
		instantiatedObjects.Clear();

		var results = new List<string>{};
		foreach (var originalObject in tuning.instantiatePerformanceTestObjects) {

			// Validate tuning data.
			if (originalObject == null) { continue; }

			// Figure out spacing for test objects.
			var bounds = new Bounds(Vector3.zero, Vector3.one);
			// Starts from the first renderer's bounds rather than the unit box at the origin, so
			// Encapsulate doesn't pull the origin in. With no renderers, the unit box stays.
			var renderers = originalObject.GetComponentsInChildren<Renderer>();
			if (renderers.Length > 0) {
				bounds = renderers[0].bounds;
				foreach (var renderer in renderers) {
					bounds.Encapsulate(renderer.bounds);
				}
			}

			// Instantiate From Source Object.
			var sw = new Stopwatch();
			// Needs a camera tagged MainCamera; Camera.main is null without one.
			var cameraTransform = Camera.main.transform;
			// The row starts one bounds diagonal in front of the camera, and the gap is that
			// diagonal plus tuning spacing. A unit box gives about 1.73, and with a tuning spacing
			// of 0.5 the gap is 2.23.
			float spacing = bounds.size.magnitude;
			var basePos = cameraTransform.position + cameraTransform.forward * spacing;
			var right = cameraTransform.right;
			spacing += tuning.instantiatePerformanceTestSpacing;
			sw.Start();
			// Times a single clone of the source, and that scene instance becomes the source for
			// the first batch.
			var testPrefab = UnityEngine.Object.Instantiate(originalObject);
			sw.Stop();
			float instantiateFromSceneObject = sw.ElapsedMillisecondsFloat();
			sw.Reset();

			float timeFromObject = 0f;
			using (Markers.instantiateFromObject.Auto()) {
				sw.Start();
				for (int i = 0; i < tuning.instantiatePerformanceTestCount; i++) {
					// Both batches use the same formula for instance positions, so the two sets
					// overlap.
					var instance = UnityEngine.Object.Instantiate(testPrefab, basePos + right * i * spacing, Quaternion.identity);
					instantiatedObjects.Add(instance);
				}
				sw.Stop();
				timeFromObject = sw.ElapsedMillisecondsFloat();
				sw.Reset();
			}

			//
			// Instantiate From Prefab Reference.
			//

			float timeFromPrefab = 0f;
			using(Markers.instantiateFromPrefab.Auto()) {
				sw.Start();
				for (int i = 0; i < tuning.instantiatePerformanceTestCount; i++) {
					var instance = UnityEngine.Object.Instantiate(originalObject, basePos + right * i * spacing, Quaternion.identity);
					instantiatedObjects.Add(instance);
				}
				sw.Stop();
				timeFromPrefab = sw.ElapsedMillisecondsFloat();
			}
			// Destroys the intermediate copy; its clones remain tracked in instantiatedObjects.
			UnityEngine.Object.Destroy(testPrefab);

			// Save result.
			results.Add(string.Format("{0}: {1}, {2}, {3}", originalObject.name, timeFromObject, timeFromPrefab, instantiateFromSceneObject));
		}

		instantiateObjectTestResults = results.ToArray();
	}

	class Markers {
		/// <summary>
		/// These are static markers named after their fields, shared by the test and the
		/// unbalanced-sample button.
		/// </summary>
		public static readonly ProfilerMarker instantiateFromObject = new ProfilerMarker(nameof(instantiateFromObject));
		public static readonly ProfilerMarker instantiateFromPrefab = new ProfilerMarker(nameof(instantiateFromPrefab));
	}
}
