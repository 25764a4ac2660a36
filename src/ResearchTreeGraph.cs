/*
 * A tree graph of research entries, with getGraphSize returning the size of GetInstance().
 */
using UIWidgets;
using UnityEngine;

public class ResearchTreeGraph : TreeGraphCustom<ResearchTreeViewItem, ResearchTreeEntry> {
	public Vector2 getGraphSize() {
		return GetInstance().Size;
	}
}
