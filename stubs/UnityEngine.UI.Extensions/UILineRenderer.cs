// Stand-in for Unity UI Extensions' UILineRenderer: a graphic that keeps its points; nothing is drawn.
namespace UnityEngine.UI.Extensions {
	public class UILineRenderer : MaskableGraphic {
		[SerializeField] Vector2[] m_points = new Vector2[0];

		public Vector2[] Points {
			get { return m_points; }
			set {
				m_points = value;
				SetAllDirty();
			}
		}
	}
}
