using RENMETIX;
using UnityEngine;

/// <summary>
/// Integer box with origin (x0, y0, z0) and widths; the far corner (x1, y1, z1) is exclusive.
/// Additional boxes of the same object hang on next, and the tests here look at this box alone.
/// </summary>
public class AABB3D : ISupportsObjectPool
{
    public int x0;
    public int y0;
    public int z0;
    public int wx;
    public int wy;
    public int wz;
    public int x1;
    public int y1;
    public int z1;
    public AABB3D next;

    public AABB3D()
    {
    }

    public AABB3D(int x, int y, int z, int wx, int wy, int wz, AABB3D next = null)
    {
        reinitialize(x, y, z, wx, wy, wz, next);
    }

    public void reinitialize(int x, int y, int z, int wx, int wy, int wz, AABB3D next = null)
    {
        this.x0 = x;
        this.y0 = y;
        this.z0 = z;
        this.wx = wx;
        this.wy = wy;
        this.wz = wz;
        this.x1 = x + wx;
        this.y1 = y + wy;
        this.z1 = z + wz;
        this.next = next;
    }

    /// <summary>
    /// Empties the box before it goes back to its object pool.
    /// </summary>
    public void reset()
    {
        reinitialize(0, 0, 0, 0, 0, 0, null);
    }

    /// <summary>
    /// The origin corner, the cell the object is anchored at.
    /// </summary>
    public Vector3Int anchorToV3I()
    {
        return new Vector3Int(x0, y0, z0);
    }

    public v3i anchorToCustomV3I()
    {
        return new v3i(x0, y0, z0);
    }

    public Vector3 getCenter()
    {
        return new Vector3(x0 + wx * 0.5f, y0 + wy * 0.5f, z0 + wz * 0.5f);
    }

    public bool containsXZPoint(int x, int z)
    {
        return x >= x0 && x < x1 && z >= z0 && z < z1;
    }

    public bool containsXYZPoint(Vector3Int p)
    {
        return p.x >= x0 && p.x < x1 && p.y >= y0 && p.y < y1 && p.z >= z0 && p.z < z1;
    }

    public bool hasXZIntersection(AABB3D other)
    {
        return x0 < other.x1 && other.x0 < x1 && z0 < other.z1 && other.z0 < z1;
    }

    public bool hasXYZIntersection(AABB3D other)
    {
        return hasXZIntersection(other) && y0 < other.y1 && other.y0 < y1;
    }
}
