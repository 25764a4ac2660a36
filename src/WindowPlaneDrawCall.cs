/*
 * One draw call: a root matrix and an int visibility batch handle.
 */
using UnityEngine;

public struct WindowPlaneDrawCall
{
	public Matrix4x4 rootMatrix;
	public int visibilityBatchHandle;
}
