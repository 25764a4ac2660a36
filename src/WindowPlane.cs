/*
 * Holds the windows that lie on one plane and turns them into as few draw calls as it can. Each
 * window is stored under an id that packs the owning GameObject's instance id with the window's
 * local index, together with its root matrix and integer plane coordinates.
 * GatherWindowPlaneDrawCalls first joins adjacent cells in each row into strips, then stacks
 * strips of equal width and start column into rectangles. It emits one matrix per rectangle,
 * stretched and shifted to cover it. Init sets the axis and scale vectors that drive this
 * stretching, so it must run before gathering.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

public class WindowPlane
{
    public WindowPlaneId Id { get; private set; }
    public bool HasActiveDrawCalls { get; set; }
    public int Count => windows.Count;

    private Dictionary<ulong, WindowInstance> windows = new Dictionary<ulong, WindowInstance>();
    

    /// <summary>
    /// The axes give the half-cell shift that recentres a merged rectangle; the scale vectors give
    /// how much each extra cell adds to the mesh scale.
    /// </summary>
    private Vector3Int planeAxisX, planeAxisY;
    private Vector3Int planeScaleX, planeScaleY;


    public void Init(WindowPlaneId id, Vector3Int planeAxisX, Vector3Int planeAxisY, Vector3Int planeScaleX, Vector3Int planeScaleY)
    {
        this.planeAxisX = planeAxisX;
        this.planeAxisY = planeAxisY;
        this.planeScaleX = planeScaleX;
        this.planeScaleY = planeScaleY;
        Id = id;
    }

    /// <summary>
    /// The instance id fills the high 32 bits and the local id the low 32; for example, 5 and 3
    /// give 0x0000000500000003. The shift drops the sign-extended bits of a negative instance id,
    /// and the uint cast keeps a negative local id out of the high half.
    /// </summary>
    public static ulong CreateWindowId(int goInstanceId, int localWindowId)
    {
        return ((ulong)goInstanceId << 32) | (uint)localWindowId;
    }

    public ulong AddWindow(int goInstanceId, Matrix4x4 rootMatrix, Vector2Int planeCoordinates, MergeableWindowData window)
    {
        ulong windowId = CreateWindowId(goInstanceId, window.localWindowId);
        // A window whose id is already present is replaced, not duplicated.
        windows[windowId] = new WindowInstance
        {
            planeCoordinates = planeCoordinates,
            rootMatrix = rootMatrix
        };
        return windowId;
    }

    public void RemoveWindow(ulong windowId)
    {
        windows.Remove(windowId);
    }

    public struct BatchedWindow
    {
        public Vector2Int windowSize;
        public Vector2Int planeCoordinates;
        public ulong windowId;
    }

    /// <summary>
    /// The two lists are cleared at the start of each gather and carry nothing between calls, so
    /// one instance must not be used by two gathers at once.
    /// </summary>
    public class TempBatchData
    {
        public List<BatchedWindow> windowsA = new List<BatchedWindow>();
        public List<BatchedWindow> windowsB = new List<BatchedWindow>();
    }

    /// <summary>
    /// drawCalls is appended to, never cleared here, so the caller decides when to empty it.
    /// </summary>
    public void GatherWindowPlaneDrawCalls(TempBatchData tempData, List<WindowPlaneDrawCall> drawCalls)
    {
        var horizontalWindows = tempData.windowsA;
        var verticalWindows = tempData.windowsB;
        horizontalWindows.Clear();

        foreach (var kvp in windows)
        {
            horizontalWindows.Add(new BatchedWindow
            {
                windowId = kvp.Key,
                planeCoordinates = kvp.Value.planeCoordinates,
                windowSize = new Vector2Int(1, 1),
            });
        }
        // Row-major order places horizontally adjacent windows next to each other.
        horizontalWindows.Sort(SortWindowByYX);

        verticalWindows.Clear();
        for (int outerIndex = 0; outerIndex < horizontalWindows.Count; outerIndex++)
        {
            BatchedWindow element = horizontalWindows[outerIndex];

            // This inner loop also advances the outer index, so windows absorbed into a strip are
            // not visited again. Example: row y=0 holding x=0,1,2 and x=4 gives a strip at x=0 of
            // width 3 and one at x=4 of width 1.
            for(; outerIndex < horizontalWindows.Count - 1; outerIndex++)
            {
                BatchedWindow next = horizontalWindows[outerIndex + 1];

                if (next.planeCoordinates.y != element.planeCoordinates.y ||
                    element.planeCoordinates.x + element.windowSize.x != next.planeCoordinates.x)
                    break;

                element.windowSize.x++;
            }

            verticalWindows.Add(element);
        }


        // Column-major order places strips that share a start column next to each other, lowest y
        // first.
        verticalWindows.Sort(SortWindowByXY);

        horizontalWindows.Clear();
        for (int outerIndex = 0; outerIndex < verticalWindows.Count; outerIndex++)
        {
            BatchedWindow element = verticalWindows[outerIndex];

            for(; outerIndex < verticalWindows.Count - 1; outerIndex++)
            {
                BatchedWindow next = verticalWindows[outerIndex + 1];

                // Strips stack only when they start in the same column, have the same width and
                // touch. Rows 0 and 1 each holding x=0..2 become one 3x2 rectangle, but strips of
                // widths 3 and 2 stay separate.
                if(next.planeCoordinates.x != element.planeCoordinates.x ||
                    element.windowSize.x != next.windowSize.x ||
                    element.planeCoordinates.y + element.windowSize.y != next.planeCoordinates.y)
                    break;

                element.windowSize.y++;
            }

            horizontalWindows.Add(element);
        }

        foreach (BatchedWindow element in horizontalWindows)
        {
            // Each rectangle uses the matrix of its lowest-coordinate window, the one its first
            // strip started from.
            var rootMatrix = windows[element.windowId].rootMatrix;
            if (element.windowSize.x > 1 || element.windowSize.y > 1)
            {
                // For the 3x2 rectangle, the scale is (1,1,1)+planeScaleX*2+planeScaleY*1, applied
                // to the mesh before the root matrix. The offset planeAxisX*1+planeAxisY*0.5 is
                // applied after it, shifting by half the extra cells along each axis.
                var scale = new Vector3Int(1, 1, 1) + planeScaleX * (element.windowSize.x - 1) + planeScaleY * (element.windowSize.y - 1);
                var scaleMatrix = Matrix4x4.Scale(scale);
                var translationOffset = Vector3.zero + ((Vector3)planeAxisX * ((element.windowSize.x - 1) / 2.0f)) + ((Vector3)planeAxisY * ((element.windowSize.y - 1) / 2.0f));
                rootMatrix = Matrix4x4.Translate(translationOffset) * rootMatrix * scaleMatrix;
            }
            drawCalls.Add(new WindowPlaneDrawCall
            {
                rootMatrix = rootMatrix,
            });
        }



        // Set even when the plane has no windows and nothing was added.
        HasActiveDrawCalls = true;
    }

    /// <summary>
    /// Lexicographic comparers for List.Sort; equal coordinates return 0.
    /// </summary>
    public static int SortWindowByXY(BatchedWindow a, BatchedWindow b)
    {
        if (a.planeCoordinates.x < b.planeCoordinates.x)
            return -1;
        if (a.planeCoordinates.x > b.planeCoordinates.x)
            return 1;
        if (a.planeCoordinates.y < b.planeCoordinates.y)
            return -1;
        if (a.planeCoordinates.y > b.planeCoordinates.y)
            return 1;
        return 0;
    }

    public static int SortWindowByYX(BatchedWindow a, BatchedWindow b)
    {
        if (a.planeCoordinates.y < b.planeCoordinates.y)
            return -1;
        if (a.planeCoordinates.y > b.planeCoordinates.y)
            return 1;
        if (a.planeCoordinates.x < b.planeCoordinates.x)
            return -1;
        if (a.planeCoordinates.x > b.planeCoordinates.x)
            return 1;
        return 0;
    }

    public void DrawEditor(EditorGUI gui)
    {
        gui.Text($"Window Count: {windows.Count}");
        gui.Text($"PlaneAxisX: {planeAxisX}");
        gui.Text($"PlaneAxisY: {planeAxisY}");
        gui.Text($"PlaneScaleX: {planeScaleX}");
        gui.Text($"PlaneScaleY: {planeScaleY}");
        gui.Text($"Axis Offset X: {Id.axisOffsetX}");
        gui.Text($"Axis Offset Y: {Id.axisOffsetY}");
        gui.Text($"Axis Offset Z: {Id.axisOffsetZ}");
        gui.TreeNode($"Windows({windows.Count})", () =>
        {
            foreach (var kvp in windows)
            {
                gui.Text($"Plane Coordinates: {kvp.Value.planeCoordinates}");
            }
        });
    }

    private struct WindowInstance
    {
        public Matrix4x4 rootMatrix;
        public Vector2Int planeCoordinates;
    }
}
