// Stand-in for the engine's UnityEngine.UI ScrollRect: keeps its normalized position in step with its scrollbars; no content is moved on screen.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private Vector2 m_NormalizedPosition;
		private Scrollbar m_HorizontalScrollbar;
		private Scrollbar m_VerticalScrollbar;

		public RectTransform content;
		public RectTransform viewport;
		public float elasticity = 0.1f;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set
			{
				if (m_HorizontalScrollbar != null)
					m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				m_HorizontalScrollbar = value;
				if (m_HorizontalScrollbar != null)
					m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				if (m_VerticalScrollbar != null)
					m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar != null)
					m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { SetHorizontalNormalizedPosition(value); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { SetVerticalNormalizedPosition(value); }
		}

		private void SetHorizontalNormalizedPosition(float value)
		{
			if (m_NormalizedPosition.x == value)
				return;
			// The value is stored as given and onValueChanged fires at once; Unity's ScrollRect
			// instead moves the content, derives the position from the content's offset in the
			// viewport, and raises the event from LateUpdate.
			m_NormalizedPosition.x = value;
			if (m_HorizontalScrollbar != null)
				m_HorizontalScrollbar.SetValueWithoutNotify(value);
			onValueChanged.Invoke(m_NormalizedPosition);
		}

		private void SetVerticalNormalizedPosition(float value)
		{
			if (m_NormalizedPosition.y == value)
				return;
			m_NormalizedPosition.y = value;
			if (m_VerticalScrollbar != null)
				m_VerticalScrollbar.SetValueWithoutNotify(value);
			onValueChanged.Invoke(m_NormalizedPosition);
		}
	}
}
