/*
 * Describes a mod as a ScriptableObject stored as modInfo.json in the mod's folder. Only members
 * marked JsonProperty are written or read, and the thumbnail texture and the server-only and
 * client-only flags are derived instead of stored. tryLoadFrom fills a new instance from the JSON
 * and, when a thumbnail file name is given and the file exists, loads it into thumbnailTexture.
 * saveTo writes the same members back as indented JSON.
 */
using System;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;
using UnityEngine.Assertions;

namespace RENMETIX.ModKit
{
	[JsonObject(MemberSerialization.OptIn)]
	[CreateAssetMenu(fileName = "ModInfo", menuName = "FOUNDRY/ModInfo")]
	public sealed class ModInfo : ScriptableObject
	{
		/// <summary>
		/// Both is the default; isServerOnly and isClientOnly each test for one of the other two
		/// values.
		/// </summary>
		public enum ModType
		{
			Both,
			Server,
			Client,
		}
		
		[JsonProperty]
		public string identifier = "";
		
		[JsonProperty]
		public string displayName = "";
		
		[JsonProperty]
		public string description = "";

		[JsonProperty]
		[HideInInspector]
		public string thumbnail = "";
		
		[JsonProperty]
		[HideInInspector]
		public string[] assetBundles = Array.Empty<string>();

		[JsonProperty]
		[HideInInspector]
		public string[] assemblies = Array.Empty<string>();
		
		[JsonProperty]
		public string[] dependsOn = Array.Empty<string>();

		/// <summary>
		/// Written as the enum name, such as "Server", instead of a number.
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		public ModType modType = ModType.Both;
		
		[JsonIgnore]
		public Texture2D thumbnailTexture;

		[JsonIgnore]
		public bool isServerOnly => modType == ModType.Server;

		[JsonIgnore]
		public bool isClientOnly => modType == ModType.Client;
		
		public void saveTo(string folder)
		{
			string modInfoJson = JsonConvert.SerializeObject(this, Formatting.Indented);
			File.WriteAllText(getModInfoPath(folder), modInfoJson);
		}

		public static bool tryLoadFrom(string folder, out ModInfo modInfo)
		{
			string modInfoPath = getModInfoPath(folder);
			// A missing file only logs a warning, and returns false with modInfo set to null.
			if (!File.Exists(modInfoPath))
			{
				Dbg.LogWarning("Missing modInfo.json for path: " + modInfoPath);
				modInfo = null;
				return false;
			}

			string jsonText = File.ReadAllText(modInfoPath);
			
			// PopulateObject overwrites only keys present in the JSON, so absent keys keep their
			// defaults. For example, a file without "modType" leaves it as Both, and one without
			// "assemblies" leaves an empty array. Malformed JSON makes it throw.
			modInfo = CreateInstance<ModInfo>();
			JsonConvert.PopulateObject(jsonText, modInfo);

			// A thumbnail file that is named but missing only logs a warning; loading still
			// succeeds without a texture.
			if (!string.IsNullOrEmpty(modInfo.thumbnail))
			{
				string thumbnailPath = Path.Combine(folder, modInfo.thumbnail);
				if (!File.Exists(thumbnailPath))
				{
					Dbg.LogWarning("Missing thumbnail: " + thumbnailPath);
				}
				else
				{
					// Starts as a 1x1 texture; LoadImage resizes it to the image, and its true
					// argument marks the texture non-readable after upload.
					modInfo.thumbnailTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
					modInfo.thumbnailTexture.LoadImage(File.ReadAllBytes(thumbnailPath), true);
					modInfo.thumbnailTexture.wrapMode = TextureWrapMode.Clamp;
				}
			}

			return true;
		}

		public static string getModInfoPath(string folder)
		{
			return Path.Combine(folder, "modInfo.json");
		}
	}
}
