/*
 * Swaps each MeshFilter's shared mesh with a stored alternate when the in-sky state changes, so
 * the stored slot always holds the mesh not currently shown.
 */
using UnityEngine;

public class SkyPlatformPrefab : MonoBehaviour
{
	private bool isInSky = false;
	[System.Serializable]
	public struct MeshSwap {
		public Mesh mesh;
		public MeshFilter meshFilter;
	}

	public MeshSwap[] meshSwaps = new MeshSwap[0];

	public void SetIsInSky(bool isInSky){
		// Needed because a second swap in the same state would show the other mesh again.
		if (this.isInSky == isInSky) {
			return;
		}
		for (int i = 0; i < meshSwaps.Length; i++) {
			ref MeshSwap meshswap = ref meshSwaps[i];
			var tmp = meshswap.meshFilter.sharedMesh;
			meshswap.meshFilter.sharedMesh = meshswap.mesh;
			meshswap.mesh = tmp;
		}
		this.isInSky = isInSky;
	}
}
