/// <summary>
/// Exposes an object's three-dimensional axis-aligned bounding box as aabb.
/// </summary>
public interface IHasAABB3D
{
    AABB3D aabb { get; }
}
