/*
 * Marker component and attribute that the prefab warmup processors act on.
 */
using System;

using UnityEngine;

public sealed class DeleteAfterPrefabWarmup : MonoBehaviour
{
}

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class RemoveComponentOnPrefabWarmup : Attribute
{
}
