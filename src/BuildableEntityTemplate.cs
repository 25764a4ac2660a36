/// <summary>
/// The entity types of the simple buildables that demolition treats apart (see EntityTypes for
/// the entity id layout).
/// </summary>
public static class BuildableEntityTemplate
{
    public enum BuildableEntityType : ushort
    {
        BuildingPart = 20,
        Decoration = 21,
        Bridge = 22,
        Fence = 23,
    }
}
