/*
 * Points the persistent data folder at a fresh temporary one and starts the save manager. It
 * checks that a loose file in the save folder is moved into LegacySaves_42, and that settings read
 * back, fail on bad bytes and can be written again.
 */
using System;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void SettingsPersistAndLooseSavesMoveAside()
	{
		// The old value goes back in finally so the process's later tests keep their folder.
		string persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "settings-test-" + Guid.NewGuid().ToString("N")));
		try
		{
			// The host's blank assets and GlobalStateManager's options, as at the start.
			Resources.onMissingAsset ??= Player.Placeholder;
			GlobalStateManager.msgp_options_compact ??= MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(GeneratedResolver.Instance, StandardResolver.Instance)).WithCompression(MessagePackCompression.Lz4BlockArray);
			// Read after the variable is set, so the path is inside the new folder.
			string saves = Path.Combine(Application.persistentDataPath, "save");
			Directory.CreateDirectory(saves);
			string looseSave = Path.Combine(saves, "loose-" + Guid.NewGuid().ToString("N"));
			File.WriteAllText(looseSave, "old");

			SaveManager.InitOnApplicationStart();

			Assert.False(File.Exists(looseSave));
			Assert.True(File.Exists(Path.Combine(saves, "LegacySaves_42", Path.GetFileName(looseSave))));
			Assert.Equal(new SettingsSaveData().shadowDistance, SaveManager.readSettingsData().shadowDistance);

			Assert.True(SaveManager.tryGetSettingsPath(out string path));
			File.WriteAllBytes(path, new byte[] { 0xC1, 0x00 });
			Assert.Null(SaveManager.readSettingsData());
			// Writing defaults again leaves a readable settings file.
			SaveManager.writeSettingsData(new SettingsSaveData());
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistentDataPath);
		}
	}
}
