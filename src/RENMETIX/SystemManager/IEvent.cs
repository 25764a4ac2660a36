namespace RENMETIX
{
	/// <summary>
	/// Marks a type that can be raised through a world's events and received by the systems'
	/// [EventHandler] methods.
	/// </summary>
	public interface IEvent
	{
	}
}
