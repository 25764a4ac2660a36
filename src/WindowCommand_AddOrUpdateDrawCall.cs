/*
 * Command that carries a window plane id and the list of draw calls for that plane.
 */
using System.Collections.Generic;

public struct WindowCommand_AddOrUpdateDrawCall
{
	public WindowPlaneId windowPlaneId;
	public List<WindowPlaneDrawCall> drawCalls;
}
