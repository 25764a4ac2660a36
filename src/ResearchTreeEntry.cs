/*
 * Draws one research as a node of a UIWidgets tree graph and highlights its chain when selected.
 * SetData or SetItem fills the node from its view item and links item and node to each other.
 * NotifyComplete then adds grey extra connector lines and underlay arrows, which reach other nodes
 * through that link. On selection, SetHighlight clears the selected lines. In a graph laid out Up
 * it walks the parent chain to the root, colouring each node and drawing lines. In other layouts
 * it recolours the descendants recursively.
 */
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResearchTreeEntry : TreeGraphComponent<ResearchTreeViewItem>, IPointerEnterHandler, IPointerExitHandler {
	[System.NonSerialized]
	public ResearchEntry researchEntry;

	public ResearchTree researchTree;

	public Image incomingArrow;
	public Image incomingUnderlayArrow;
	public Image researchBackground;
	public Image researchFrame;
	public Image researchOutline;
	public Transform researchEntryContainer;

	public MultipleConnector multipleConnector;

	[System.NonSerialized]
	public new ResearchTreeViewItem Item;

	/// <summary>
	/// Grey connector lines to the extra dependencies, built in NotifyComplete. They stay null when
	/// AddExtraConnectorLines returns none.
	/// </summary>
	private ResearchTree.SpecialConnectorLine extraDependencies;

	private ResearchTree.SpecialConnectorLine extraDownstream;

	[System.NonSerialized]
	public bool compact;

	/// <summary>
	/// Set only by HighlightThisNode. RecursiveNodeHighlight reads it to skip children already in
	/// the requested state.
	/// </summary>
	private bool highlighted;
	private bool selected;

	// .__==================   HIGHLIGHT   ===================__.
	private enum eHighlightType {
		NONE = 0,
		MOUSEOVER = 1,
		SELECT = 2
	}

	private static Color HIGHLIGHT_LINE_COLOR = new Color(0f, 0.6f, 1f, 1f);
	private static Color MOUSE_OVER_HIGHLIGHT_LINE_COLOR = new Color(0.825f, 0.975f, 1f, 0.5f);
	private static Color MOUSE_OVER_HIGHLIGHT_ALT_LINE_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);

	[SerializeField]
	public UIText Label;

	protected override void GraphicsForegroundInit() {
	}
	
	public override void LocaleChanged() {
	}

	protected void UpdateName() {
		Label.tmp.text = name;
	}

	public override void SetData(TreeNode<ResearchTreeViewItem> node) {
		Node = node;

		SetItem(node.Item);
	}

	public void SetItem(ResearchTreeViewItem item) {
		Item = item;

		// A level 0 node shows its incoming arrow only when it points down and is not terminal.
		// Deeper nodes also show it whenever upDirection is true.
		if (item.level == 0) {
			incomingArrow.gameObject.SetActive(item.upDirection == false && !item.terminal);
		} else {
			incomingArrow.gameObject.SetActive(item.upDirection == true || (item.upDirection == false && !item.terminal));
		}

		SetCompactMode(item.graphyEntry.compact);

		// Clean-up existing researchEntry GameObject
		foreach (Transform child in researchEntryContainer.transform) {
			// Removes the previous research display, so an entry that gets a new item holds only
			// one child.
			Destroy(child.gameObject);
		}

		researchEntry = ResearchDisplay.instantiateResearchEntry(item.graphyEntry.researchTemplate, item.graphHighlightState, researchEntryContainer);

		researchEntry.researchTreeViewItem = item;
		// This back-reference lets UpdateIncomingUnderlayArrows and SetHighlight reach on-screen
		// entries from tree items.
		item.researchTreeEntry = this;

		name = item.Name;
		UpdateName();
	}

	public override void NotifyComplete() {
		// Both calls reach the connected items' researchTreeEntry, so SetItem must already have
		// run for those items.
		extraDependencies = researchTree.AddExtraConnectorLines(
			Item.graphyEntry.extraDependencies, this, ConnectorPosition.Bottom, ConnectorPosition.Top, false, Color.white, 0, false
		);
		extraDownstream = researchTree.AddExtraConnectorLines(
			Item.graphyEntry.extraDownstream, this, ConnectorPosition.Bottom, ConnectorPosition.Top, false, Color.white, 0, false
		);
		if (extraDependencies != null) extraDependencies.connector.color = Color.grey;
		if (extraDownstream != null) extraDownstream.connector.color = Color.grey;

		UpdateIncomingUnderlayArrows(Item.graphyEntry.extraDependencies);
		UpdateIncomingUnderlayArrows(Item.graphyEntry.extraDownstream);
	}

	private void UpdateIncomingUnderlayArrows(System.Collections.Generic.List<ResearchTreeViewItem> connections) {
		// A null or empty list does nothing. A connected node gets its underlay arrow only if its
		// incoming arrow is visible.
		if (connections != null && connections.Count > 0) {
			foreach (var connection in connections) {
				var treeEntry = connection.researchTreeEntry;
				if (treeEntry.incomingArrow.gameObject.activeSelf) {
					treeEntry.incomingUnderlayArrow.gameObject.SetActive(true);
				}
			}
		}
	}

	public void SetCompactMode(bool to) {
		// The size changes only when the mode flips: 52x52 when compact, 200x60 otherwise. The
		// visibility of the background, outline and label is reapplied on every call.
		if (compact != to) {
			compact = to;
			RectTransform rt = GetComponent<RectTransform>();
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, to ? 52 : 200);
			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, to ? 52 : 60);
		}

		researchBackground.gameObject.SetActive(!to);
		researchOutline.gameObject.SetActive(!to);
		Label.gameObject.SetActive(!to);
	}

	public void OnSelect() {
		// A repeated select does not redraw, while OnDeselect always clears the highlight.
		if (selected == false) {   
			selected = true;
			SetHighlight(eHighlightType.SELECT);
		}
	}

	public void OnDeselect() {
		selected = false;
		SetHighlight(eHighlightType.NONE);
	}
	
	public void OnPointerEnter(PointerEventData eventData) {
	}

	public void OnPointerExit(PointerEventData eventData) {
	}

	private void SetHighlight(eHighlightType mode) {
		// Lines from an earlier selection are removed first, so with NONE the walk below only
		// resets node colours.
		researchTree.ClearSelectedConnectorLines();
		HighlightThisNode(mode);
		var graphComp = GetComponentInParent<ResearchTreeGraph>();
		var researchTemplate = Item.graphyEntry.researchTemplate;
		if (graphComp && graphComp.Direction == TreeGraphDirections.Up) {
			TreeNode<ResearchTreeViewItem> parent = Node.Parent;
			TreeNode<ResearchTreeViewItem> crntNode = Node;
			Color borderColor = GetHighlightLineColor(mode);
			// Each step colours the parent, draws a line from parent to child, then moves one
			// level up until the root's missing parent ends the loop.
			while (parent != null) {
				parent.Item.researchTreeEntry.HighlightThisNode(mode);
				if (mode != eHighlightType.NONE) {
					researchTree.AddSingleConnectorLine(parent.Item.researchTreeEntry, crntNode.Item.researchTreeEntry, ConnectorPosition.Bottom, ConnectorPosition.Top,
						true, borderColor, 99, true, true
					);
					if (parent != null) {
						var parentResearchTemplate = parent.Item.graphyEntry.researchTemplate;
						foreach (var researchDependency in crntNode.Item.graphyEntry.researchTemplate.list_researchDependencies) {
							// The tree parent is skipped because its line was just drawn.
							// Dependencies with no graph entry get no line.
							if (parentResearchTemplate.id != researchDependency.id) {
								var dependencyEntry = researchTree.GetGraphEntryFromResearch(researchDependency);
								if (dependencyEntry != null) {
									researchTree.AddSingleConnectorLine(
										dependencyEntry.treeViewItem.researchTreeEntry, crntNode.Item.researchTreeEntry, 
										ConnectorPosition.Bottom, ConnectorPosition.Top,
										true, borderColor, 99, false, false
									);
								}
							}
						}
					}
				}
				crntNode = parent;
				parent = parent.Parent;
			}
		} else {
			RecursiveNodeHighlight(mode);
		}

		// Runs after both branches so the added or cleared lines are drawn.
		ResearchTree.RefreshConnectorLines();
	}

	private void RecursiveNodeHighlight(eHighlightType mode) {
		bool doHighlight = mode != eHighlightType.NONE;
		
		var borderColor = GetHighlightLineColor(mode);

		multipleConnector.color = borderColor;

		foreach (var child in Node.Nodes) {
			ResearchTreeEntry childTreeEntry = child.Item.researchTreeEntry;
			// Recursion stops at children already in the requested state, so a subtree that was
			// highlighted before is not walked again.
			if (doHighlight != childTreeEntry.highlighted) {
				childTreeEntry.HighlightThisNode(mode);
				childTreeEntry.multipleConnector.color = borderColor;
				childTreeEntry.RecursiveNodeHighlight(mode);
			}
		}
	}

	private Color GetHighlightLineColor(eHighlightType mode) {
		switch (mode) {
			case eHighlightType.MOUSEOVER: return MOUSE_OVER_HIGHLIGHT_LINE_COLOR;
			case eHighlightType.SELECT: return HIGHLIGHT_LINE_COLOR;
			default: return Color.white;
		}
	}

	/// <summary>
	/// Used only for the underlay arrow. When nothing is highlighted it gives grey instead of
	/// white.
	/// </summary>
	private Color GetAltHighlightLineColor(eHighlightType mode) {
		switch (mode) {
			case eHighlightType.MOUSEOVER: return MOUSE_OVER_HIGHLIGHT_ALT_LINE_COLOR;
			case eHighlightType.SELECT: return HIGHLIGHT_LINE_COLOR;
			default: return Color.grey;
		}
	}

	private void HighlightThisNode(eHighlightType mode) {
		bool doHighlight = mode != eHighlightType.NONE;

		var borderColor = GetHighlightLineColor(mode);
		var altBorderColor = GetAltHighlightLineColor(mode);

		highlighted = doHighlight;
		researchOutline.color = borderColor;
		researchFrame.color = borderColor;
		incomingArrow.color = borderColor;
		incomingUnderlayArrow.color = altBorderColor;
	}
}
