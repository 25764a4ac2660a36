// Stand-in for New UI Widgets' connector lines: where a line runs from and to, and how it looks.
using UnityEngine;

namespace UIWidgets {
	public enum ConnectorPosition { Left = 0, Right = 1, Top = 2, Bottom = 3, Center = 4 }

	public enum ConnectorType { Straight = 0, Angular = 1 }

	public class ConnectorLine {
		public RectTransform Target;
		public ConnectorPosition Start;
		public ConnectorPosition End;
		public ConnectorType Type;
		public float Thickness;
		public float Margin;
		public Color Color;
		public Vector3 TargetOffset;
	}
}
