/*
 * ScriptableObject asset that holds editable lists of mesh renderer and mesh filter references.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetList : ScriptableObject
{
	public List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
	public List<MeshFilter> meshFilters = new List<MeshFilter>();
}
