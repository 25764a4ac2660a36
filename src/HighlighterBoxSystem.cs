// Stand-in for the highlighter box renderer: it keeps the boxes pushed in a frame and draws
// nothing.
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

/// <summary>
/// Outlined boxes that are drawn for one frame only: callers push them every frame they want them
/// seen, and the list starts empty again with the next update.
/// </summary>
public sealed class HighlighterBoxSystem : SystemManager.System
{
    public enum EdgeWeight
    {
        Default,
        Narrow,
    }

    public struct HighlighterBox
    {
        public Vector3 center;
        public Vector3 size;
        public int color;
        public EdgeWeight edgeWeight;
    }

    private readonly List<HighlighterBox> perFrameBoxes = new List<HighlighterBox>();

    public void pushPerFrameHighlighterBox(Vector3 center, Vector3 size, int color, EdgeWeight edgeWeight)
    {
        perFrameBoxes.Add(new HighlighterBox { center = center, size = size, color = color, edgeWeight = edgeWeight });
    }

    [EventHandler]
    void handle(OnUpdate _)
    {
        perFrameBoxes.Clear();
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Text($"Boxes this frame: {perFrameBoxes.Count}");
    }
}
