/*
 * Builds and shows a zoomable, scrollable research tree using two tree graphs: a main graph of
 * research that follows from a node, and a dependency graph laid out bottom to top for what a node
 * requires. Full mode lists root-level research, optionally under one fake root, with its
 * followers; sub-tree mode shows one selected research with its dependencies on one side and its
 * followers on the other. Every rebuild first calls Clear, which destroys the old graphs and
 * connector lines and clones fresh graphs from a template hidden in Awake, then fills nodes, then
 * runs _UpdateGraphComponents to size, offset and scroll the content. The entries map shared with
 * the base class holds one node per research, so research reached again is recorded as an extra
 * link rather than a second node. Static helpers go through a singleton set in Awake.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;
using UIWidgets;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ResearchTree : ResearchDisplay
{
    /// <summary>
    /// Set in Awake; every static helper except ExternalRefresh dereferences it directly, so they
    /// need an awakened instance.
    /// </summary>
    private static ResearchTree singleton;
    /// <summary>
    /// Holds the inspector graph only until Awake, which turns it into the hidden template and
    /// nulls this; after that Clear assigns a freshly cloned, active graph here.
    /// </summary>
    public ResearchTreeGraph Graph;
    public RectTransform graphContainer;
    public ScrollRect scrollRect;
    public GameObject allResearchComplete, availableResearchContainer;
    /// <summary>
    /// Changed only through _SetHighlightSelected, and reset to null when the full tree is rebuilt.
    /// </summary>
    public ResearchTreeEntry currentlyHighlightedTreeEntry { get; set; }
    /// <summary>
    /// Used as a single parent node only when more than one root-level research exists; it is
    /// skipped if it also appears among the roots.
    /// </summary>
    public ResearchTemplate fakeTreeRootResearchTemplate;
    public Canvas zoomCanvas;

    /// <summary>
    /// Used as TargetOffset on non-direct lines, moving the target end 18 units to the left.
    /// </summary>
    private static readonly Vector3 UNDERLAY_CONNECTOR_OFFSET = Vector3.left * 18;

    /// <summary>
    /// The zoom canvas is scaled by the reciprocal, and Update clamps this to 0.5 to 2, so the
    /// scale also stays between 0.5 and 2 (zoom 2 gives scale 0.5).
    /// </summary>
    private float zoomLevel = 1;
    /// <summary>
    /// Starts true so the first OnEnable builds the tree; Refresh sets it again when called while
    /// the object is inactive.
    /// </summary>
    private bool pendingRefresh = true;
    /// <summary>
    /// In sub-tree mode this is the selected research's node in the dependency graph; Clear resets
    /// it to null.
    /// </summary>
    private ResearchTreeViewItem rootEntry;
    private ResearchTreeEntry researchTreeEntryTemplate;
    private ResearchTreeGraph DependenciesGraph;
    private ResearchTreeGraph ResearchTreeGraphTemplate;
    private RectTransform GraphTransform, DependenciesGraphTransform;
    /// <summary>
    /// Read from the template graph in Awake; the dependency graph uses the negated value, so an
    /// offset of 100 places it at -100.
    /// </summary>
    private float graphVerticalOffset;
    private float dependencyGraphVerticalOffset;
    /// <summary>
    /// Elasticity is held at zero while _UpdateGraphComponents sets positions and is restored from
    /// this afterwards.
    /// </summary>
    private float cachedElasticity = 0.1f;
    /// <summary>
    /// When non-null, Refresh rebuilds the sub-tree for this research instead of the full tree.
    /// </summary>
    private ResearchTemplate currentlySubTreeResearchTemplate;
    private bool showingSubTree;
    private GraphicRaycaster graphicRaycaster;
    /// <summary>
    /// Underlay lines are destroyed only by Clear; selected lines are also removed by
    /// ClearSelectedConnectorLines, so overlays can be replaced without a full rebuild.
    /// </summary>
    private List<SpecialConnectorLine> underlayConnectorLines = new List<SpecialConnectorLine>();
    private List<SpecialConnectorLine> selectedConnectorLines = new List<SpecialConnectorLine>();
    public MultipleConnector multipleConnectorTemplate;
    /// <summary>
    /// Pairs a connector instance with the entry it is parented beside; RefreshConnectorLines moves
    /// the connector to that entry's position.
    /// </summary>
    public class SpecialConnectorLine
    {
        public MultipleConnector connector;
        public ResearchTreeEntry treeEntry;
    }

    public static bool IsShowingSubTree() { return singleton.showingSubTree; }

    /// <summary>
    /// All connections share one connector created for the first valid pair, and each pair adds one
    /// line. The arguments are swapped into AddConnectorLine, so connected_from becomes the anchor
    /// the connector is parented beside and follows, while each connection's entry becomes a line
    /// target.
    /// </summary>
    public SpecialConnectorLine AddExtraConnectorLines(List<ResearchTreeViewItem> connections, ResearchTreeEntry connected_from, ConnectorPosition start, ConnectorPosition end, bool overlay, Color color, int index, bool is_direct)
    {
        // A null or empty list returns null and registers nothing.
        if (connections != null && connections.Count > 0)
        {
            SpecialConnectorLine connectorLine = null;
            foreach (ResearchTreeViewItem connectionItem in connections)
            {
                ResearchTreeEntry connected_to = connectionItem.researchTreeEntry;
                // Unity's component truth test is false for null or destroyed objects, so such
                // pairs are skipped and logged.
                if (connected_to && connected_from)
                {
                    AddConnectorLine(ref connectorLine, connected_to, connected_from, start, end, multipleConnectorTemplate, color, index, is_direct, false);
                }
                else
                {
                    Debug.Log("Invalid connector line");
                }
            }
            // Stays null when no pair was valid, so nothing is added to either list.
            if (connectorLine != null)
            {
                if (overlay)
                {
                    selectedConnectorLines.Add(connectorLine);
                }
                else
                {
                    underlayConnectorLines.Add(connectorLine);
                }
            }
            return connectorLine;
        }
        return null;
    }

    public SpecialConnectorLine AddSingleConnectorLine(ResearchTreeEntry connected_to, ResearchTreeEntry connected_from, ConnectorPosition start, ConnectorPosition end, bool overlay, Color color, int index, bool is_direct, bool clear_material)
    {
        SpecialConnectorLine connectorLine = null;
        // Unlike AddExtraConnectorLines, the arguments are passed in their own order, so
        // connected_to is the anchor here and connected_from is the line target.
        AddConnectorLine(ref connectorLine, connected_from, connected_to, start, end, multipleConnectorTemplate, color, index, is_direct, clear_material);
        if (connectorLine != null)
        {
            if (overlay)
            {
                selectedConnectorLines.Add(connectorLine);
            }
            else
            {
                underlayConnectorLines.Add(connectorLine);
            }
        }
        return connectorLine;
    }

    /// <summary>
    /// Creates the connector only when the ref is still null; later calls with the same ref just
    /// append lines. Only connected_to is checked, while connected_from is used directly for the
    /// position and the line target.
    /// </summary>
    private void AddConnectorLine(ref SpecialConnectorLine connectorLine, ResearchTreeEntry connected_from, ResearchTreeEntry connected_to, ConnectorPosition start, ConnectorPosition end, MultipleConnector template, Color color, int index, bool is_direct, bool clear_material)
    {
        if (connected_to)
        {
            if (connectorLine == null)
            {
                connectorLine = new SpecialConnectorLine();
                connectorLine.connector = Instantiate(template);
                RectTransform rect = connectorLine.connector.GetComponent<RectTransform>();
                // Direct connectors are sized to the anchor: 52 by 52 for a compact entry,
                // otherwise 200 by 60.
                if(is_direct)
                {
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, connected_to.compact ? 52 : 200);
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, connected_to.compact ? 52 : 60);
                }
                Transform transform = connectorLine.connector.transform;
                // Parented beside the anchor entry so it sits in the same graph content and moves
                // with it.
                transform.SetParent(connected_to.transform.parent);
                if (clear_material)
                {
                    connectorLine.connector.material = null;
                }
                // This starting position is replaced by the anchor entry's position each time
                // RefreshConnectorLines runs.
                transform.position = connected_from.transform.position;
                transform.localScale = Vector3.one;
                // The sibling index sets draw order inside the parent; a positive index also gives
                // the name prefix "Selected Connector:", and zero or less gives "Additional
                // Connector: ".
                transform.SetSiblingIndex(index);
                // Lines carried over from the template are removed so that only lines added here
                // are drawn.
                connectorLine.connector.Lines.Clear();
                connectorLine.connector.name = (index > 0 ? "Selected Connector:" : "Additional Connector: ") + connected_from.name + " -> " + connected_to.name;
                connectorLine.connector.gameObject.SetActive(true);
                connectorLine.treeEntry = connected_to;
            }
            RectTransform connected_from_transform = connected_from.GetComponent<RectTransform>();
            // Direct lines use a 25 margin and no offset; other lines use an 18 margin and the
            // left offset, all angular and 3 units thick.
            ConnectorLine connectionLine = new ConnectorLine()
            {
                Target = connected_from_transform,
                Start = start,
                End = end,
                Thickness = 3f,
                Type = ConnectorType.Angular,
                Margin = is_direct ? 25f : 18f,
                Color = color,
                TargetOffset = is_direct ? Vector3.zero : UNDERLAY_CONNECTOR_OFFSET
            };

            connectorLine.connector.Lines.Add(connectionLine);
        }
    }

    /// <summary>
    /// Returns early when the zoom is unchanged. Scroll positions are read before scaling, using
    /// 0.5 (centre) for an axis whose scrollbar is hidden. The layout is rebuilt so the content
    /// size reflects the new scale before those positions are applied again.
    /// </summary>
    private void SetZoomLevel(float zoom)
    {
        if(zoom != zoomLevel)
        {
            zoomLevel = zoom;
            float scale = 1 / zoomLevel;
            float horizontalNormalized = scrollRect.horizontalScrollbar.gameObject.activeSelf ? scrollRect.horizontalNormalizedPosition : 0.5f;
            float verticalNormalized = scrollRect.verticalScrollbar.gameObject.activeSelf ? scrollRect.verticalNormalizedPosition : 0.5f;
            zoomCanvas.transform.localScale = Vector3.one * scale;
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
            scrollRect.horizontalNormalizedPosition = horizontalNormalized;
            scrollRect.verticalNormalizedPosition = verticalNormalized;
        }
    }
    /// <summary>
    /// The template offset must be read before Graph is nulled. The template is then hidden so that
    /// only the clones made in Clear are shown.
    /// </summary>
    protected void Awake()
    {
        base.Awake();
        
        ResearchTree.singleton = this;
        graphVerticalOffset = Graph.GetComponent<RectTransform>().anchoredPosition.y;
        dependencyGraphVerticalOffset = -graphVerticalOffset;

        graphicRaycaster = GameRoot.getDefaultCanvas().GetComponent<GraphicRaycaster>();
        researchTreeEntryTemplate = Graph.DefaultItem;
        ResearchTreeGraphTemplate = Graph;
        Graph = null;
        ResearchTreeGraphTemplate.gameObject.SetActive(false);
        cachedElasticity = scrollRect.elasticity;
    }

    /// <summary>
    /// Runs a refresh that was requested while the object was inactive.
    /// </summary>
    void OnEnable()
    {
        if(pendingRefresh)
        {
            Refresh();
        }
    }

    /// <summary>
    /// The wheel delta is multiplied by -0.1, so one wheel step up lowers zoom from 1 to 0.9 and
    /// raises the canvas scale to about 1.11. Zoom changes only when the raycast under the cursor
    /// includes the scroll rect's own object.
    /// </summary>
    void Update()
    {
        const float scrollSensitivity = -0.1f;
        float scroll = Input.mouseScrollDelta.y * scrollSensitivity;
        // only do stuff if we scrolled
        if(scroll != 0)
        {
            // perform a raycast based on current position of mouse
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = CursorManager.mousePosition;
            List<RaycastResult> rslt = new List<RaycastResult>();
            graphicRaycaster.Raycast(ped, rslt);

            // Check if we're hovering over the scrollrect itself
            foreach (RaycastResult rr in rslt)
            {
                if (rr.gameObject == scrollRect.gameObject)
                {
                    // Clamped so repeated scrolling stops at 0.5 and 2.
                    float newZoom = Mathf.Clamp(zoomLevel + scroll, 0.5f, 2f);
                    SetZoomLevel(newZoom);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Tears down and rebuilds the empty graph objects for a fresh population; every Show method
    /// calls this first. Zoom is reset to 1, and Unity's Destroy is deferred, so old objects remain
    /// until the end of the frame while the new ones are created beside them.
    /// </summary>
    public void Clear()
    {
        rootEntry = null;
        entries.Clear();
        availableResearchContainer.SetActive(false);
        allResearchComplete.SetActive(false);
        SetZoomLevel(1f);
        // for each child in availableResearchContainer, destroy the gameObject it is attached to
        foreach (Transform trans in availableResearchContainer.transform)
        {
            Destroy(trans.gameObject);
        }
        // remove the current graph gameObject if there is one.
        if (Graph)
        {
            Destroy(Graph.gameObject);
        }
        // Create a new graph template
        Graph = Instantiate(ResearchTreeGraphTemplate, ResearchTreeGraphTemplate.transform.parent);
        Graph.gameObject.SetActive(true);
        GraphTransform = Graph.GetComponent<RectTransform>();


        // remove the old dependency graph gameObject if there is one.
        if (DependenciesGraph)
        {
            Destroy(DependenciesGraph.gameObject);
        }
        // Create a new dependency graph
        DependenciesGraph = Instantiate(Graph, Graph.transform.parent).GetComponent<ResearchTreeGraph>();
        DependenciesGraph.name = Graph.name + "- Dependencies";
        DependenciesGraph.Direction = TreeGraphDirections.BottomToTop;
        DependenciesGraphTransform = DependenciesGraph.GetComponent<RectTransform>();
        // A bottom-centre pivot makes the bottom-to-top graph extend upward from its offset.
        DependenciesGraphTransform.pivot = new Vector2(0.5f, 0);
        DependenciesGraphTransform.anchoredPosition = new Vector2(0f, dependencyGraphVerticalOffset);

        Graph.Init();
        DependenciesGraph.Init();

        // Connector lines point at entries of the destroyed graphs, so both lists are emptied
        // here.
        foreach (SpecialConnectorLine connectorLine in underlayConnectorLines)
        {
            Destroy(connectorLine.connector.gameObject);
        }
        underlayConnectorLines.Clear();
        ClearSelectedConnectorLines();
    }
    public ResearchTreeViewItem GetRootEntry()
    {
        return rootEntry;
    }

    public void ClearSelectedConnectorLines()
    {
        foreach (SpecialConnectorLine connectorLine in selectedConnectorLines)
        {
            Destroy(connectorLine.connector.gameObject);
        }
        selectedConnectorLines.Clear();
    }

    /// <summary>
    /// While inactive, only the flag is set and OnEnable does the work later. The mode is chosen by
    /// whether a sub-tree research is remembered.
    /// </summary>
    public void Refresh()
    {
        if (!gameObject.activeInHierarchy)
        {
            pendingRefresh = true;
            return;
        }

        pendingRefresh = false;
        if (currentlySubTreeResearchTemplate != null)
        {
            ShowSubTree(currentlySubTreeResearchTemplate);
        }
        else
        {
            ShowFullResearchTree();
        }
    }

    /// <summary>
    /// Does nothing when no instance has run Awake yet.
    /// </summary>
    public static void ExternalRefresh(ResearchTemplate researchFinished)
    {
        if (singleton)
        {
            singleton.Refresh();
        }
    }

    public static void ShowFullIfSubtree()
    {
        if (singleton.showingSubTree)
        {
            singleton.ShowFullResearchTree();
        }
    }
    
    // Displays the full research tree, without dependencies
    public void ShowFullResearchTree()
    {
        // Caps how deep _ProcessDownstream recurses below each root.
        int maxLevels = 30;
        showingSubTree = false;
        Clear();

        // Hide the dependency tree
        DependenciesGraph.Nodes.Clear();
        currentlySubTreeResearchTemplate = null;
        currentlyHighlightedTreeEntry = null;

        List<ResearchTemplate> root = getAllRootLevelResearch();
        ObservableList<TreeNode<ResearchTreeViewItem>> fakeRootEnries = null;
        ResearchTreeViewItem fakeRoot = null;
        // With three roots and a fake root template, the fake root is level 0, the roots level 1
        // and their children level 2; with one root, that root is level 0.
        bool hasFakeRoot = fakeTreeRootResearchTemplate != null && root.Count > 1;
        Graph.Spacing = new Vector2(-138, 50);
        if (hasFakeRoot)
        {
            // Creating the fake root first registers it in entries before any real research.
            fakeRoot = ProcessGraphEntry(fakeTreeRootResearchTemplate, getState(fakeTreeRootResearchTemplate), 0, true, true);
            fakeRootEnries = new ObservableList<TreeNode<ResearchTreeViewItem>>(false, 1);
            fakeRootEnries.BeginUpdate();
        }
        ObservableList<TreeNode<ResearchTreeViewItem>> templates = new ObservableList<TreeNode<ResearchTreeViewItem>>(false, root.Count);
        templates.BeginUpdate();
        int currentLevel = hasFakeRoot ? 1 : 0;
        // The same list is handed down through every recursive _ProcessDownstream call.
        List<ResearchTemplate> allResearch = getAllResearch();
        foreach (ResearchTemplate rt in root)
        {
            if (rt != fakeTreeRootResearchTemplate)
            {
                // Filter research that shouldn't show in the current context, not counting DLC or release restrictions as we want those to show in the UI
                if (!rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.HIDE_IN_NON_DEMO_BUILD) || BuildInfo.isDemo)
                {
                    if (!rt.isLockedByMissingEntitlement())
                    {
                        ResearchTreeViewItem rtv = ProcessGraphEntry(rt, getState(rt), currentLevel, true, true);
                        ObservableList<TreeNode<ResearchTreeViewItem>> downstream = _ProcessDownstream(rt, ref allResearch, currentLevel + 1, maxLevels, true);
                        TreeNode<ResearchTreeViewItem> item = new TreeNode<ResearchTreeViewItem>(rtv, downstream, true);
                        templates.Add(item);
                    }
                }
            }
        }

        templates.EndUpdate();
        if (hasFakeRoot)
        {
            // All roots become children of the single fake-root node.
            fakeRootEnries.Add(new TreeNode<ResearchTreeViewItem>(fakeRoot, templates, true));
            fakeRootEnries.EndUpdate();
            Graph.Nodes = fakeRootEnries;
        }
        else
        {
            Graph.Nodes = templates;
        }
        _UpdateGraphComponents(true);
    }

    public static void SetHighlightSelected(ResearchTreeEntry entry)
    {
        singleton._SetHighlightSelected(entry);
    }

    /// <summary>
    /// The previous entry is deselected before the new one is selected; passing null only clears
    /// the highlight, and passing the current entry deselects and reselects it.
    /// </summary>
    void _SetHighlightSelected(ResearchTreeEntry entry)
    {
        if (currentlyHighlightedTreeEntry)
        {
            currentlyHighlightedTreeEntry.OnDeselect();
        }

        currentlyHighlightedTreeEntry = entry;

        if (currentlyHighlightedTreeEntry)
        {
            currentlyHighlightedTreeEntry.OnSelect();
        }
        
    }

    /// <summary>
    /// Uses a depth of 8 levels with compact children.
    /// </summary>
    public static void ShowSubTree(ResearchTemplate selectedResearch)
    {
        singleton._ShowMultipleNeighbours(selectedResearch, 8, true);
    }

    // Shows the selected research and their neighbours
    protected void _ShowMultipleNeighbours(ResearchTemplate selectedResearch, int maxLevels, bool compactChildren)
    {
        showingSubTree = true;
        Clear();

        currentlySubTreeResearchTemplate = selectedResearch;
        rootEntry = ProcessGraphEntry(selectedResearch, getState(selectedResearch), 0, false, false);


        // Compact children use a negative horizontal spacing of -138, so neighbouring nodes
        // overlap; otherwise there is a gap of 10.
        DependenciesGraph.Spacing = compactChildren ? new Vector2(-138, 50) :  new Vector2(10, 50);
        Graph.Spacing =  compactChildren ? new Vector2(-138, 50) : new Vector2(10, 50);
        ObservableList<TreeNode<ResearchTreeViewItem>> dependencies = _ProcessDependencies(selectedResearch, 1, maxLevels, compactChildren);
        
        ObservableList<TreeNode<ResearchTreeViewItem>> dependencyRoot = new ObservableList<TreeNode<ResearchTreeViewItem>>(false, 1);
        dependencyRoot.BeginUpdate();
        dependencyRoot.Add(new TreeNode<ResearchTreeViewItem>(rootEntry, dependencies, true));
        dependencyRoot.EndUpdate();
        // With no dependencies, the dependency graph is emptied rather than showing the selected
        // research by itself.
        if (dependencies.Count >= 1)
        {
            DependenciesGraph.Nodes = dependencyRoot;
        }
        else // Disable the dependency display
        {
            DependenciesGraph.Nodes.Clear();
        }


        ResearchTreeViewItem subTreeRoot = ProcessGraphEntry(selectedResearch, getState(selectedResearch), 0, true, false);
        
        List<ResearchTemplate> allResearch = getAllResearch();
        ObservableList<TreeNode<ResearchTreeViewItem>> downstream = _ProcessDownstream(selectedResearch, ref allResearch, 1, maxLevels, compactChildren);
        ObservableList<TreeNode<ResearchTreeViewItem>> downstreamRoot = new ObservableList<TreeNode<ResearchTreeViewItem>>(false, 1);
        downstreamRoot.BeginUpdate();
        downstreamRoot.Add(new TreeNode<ResearchTreeViewItem>(subTreeRoot, downstream, true));
        downstreamRoot.EndUpdate();
        // The main graph is emptied only when dependencies exist but nothing follows; with
        // neither, the selected research still appears alone in the main graph.
        if (dependencies.Count >= 1 && downstream.Count <= 0)
        {
            Graph.Nodes.Clear();
        }
        else // Show the graph in all its downstream glory
        {
            Graph.Nodes = downstreamRoot;
        }
        _UpdateGraphComponents(compactChildren);
    }

    /// <summary>
    /// The layout is rebuilt before sizes are read so sizeDelta reflects the new nodes. Width is
    /// the wider graph, reduced by 100 for compact trees wider than 400 (900 becomes 800; 400 stays
    /// 400). Height is the sum of both graphs plus 30.
    /// </summary>
    void _UpdateGraphComponents(bool compactChildren)
    {
        RectTransform graphTransform = Graph.GetComponent<RectTransform>();
        RectTransform dependencyGraphTransform = DependenciesGraph.GetComponent<RectTransform>();
        scrollRect.elasticity = 0f;

        LayoutRebuilder.ForceRebuildLayoutImmediate(graphTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(dependencyGraphTransform);

        Vector2 graphDim = graphTransform.sizeDelta;
        Vector2 dependencyGraphDim = dependencyGraphTransform.sizeDelta;
        float width = Mathf.Max(graphDim.x, dependencyGraphDim.x);
        if (compactChildren && width > 400)
        {
            width -= 100; // For the research subtrees, clamp the width because the compact children can increase the width of the downstream tree by alot unnecessarily.
        }
        graphContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width );
        float padding = 30f;
        float height = graphDim.y + dependencyGraphDim.y;
        float containerHeight = height + padding;
        graphContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, containerHeight);
        float desiredScrollPos = -1;
        float posOffset = 0;
        float maxDepencyUnclippedHeight = Mathf.Max(0, dependencyGraphTransform.sizeDelta.y);
        float maxGraphUnclippedHeight = Mathf.Max(0, graphTransform.sizeDelta.y);
        // Example with main graph 600 and dependency graph 100: height is 700, the container 730
        // and half of it 365; offset is 365 − 100 − 45 = 220, and the view scrolls to the top (1).
        if (height > maxDepencyUnclippedHeight && maxGraphUnclippedHeight > maxDepencyUnclippedHeight) // Arrow to the bottom
        {
            float scrollHeight = containerHeight * 0.5f;
            posOffset = Mathf.Max(0, scrollHeight - maxDepencyUnclippedHeight) - 45;
            desiredScrollPos = 1;
        }
        else if (height > maxGraphUnclippedHeight && maxDepencyUnclippedHeight > maxGraphUnclippedHeight) // Arrow to the top
        {
            float scrollHeight = containerHeight * 0.5f;
            posOffset = -Mathf.Max(0, scrollHeight - maxGraphUnclippedHeight) + 45;
            desiredScrollPos = 0;
        }

        // Both graphs move by the same offset, so their spacing around the container is kept.
        dependencyGraphTransform.anchoredPosition = new Vector2(0f, dependencyGraphVerticalOffset + posOffset);
        graphTransform.anchoredPosition = new Vector2(0f, graphVerticalOffset + posOffset);

        Graph.RunUpdate();
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

        // -1 means no branch chose a position, so scrolling is left alone.
        if (desiredScrollPos >= 0)
        {
            scrollRect.verticalNormalizedPosition = desiredScrollPos;
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
        }

        ResearchFrameManager.ExternalRefreshIcons();

        scrollRect.elasticity = cachedElasticity;
        // Connectors are moved last so they follow the entries' final positions.
        RefreshConnectorLines();
    }

    /// <summary>
    /// Moves each connector to its anchor entry and marks it dirty so its lines are redrawn against
    /// the targets' current positions.
    /// </summary>
    public static void RefreshConnectorLines()
    {
        foreach (SpecialConnectorLine connectorLine in singleton.underlayConnectorLines)
        {
            connectorLine.connector.transform.position = connectorLine.treeEntry.transform.position;
            connectorLine.connector.SetAllDirty();
        }
        foreach (SpecialConnectorLine connectorLine in singleton.selectedConnectorLines)
        {
            connectorLine.connector.transform.position = connectorLine.treeEntry.transform.position;
            connectorLine.connector.SetAllDirty();
        }
    }

    /// <summary>
    /// Finds followers by scanning all research for ones that list selectedResearch as a
    /// dependency, using the same filters as the roots. All direct followers are created before any
    /// recursion, so siblings claim their nodes before deeper levels. Research already in entries,
    /// from any branch, is added to extraDownstream instead of getting a second node. The indexer
    /// below expects selectedResearch to have an entry, which every caller creates beforehand.
    /// </summary>
    protected ObservableList<TreeNode<ResearchTreeViewItem>> _ProcessDownstream(ResearchTemplate selectedResearch, ref List<ResearchTemplate> allResearch, int current_level, int max_level, bool compact)
    {
        List<ResearchTreeViewItem> downstream = new List<ResearchTreeViewItem>();
        List<ResearchTreeViewItem> downstreamExtra = new List<ResearchTreeViewItem>();
        foreach (ResearchTemplate rt in allResearch)
        {
            foreach (ResearchTemplate dependency in rt.list_researchDependencies)
            {
                if (dependency == selectedResearch)
                {
                    // Filter research that shouldn't show in the current context, not counting DLC or release restrictions as we want those to show in the UI
                    if (!rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.HIDE_IN_NON_DEMO_BUILD) || BuildInfo.isDemo)
                    {
                        if (!rt.isLockedByMissingEntitlement() )
                        {
                            if(!entries.ContainsKey(rt))
                            {
                                ResearchTreeViewItem rtv = ProcessGraphEntry(rt, getState(rt), current_level, true, compact);
                                if (rtv != null)
                                {
                                    downstream.Add(rtv);
                                }
                            }
                            else
                            {
                                downstreamExtra.Add(entries[rt].treeViewItem);
                            }
                        }
                    }
                }
            }
        }

        entries[selectedResearch].extraDownstream = downstreamExtra;

        if (downstream.Count < 0) { return null; }

        ObservableList<TreeNode<ResearchTreeViewItem>> templates = new ObservableList<TreeNode<ResearchTreeViewItem>>(false, downstream.Count);
        templates.BeginUpdate();
        foreach (ResearchTreeViewItem rt in downstream)
        {
            // Recursion stops at max_level with null children, so with a limit of 8 a level-8 node
            // gets null and is not marked terminal; only a node whose children were searched and
            // found empty is terminal.
            ObservableList<TreeNode<ResearchTreeViewItem>> downstream_downstream = current_level < max_level ? _ProcessDownstream(rt.graphyEntry.researchTemplate, ref allResearch, current_level + 1, max_level, compact) : null;
            templates.Add(new TreeNode<ResearchTreeViewItem>(rt, downstream_downstream, true));
            rt.terminal = downstream_downstream != null && downstream_downstream.Count <= 0;
        }
        templates.EndUpdate();
        return templates;
    }

    /// <summary>
    /// Returns null for research with no node in the current build.
    /// </summary>
    public GraphEntry GetGraphEntryFromResearch(ResearchTemplate rt)
    {
        if (entries.ContainsKey(rt))
        {
            return entries[rt];
        }
        return null;
    }

    /// <summary>
    /// Works like _ProcessDownstream but follows selectedResearch's own dependency list instead of
    /// scanning everything, and creates nodes with the upward flag set to false; repeats go to
    /// extraDependencies.
    /// </summary>
    protected ObservableList<TreeNode<ResearchTreeViewItem>> _ProcessDependencies(ResearchTemplate selectedResearch, int current_level, int max_level, bool compact)
    {
        List<ResearchTreeViewItem> downstream = new List<ResearchTreeViewItem>();
        List<ResearchTreeViewItem> downstreamExtra = new List<ResearchTreeViewItem>();
        foreach(ResearchTemplate dependency in selectedResearch.list_researchDependencies)
        {
            // Filter research that shouldn't show in the current context, not counting DLC or release restrictions as we want those to show in the UI
            if (!dependency.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.HIDE_IN_NON_DEMO_BUILD) || BuildInfo.isDemo)
            {
                if (!dependency.isLockedByMissingEntitlement() )
                {
                    if (!entries.ContainsKey(dependency))
                    {
                        ResearchTreeViewItem rtv = ProcessGraphEntry(dependency, getState(dependency), current_level, false, compact);
                        if (rtv != null)
                        {
                            downstream.Add(rtv);
                        }
                    }
                    else
                    {
                        downstreamExtra.Add(entries[dependency].treeViewItem);
                    }
                }
            }
        }

        entries[selectedResearch].extraDependencies = downstreamExtra;

        if (downstream.Count < 0) { return null; }

        ObservableList<TreeNode<ResearchTreeViewItem>> templates = new ObservableList<TreeNode<ResearchTreeViewItem>>(false, downstream.Count);
        templates.BeginUpdate();
        foreach (ResearchTreeViewItem rt in downstream)
        {
            // Same depth rule as downstream: null at max_level, and terminal only when the
            // searched list is empty.
            ObservableList<TreeNode<ResearchTreeViewItem>> downstream_downstream = current_level < max_level ? _ProcessDependencies(rt.graphyEntry.researchTemplate, current_level + 1, max_level, compact) : null;
            templates.Add(new TreeNode<ResearchTreeViewItem>(rt, downstream_downstream, true));
            rt.terminal = downstream_downstream != null && downstream_downstream.Count <= 0;
        }
        templates.EndUpdate();
        return templates;
    }

    /// <summary>
    /// Always creates a new entry and replaces any existing map entry for rt, which is what lets
    /// the sub-tree view give one research two nodes.
    /// </summary>
    protected override GraphEntry ProcessEntry(ResearchTemplate rt, eGraphHighlightState highlightState)
    {
        GraphEntry entry = new GraphEntry();
        entry.researchTemplate = rt;
        entries[rt] = entry;
        // how many science packs do we need to cover to unlock this Research
        entry.sciencePack = rt.highestSciencePackSortingOrder;
        return entry;
    }

    /// <summary>
    /// Links the entry and its view item both ways and stores the compact flag on the entry; a null
    /// entry from an override yields null, which callers skip.
    /// </summary>
    protected ResearchTreeViewItem ProcessGraphEntry(ResearchTemplate rt, eGraphHighlightState highlightState, int level, bool upDirection = false, bool compact = false )
    {
        GraphEntry entry = ProcessEntry(rt, highlightState);
        if (entry == null) { return null; }

        ResearchTreeViewItem treeView = new ResearchTreeViewItem(entry, upDirection, level);
        treeView.graphHighlightState = highlightState;
        entry.compact = compact;
        entry.treeViewItem = treeView;
        return treeView;
    }
}
