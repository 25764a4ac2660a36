// Stand-in for the engine's UnityEngine.EventSystems event data: plain holders of what a pointer event carries.
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		/// <summary>
		/// This does nothing here, while Unity clears the data's used flag.
		/// </summary>
		public virtual void Reset()
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int clickCount { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public int depth;
		public Vector2 screenPosition;

		public bool isValid => gameObject != null;
	}
}
