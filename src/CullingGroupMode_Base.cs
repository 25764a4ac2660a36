/// <summary>
/// How a buildable object's game object is shown: as the placed object in the world, or as one of
/// the placement and demolition previews. BuildableObjectGO.init takes one of these.
/// </summary>
public static class CullingGroupMode_Base
{
    public const int RENDER_MODE_PLACEMENT_PLACEHOLDER = 1;
    public const int RENDER_MODE_DEMOLITION_PLACEHOLDER = 2;
    public const int RENDER_MODE_DISSOLVE_PLACEHOLDER_DESTROY = 3;
    public const int RENDER_MODE_DISSOLVE_PLACEHOLDER_SHOW = 4;
    public const int RENDER_MODE_FULL_NEW = 10;
}
