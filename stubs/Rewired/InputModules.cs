// Stand-in for Rewired's input modules for the engine's UI: they keep their mouse input sources; no device drives them.
using System.Collections.Generic;

namespace Rewired.Integration.UnityUI {
	public class RewiredPointerInputModule : UnityEngine.EventSystems.PointerInputModule {
		readonly List<Rewired.UI.IMouseInputSource> mouseInputSources = new List<Rewired.UI.IMouseInputSource>();

		public void AddMouseInputSource(Rewired.UI.IMouseInputSource source) {
			if (source != null && !mouseInputSources.Contains(source)) mouseInputSources.Add(source);
		}

		public void RemoveMouseInputSource(Rewired.UI.IMouseInputSource source) {
			mouseInputSources.Remove(source);
		}
	}

	public class RewiredStandaloneInputModule : RewiredPointerInputModule {
	}
}
