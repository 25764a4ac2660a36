/// <summary>
/// Gives access to the InteractableObjectManager that belongs to an object.
/// </summary>
public interface IHasInteractableObjectManager
{
    InteractableObjectManager InteractableObjectManager { get; }
}
