/// <summary>
/// Command that names one window plane by its id, its only field.
/// </summary>
public struct WindowCommand_RemoveDrawCall
{
	public WindowPlaneId windowPlaneId;
}
