/*
 * Per-instance data holding a single object-to-world transform matrix.
 */
using UnityEngine;

public struct InstanceData
{
    public Matrix4x4 objectToWorld;
}
