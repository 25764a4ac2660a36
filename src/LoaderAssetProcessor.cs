using UnityEngine;
using PDX;

/// <summary>
/// Strips the beam and strip children from the warmed-up placeholder prefab; other prefabs are left
/// untouched.
/// </summary>
public class LoaderAssetProcessor : RENMETIX.AssetProcessor
{
	public override void OnWarmupPlaceholderPrefab(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab)
	{
		if (!warmedUpPlaceholderPrefab.TryGetComponent<LoaderGO>(out var loaderGO))
		{
			return;
		}

		/** the beam is disabled by default on the prefab -- we have to destroy it to avoid this, as. it's serializable,
		 * it end up serializing itself to being disabled by default */
		UnityEngine.Object.Destroy(loaderGO.loaderBeamMeshRenderer.gameObject);
		UnityEngine.Object.Destroy(loaderGO.loaderStripMeshRenderer.gameObject);
	}
}
