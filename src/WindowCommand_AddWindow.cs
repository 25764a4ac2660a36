/*
 * Command to add a window: a GameObject instance id, the root position and rotation, and the
 * mergeable window data.
 */
using UnityEngine;

public struct WindowCommand_AddWindow
{
	public int goInstanceId;
	public Vector3 rootPosition;
	public Quaternion rootRotation;
	public MergeableWindowData[] windowData;
}
