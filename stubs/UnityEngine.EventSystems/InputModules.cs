// Stand-in for the engine's UnityEngine.EventSystems input modules: they keep the pointer data; no device drives them.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;

		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
	}

	public class StandaloneInputModule : PointerInputModule
	{
	}
}
