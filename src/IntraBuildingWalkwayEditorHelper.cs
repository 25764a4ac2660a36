using UnityEngine;
using System.Diagnostics;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Burst;
using Unity.Collections.LowLevel.Unsafe;
using TMPro;
using Sirenix.OdinInspector;
using PDX;
using Debug = UnityEngine.Debug;
using Sirenix.Utilities;

public class IntraBuildingWalkwayEditorHelper : MonoBehaviour
{
	public BuildableObjectTemplate bot;
	public BuildableObjectGO boGO;


	/// <summary>
	/// Editor-only helper: it removes itself as soon as play starts, so only OnDrawGizmos ever does
	/// work.
	/// </summary>
	void Awake()
	{
		Debug.LogWarning("InterBuildingWalkwayEditorHelper SHOULD BE REMOVED BEFORE SHIPPING (" + this.transform.name + ")!");
		Destroy(this);
	}

	void OnDrawGizmos()
	{
		if (bot == null || !bot.hasIntraBuildingWalkways || boGO == null)
		{
			return;
		}

		// The cubes are drawn from the template's local offsets, so they only line up when the
		// object sits at the origin.
		if (boGO.transform.position != Vector3.zero)
		{
			Debug.LogWarning("GO pos is not zeroed!");
		}

		Vector3 offset = -(bot.size / 2) + new Vector3(
			0.5f,		/** offset by half a voxel */
			0,			/** voxels are already offset by height, but we lose a bit of voxel height when rendering, so we jack it up a bit. */
			0.5f);		/** offset by half a voxel */
		// Overrides the y of 0 set above; for a size of (4, 2, 6) the offset becomes (-1.5, 0.5,
		// -2.5).
		offset.y = 0.5f;

		foreach (var bd in bot.intraBuildingWalkwayData)
		{
			Gizmos.color = new Color(1, 0.6F, 0);
			Gizmos.DrawCube((offset + (Vector3)bd.pos), Vector3.one);
		}
	}
}
