/// <summary>
/// Gives access to the ColorManager that belongs to an object.
/// </summary>
public interface IHasColorManager
{
    ColorManager ColorManager { get; }
}
