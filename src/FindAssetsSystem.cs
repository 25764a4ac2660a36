using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Registered to run in the editor; it has no members.
/// </summary>
[AddSystemToEditor]
public sealed class FindAssetsSystem : RENMETIX.SystemManager.System
{
}
