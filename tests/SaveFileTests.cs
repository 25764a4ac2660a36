/*
 * Checks the save file reader. It reads the game version from an old MessagePack map header. It
 * also writes a header with its table of contents and reads it back from memory and from a file,
 * including a corrupted offset, a truncated file and a wrong signature.
 */
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;
using MessagePack.Unity;
using MessagePack.Unity.Extension;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class SaveFileTests
{
	/// <summary>
	/// ??= keeps options another test class already set, as both share this static.
	/// </summary>
	static SaveFileTests()
	{
		// As GlobalStateManager sets it up at the start.
		GlobalStateManager.msgp_options_save_game ??= MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(GeneratedResolver.Instance, UnityResolver.Instance, UnityBlitWithPrimitiveArrayResolver.Instance, StandardResolver.Instance));
	}

	/// <summary>
	/// A MessagePack map of two string keys to ints, optionally Lz4Block compressed, shaped like an
	/// old save's start.
	/// </summary>
	static byte[] legacyHeader(string firstKey, int firstValue, string secondKey, int secondValue, MessagePackCompression compression)
	{
		var map = new Dictionary<string, int> { { firstKey, firstValue }, { secondKey, secondValue } };
		return MessagePackSerializer.Serialize(map, MessagePackSerializerOptions.Standard.WithCompression(compression));
	}

	[Fact]
	public void LegacySaveVersionIsReadFromItsFirstKeys()
	{
		Assert.True(SaveManager.tryExtractLegacySaveFileVersion(legacyHeader("gameVersion_major", 0, "gameVersion_minor", 3, MessagePackCompression.None), out int major, out int minor));
		Assert.Equal((0, 3), (major, minor));
		Assert.True(SaveManager.tryExtractLegacySaveFileVersion(legacyHeader("gameVersion_major", 0, "gameVersion_minor", 4, MessagePackCompression.Lz4Block), out major, out minor));
		Assert.Equal((0, 4), (major, minor));
		// A first key other than gameVersion_major is refused, with major set to -1.
		Assert.False(SaveManager.tryExtractLegacySaveFileVersion(legacyHeader("isFirstGameStart0", 1, "gameVersion_minor", 3, MessagePackCompression.None), out major, out _));
		Assert.Equal(-1, major);
	}
	[Fact]
	public void SaveFileHeaderAndTableOfContentsReadBack()
	{
		// ResourceDB loads its assets once; the host's blank ones, as at the start, so a later start finds them.
		Resources.onMissingAsset ??= Player.Placeholder;
		// The version numbers written into the header come from the shared resource linker, so
		// they are set before writing.
		ResourceDB.resourceLinker.version_major = 1;
		ResourceDB.resourceLinker.version_minor = 2;
		ResourceDB.resourceLinker.version_revision = 3;
		var stream = new MemoryStream();
		var game = new byte[] { 9, 8, 7, 6, 5 };
		var mods = new byte[] { 42, 43 };
		// Only the first 4 of the 5 game bytes are written, and both mod bytes; 3600 is the play
		// time and the negative number the seed, both read back unchanged.
		SaveManager.writeSaveFile(new BinaryWriter(stream), game, 4, true, 3600UL, -1234567890123L, mods, 2);
		byte[] file = stream.ToArray();

		SaveManager.loadCustomHeaderData(false, false, file, out int major, out int minor, out int revision, out int cl, out bool isAutoSave, out byte[] gameBack, out ulong playtime, out long seed, out byte[] modsBack);
		// The fourth value read back is the build's BuildInfo.kRevision, not anything passed to
		// the writer.
		Assert.Equal((1, 2, 3, BuildInfo.kRevision, true), (major, minor, revision, cl, isAutoSave));
		Assert.Equal(new byte[] { 9, 8, 7, 6 }, gameBack);
		Assert.Equal(3600UL, playtime);
		Assert.Equal(-1234567890123L, seed);
		Assert.Equal(mods, modsBack);

		// A unique temporary file, removed in finally whatever the asserts do.
		string path = Path.Combine(Path.GetTempPath(), "savefile-test-" + System.Guid.NewGuid() + ".dat");
		try
		{
			File.WriteAllBytes(path, file);
			Assert.True(SaveManager.tryGetHeaderInformation(path, out major, out minor, out _, out _, out isAutoSave, out playtime, out seed));
			Assert.Equal((1, 2, true, 3600UL, -1234567890123L), (major, minor, isAutoSave, playtime, seed));
			Assert.True(SaveManager.tryGetModData(path, out modsBack));
			Assert.Equal(mods, modsBack);

			file[68 + 4] = 200; // the game data's offset now points past the end of the file
			Assert.Throws<InvalidDataException>(() => SaveManager.loadCustomHeaderData(false, true, file, out _, out _, out _, out _, out _, out _, out _, out _, out _));

			// With the header cut short the reader returns false and leaves major and play time at
			// 0.
			File.WriteAllBytes(path, file[..9]); // the signature, its reserved byte and one byte of the header
			Assert.False(SaveManager.tryGetHeaderInformation(path, out major, out _, out _, out _, out _, out playtime, out _));
			Assert.Equal((0, 0UL), (major, playtime));

			// Ten bytes that start with a different signature are refused the same way.
			File.WriteAllBytes(path, new byte[] { (byte)'N', (byte)'O', (byte)'T', 0, 0, 0, 0, 0, 0, 0 });
			Assert.False(SaveManager.tryGetHeaderInformation(path, out major, out _, out _, out _, out _, out playtime, out _));
			Assert.Equal((0, 0UL), (major, playtime));
		}
		finally
		{
			File.Delete(path);
		}
	}
}
