// Stand-in for Rewired's InputManager component and its player-driven pointer: components that hold no devices.
using UnityEngine;

namespace Rewired {
	public class InputManager : MonoBehaviour {
	}
}

namespace Rewired.UI {
	public interface IMouseInputSource {
		Vector2 screenPosition { get; }
	}
}

namespace Rewired.Components {
	/// <summary>A pointer moved by a player's actions; keeps the screen position it is given.</summary>
	public class PlayerMouse : MonoBehaviour, Rewired.UI.IMouseInputSource {
		public Vector2 screenPosition { get; set; }
	}
}
