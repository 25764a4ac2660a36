/*
 * A tree view item for one research graph entry, named after its research template. Every extra
 * field is NonSerialized, so serializing it writes only the base item data.
 */
using UnityEngine;
using System;
using UIWidgets;

[Serializable]
public class ResearchTreeViewItem : TreeViewItem {
	[System.NonSerialized]
	public ResearchDisplay.GraphEntry graphyEntry;

	[System.NonSerialized]
	public bool upDirection;

	[System.NonSerialized]
	public int level;

	[System.NonSerialized]
	public ResearchDisplay.eGraphHighlightState graphHighlightState;

	[System.NonSerialized]
	public bool terminal = false;

	[System.NonSerialized]
	public ResearchTreeEntry researchTreeEntry;

	public ResearchTreeViewItem(ResearchDisplay.GraphEntry graphEntry, bool upDirection, int level) : base(graphEntry.researchTemplate.name) {
		this.upDirection = upDirection;
		this.graphyEntry = graphEntry;
		this.level = level;
	}
}
