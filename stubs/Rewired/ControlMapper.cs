// Stand-in for Rewired's ControlMapper (the key binding window): opens and closes as state and raises onScreenClosed.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper {
	public class ControlMapper : MonoBehaviour {
		bool open;

		public event Action onScreenClosed;

		public void Toggle() {
			open = !open;
			if (!open) onScreenClosed?.Invoke();
		}
	}
}
