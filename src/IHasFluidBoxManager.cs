/// <summary>
/// Gives access to the FluidBoxManager that belongs to an object.
/// </summary>
public interface IHasFluidBoxManager
{
    FluidBoxManager FluidBoxManager { get; }
}
