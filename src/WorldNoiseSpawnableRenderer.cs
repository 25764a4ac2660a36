/*
 * Gathers instance transforms for one prefab and draws every mesh of that prefab with GPU
 * instancing. refresh resets the count and takes the prefab, weight, scale range and shadow mode.
 * spawn appends one TRS matrix, growing the array as needed. render sends the matrices to
 * DrawMeshInstanced in chunks for each submesh material.
 */
using UnityEngine;

public sealed class WorldNoiseSpawnableRenderer
{
	public int minScalePercent;
	public int maxScalePercent;
	
	public int spawnRatio;
	
	System.Collections.Generic.List<MeshRenderer> meshRenderers = new System.Collections.Generic.List<MeshRenderer>();
	/// <summary>
	/// Starts at 1024 matrices and doubles when full.
	/// </summary>
	UnityEngine.Matrix4x4[] matrices = new UnityEngine.Matrix4x4[1024];
	/// <summary>
	/// Staging array that caps each instanced draw call at 512 instances.
	/// </summary>
	UnityEngine.Matrix4x4[] matricesPerDrawCall = new UnityEngine.Matrix4x4[512];
	
	GameObject prefab;
	int matrixCount;
	UnityEngine.Rendering.ShadowCastingMode shadowCastingMode;
	
	public void refresh(WorldNoiseSpawnable worldNoiseSpawnable, bool enableShadows, int minScalePercent, int maxScalePercent)
	{
		this.minScalePercent = minScalePercent;
		this.maxScalePercent = maxScalePercent;
		// Resetting the count drops all instances spawned before this refresh.
		matrixCount = 0;
		prefab = worldNoiseSpawnable.prefab;
		if (enableShadows)
		{
			shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		}
		else
		{
			shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
		spawnRatio = worldNoiseSpawnable.spawnRatio;
	}
	
	// scale: [0;100] == 0% to 100%
	public void spawn(float x, float z, int rotation, int scale)
	{
		// When full the array doubles, for example from 1024 to 2048, and the existing matrices
		// are copied over.
		if (matrixCount == matrices.Length)
		{
			UnityEngine.Matrix4x4[] newMatrices = new UnityEngine.Matrix4x4[matrices.Length * 2];
			System.Array.Copy(matrices, newMatrices, matrixCount);
			matrices = newMatrices;
		}
		// A scale of 50 becomes a uniform 0.5.
		float realScale = scale / 100f;
		matrices[matrixCount++] = UnityEngine.Matrix4x4.TRS(new UnityEngine.Vector3(x, 0f, z), UnityEngine.Quaternion.Euler(0f, rotation, 0f), new UnityEngine.Vector3(realScale, realScale, realScale));
	}
	
	public void render()
	{
		if (prefab == null)
		{
			return;
		}
		
		meshRenderers.Clear();
		prefab.GetComponentsInChildren<MeshRenderer>(meshRenderers);
		
		// Almost unoptimized, but whatever. It's just a debug tool!
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			MeshFilter filter;
			if (!meshRenderer.gameObject.TryGetComponent<MeshFilter>(out filter))
			{
				return;
			}
			
			UnityEngine.Mesh mesh = filter.sharedMesh;
			Material[] materials = meshRenderer.sharedMaterials;
			
			// The material index is used as the submesh index, so each submaterial draws its own
			// submesh.
			for (int materialIndex = 0; materialIndex < materials.Length; materialIndex++)
			{
				Material material = materials[materialIndex];
				
				int remaining = matrixCount;
				while (remaining > 0)
				{
					int currentCount = UnityEngine.Mathf.Min(remaining, matricesPerDrawCall.Length);
					// The window walks the matrices in order; 1100 instances are sent as 512, 512
					// and 76.
					System.Array.Copy(matrices, matrixCount - remaining, matricesPerDrawCall, 0, currentCount);
					remaining -= currentCount;
					UnityEngine.Graphics.DrawMeshInstanced(mesh, materialIndex, material, matricesPerDrawCall, currentCount, null, shadowCastingMode);
				}
			}
		}
	}
}
