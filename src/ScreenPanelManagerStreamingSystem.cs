/*
 * Defers setting up the world-space screen panels of streamed-in buildable objects until the
 * camera gets close to them. Stream-in events record each object as pending, keyed by its Unity
 * instance id. Each late update then initializes at most one pending entry within streaming
 * distance and moves it to the spawned set, registering its panels with
 * WorldSpacePanelUpdateSystem. When a game load completes, every pending entry in range is spawned
 * at once. Stream-out drops a pending entry, or unregisters the panels of a spawned one.
 */
using C3.Profiling;
using System.Collections.Generic;
using UnityEngine;

/// Streaming system for world-space UI panels attached to buildable FOUNDRY objects (BuildableObjectGO).
public class ScreenPanelManagerStreamingSystem : RENMETIX.SystemManager.System {
	private static class Markers {
		public static readonly ProfilerMarker iterateManagers = new ProfilerMarker("iterateManagers");
		public static readonly ProfilerMarker spawnManagers = new ProfilerMarker("spawnManagers");
	}

	/// <summary>
	/// Snapshot taken at registration; pos is the position at that moment and is used for distance
	/// checks only when isImmobile is set.
	/// </summary>
	private struct PendingManager {
		public int id;
		public Vector3 pos;
		public BuildableObjectGO bgo;
		public ScreenPanelManager manager;
		public bool isImmobile;
	}

	private struct SpawnedManager {
		public ScreenPanelManager manager;
	}

	/// All managers which are located outside the visible area. They will be put into spawnedManagers as soon as they are streamed into the visible area.
	private Dictionary<int, PendingManager> pendingManagers = new Dictionary<int, PendingManager>();
	/// All managers visible to the player.
	private Dictionary<int, SpawnedManager> spawnedManagers = new Dictionary<int, SpawnedManager>();
	/// <summary>
	/// Created in OnAddedToWorld, so that must run before any late update uses it; its release
	/// callback has nothing to free.
	/// </summary>
	private LoadBalancingSystem.Section loadBalancingSection;

	public override void OnAddedToWorld() {
		loadBalancingSection = World.Systems.Get<LoadBalancingSystem>().CreateSection(nameof(ScreenPanelManagerStreamingSystem), () => {
			// no resources to free
		});
	}

	[EventHandler]
	private void handle(OnEntityStreamedIn<IHasScreenPanelManager> evt) {
		registerBGO((BuildableObjectGO)evt.cmp);
	}

	public void registerBGO(BuildableObjectGO bgo) {
		int id = bgo.GetInstanceID();
		ScreenPanelManager manager = ((IHasScreenPanelManager)bgo).ScreenPanelManager;
		// True only if every panel is immobile, and an empty panel array counts as immobile; only
		// immobile managers may use the cached position.
		bool isImmobile = true;
		foreach (ScreenPanel panel in manager.screenPanels) {
			if (!panel.isImmobile) {
				isImmobile = false;
				break;
			}
		}

		// Indexer assignment, so registering the same object again overwrites its pending entry
		// instead of throwing.
		pendingManagers[id] = new PendingManager {
			id = id,
			pos = bgo.transform.position,
			bgo = bgo,
			manager = manager,
			isImmobile = isImmobile,
		};
	}

	[EventHandler]
	private void handle(OnEntityStreamedOut<IHasScreenPanelManager> evt) {
		unregisterBGO((BuildableObjectGO)evt.cmp);
	}

	public void unregisterBGO(BuildableObjectGO bgo) {
		int id = bgo.GetInstanceID();

		// it might still be pending, which means it never has been spawned in
		if (!pendingManagers.Remove(id) && spawnedManagers.TryGetValue(id, out SpawnedManager mgr)) {
			cleanupManager(mgr.manager);
			spawnedManagers.Remove(id);
		}
	}

	[EventHandler]
	private void handle(OnGameLoadCompleted _) {
		// instantly spawn in all managers during loading
		Vector3 camPos = World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;
		// Ids are collected first because streamInManager removes entries from pendingManagers,
		// which cannot be changed while it is being enumerated.
		Dictionary<int, PendingManager> toSpawnIn = new Dictionary<int, PendingManager>();
		float checkDistance = getMaxStreamingDistanceSq();

		foreach (PendingManager manager in pendingManagers.Values) {
			if ((camPos - manager.pos).sqrMagnitude <= checkDistance) {
				toSpawnIn[manager.id] = manager;
			}
		}

		foreach (KeyValuePair<int, PendingManager> keyValue in toSpawnIn) {
			streamInManager(keyValue.Key);
		}
	}

	/// <summary>
	/// Adds a one-metre margin before squaring, e.g. 50 m gives 51 * 51 = 2601, so it can be
	/// compared with sqrMagnitude without a square root.
	/// </summary>
	private float getMaxStreamingDistanceSq() {
		float dist = World.Systems.Get<WorldSpacePanelUpdateSystem>().getMaxVisibleDistanceInMeters();
		dist += 1.0f;
		return dist * dist;
	}

	[EventHandler]
	private void handle(OnLateUpdate _) {
		float checkDistance = getMaxStreamingDistanceSq();

		Vector3 camPos = World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;
		// int.MaxValue is the sentinel for no entry found this frame.
		int closestDynamicId = int.MaxValue;
		float closestDynamicDist = checkDistance;
		using (Markers.iterateManagers.Auto()) {
			foreach (PendingManager manager in pendingManagers.Values) {
				Vector3 managerPos = manager.pos;
				if (!manager.isImmobile) {
					managerPos = manager.bgo.transform.position;
				}
				// closestDynamicDist is never lowered, so every in-range entry overwrites the id,
				// and the last in-range entry in enumeration order is the one chosen.
				if ((camPos - managerPos).sqrMagnitude <= closestDynamicDist) {
					closestDynamicId = manager.id;
				}
			}
		}

		using (Markers.spawnManagers.Auto()) {
			// At most one manager is spawned per frame, timed under the load-balancing section.
			using (loadBalancingSection.Auto()) {
				if (closestDynamicId != int.MaxValue) {
					streamInManager(closestDynamicId);
				}
			}
		}
	}

	private void streamInManager(int id) {
		// The indexer throws if the id is absent; both callers pass ids read from pendingManagers.
		PendingManager pendingManager = pendingManagers[id];
		pendingManagers.Remove(id);
		initManager(pendingManager.manager, pendingManager.bgo);
		spawnedManagers[id] = new SpawnedManager {
			manager = pendingManager.manager,
		};
	}

	private void initManager(ScreenPanelManager panelManager, BuildableObjectGO bgo) {
		bgo.template.profilerMarker.Begin();
		WorldSpacePanelUpdateSystem worldSpaceUpdateSystem = World.Systems.Get<WorldSpacePanelUpdateSystem>();
		// sp_profiles is indexed in parallel with screenPanels, so it needs at least as many
		// entries.
		for (var i = 0; i < panelManager.screenPanels.Length; i++) {
			var panel = panelManager.screenPanels[i];
			GameObject prefab = panelManager.sp_profiles[i];
			panel.init(prefab, bgo);
			if (panel.spp_native != null) {
				worldSpaceUpdateSystem.RegisterPanel(panel.spp_native, panel.canvas, panel.maskObject, panel.maskImage, panel.isImmobile);
			}
			if (panel.spp_generic != null) {
				worldSpaceUpdateSystem.RegisterPanel(panel.spp_generic, panel.canvas, panel.maskObject, panel.maskImage, panel.isImmobile);
			}

			// For modular entities every native panel receives the base entity id and template;
			// the inner loop repeats once for each outer panel.
			if (bgo is IHasModularEntityModuleManager imemm) {
				ulong baseId = imemm.ModularEntityModuleManager.getBaseEntityId();
				BuildableObjectTemplate baseBot = imemm.ModularEntityModuleManager.getBaseEntityBOT();
				foreach (var panel2 in panelManager.screenPanels) {
					if (panel2.spp_native != null) {
						panel2.spp_native.setRelatedBaseEntityId(baseId, baseBot);
					}
				}
			}
		}
		bgo.template.profilerMarker.End();
	}

	/// <summary>
	/// Mirrors the registrations in initManager for both the native and generic panel parts.
	/// </summary>
	private void cleanupManager(ScreenPanelManager manager) {
		WorldSpacePanelUpdateSystem worldSpaceUpdateSystem = GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>();
		foreach (ScreenPanel panel in manager.screenPanels) {
			if (panel.spp_native != null) {
				worldSpaceUpdateSystem.UnregisterPanel(panel.spp_native);
			}
			if (panel.spp_generic != null) {
				worldSpaceUpdateSystem.UnregisterPanel(panel.spp_generic);
			}
		}
	}

	public override void DrawEditor(RENMETIX.EditorGUI gui) {
		gui.Text($"Pending Managers: {pendingManagers.Count}");
		gui.Text($"Spawned Managers: {spawnedManagers.Count}");
	}
}
