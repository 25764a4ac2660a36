// Stand-in for Rewired's Player: no device feeds it, so every action reads as not pressed and every axis as 0.
using System.Collections.Generic;

namespace Rewired {
	public class Player {
		public readonly int id;
		public readonly ControllerHelper controllers;

		public Player(int id) {
			this.id = id;
			controllers = new ControllerHelper(this);
		}

		public bool GetButton(string actionName) => false;
		public bool GetButtonDown(string actionName) => false;
		public bool GetButtonUp(string actionName) => false;
		public float GetAxis(string actionName) => 0f;

		public sealed class ControllerHelper {
			readonly Player player;
			readonly List<Controller> assigned = new List<Controller>();

			public readonly MapHelper maps = new MapHelper();

			internal ControllerHelper(Player player) {
				this.player = player;
			}

			/// <summary>The controller that gave input last: none, as no device is present.</summary>
			public Controller GetLastActiveController() {
				return null;
			}

			public void AddController(Controller controller, bool removeFromOtherPlayers) {
				if (controller == null || assigned.Contains(controller)) return;
				if (removeFromOtherPlayers && controller.owner != null) controller.owner.controllers.assigned.Remove(controller);
				assigned.Add(controller);
				controller.owner = player;
			}

			public sealed class MapHelper {
				/// <summary>The first binding of the action on a controller of that type: none, as no device is present to bind to.</summary>
				public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps) {
					return null;
				}
			}
		}
	}

	/// <summary>One binding of an action to a key, button or axis.</summary>
	public class ActionElementMap {
		public UnityEngine.KeyCode keyCode;
		public ModifierKey modifierKey1;
		public ModifierKey modifierKey2;
		public ModifierKey modifierKey3;
		public ControllerElementType elementType;
		public int elementIndex;
		public string elementIdentifierName;

		public bool hasModifiers => modifierKey1 != ModifierKey.None || modifierKey2 != ModifierKey.None || modifierKey3 != ModifierKey.None;
	}
}
