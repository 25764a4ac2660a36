/// <summary>
/// Command that names a GameObject instance id along with its mergeable window data array.
/// </summary>
public struct WindowCommand_RemoveWindow
{
	public int goInstanceId;
	public MergeableWindowData[] windowData;
}
