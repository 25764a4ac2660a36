/*
 * Buckets items into square XZ grid cells of 2^shiftFactor world units. Each updateVisibility call
 * shows the cells overlapping the camera's view bounds and hides cells that were visible last time
 * but are not now. Items map by 64-bit id to their cell and the handle the cell returned, which
 * get and Remove use. After an update, dirtyCells holds this frame's visible cells first
 * (visibleCellCount of them), followed by the cells just hidden; it is swapped with a scratch list
 * on each update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface VisGrid
{
    int Count {get;}

    public enum VisState { Hidden, NewlyHidden, Visible, NewlyVisible }
}

public sealed class VisGrid<T> : VisGrid
{
    private struct ItemHandle
    {
        public VisibilityGrid_Cell<T> cell;
        public int handle;
    }
    
    /// <summary>
    /// The first visibleCellCount entries of dirtyCells are the cells shown by the last update.
    /// </summary>
    private int visibleCellCount;
    private int shiftFactor;
    private int frameNum;
    /// <summary>
    /// The largest radius ever added; it never shrinks on Remove. It widens the searched cell
    /// range, so an item whose centre lies just outside the view bounds still has its cell shown.
    /// </summary>
    private int maxRadius;
    
    List<VisibilityGrid_Cell<T>> dirtyCells = new List<VisibilityGrid_Cell<T>>();
    List<VisibilityGrid_Cell<T>> tempDirtyCells = new List<VisibilityGrid_Cell<T>>();
    
    Vector3[] frustumCorners = new Vector3[4];
    Dictionary<ulong, ItemHandle> items = new Dictionary<ulong, ItemHandle>();
    Dictionary<ulong, VisibilityGrid_Cell<T>> cells = new Dictionary<ulong, VisibilityGrid_Cell<T>>();

    public VisGrid(int shiftFactor)
    {
        this.shiftFactor = shiftFactor;
    }

    private void getFrustumCornersMinMax(Transform cameraTransform, Camera camera, float distance, Vector3[] frustumCorners, ref Vector3 min, ref Vector3 max)
    {
        // Takes the four corners of the full-viewport frustum slice at the given distance in
        // camera space and moves them to world space. The max side is padded by one unit.
        camera.CalculateFrustumCorners(new Rect(0, 0, 1, 1), distance, Camera.MonoOrStereoscopicEye.Mono, frustumCorners);
        for (int i = 0; i < frustumCorners.Length; ++i)
        {
            Vector3 pos = cameraTransform.TransformPoint(frustumCorners[i]);
            min = Vector3.Min(min, pos);
            max = Vector3.Max(max, pos + Vector3.one);
        }
    }
    
    public void updateVisibility(Camera camera, float viewDistance)
    {
        ++frameNum;
        var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        var cameraTransform = camera.transform;
        // Covering the near and far slices gives an axis-aligned box around all eight frustum
        // corners.
        getFrustumCornersMinMax(cameraTransform, camera, camera.nearClipPlane, frustumCorners, ref min, ref max);
        getFrustumCornersMinMax(cameraTransform, camera, viewDistance, frustumCorners, ref min, ref max);
        
        // Example: shiftFactor 5 (32-unit cells), min.x = -70 and maxRadius 10 gives (-80) >> 5 =
        // -3. The float is truncated toward zero before the shift floors.
        var minCell = new Vector2Int(((int)min.x - maxRadius) >> shiftFactor, ((int)min.z - maxRadius) >> shiftFactor);
        var maxCell = new Vector2Int(((int)max.x + maxRadius) >> shiftFactor, ((int)max.z + maxRadius) >> shiftFactor);
        
        tempDirtyCells.Clear();
        for (var z = minCell.y; z <= maxCell.y; ++z)
        {
            for (var x = minCell.x; x <= maxCell.x; ++x)
            {
                var cellId = calculateCellId(x, z);
                // Only cells that already hold items are considered; empty grid positions are
                // never created here.
                if (cells.TryGetValue(cellId, out var cell))
                {
                    tempDirtyCells.Add(cell);
                }
            }
        }

        var newVisibleCellCount = tempDirtyCells.Count;
        // Every cell in range is stamped and shown, including cells that were already visible.
        foreach (var cell in tempDirtyCells)
        {
            cell.lastVisibleFrameNum = frameNum;
            cell.show();
        }

        // Cells visible last frame but not stamped this frame are appended after the visible ones.
        for (var i = 0; i < visibleCellCount; ++i)
        {
            var cell = dirtyCells[i];
            if (cell.lastVisibleFrameNum != frameNum)
            {
                tempDirtyCells.Add(cell);
            }
        }
        
        // Only the appended cells are hidden.
        for (var i = newVisibleCellCount; i < tempDirtyCells.Count; ++i)
        {
            tempDirtyCells[i].hide();
        }
        
        visibleCellCount = newVisibleCellCount;
        // After the swap, dirtyCells holds the visible cells followed by the newly hidden ones for
        // getDirtyCells, and the old list is cleared for reuse.
        var tmp = tempDirtyCells;
        tempDirtyCells = dirtyCells;
        dirtyCells = tmp;
        tempDirtyCells.Clear();
    }

    public void Add(AABB3D aabb, UInt64 id, T item)
    {
        var origin = new Vector3Int(aabb.x0, aabb.y0, aabb.z0);
        var endpoint = new Vector3Int(aabb.x1, aabb.y1, aabb.z1);
        // The radius is the ceiling of the full diagonal length and the centre is the integer
        // midpoint; for example, a box from 0 to 10 on every axis gives radius 18 (from 17.32) and
        // centre (5, 5, 5).
        var radius = Mathf.CeilToInt((endpoint - origin).magnitude);
        add(origin + (endpoint - origin) / 2, radius, id, item);
    }

    public void add(Vector3Int pos, int radius, UInt64 id, T item)
    {
        // The cell is chosen by the centre position alone; the radius only affects the search
        // range.
        var cellX = pos.x >> shiftFactor;
        var cellZ = pos.z >> shiftFactor;

        var cellId = calculateCellId(cellX, cellZ);
        if (!cells.TryGetValue(cellId, out var cell))
        {
            cell = new VisibilityGrid_Cell<T>();
            cell.lastVisibleFrameNum = frameNum - 2; // Frame number is incremented on update so it's ok to have it minus 2
            cells[cellId] = cell;
        }
        
        // A duplicate id makes Dictionary.Add throw ArgumentException; the largest radius is
        // updated only after a successful add.
        items.Add(id, new ItemHandle { cell = cell, handle = cell.add(pos, radius, item) });
        maxRadius = Math.Max(radius, maxRadius);
    }

    public ref T get(UInt64 id)
    {
        if (items.TryGetValue(id, out ItemHandle itemHandle))
        {
            // Returns a reference into the cell's storage; an unknown id throws.
            return ref itemHandle.cell.get(itemHandle.handle);
        }
        throw new Exception($"Could not find item with id: {id}");
    }

    public bool contains(UInt64 id)
    {
        return items.ContainsKey(id);
    }
    
    public void Remove(UInt64 id)
    {
        if (items.TryGetValue(id, out ItemHandle itemHandle))
        {
            // The cell stays in cells even when this was its last item.
            items.Remove(id);
            itemHandle.cell.remove(itemHandle.handle);
        }
        else
        {
            throw new Exception($"Could not find item with id: {id}");
        }
    }

    private static UInt64 calculateCellId(Int32 cellX, Int32 cellZ)
    {
        // X goes in the high 32 bits and Z in the low 32, the reverse of LongChunk's packing; for
        // example, cell (1, -1) becomes 0x00000001FFFFFFFF.
        return (((UInt64)0) | ((UInt32)cellX)) << 32 | ((UInt32)cellZ);
    }

    public List<VisibilityGrid_Cell<T>> getDirtyCells()
    {
        // Returns the live list, whose contents change on the next updateVisibility call.
        return dirtyCells;
    }

    public int Count => items.Count;
}
