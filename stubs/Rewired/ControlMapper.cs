// Stand-in for Rewired's ControlMapper (the key binding window): its window is the canvas below it, shown while open,
// and closing it raises onScreenClosed.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper {
	public class ControlMapper : MonoBehaviour {
		bool open;

		public event Action onScreenClosed;

		void Start() {
			showCanvas();
		}

		public void Toggle() {
			open = !open;
			showCanvas();
			if (!open) onScreenClosed?.Invoke();
		}

		void showCanvas() {
			Canvas canvas = GetComponentInChildren<Canvas>(true);
			if (canvas) canvas.gameObject.SetActive(open);
		}
	}
}
