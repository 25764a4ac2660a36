// Stand-in for the engine's asset bundles: a bundle opens from its file path, but the engine's packed assets are not read, so none are found in it.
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

		string path;

		public bool isStreamedSceneAssetBundle => false;

		// Nothing found at the path hands back null, as the engine does.
		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { path = path, name = Path.GetFileName(path) } : null;

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
			request.Complete();
			return request;
		}

		public Object[] LoadAllAssets() => new Object[0];
		public T[] LoadAllAssets<T>() where T : Object => new T[0];
		public Object LoadAsset(string name) => null;
		public T LoadAsset<T>(string name) where T : Object => null;
		public Object[] LoadAssetWithSubAssets(string name) => new Object[0];
		public string[] GetAllAssetNames() => new string[0];
		public bool Contains(string name) => false;

		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			var request = new AssetBundleRequest { allAssets = LoadAllAssets<T>() };
			request.Complete();
			return request;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			var request = new AssetBundleRequest();
			request.Complete();
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
	}
}
