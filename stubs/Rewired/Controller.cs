// Stand-in for Rewired's controllers; none is ever connected, the types are there for the callers.
using System.Collections.Generic;

namespace Rewired {
	public abstract class Controller {
		public readonly int id;
		public readonly ControllerType type;
		internal Player owner;
		readonly List<Button> buttons = new List<Button>();

		protected Controller(int id, ControllerType type) {
			this.id = id;
			this.type = type;
		}

		public IList<Button> Buttons => buttons;

		public sealed class Button {
			public float pressure;
			public float pressurePrev;
			public bool justReleased => pressurePrev > 0f && pressure <= 0f;
		}
	}

	public sealed class Joystick : Controller {
		public Joystick(int id) : base(id, ControllerType.Joystick) {
		}
	}
}
