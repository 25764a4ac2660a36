// Stand-in for the engine's asset bundles: a bundle opens from its file path, but the engine's packed assets are not read, so none are found in it.
using System.IO;

namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : ResourceRequest
	{
		public Object[] allAssets { get; internal set; } = new Object[0];
	}

	public sealed class AssetBundle : Object
	{
		public static uint memoryBudgetKB { get; set; }

		// Nothing found at the path hands back null, as the engine does.
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var request = new AssetBundleCreateRequest { assetBundle = File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null };
			request.Complete();
			return request;
		}

		public Object[] LoadAssetWithSubAssets(string name) => new Object[0];

		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			var request = new AssetBundleRequest { allAssets = new T[0] };
			request.Complete();
			return request;
		}
	}
}
