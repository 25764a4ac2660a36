// Stand-in for Graphy (on-screen FPS/memory monitor): keeps whether it shows and which mode; nothing is drawn.
using UnityEngine;

namespace Tayx.Graphy {
	public class GraphyManager : MonoBehaviour {
		public enum ModulePreset { FULL = 0, BASIC = 1, LIGHT = 2 }

		static GraphyManager instance;

		bool active = true;
		ModulePreset modulePreset = ModulePreset.FULL;

		/// <summary>The monitor in the scene; one is made when there is none.</summary>
		public static GraphyManager Instance {
			get {
				if (instance == null) instance = new GameObject("[Graphy]").AddComponent<GraphyManager>();
				return instance;
			}
		}

		void Awake() {
			if (instance == null) instance = this;
		}

		public void ToggleActive() {
			active = !active;
		}

		public void ToggleModes() {
			modulePreset = (ModulePreset)(((int)modulePreset + 1) % 3);
		}
	}
}
