using Pathfinding;
using Pathfinding.RVO;
using RamjetAnvil.Unity.Utility;
using UnityEngine;

/// <summary>
/// Adds no behaviour beyond BuildableObjectGO.
/// </summary>
public class ElevatorStructureGO : BuildableObjectGO
{
}
