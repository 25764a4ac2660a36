/*
 * Converts the installed mod list and selected setting values to and from a small binary format.
 * The format is an int version (2), an int mod count, then an identifier string and a ulong
 * workshop ID for each mod, then an int setting count and (ulong ID, string value) pairs.
 * Deserialization accepts versions up to 2 and reads version 1 data without workshop IDs. Any read
 * failure makes the try methods return false rather than throw.
 */
using System.Collections.Generic;
using System.IO;

using MessagePack;

namespace RENMETIX.ModKit
{
	public class ModDataSerialization
	{
		/// <summary>
		/// Reused by every serialize call; ToArray copies its contents, so later calls don't change
		/// an array already returned.
		/// </summary>
		private static MemoryStream serializeStream = new MemoryStream();

		public static byte[] serialize(bool includeServerSyncValues, bool includeSaveLockedValues)
		{
			List<Mod> mods = ModManager.getAllMods();

			// If neither flag is set, this stays empty and a setting count of 0 is written.
			var modSettingValues = new Dictionary<ulong, string>();
            
			if (includeServerSyncValues)
            {
                ModSettingsManager.gatherServerSyncValues(mods, modSettingValues);
            }
            
            if (includeSaveLockedValues)
            {
                ModSettingsManager.gatherSaveLockedValues(mods, modSettingValues);
            }

			serializeStream.Position = 0; // Reset stream position
			serializeStream.SetLength(0); // Clear existing content
			serializeModData(mods, modSettingValues, serializeStream);
			return serializeStream.ToArray();
		}

		/// <summary>
		/// A null array throws from the MemoryStream constructor, outside the catch in the private
		/// overload.
		/// </summary>
		public static bool tryDeserialize(byte[] data, List<ModData> modDataList, Dictionary<ulong, string> modSettingValues)
		{
			using (var binaryStream = new MemoryStream(data))
			{
				return tryDeserialize(modDataList, modSettingValues, binaryStream);
			}
		}

		/// <summary>
		/// Entry read back for each serialized mod.
		/// </summary>
		public struct ModData
		{
			public string identifier;
			public ulong workshopFileId;
			public string displayName;
		}

		#region Private implementation

		private static void serializeModData(List<Mod> mods, Dictionary<ulong, string> modSettingValues, Stream stream)
		{
			// Not disposed, because disposing a BinaryWriter closes the stream that serialize
			// reuses on later calls.
			var writer = new BinaryWriter(stream);
			
			// Version number.
			writer.Write(2);
			
			serializeModIdentifiers(mods, writer);
			serializeSettingValues(modSettingValues, writer);
		}

		private static bool tryDeserialize(List<ModData> modDataList, Dictionary<ulong, string> modSettingValues, Stream stream)
		{
			var reader = new BinaryReader(stream);

			try
			{
				int version = reader.ReadInt32();
				// Because versions above 2 are rejected, the displayName branch for version 3 is
				// never taken and displayName always equals the identifier.
				if (version > 2) // Older version are ok
					return false;

				if (!tryDeserializeModDataList(modDataList, reader, version))
					return false;

				// With no dictionary given, only the mod list is read and the remaining bytes are
				// ignored.
				if (modSettingValues == null)
					return true;

				if (!tryDeserializeSettingValues(modSettingValues, reader, version))
					return false;
			}
			catch
			{
				// Any read error, including truncated data, ends here; entries already added to
				// modDataList stay in it.
				return false;
			}

			return true;
		}

		private static void serializeModIdentifiers(List<Mod> mods, BinaryWriter writer)
		{
			writer.Write(mods.Count);

			foreach (Mod mod in mods)
			{
				writer.Write(mod.modInfo.identifier);
				writer.Write(mod.workshopFileId);
			}
		}

		private static bool tryDeserializeModDataList(List<ModData> modDataList, BinaryReader reader, int fileVersion)
		{
			try
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					string identifier = reader.ReadString();
					// Version 1 data has no workshop ID, so 0 is stored.
					ulong workshopFileId = fileVersion >= 2 ? reader.ReadUInt64() : 0;
					string displayName = fileVersion >= 3 ? reader.ReadString() : identifier;
					modDataList.Add(new ModData{ identifier = identifier, workshopFileId = workshopFileId, displayName = displayName });
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		private static void serializeSettingValues(Dictionary<ulong, string> modSettingValues, BinaryWriter writer)
		{
			if (modSettingValues == null)
			{
				// A null dictionary is written as a count of 0 and reads back as no settings.
				writer.Write(0);
				return;
			}

			writer.Write(modSettingValues.Count);

			foreach (var kv in modSettingValues)
			{
				writer.Write(kv.Key);
				writer.Write(kv.Value);
			}
		}

		private static bool tryDeserializeSettingValues(Dictionary<ulong, string> modSettingValues, BinaryReader reader, int fileVersion)
		{
			try
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					ulong id = reader.ReadUInt64();
					string val = reader.ReadString();
					// A repeated ID overwrites the earlier value instead of throwing.
					modSettingValues[id] = val;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
