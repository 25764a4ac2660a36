/*
 * Decides each frame which registered world-space UI panels are shown, refreshed and masked.
 * Registering a panel stores a cached culling record and creates an occlusion query for it. The
 * late-update handler first refreshes the pose of movable panels. It then culls every record by
 * distance, frustum, facing and occlusion. Finally it applies a throttled set of changes: at most
 * one visibility toggle, up to five panel refreshes, and every pending player-mask switch.
 * RegisterPanel relies on OnAddedToWorld having run first, because it uses the occlusion system
 * fetched there.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using C3.Profiling;
using UnityEngine;
using UnityEngine.UI;

public class WorldSpacePanelUpdateSystem : SystemManager.System {
	/// <summary>
	/// Read on every late update, so a runtime change takes effect on the next frame; the default
	/// of 2 gives a 64-meter range.
	/// </summary>
	public static float VISIBLE_DISTANCE_IN_CHUNKS = 2f;
	/// <summary>
	/// A panel's player mask is on only while the camera is within this distance; it is squared
	/// before being compared with squared distances.
	/// </summary>
	public static float PLAYER_MASK_DISTANCE_IN_METERS = 1.0f;

	/// <summary>
	/// Scratch collections are cleared at the start of each gathering pass and reused rather than
	/// reallocated; this one maps a panel to its new mask state.
	/// </summary>
	private Dictionary<IWorldSpacePanel, bool> playerMaskChanges = new Dictionary<IWorldSpacePanel, bool>();
	private List<NewlyVisiblePanelInfo> newlyVisiblePanels = new List<NewlyVisiblePanelInfo>();
	private List<IWorldSpacePanel> newlyCulledPanels = new List<IWorldSpacePanel>();
	private List<UpdatingPanelInfo> panelsToUpdate = new List<UpdatingPanelInfo>();

	/// <summary>
	/// Holds a struct per panel, so every change to a record must be written back through the
	/// indexer or it is lost.
	/// </summary>
	private Dictionary<IWorldSpacePanel, PanelCullingInfo> panels =
		new Dictionary<IWorldSpacePanel, PanelCullingInfo>();

	/// <summary>
	/// Only panels registered as not immobile; their cached position and forward are refreshed
	/// every frame.
	/// </summary>
	private Dictionary<IWorldSpacePanel, Transform>
		movablePanels = new Dictionary<IWorldSpacePanel, Transform>();

	private static class Markers {
		public static readonly ProfilerMarker updateMovablePanelPositions = new ProfilerMarker("updateMovablePanelPositions");
		public static readonly ProfilerMarker gatherVisibilityChanges = new ProfilerMarker("gatherVisibilityChanges");
		public static readonly ProfilerMarker enableNewlyVisiblePanels = new ProfilerMarker("enableNewlyVisiblePanels");
		public static readonly ProfilerMarker disableNewlyCulledPanels = new ProfilerMarker("disableNewlyCulledPanels");
		public static readonly ProfilerMarker applyPlayerMaskChanges = new ProfilerMarker("applyPlayerMaskChanges");
		public static readonly ProfilerMarker updatePanels = new ProfilerMarker("updatePanels");
		public static readonly ProfilerMarker sortPanels = new ProfilerMarker("sortPanels");

		public static readonly ProfilerMarker enableScreens = new ProfilerMarker("enableScreens");
		public static readonly ProfilerMarker disableScreens = new ProfilerMarker("disableScreens");
		public static readonly ProfilerMarker enableCanvases = new ProfilerMarker("enableCanvases");
		public static readonly ProfilerMarker disableCanvases = new ProfilerMarker("disableCanvases");
	}

	private bool drawBoundingSpheres;
	private int occludedPanelCount;
	private LoadBalancingSystem.Section loadBalancingSection;
	private OcclusionCullingSystem occlusionCullingSystem;

	public override void OnAddedToWorld() {
		occlusionCullingSystem = World.Systems.Get<OcclusionCullingSystem>();
		loadBalancingSection = World.Systems.Get<LoadBalancingSystem>()
			.CreateSection($"WorldSpacePanelUpdateSystem", () => { });
	}

	public void RegisterPanel(IWorldSpacePanel panel, Canvas canvas, Mask playerMask, Image playerMaskImage,
		bool isImmobile = true) {
		var transform = canvas.transform;
		// Every panel gets a fixed 1-meter bounding sphere at the canvas origin, used both for
		// frustum tests and for its occlusion query.
		const float baseRadius = 1.0f;
		var basePosition = transform.position;

		// Registering the same panel again replaces its record; the initial visibility and mask
		// state mirror the canvas and mask enabled flags.
		panels[panel] = new PanelCullingInfo() {
			position = basePosition,
			radius = baseRadius,
			forward = transform.forward,
			isVisible = canvas.enabled,
			panel = panel,
			canvas = canvas,
			lastFrameUpdated = 0,
			mask = playerMask,
			maskImage = playerMaskImage,
			isPlayerMaskEnabled = playerMask.enabled,
			occlusionQueryHandle = occlusionCullingSystem.CreateOcclusionQuery(basePosition, baseRadius)
		};

		// Immobile panels keep the position and forward captured here for as long as they are
		// registered.
		if (!isImmobile) {
			movablePanels[panel] = canvas.transform;
		}
	}

	public void UnregisterPanel(IWorldSpacePanel panel) {
		// Throws KeyNotFoundException for an unregistered panel before anything is destroyed.
		var cullingInfo = panels[panel];
		occlusionCullingSystem.DestroyOcclusionQuery(cullingInfo.occlusionQueryHandle);
		panels.Remove(panel);
		movablePanels.Remove(panel);
	}

	public float getMaxVisibleDistanceInMeters() {
		// Treats a chunk as 32 meters, so 2 chunks give 64.
		return VISIBLE_DISTANCE_IN_CHUNKS * 32f;
	}

	#region Events

	[EventHandler]
	void handle(OnLateUpdate evt) {
		using (var autoScope = loadBalancingSection.Auto()) {
			var cameraFrustumSystem = World.Systems.Get<CameraFrustumSystem>();
			var cameraTransform = cameraFrustumSystem.getCamera().transform;
			Vector3 cameraPosition = cameraTransform.position;
			_ = cameraTransform.forward;

			Plane[] frusumPlanes = cameraFrustumSystem.GetFrustumPlanes();

			// Runs before culling so that movable panels are tested at their current pose, with
			// their occlusion query moved as well.
			using (Markers.updateMovablePanelPositions.Auto()) {
				foreach (var panelPair in movablePanels) {
					var panelTransform = panelPair.Value;
					var panelCullingInfo = panels[panelPair.Key];
					panelCullingInfo.position = panelTransform.position;
					panelCullingInfo.forward = panelTransform.forward;
					occlusionCullingSystem.UpdateOcclusionQuery(panelCullingInfo.occlusionQueryHandle, panelCullingInfo.position, panelCullingInfo.radius);
					panels[panelPair.Key] = panelCullingInfo;
				}
			}

			occludedPanelCount = 0;

			using (Markers.gatherVisibilityChanges.Auto()) {
				newlyVisiblePanels.Clear();
				newlyCulledPanels.Clear();
				panelsToUpdate.Clear();
				playerMaskChanges.Clear();

				float maxVisibleDistance = getMaxVisibleDistanceInMeters();
				var maxVisibleDistanceSq = maxVisibleDistance * maxVisibleDistance;
				float playerMaximumDistance = PLAYER_MASK_DISTANCE_IN_METERS * PLAYER_MASK_DISTANCE_IN_METERS;

				// Iterates copies of the records and changes none of them; decisions go into the
				// scratch collections and are applied below. Tests run in a fixed order, and the
				// first one that fails culls the panel.
				foreach (var panelCullingInfo in panels.Values) {
					var delta = panelCullingInfo.position - cameraPosition;
					var distanceSq = delta.sqrMagnitude;

					if (distanceSq > maxVisibleDistanceSq) {
						// Distance too far away
						if (panelCullingInfo.isVisible) {
							newlyCulledPanels.Add(panelCullingInfo.panel);
						}

						continue;
					}

					var panel = panelCullingInfo.panel;

					// Frustrum Culling
					bool isOutsideFrustrum = false;
					foreach (var plane in frusumPlanes) {
						// A plane rejects the sphere only when its center is more than one radius
						// outside it, so partly visible panels survive.
						if (plane.GetDistanceToPoint(panelCullingInfo.position) + panelCullingInfo.radius < 0) {
							isOutsideFrustrum = true;
							break;
						}
					}

					if (isOutsideFrustrum) {
						// Outside Frustrum
						if (panelCullingInfo.isVisible) {
							newlyCulledPanels.Add(panel);
						}

						continue;
					}

					// Dot Product Culling
					if (Vector3.Dot(panelCullingInfo.forward, delta) < 0f) {
						// Behind Camera
						if (panelCullingInfo.isVisible) {
							// Reached when the panel's forward vector points back toward the
							// camera. Example: with the camera at the origin and the panel at
							// (0,0,5), a forward of (0,0,1) gives 5 and is kept, while (0,0,-1)
							// gives -5 and is culled.
							newlyCulledPanels.Add(panel);
						}

						continue;
					}

					// Occlusion Culling
					if (occlusionCullingSystem.IsOccluded(panelCullingInfo.occlusionQueryHandle)) {
						// Occluded
						if (panelCullingInfo.isVisible) {
							newlyCulledPanels.Add(panel);
						}

						// Counts only panels that passed the distance, frustum and facing tests;
						// the editor shows this number.
						occludedPanelCount++;
						continue;
					}

					// A panel that passes every test either waits to be enabled or, if it is
					// already visible, queues for a refresh.
					if (!panelCullingInfo.isVisible) {
						newlyVisiblePanels.Add(new NewlyVisiblePanelInfo() {
							distanceSq = distanceSq, panel = panel
						});
					}
					else {
						panelsToUpdate.Add(new UpdatingPanelInfo() {
							panel = panel, lastFrameUpdated = panelCullingInfo.lastFrameUpdated
						});
					}

					// Update player mask
					bool newMaskState = distanceSq <= playerMaximumDistance;
					// Only panels that pass culling get mask updates; a culled panel keeps its
					// last mask state. Example: at 0.8 m the squared distance 0.64 is within 1, so
					// the mask turns on.
					if (panelCullingInfo.isPlayerMaskEnabled != newMaskState) {
						playerMaskChanges[panel] = newMaskState;
					}
				}
			}

			var panelsUpdatedCount = 0;

			// Sort Visibility Updates, only update X panels per frame
			using (Markers.enableNewlyVisiblePanels.Auto()) {
				// Nearest first, so the single panel enabled this frame is the closest one; the
				// rest stay hidden and are collected again next frame.
				newlyVisiblePanels.Sort((x, y) => { return (int) (x.distanceSq - y.distanceSq); });

				foreach (var newlyVisiblePanelInfo in newlyVisiblePanels) {
					if (panelsUpdatedCount >= 1) {
						break;
					}

					var panel = newlyVisiblePanelInfo.panel;
					var info = panels[panel];

					info.isVisible = true;
					var panelCanvas = info.canvas;
					panelCanvas.enabled = true;
					// Also reactivates a deactivated GameObject, such as one turned off by the
					// Disable Screens button; culling below only turns the canvas off.
					if (!panelCanvas.gameObject.activeSelf) {
						panelCanvas.gameObject.SetActive(true);
					}

					panels[panel] = info;
					panelsUpdatedCount++;

					// Queued so that the panel just shown can refresh its content in this same
					// frame.
					panelsToUpdate.Add(new UpdatingPanelInfo() {
						panel = panel,
						lastFrameUpdated = info.lastFrameUpdated
					});
				}
			}

			using (Markers.disableNewlyCulledPanels.Auto()) {
				foreach (var panel in newlyCulledPanels) {
					// Shares its counter with enabling, so at most one visibility change happens
					// per frame. If a panel was just enabled, none is disabled, and culled panels
					// stay marked visible until a later frame.
					if (panelsUpdatedCount >= 1) {
						break;
					}

					var info = panels[panel];
					info.isVisible = false;
					info.canvas.enabled = false;
					panels[panel] = info;
					panelsUpdatedCount++;
				}
			}

			using (Markers.updatePanels.Auto()) {
				if (panelsToUpdate.Count > 0) {
					var currentFrameIndex = Time.frameCount;
					int updateCounter = 0;
					// Sort by last updated
					using (Markers.sortPanels.Auto()) {
						// Ascending stamps put the panels that have waited longest first, with
						// never-updated ones at 0. Example: stamps 120, 0 and 95 run as 0, 95,
						// 120.
						panelsToUpdate.Sort((x, y) => { return x.lastFrameUpdated - y.lastFrameUpdated; });
					}

					foreach (var updateInfo in panelsToUpdate) {
						updateInfo.panel.updatePanel();
						var info = panels[updateInfo.panel];
						// The Time.frameCount stamp sets this panel's place in later frames'
						// ordering.
						info.lastFrameUpdated = currentFrameIndex;
						panels[updateInfo.panel] = info;
						updateCounter++;
						if (updateCounter >= 5) { // Can update up to 5 panels per frame
							break;
						}
					}
				}
			}

			using (Markers.applyPlayerMaskChanges.Auto()) {
				// Unlike visibility, every pending mask change is applied at once, keeping the
				// cached flag, the Mask and its Image in step.
				foreach (var maskChangePair in playerMaskChanges) {
					var panel = maskChangePair.Key;
					var info = panels[panel];
					var newState = maskChangePair.Value;
					info.isPlayerMaskEnabled = newState;
					info.mask.enabled = newState;
					info.maskImage.enabled = newState;
					panels[panel] = info;
				}
			}
		}
	}

	[EventHandler]
	void handle(OnDrawGizmos _) {
		if (!drawBoundingSpheres) {
			return;
		}

		foreach (var panelPair in panels) {
			var panelCullingInfo = panelPair.Value;

			Gizmos.color = Color.yellow;
			// Draws at the canvas's live position rather than the cached one.
			Gizmos.DrawWireSphere(panelCullingInfo.canvas.transform.position, panelCullingInfo.radius);
		}
	}

	#endregion

	#region Debug

	public override void DrawEditor(EditorGUI gui) {
		base.DrawEditor(gui);

		gui.Text($"Screen Panels: {panels.Count}");
		gui.Text($"Occluded Panels: {occludedPanelCount}");

		int visiblePanels = 0;
		foreach (var panelPair in panels) {
			// Counts by canvas.enabled rather than by the cached isVisible flag.
			if (panelPair.Value.canvas.enabled) {
				visiblePanels++;
			}
		}

		gui.Text($"Visible Panels: {visiblePanels}");

		// These buttons change GameObjects or canvases directly and leave the cached isVisible
		// flags as they were.
		if (gui.Button("Enable Screens")) {
			using (Markers.enableScreens.Auto()) {
				foreach (var panelPair in panels) {
					var panelCullingInfo = panelPair.Value;
					panelCullingInfo.canvas.gameObject.SetActive(true);
				}
			}
		}

		if (gui.Button("Disable Screens")) {
			using (Markers.disableScreens.Auto()) {
				foreach (var panelPair in panels) {
					var panelCullingInfo = panelPair.Value;
					panelCullingInfo.canvas.gameObject.SetActive(false);
				}
			}
		}

		if (gui.Button("Enable Canvases")) {
			using (Markers.enableCanvases.Auto()) {
				foreach (var panelPair in panels) {
					var panelCullingInfo = panelPair.Value;
					panelCullingInfo.canvas.enabled = true;
				}
			}
		}

		if (gui.Button("Disable Canvases")) {
			using (Markers.disableCanvases.Auto()) {
				foreach (var panelPair in panels) {
					var panelCullingInfo = panelPair.Value;
					panelCullingInfo.canvas.enabled = false;
				}
			}
		}

		gui.Checkbox("Draw Panel Bounding Spheres", ref drawBoundingSpheres);
	}

	#endregion

	/// <summary>
	/// The squared distance decides which hidden panel is shown first.
	/// </summary>
	private struct NewlyVisiblePanelInfo {
		public float distanceSq;
		public IWorldSpacePanel panel;
	}

	public struct PanelCullingInfo {
		public Vector3 position;
		public Vector3 forward;
		public float radius;
		public bool isVisible;
		public IWorldSpacePanel panel;
		public bool isPlayerMaskEnabled;
		/// <summary>
		/// Time.frameCount at the panel's last refresh, or 0 until its first one.
		/// </summary>
		public int lastFrameUpdated;
		public Canvas canvas;
		public Mask mask;
		public Image maskImage;
		/// <summary>
		/// Created by RegisterPanel and destroyed by UnregisterPanel.
		/// </summary>
		public int occlusionQueryHandle;
	}

	/// <summary>
	/// A copy of the stamp taken while gathering, used only as the sort key.
	/// </summary>
	private struct UpdatingPanelInfo {
		public IWorldSpacePanel panel;
		public int lastFrameUpdated;
	}
}
