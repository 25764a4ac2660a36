// Stand-in for the engine's UnityEngine.SceneManagement: scenes are names; loading one hands its name to
// SceneManager.onLoadScene, which the host sets to build what the scene holds.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		public string name => SceneManager.Data(m_Handle)?.name;

		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.Roots())
				if (go.m_SceneHandle == m_Handle && !go.m_Destroyed) list.Add(go);
			return list.ToArray();
		}

		public bool Equals(Scene other) => m_Handle == other.m_Handle;
		public override bool Equals(object other) => other is Scene s && Equals(s);
		public override int GetHashCode() => m_Handle;
	}

	public static class SceneManager
	{
		internal sealed class SceneData
		{
			public string name;
			public int handle;
		}

		sealed class PendingLoad
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation operation;
		}

		internal const int dontDestroyOnLoadHandle = -1;
		static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = dontDestroyOnLoadHandle };
		static readonly List<SceneData> s_Scenes = new List<SceneData> { new SceneData { name = "", handle = 1 } };
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static int s_NextHandle = 2;
		static int s_ActiveHandle = 1;
		static int s_LoadingHandle;

		/// <summary>Set by the host: builds what the named scene holds. Called when a scene load takes effect.</summary>
		public static Action<string> onLoadScene;

		internal static int creationSceneHandle => s_LoadingHandle != 0 ? s_LoadingHandle : s_ActiveHandle;

		internal static SceneData Data(int handle)
		{
			if (handle == dontDestroyOnLoadHandle) return s_DontDestroy;
			foreach (SceneData d in s_Scenes)
				if (d.handle == handle) return d;
			return null;
		}

		public static Scene GetActiveScene() => new Scene(s_ActiveHandle);

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);

		static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
			return op;
		}

		// Called by EngineLoop at the start of each frame: the loads asked for since the last frame take effect.
		internal static void ProcessPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				PendingLoad load = s_Pending[0];
				if (!load.operation.allowSceneActivation)
				{
					load.operation.m_Progress = 0.9f;
					return;
				}
				s_Pending.RemoveAt(0);
				Load(load.name, load.mode);
				load.operation.Complete();
			}
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			var data = new SceneData { name = sceneName, handle = s_NextHandle++ };
			if (mode == LoadSceneMode.Single)
			{
				// a single load ends every loaded scene, and with it each object not marked DontDestroyOnLoad
				foreach (GameObject go in EngineLoop.Roots())
					if (go.m_SceneHandle != dontDestroyOnLoadHandle) EngineLoop.DestroyNow(go);
				s_Scenes.Clear();
				s_ActiveHandle = data.handle;
			}
			s_Scenes.Add(data);
			int previous = s_LoadingHandle;
			s_LoadingHandle = data.handle;
			try { onLoadScene?.Invoke(sceneName); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_LoadingHandle = previous; }
			if (mode == LoadSceneMode.Single) Time.OnLevelLoaded();
		}
	}
}
