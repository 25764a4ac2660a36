using System.Collections.Generic;

/// <summary>
/// A list of boxes as saved and sent together.
/// </summary>
public class AABBData
{
    public List<AABB3D> list_aabbs = new List<AABB3D>();
}
