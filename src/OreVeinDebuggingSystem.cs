/*
 * Holding left Ctrl and Shift and pressing U casts a ray from the camera to the terrain. On a hit,
 * a vein of the tuning's debug template is spawned at the hit cell and, if spawning returned one,
 * stamped into the terrain.
 */
using RENMETIX;
using UnityEngine;

public sealed class OreVeinDebuggingSystem : RENMETIX.SystemManager.System {
	private OreVeinTuning tuning;

	public override void OnAddedToWorld() {
		this.tuning = Resources.Load<OreVeinTuning>("OreVeinTuning");
	}

	[EventHandler]
	void handle(OnLateUpdate _) {
		if (DebugInput.GetKey(KeyCode.LeftControl) && DebugInput.GetKey(KeyCode.LeftShift)) {
			if (DebugInput.GetKeyDown(KeyCode.U)) {
				if (World.Systems.Get<RaycastHelperSystem>().raycastFromCameraToTerrain(out var point, out var worldCellPos)) {
					var vein = World.Systems.Get<OreVeinSpawningSystem>().DebugSpawnVein(tuning.debugSpawnVeinTemplate, worldCellPos);
					if (vein != null) {
						World.Systems.Get<OreVeinStampingSystem>().debugStampOreVein(vein);
					}
					Debug.Log("Hit terrain!");
				} else {
					Debug.Log("Missed terrain!");
				}
			}
		}
	}
}
