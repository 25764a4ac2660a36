/*
 * Command that carries a list of window plane draw calls under the name freeList.
 */
using System.Collections.Generic;

public struct WindowCommand_FreeList
{
	public List<WindowPlaneDrawCall> freeList;
}
