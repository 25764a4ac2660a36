// Stand-in for the engine's UnityEngine.Resources and TextAsset: the player has no packed assets, so a load finds only
// what the host registered under that path and hands back null otherwise.
using System;
using System.Collections.Generic;
using System.Text;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? Array.Empty<byte>(); }
		public TextAsset(ReadOnlySpan<byte> bytes) { m_Bytes = bytes.ToArray(); }

		public string text => Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes;
		public long dataSize => m_Bytes.Length;
		public override string ToString() => text;

		// the bytes read as an array of T, in memory that lives as long as the asset
		public unsafe NativeArray<T> GetData<T>() where T : struct
		{
			int size = UnsafeUtility.SizeOf<T>();
			var data = new NativeArray<T>(m_Bytes.Length / size, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
			fixed (byte* source = m_Bytes) UnsafeUtility.MemCpy(data.GetUnsafePtr(), source, (long)data.Length * size);
			return data;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> s_Assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Set by the host: a blank placeholder for an asset that the build would have packed; null leaves the load empty.</summary>
		public static Func<string, Type, Object> onMissingAsset;

		/// <summary>A prefab asset for the host's placeholders: it lies inactive outside the scenes, and its clones are active.</summary>
		public static GameObject CreatePrefabAsset(string name)
		{
			var prefab = new GameObject(name) { m_PrefabAsset = true };
			prefab.SetActive(false);
			Object.DontDestroyOnLoad(prefab);
			return prefab;
		}

		static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

		/// <summary>Makes an asset loadable under a Resources path, as the build would have packed it.</summary>
		public static void Register(string path, Object asset)
		{
			path = Normalize(path);
			if (!s_Assets.TryGetValue(path, out List<Object> list)) s_Assets[path] = list = new List<Object>();
			list.Add(asset);
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_Assets.TryGetValue(Normalize(path), out List<Object> list))
				foreach (Object o in list)
					if (o && systemTypeInstance.IsInstanceOfType(o)) return o;
					else if (o is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance) && prefab.GetComponent(systemTypeInstance) is Component held) return held; // a prefab's component
			if (onMissingAsset?.Invoke(Normalize(path), systemTypeInstance) is Object placeholder && placeholder)
			{
				Register(path, placeholder);
				return placeholder;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var result = new List<T>();
			string folder = Normalize(path);
			foreach (KeyValuePair<string, List<Object>> pair in s_Assets)
			{
				if (folder.Length > 0 && !pair.Key.Equals(folder, StringComparison.OrdinalIgnoreCase) && !pair.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase)) continue;
				foreach (Object o in pair.Value)
					if (o is T t && o) result.Add(t);
			}
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { m_Asset = Load(path, type) };
			request.Complete();
			return request;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

	}
}
