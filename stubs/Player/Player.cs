// Stand-in for the engine's player: runs the [RuntimeInitializeOnLoadMethod] methods, creates the first scene's
// bootstrapper, builds the root object of each scene that the game loads, and runs the frame loop until
// Application.Quit or for the number of frames given before "--" on the command line.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Player
{
	// which of the game's components each scene's root object holds, and the fields the game can't start without
	static readonly Dictionary<string, Action<GameObject>> scenes = new Dictionary<string, Action<GameObject>>
	{
		{ "InitScene", root =>
			{
				var manager = root.AddComponent<GlobalStateManager>();
				manager.controlMapper = root.AddComponent<Rewired.UI.ControlMapper.ControlMapper>();
			}
		},
		{ "MainMenuScene", root => { root.AddComponent<MainMenuSystemManager>(); root.AddComponent<MainMenuManager>(); } },
		{ "GameScene", root => root.AddComponent<GameRoot>() },
	};

	public static int Main(string[] args)
	{
		int separator = Array.IndexOf(args, "--");
		int frames = separator > 0 ? int.Parse(args[0]) : int.MaxValue;
		return Run(frames);
	}

	public static int Run(int frames)
	{
		SceneManager.onLoadScene = name =>
		{
			if (!scenes.TryGetValue(name, out Action<GameObject> build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded."); return; }
			var root = new GameObject(name);
			root.SetActive(false);
			build(root);
			root.SetActive(true);
		};
		Resources.onMissingAsset = Placeholder;
		RunInitializeOnLoadMethods(load => load != RuntimeInitializeLoadType.AfterSceneLoad);
		new GameObject("FoundryBootStrapper").AddComponent<FoundryBootStrapper>();
		RunInitializeOnLoadMethods(load => load == RuntimeInitializeLoadType.AfterSceneLoad);
		for (int frame = 0; frame < frames && !Application.quitRequested; frame++)
			EngineLoop.RunFrame();
		EngineLoop.Shutdown();
		return 0;
	}

	// the art is not here: each asset the game loads is a blank one of the type it asks for
	static Object Placeholder(string path, Type type)
	{
		string name = System.IO.Path.GetFileName(path);
		Object asset;
		if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
		else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject prefab = Resources.CreatePrefabAsset(name);
			asset = typeof(Component).IsAssignableFrom(type) ? prefab.AddComponent(type) : prefab;
		}
		else if (type == typeof(Material)) asset = new Material((Shader)null);
		else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
		else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		else if (type.GetConstructor(Type.EmptyTypes) != null) asset = (Object)Activator.CreateInstance(type);
		else return null;
		asset.name = name;
		return asset;
	}

	static void RunInitializeOnLoadMethods(Predicate<RuntimeInitializeLoadType> when)
	{
		foreach (Type type in typeof(GlobalStateManager).Assembly.GetTypes())
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute attribute && when(attribute.loadType))
					method.Invoke(null, null);
	}
}
