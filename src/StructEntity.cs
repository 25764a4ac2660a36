/*
 * An entity sphere with its position, radius and id, a VisGrid visibility state, and a GameObject
 * reference.
 */
using System;
using UnityEngine;
using static VisGrid;

public struct StructEntity
{
	public Vector3 pos;
	public float radius;
	public UInt64 entityId;
	public VisState visState;
	public GameObject testObject;
}
