/// <summary>
/// An integer axis-aligned box given by a minimum corner and widths. Intersects treats boxes as
/// half-open, so boxes that only touch, such as x 0 to 2 and x 2 to 4, do not intersect.
/// </summary>
public struct FastAABB3D
{
    public int x;
    public int y;
    public int z;
    public int wX;
    public int wY;
    public int wZ;

    public FastAABB3D(int _x, int _y, int _z, int _wX, int _wY, int _wZ)
    {
        this.x = _x;
        this.y = _y;
        this.z = _z;
        this.wX = _wX;
        this.wY = _wY;
        this.wZ = _wZ;
    }

    public bool Intersects(FastAABB3D other)
    {
        return !(x + wX <= other.x || y + wY <= other.y || z + wZ <= other.z || x >= other.x + other.wX || y >= other.y + other.wY || z >= other.z + other.wZ);
    }
}
