// Stand-in for Rewired (input system): no devices are present, so actions read as not pressed and axes as 0.
using System;
using System.Collections.Generic;

namespace Rewired {
	public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

	public enum ControllerElementType { Axis = 0, Button = 1, CompoundElement = 2 }

	public enum ModifierKey { None = 0, Control = 1, Alt = 2, Shift = 3, Command = 4 }

	public static class ReInput {
		static readonly PlayerHelper playerHelper = new PlayerHelper();
		static readonly ControllerHelper controllerHelper = new ControllerHelper();

		public static PlayerHelper players => playerHelper;
		public static ControllerHelper controllers => controllerHelper;

		/// <summary>
		/// Never raised in this stub, as no controller ever connects; Rewired raises it when a
		/// controller is plugged in.
		/// </summary>
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

		public sealed class PlayerHelper {
			readonly List<Player> players = new List<Player>();

			public Player GetPlayer(int playerId) {
				if (playerId < 0) return null;
				while (players.Count <= playerId) players.Add(new Player(players.Count));
				return players[playerId];
			}
		}

		public sealed class ControllerHelper {
			readonly List<Joystick> joysticks = new List<Joystick>();

			public IList<Joystick> Joysticks => joysticks.AsReadOnly();

			public bool IsJoystickAssigned(Joystick joystick) {
				return joystick != null && joystick.owner != null;
			}
		}
	}

	public sealed class ControllerStatusChangedEventArgs : EventArgs {
		public readonly string name;
		public readonly int controllerId;
		public readonly ControllerType controllerType;

		public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType) {
			this.name = name;
			this.controllerId = controllerId;
			this.controllerType = controllerType;
		}
	}
}
