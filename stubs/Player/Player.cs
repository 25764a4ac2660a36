// Stand-in for the engine's player: runs the [RuntimeInitializeOnLoadMethod] methods, creates the first scene's
// bootstrapper, builds the root object of each scene that the game loads, and runs the frame loop until
// Application.Quit or for the number of frames given before "--" on the command line. The packed assets are read
// from the data files under Data/ (YAML in the mod kit's tweak format); missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RENMETIX;
using RENMETIX.ModKit.Yaml;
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
				manager.controlMapper = Child<Rewired.UI.ControlMapper.ControlMapper>(root);
				manager.progressCanvas = Child<Canvas>(root);
				manager.controlMapperCanvas = Child<Canvas>(manager.controlMapper.gameObject); // the mapper's window
				manager.uiText_progress = Text(root);
				manager.splashScreenManager = Child<Game.SplashScreenManager>(root);
				manager.splashScreenManager.uiText_escapeInfoText = Text(root);
				manager.splashScreenManager.canvasGroup = Child<CanvasGroup>(root);
				manager.audioManager = Child<AudioManager>(root);
				manager.audioManager.audioMixer = new UnityEngine.Audio.AudioMixer();
				var cursor = Child<CursorManager>(root);
				cursor.cursorCanvas = Child<Canvas>(root);
				cursor.graphicalCursor = Child<GraphicalCursor>(cursor.cursorCanvas.gameObject);
				cursor.rewiredPointerInputModule = Child<Rewired.Integration.UnityUI.RewiredPointerInputModule>(root);
				cursor.playerMouse = Child<Rewired.Components.PlayerMouse>(root);
				manager.eventSystem = Child<UnityEngine.EventSystems.EventSystem>(root);
			}
		},
		{ "MainMenuScene", root =>
			{
				root.AddComponent<MainMenuSystemManager>();
				var menu = root.AddComponent<MainMenuManager>();
				Blanks(menu);
				// the modal blocker behind a frame such as the new-game frame slides in and fades over a quarter of a second
				menu.modalBlocker.animateOnBlocker = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f));
				menu.modalBlocker.fadeFromBlackAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f));
			}
		},
		{ "GameScene", root =>
			{
				root.AddComponent<RaycastQueueManager>();
				var game = root.AddComponent<GameRoot>();
				Blanks(game);
				foreach (GameObjectPool pool in root.GetComponentsInChildren<GameObjectPool>(true)) pool.gameObject.SetActive(true); // the scene's pools are live
				game.postProcessingVolume.profile = ScriptableObject.CreateInstance<UnityEngine.Rendering.PostProcessing.PostProcessProfile>();
				game.postProcessingVolume.profile.settings.Add(ScriptableObject.CreateInstance<UnityEngine.Rendering.PostProcessing.Vignette>());
				game.mainCamera.gameObject.AddComponent<GameCamera>().tag = "MainCamera";
				game.prefab_handheldTablet = Resources.Load<GameObject>("Handheld/HandheldTablet").GetComponent<HandheldTabletHH>();
				Blanks(Child<TaskFrame>(root));
				Blanks(Child<RotationDisplay>(root));
				RenderSettings.skybox = new Material((Shader)null); // the scene's sky, as blank art
				// the day-night cycle from its data, joined to the sky and the atmosphere, which take the main camera and volume
				var cycle = Object.Instantiate(Resources.Load<GameObject>("Scenes/DayNightCycle"), root.transform).GetComponent<CubeFactory.DayNightCycle.DayNightCycle>();
				foreach (CubeFactory.DayNightCycle.RotationSample sample in cycle.sunRotationSamples) sample.target = cycle.light_sun;
				foreach (CubeFactory.DayNightCycle.RotationSample sample in cycle.moonRotationSamples) sample.target = cycle.light_moon;
				CubeFactory.AtmosSynchronization atmos = game.skyboxManager.atmosSynchronization;
				(game.skyboxManager.dayNightCycle, game.skyboxManager.sun, game.skyboxManager.moon, game.skyboxManager.atmosPad) = (cycle, cycle.light_sun, cycle.light_moon, atmos.atmosSystem);
				(atmos.tuning, atmos.forceCamera, atmos.forcePostProcessVolume) = (Resources.Load<AtmosQualityTuning>("Scenes/AtmosQualityTuning"), null, null);
				game.mainCamera.gameObject.AddComponent<Mewlist.MassiveClouds.MassiveCloudsCameraEffect>();
				game.postProcessingVolume.profile.settings.Add(ScriptableObject.CreateInstance<DeferredFogPostFallbackEffect>());
				atmos.gameObject.SetActive(true);
				game.skyboxManager.gameObject.SetActive(true);
				Blanks(Child<Game.SpeechToTextFrame>(root));
				game.uiCanvas_map.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>(); // the map's canvas scales and raycasts its frame
				game.uiCanvas_map.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
				foreach (Type type in new[] { typeof(ChatFrame), typeof(NarrativeManager), typeof(InfoMessageSystem), typeof(RightClickContextMenu), typeof(NotificationManager), typeof(ErrorMessageSystem), typeof(BlockScratchRenderManager),
					typeof(TooltipFrame), typeof(PerFrameTooltip), typeof(UIRaycastTooltipManager), typeof(DragManager), typeof(HotkeyBar), typeof(CritterManager), typeof(ScreenPanelSelector), typeof(NotificationManager_ResearchComplete), typeof(ProgressBar) })
					Blanks(Child(root, type)); // the world's frames and scene objects that the game finds as singletons
				Blanks(Child<CanvasGroup>(root).gameObject.AddComponent<AutosavePrompt>()); // the autosave countdown, which fades its object's canvas group
				foreach (Component hud in new Component[] { game.uiJetpackHUD, game.screenPanelRaycaster }) hud.gameObject.SetActive(true); // they run by themselves
			}
		},
	};

	// the data fields that refer to a template of a bundle, which the asset manager registers after the bundle's assets are loaded
	static readonly List<Action> referencing = new List<Action>();

	static T Child<T>(GameObject root) where T : Component => (T)Child(root, typeof(T));

	static Component Child(GameObject root, Type type)
	{
		var child = new GameObject(type.Name);
		child.transform.SetParent(root.transform, false);
		return type == typeof(Transform) ? child.transform : child.AddComponent(type);
	}

	// the scene's objects that a component refers to, as blank ones: each other unset field of an object or component type gets a child
	// that holds one; the game's own components there wait inactive until the game shows them
	static void Blanks(Component owner, int depth = 3)
	{
		if (owner.GetType().Assembly == typeof(GlobalStateManager).Assembly) Fill(owner, owner.name);
		if (!(owner.transform is RectTransform) && !(owner is Transform)) owner.gameObject.AddComponent<RectTransform>(); // laid out as a UI object, which serves as a plain one too
		foreach (FieldInfo field in SerializedFields(owner))
		{
			Type type = field.FieldType == typeof(GameObject) ? typeof(RectTransform) : field.FieldType;
			if (field.GetValue(owner) as Object || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) continue;
			// a part refers to the component that its own object or a parent holds, as a prefab's parts refer to its root's; the one that a
			// base class requires on the object (a frame's background image) is that class's field's, not a subclass's (a frame's picture)
			if (!typeof(Transform).IsAssignableFrom(type) && owner.gameObject.GetComponentInParent(type, true) is Component held && held != owner
				&& !(held.gameObject == owner.gameObject && Requires(owner.GetType(), type, true) && !Requires(field.DeclaringType, type, false))) { field.SetValue(owner, held); continue; }
			Component blank = type == typeof(UIText) ? Text(owner.gameObject) : Child(owner.gameObject, type);
			if (blank is UIInputField input) input.tmp_inputField = input.gameObject.AddComponent<TMPro.TMP_InputField>(); // an input field's text field is on its object, as the game selects it there
			if (type.Assembly == typeof(GlobalStateManager).Assembly && type != typeof(UIText)) blank.gameObject.SetActive(false);
			field.SetValue(owner, field.FieldType == typeof(GameObject) ? blank.gameObject : blank);
			if (depth > 0) Blanks(blank, depth - 1);
		}
	}

	static bool Requires(Type owner, Type part, bool inherited) => Array.Exists((RequireComponent[])owner.GetCustomAttributes(typeof(RequireComponent), inherited), required => required.m_Type0 == part);

	static UIText Text(GameObject root)
	{
		var text = Child<TMPro.TextMeshProUGUI>(root).gameObject.AddComponent<UIText>();
		text.tmp = text.GetComponent<TMPro.TextMeshProUGUI>();
		text.fontAssetSO = ScriptableObject.CreateInstance<FontAsset>();
		return text;
	}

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
		AssetBundle.onLoadAssets = path => LoadAssets(path);
		// the packed resources under Data/Resources: the assets that a folder's .yaml files list lie in that folder under their names, other
		// files are text assets
		if (Directory.Exists(resources))
			unread.AddRange(Directory.GetFiles(resources, "*", SearchOption.AllDirectories));
		while (unread.Count > 0)
			Read(unread[0]);
		RunInitializeOnLoadMethods(load => load != RuntimeInitializeLoadType.AfterSceneLoad);
		new GameObject("FoundryBootStrapper").AddComponent<FoundryBootStrapper>();
		RunInitializeOnLoadMethods(load => load == RuntimeInitializeLoadType.AfterSceneLoad);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frame = 0; frame < frames && !Application.quitRequested; frame++)
		{
			EngineLoop.RunFrame();
			if (referencing.Count > 0 && AssetManager.getAllLoadedAssetBundles().Count > 0)
			{
				foreach (Action populate in referencing)
					try { populate(); }
					catch (Exception e) { Debug.LogException(e); }
				referencing.Clear();
			}
			// the frame rate that the game asks for is held
			if (Application.targetFrameRate > 0)
				System.Threading.Thread.Sleep(Math.Max(0, (int)((frame + 1) * 1000L / Application.targetFrameRate - clock.ElapsedMilliseconds)));
		}
		EngineLoop.Shutdown();
		return 0;
	}

	static readonly string resources = Path.Combine(Application.dataPath, "Resources");
	static readonly List<string> unread = new List<string>();

	static void Read(string file)
	{
		unread.Remove(file);
		string path = Path.GetRelativePath(resources, file);
		if (file.EndsWith(".yaml"))
			LoadAssets(file, Path.GetDirectoryName(path));
		else
			Resources.Register(Path.ChangeExtension(path, null), new TextAsset(File.ReadAllBytes(file)));
	}

	// the fields that the engine keeps with an asset or a scene object: the public ones and those marked [SerializeField]
	static IEnumerable<FieldInfo> SerializedFields(object owner)
	{
		foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
				yield return field;
	}

	// the packed assets are not here: a data file lists them in the mod kit's tweak format (type name: name or identifier: fields)
	public static Object[] LoadAssets(string path, string resourceFolder = null)
	{
		var assets = new List<Object>();
		var converter = new YamlConverter();
		var prefabs = new Dictionary<string, GameObject>();
		var made = new List<KeyValuePair<Object, YamlToken>>();
		YamlObject types;
		using (var reader = new YamlTokenReader(File.OpenRead(path), path))
			types = reader.Read();
		// first every asset, so that a field may name any of them, then their fields
		foreach (KeyValuePair<string, YamlToken> type in types)
			foreach (KeyValuePair<string, YamlToken> entry in (YamlObject)type.Value)
			{
				// a component type stands for a blank prefab that holds it (the one prefab of that name in the file), whose fields the data
				// may set or unset; an engine type for blank art
				Type assetType = ComponentType(type.Key);
				if (typeof(Component).IsAssignableFrom(assetType) && !prefabs.ContainsKey(entry.Key)) prefabs[entry.Key] = Resources.CreatePrefabAsset(entry.Key);
				Object asset = typeof(Component).IsAssignableFrom(assetType) ? prefabs[entry.Key].AddComponent(assetType)
					: typeof(ScriptableObject).IsAssignableFrom(assetType) ? ScriptableObject.CreateInstance(assetType) : Blank(entry.Key, assetType);
				asset.name = entry.Key;
				if (asset is FoundryTemplate template) template.identifier = entry.Key;
				made.Add(new KeyValuePair<Object, YamlToken>(asset, entry.Value));
				Object listed = asset is Component prefab ? prefab.gameObject : asset;
				if (assets.Contains(listed)) continue;
				assets.Add(listed);
				if (resourceFolder != null) Resources.Register(Path.Combine(resourceFolder, listed.name), listed);
			}
		foreach (KeyValuePair<Object, YamlToken> asset in made)
		{
			if (asset.Key is Component component) Blanks(component);
			if (asset.Value is YamlObject fields) Populate(asset.Key, fields, converter);
			if (!(asset.Key is Component)) Fill(asset.Key, path + "/" + asset.Key.name);
		}
		return assets.ToArray();
	}

	// the game's own types, and the engine's by their full names or in its core namespace
	static Type ComponentType(string name) => typeof(GlobalStateManager).Assembly.GetType(name) ?? typeof(Object).Assembly.GetType(name) ?? typeof(Object).Assembly.GetType("UnityEngine." + name, true);

	// each field as the mod kit's converter populates a template's; in a prefab, a list of objects for an array of objects or components
	// stands for as many children that hold one each, named and with fields as the objects set, an object for a blank part's fields,
	// shown, and for a blank object the components it holds (type name: fields)
	static void Populate(Object asset, YamlObject fields, YamlConverter converter)
	{
		foreach (FieldInfo info in SerializedFields(asset))
			if (fields.TryGetValue(info.Name, out YamlToken token))
			{
				Type element = info.FieldType.GetElementType();
				if (token is YamlObject components && info.GetValue(asset) is GameObject holder)
				{
					Hold(holder, components, converter);
					continue;
				}
				if (asset is Component owner && token is YamlArray children && children.Length > 0 && children[0] is YamlObject && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)))
				{
					var array = Array.CreateInstance(element, children.Length);
					for (int i = 0; i < children.Length; i++)
					{
						Component child = Child(owner.gameObject, element == typeof(GameObject) ? typeof(Transform) : element);
						if (((YamlObject)children[i]).TryGetValue("name", out YamlToken name)) child.name = ((YamlValue)name).Value;
						// a listed part is a prefab of its own: the parts that it refers to are its own, not its owner's
						child.gameObject.SetActive(false);
						child.transform.SetParent(null, false);
						Blanks(child);
						child.transform.SetParent(owner.transform, false);
						child.gameObject.SetActive(true);
						Populate(child, (YamlObject)children[i], converter);
						array.SetValue(element == typeof(GameObject) ? child.gameObject : child, i);
					}
					info.SetValue(asset, array);
					continue;
				}
				if (info.GetValue(asset) is Component blank && token is YamlObject part)
				{
					Populate(blank, part, converter);
					blank.gameObject.SetActive(true);
					continue;
				}
				// each field as the mod kit's converter populates a template's
				Action populate = () => { object value = info.GetValue(asset); converter.Populate(token, info.FieldType, ref value); info.SetValue(asset, value); };
				try { populate(); }
				catch (TargetInvocationException) { referencing.Add(populate); } // refers to a template not yet registered: filled once the bundles' are
			}
		// an engine component's data are its properties
		if (asset.GetType().Assembly == typeof(Object).Assembly)
			foreach (KeyValuePair<string, YamlToken> member in fields)
				if (asset.GetType().GetProperty(member.Key) is PropertyInfo property && property.CanWrite)
				{
					object value = property.GetValue(asset);
					converter.Populate(member.Value, property.PropertyType, ref value);
					property.SetValue(asset, value);
				}
	}

	// a blank object of a prefab as the components that it holds, the game's or the engine's (type name: fields)
	static void Hold(GameObject blank, YamlObject components, YamlConverter converter)
	{
		foreach (KeyValuePair<string, YamlToken> part in components)
		{
			Type type = ComponentType(part.Key);
			Component component = blank.GetComponent(type) ?? blank.AddComponent(type);
			if (part.Value is YamlObject members) Populate(component, members, converter);
		}
	}

	// the art is not here: each asset the game loads is a blank one of the type it asks for
	public static Object Placeholder(string path, Type type)
	{
		// a data file names an asset of a folder whose files are not read yet: they are read first
		string[] folder = unread.FindAll(file => Path.GetDirectoryName(Path.GetRelativePath(resources, file)) == Path.GetDirectoryName(path)).ToArray();
		foreach (string file in folder)
			Read(file);
		if (folder.Length > 0)
			return Resources.Load(path, type);
		Object asset = Blank(path, type);
		if (asset is ScriptableObject) Fill(asset, path);
		return asset;
	}

	// as the engine loads an asset: the art it references is blank, its lists and values are empty rather than null; the templates
	// it refers to are data and stay unset, and so do a template's prefabs and a scene object's objects (Blanks makes those)
	static void Fill(object asset, string path, Object owner = null, int depth = 0)
	{
		owner = owner ?? (Object)asset;
		foreach (FieldInfo field in SerializedFields(asset))
		{
			Type fieldType = field.FieldType;
			bool prefab = fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType);
			object value = field.GetValue(asset);
			if (field.IsNotSerialized || field.IsInitOnly || typeof(FoundryTemplate).IsAssignableFrom(fieldType)) continue;
			if (value == null && prefab && (owner is FoundryTemplate || owner is Component)) continue;
			if (value == null)
			{
				if (typeof(Object).IsAssignableFrom(fieldType)) field.SetValue(asset, Blank(path + "/" + field.Name, fieldType));
				else if (fieldType.IsArray) field.SetValue(asset, Array.CreateInstance(fieldType.GetElementType(), 0));
				else if (fieldType == typeof(string)) field.SetValue(asset, "");
				else if (fieldType == typeof(AnimationCurve)) field.SetValue(asset, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f))); // a blank curve has its keys
				else if (!fieldType.IsAbstract && fieldType.GetConstructor(Type.EmptyTypes) != null) field.SetValue(asset, value = Activator.CreateInstance(fieldType));
			}
			// the game's [Serializable] data classes, alone or in arrays, are filled the same way, a few levels deep
			if (value != null && depth < 7 && !(value is Object))
				foreach (object data in value is Array array ? array : new[] { value })
					if (data != null && data.GetType().Assembly == typeof(GlobalStateManager).Assembly && data.GetType().IsDefined(typeof(SerializableAttribute), false))
						Fill(data, path + "/" + field.Name, owner, depth + 1);
		}
	}

	static Object Blank(string path, Type type)
	{
		string name = System.IO.Path.GetFileName(path);
		Object asset;
		if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
		else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject prefab = Resources.CreatePrefabAsset(name);
			asset = typeof(Component).IsAssignableFrom(type) ? prefab.AddComponent(type) : prefab;
			if (asset is Component component) Blanks(component);
			// a prefab that bears the name of one of the game's components holds it
			else if (Array.Find(typeof(GlobalStateManager).Assembly.GetTypes(), t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t)) is Type named)
				Blanks(prefab.AddComponent(named));
		}
		else if (type == typeof(Material)) asset = new Material((Shader)null);
		else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
		else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		else if (type == typeof(TextAsset)) return null; // data, not art: what isn't shipped is missing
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
