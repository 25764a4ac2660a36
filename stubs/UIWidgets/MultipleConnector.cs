// Stand-in for New UI Widgets' MultipleConnector: a graphic that keeps the lines it is given; nothing is drawn.
namespace UIWidgets {
	public class MultipleConnector : UnityEngine.UI.MaskableGraphic {
		readonly ObservableList<ConnectorLine> lines = new ObservableList<ConnectorLine>(true, 0);

		public ObservableList<ConnectorLine> Lines => lines;
	}
}
