using Steamworks;

/// <summary>
/// A workshop item's state flags, as Steam reports them for the local client.
/// </summary>
public struct ModItemState
{
	public EItemState state;

	public ModItemState(EItemState state)
	{
		this.state = state;
	}

	public bool IsSet(EItemState flag)
	{
		return (state & flag) == flag;
	}

	public bool HasNot(EItemState flag)
	{
		return (state & flag) == 0;
	}
}
