/*
 * Buildable object that adds no behaviour to BuildableObjectGO.
 */
using UnityEngine;

public class ElevatorStructureGO : BuildableObjectGO
{
}
