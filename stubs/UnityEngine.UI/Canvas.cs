// Stand-in for the engine's Canvas, CanvasGroup and RectTransformUtility: they keep their settings; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		private float m_ScaleFactor = 1f;

		// A canvas on the screen scales its own transform by the factor.
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set
			{
				m_ScaleFactor = value;
				if (renderMode != RenderMode.WorldSpace)
					transform.localScale = new Vector3(value, value, value);
			}
		}

		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public static class RectTransformUtility
	{
		// Screen points are taken as the canvas' world space, as on an overlay canvas; the camera is not used.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return rect.rect.Contains(rect.InverseTransformPoint(screenPoint));
		}
	}
}
