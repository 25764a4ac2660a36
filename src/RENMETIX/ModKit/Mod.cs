/*
 * Holds the runtime state of one mod, built from its ModInfo. tryPreLoadFrom reads modInfo.json
 * from a folder and records that folder. tryLoad then uses the folder to load the listed
 * assemblies, applying their Harmony patches and registering them with AssemblyProcessorManager,
 * and afterwards preloads the listed asset bundles. A Mod made with the public constructor has no
 * sourceFolder, so it must come from tryPreLoadFrom before tryLoad. The enabled and error flags
 * are set only through enable, markError and tryLoad.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using HarmonyLib;

using Newtonsoft.Json.Linq;

using TMPro;

using UnityEngine;

namespace RENMETIX.ModKit
{
	public sealed class Mod
	{
		public ModInfo modInfo { get; private set; }

		public ModSettings modSettings { get; private set; }

		public string sourceFolder { get; private set; }

		public bool isEnabled { get; private set; }

		public bool hasErrors { get; private set; }

		public ulong workshopFileId { get; private set; }

		
		/// <summary>
		/// Set true at the start of tryLoad, even when loading later fails.
		/// </summary>
		private bool isLoaded;

		private List<Assembly> assemblies = new List<Assembly>();


		public Mod(ModInfo modInfo, ulong workshopFileId)
		{
			this.modInfo = modInfo;
			this.workshopFileId = workshopFileId;
		}

		/// <summary>
		/// A mod counts as legacy only if modInfo.json exists, parses to a JSON object and has no
		/// "modType" key. A missing file or a non-object root returns false, while malformed JSON
		/// makes JToken.Parse throw.
		/// </summary>
		public static bool isLegacyMod(string modFolder)
		{
			string modInfoPath = ModInfo.getModInfoPath(modFolder);
			if (!File.Exists(modInfoPath))
				return false;

			if (!(JToken.Parse(File.ReadAllText(modInfoPath)) is JObject modInfoObj))
				return false;

			return !modInfoObj.TryGetValue("modType", out _);
		}

		/// <summary>
		/// Returns false with a null mod when ModInfo.tryLoadFrom fails, for example when
		/// modInfo.json is missing.
		/// </summary>
		public static bool tryPreLoadFrom(string folder, ulong workshopFileId, out Mod mod)
		{
			if (!ModInfo.tryLoadFrom(folder, out var modInfo))
			{
				mod = null;
				return false;
			}

			mod = new Mod(modInfo, workshopFileId);
			mod.sourceFolder = folder;
			return true;
		}
		
		public bool tryLoad()
		{
			if (modInfo == null)
				return false;

			// Errors are cleared and settings recreated on every call, so a retry starts from a
			// clean state.
			isLoaded = true;
			hasErrors = false;

			modSettings = new ModSettings(modInfo.identifier);

			// Asset bundles are loaded only after every assembly has loaded.
			if (!loadAssemblies(sourceFolder, this))
			{
				hasErrors = true;
				return false;
			}
			else if (!loadAssetBundles(sourceFolder, this))
			{
				hasErrors = true;
				return false;
			}

			return true;
		}

		private static bool loadAssemblies(string folder, Mod mod)
		{
			// Stops at the first missing file; assemblies loaded before it stay loaded, patched
			// and registered.
			foreach (string assemblyFile in mod.modInfo.assemblies)
			{
				string assemblyPath = Path.Combine(folder, assemblyFile);
				
				if (!File.Exists(assemblyPath))
				{
					Dbg.LogError("Could not find assembly: " + assemblyPath);
					return false;
				}

				// The assembly is loaded from its bytes, and its Harmony instance uses the file
				// name as its ID; PatchAll applies the patch classes found in that assembly.
				var assembly = Assembly.Load(File.ReadAllBytes(assemblyPath));
				new Harmony(assemblyFile).PatchAll(assembly);
				mod.assemblies.Add(assembly);

				AssemblyProcessorManager.RegisterAssembly(assembly);
			}

			return true;
		}

		private static bool loadAssetBundles(string folder, Mod mod)
		{
			foreach (string assetBundle in mod.modInfo.assetBundles)
			{
				// Each bundle is preloaded under the mod's identifier; this method has no failure
				// path and always returns true.
				AssetManager.preloadAssetBundle(Path.Combine(folder, assetBundle), true, mod.modInfo.identifier);
			}

			return true;
		}

		public List<Assembly> getAssemblies()
		{
			return assemblies;
		}

		public void drawEditor(EditorGUI gui)
		{
			// A null identifier is shown as an empty node label.
			gui.TreeNode(modInfo.identifier ?? "",
				() =>
				{
					using (gui.AutoIndent(1))
					{
						gui.Text("displayName: " + modInfo.displayName);
					}
				});
		}

		public void shutdown()
		{
		}

		public void enable()
		{
			isEnabled = true;
		}

		public void markError()
		{
			hasErrors = true;
		}

		public void setWorkshopFileId(ulong workshopFileId)
		{
			this.workshopFileId = workshopFileId;
		}
	}
}
