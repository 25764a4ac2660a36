/// <summary>
/// Gives access to the ConveyorConnectionManager that belongs to an object.
/// </summary>
public interface IHasConveyorConnectionManager
{
    ConveyorConnectionManager ConveyorConnectionManager { get; }
}
