/// <summary>
/// Gives access to the AnimationManager that belongs to an object.
/// </summary>
public interface IHasAnimationManager
{
    AnimationManager AnimationManager { get; }
}
