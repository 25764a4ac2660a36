/// <summary>
/// Buildable object type with no members of its own, so it behaves as BuildableObjectGO.
/// </summary>
public class BuildingPartGO : BuildableObjectGO {
}
