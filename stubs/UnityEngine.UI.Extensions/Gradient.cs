// Stand-in for Unity UI Extensions' Gradient effect: keeps its two end colours; nothing is drawn.
namespace UnityEngine.UI.Extensions {
	public class Gradient : MonoBehaviour {
		public Color Vertex1 { get; set; } = Color.white;
		public Color Vertex2 { get; set; } = Color.black;
	}
}
