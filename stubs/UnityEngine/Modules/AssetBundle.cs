// Stand-in for the engine's asset bundles: a bundle opens from its file path; the engine's packed format is not read, the host
// hands out the assets that the file holds (onLoadAssets), and none are found without it.
using System;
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

		/// <summary>Set by the host: reads the assets that the bundle file at this path holds.</summary>
		public static Func<string, Object[]> onLoadAssets;

		string m_Path;

		// Nothing found at the path hands back null, as the engine does.
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var request = new AssetBundleCreateRequest { assetBundle = File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path), m_Path = path } : null };
			request.Complete();
			return request;
		}

		// the assets that the bundle holds under the file name of the path
		public Object[] LoadAssetWithSubAssets(string name) => Array.FindAll(onLoadAssets?.Invoke(m_Path) ?? new Object[0], asset => asset.name == Path.GetFileNameWithoutExtension(name));

		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			var assets = new System.Collections.Generic.List<Object>();
			foreach (Object asset in onLoadAssets?.Invoke(m_Path) ?? new Object[0])
				if (asset is T) assets.Add(asset);
			var request = new AssetBundleRequest { allAssets = assets.ToArray() };
			request.Complete();
			return request;
		}
	}
}
