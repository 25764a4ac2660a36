// Stand-in for the engine's UnityEngine.SceneManagement: scenes are names; loading one hands its name to
// SceneManager.onLoadScene, which the host sets to build what the scene holds.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

	public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

	public struct LoadSceneParameters
	{
		public LoadSceneMode loadSceneMode;
		public LocalPhysicsMode localPhysicsMode;
		public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
	}

	[Serializable]
	public struct Scene : IEquatable<Scene>
	{
		int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		public int handle => m_Handle;
		public string name => SceneManager.Data(m_Handle)?.name;
		public string path => SceneManager.Data(m_Handle) is SceneManager.SceneData d ? "Assets/Scenes/" + d.name + ".unity" : "";
		public int buildIndex => SceneManager.Data(m_Handle)?.buildIndex ?? -1;
		public bool isLoaded => SceneManager.Data(m_Handle)?.loaded ?? false;
		public bool isDirty => false;
		public int rootCount => GetRootGameObjects().Length;
		public bool IsValid() => SceneManager.Data(m_Handle) != null;

		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			GetRootGameObjects(list);
			return list.ToArray();
		}
		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			foreach (GameObject go in EngineLoop.Roots())
				if (go.m_SceneHandle == m_Handle && !go.m_Destroyed) rootGameObjects.Add(go);
		}

		public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
		public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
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
			public int buildIndex = -1;
			public bool loaded;
		}

		sealed class PendingLoad
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation operation;
		}

		internal const int dontDestroyOnLoadHandle = -1;
		static readonly List<SceneData> s_Scenes = new List<SceneData> { new SceneData { name = "", handle = 1, loaded = true } };
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static int s_NextHandle = 2;
		static int s_ActiveHandle = 1;
		static int s_LoadingHandle;

		/// <summary>Set by the host: builds what the named scene holds. Called when a scene load takes effect.</summary>
		public static Action<string> onLoadScene;
		/// <summary>The scene names in build order, for loads by build index; the host may fill it.</summary>
		public static readonly List<string> buildScenes = new List<string>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static int creationSceneHandle => s_LoadingHandle != 0 ? s_LoadingHandle : s_ActiveHandle;

		internal static SceneData Data(int handle)
		{
			if (handle == dontDestroyOnLoadHandle) return s_DontDestroy;
			foreach (SceneData d in s_Scenes)
				if (d.handle == handle) return d;
			return null;
		}
		static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = dontDestroyOnLoadHandle, loaded = true };

		public static int sceneCount => s_Scenes.Count;
		public static int sceneCountInBuildSettings => buildScenes.Count;
		public static Scene GetActiveScene() => new Scene(s_ActiveHandle);
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid() || scene.handle == dontDestroyOnLoadHandle) return false;
			Scene old = GetActiveScene();
			s_ActiveHandle = scene.handle;
			if (old != scene) activeSceneChanged?.Invoke(old, scene);
			return true;
		}
		public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].handle);
		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in s_Scenes)
				if (d.name == name) return new Scene(d.handle);
			return default;
		}
		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (SceneData d in s_Scenes)
				if (d.buildIndex == buildIndex) return new Scene(d.handle);
			return default;
		}
		public static Scene CreateScene(string sceneName)
		{
			var d = new SceneData { name = sceneName, handle = s_NextHandle++, loaded = true };
			s_Scenes.Add(d);
			return new Scene(d.handle);
		}
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent == null) go.m_SceneHandle = scene.handle;
		}

		static string NameOf(int sceneBuildIndex)
		{
			if (sceneBuildIndex >= 0 && sceneBuildIndex < buildScenes.Count) return buildScenes[sceneBuildIndex];
			Debug.LogError($"Scene with build index: {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
			return null;
		}

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
		public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { Queue(sceneName, parameters.loadSceneMode); return default; }
		public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { string n = NameOf(sceneBuildIndex); if (n != null) Queue(n, mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => Queue(sceneName, parameters.loadSceneMode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { string n = NameOf(sceneBuildIndex); return n != null ? Queue(n, mode) : null; }

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.IsValid() || scene.handle == dontDestroyOnLoadHandle) return null;
			Unload(Data(scene.handle));
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

		static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			op.m_Progress = 0f;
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

		static void Unload(SceneData data)
		{
			foreach (GameObject go in EngineLoop.Roots())
				if (go.m_SceneHandle == data.handle) EngineLoop.DestroyNow(go);
			data.loaded = false;
			s_Scenes.Remove(data);
			sceneUnloaded?.Invoke(new Scene(data.handle));
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			var data = new SceneData { name = sceneName, handle = s_NextHandle++, buildIndex = buildScenes.IndexOf(sceneName) };
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in s_Scenes.ToArray()) Unload(old);
			}
			s_Scenes.Add(data);
			if (mode == LoadSceneMode.Single) SetActiveScene(new Scene(data.handle));
			int previous = s_LoadingHandle;
			s_LoadingHandle = data.handle;
			try { onLoadScene?.Invoke(sceneName); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_LoadingHandle = previous; }
			data.loaded = true;
			if (mode == LoadSceneMode.Single) Time.OnLevelLoaded();
			sceneLoaded?.Invoke(new Scene(data.handle), mode);
		}
	}
}
