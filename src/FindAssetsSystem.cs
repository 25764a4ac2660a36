/*
 * System type marked with AddSystemToEditor; it declares no members.
 */
using UnityEngine;

[AddSystemToEditor]
public sealed class FindAssetsSystem : RENMETIX.SystemManager.System
{
}
