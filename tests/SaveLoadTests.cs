using System;
using System.IO;
using System.Linq;
using MessagePack;
using MessagePack.Resolvers;
using MessagePack.Unity;
using MessagePack.Unity.Extension;
using RENMETIX;
using Xunit;

public class SaveLoadTests
{
	static SaveLoadTests()
	{
		// As GlobalStateManager sets it up at the start.
		GlobalStateManager.msgp_options_save_game ??= MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(GeneratedResolver.Instance, UnityResolver.Instance, UnityBlitWithPrimitiveArrayResolver.Instance, StandardResolver.Instance));
	}

	// the seed and the longest play time that the world's autosaves hold in their headers
	static (long seed, ulong playTime) ReadAutosaves(params string[] worldFolders)
	{
		var headers = worldFolders.Where(Directory.Exists).SelectMany(folder => Directory.GetFiles(folder, "_autosave_*")).Select(path =>
		{
			Assert.True(SaveManager.tryGetHeaderInformation(path, out _, out _, out _, out _, out bool isAutoSave, out ulong playTime, out long seed), path);
			Assert.True(isAutoSave);
			return (seed, playTime);
		}).ToList();
		Assert.NotEmpty(headers);
		Assert.Single(headers.Select(header => header.seed).Distinct());
		return (headers[0].seed, headers.Max(header => header.playTime));
	}

	[Fact]
	public void DedicatedServerAutosavesItsWorldAndARestartGoesOnWithIt()
	{
		string persistentDataPath = Path.Combine(Path.GetTempPath(), "save-test-" + Guid.NewGuid().ToString("N"));
		string worldFolder = Path.Combine(persistentDataPath, "save", "W");
		// an interval longer than the autosave prompt's 3 s countdown, so that each countdown ends in a save: with the world loaded
		// some 5 to 8 s in, each run has room for two autosaves or more
		// the server's data and its log in that folder
		string arguments = "-batchmode -autosave_interval 4 -server_world_name W -server_persistent_data_override_folder " + persistentDataPath;

		// each run in the one persistent data folder, which outlives it; a save that never ends fails the run at 300 s
		string first = PlayerProcess.Run(2400, arguments, out int exitCode, persistentDataPath, timeLimit: 300);
		Assert.True(exitCode == 0, first);
		Assert.Contains("Starting new dedicated World: W", first);
		var saved = ReadAutosaves(worldFolder);
		// the first run's log as a server that ran for longer leaves it: longer than the second run's
		string log = Path.Combine(persistentDataPath, "Player.log");
		File.AppendAllText(log, string.Concat(Enumerable.Repeat("a later line of the first run\n", 1000)));

		// a shorter second run: only a world loaded from the file has played longer than the first run by its end
		string second = PlayerProcess.Run(1800, arguments, out exitCode, persistentDataPath, timeLimit: 300);
		Assert.True(exitCode == 0, second);
		Assert.Matches("Loading existing dedicated server save file from World W: _autosave_\\d\\.", second);
		Assert.Contains("Map Seed for next game startup: " + (ulong)saved.seed, second);
		Assert.DoesNotContain("decompressZSTD FAILED", second);
		// the restart's log starts afresh: no line of the first run's is left at its end
		Assert.DoesNotContain("a later line of the first run", File.ReadAllText(log));
		var goneOn = ReadAutosaves(worldFolder);
		Assert.Equal(saved.seed, goneOn.seed);
		Assert.True(goneOn.playTime > saved.playTime, saved.playTime + " then " + goneOn.playTime);
	}

	[Fact]
	public void SinglePlayerWorldAutosavesAndLoadsBackFromItsFile()
	{
		string persistentDataPath = Path.Combine(Path.GetTempPath(), "save-test-" + Guid.NewGuid().ToString("N"));
		string first = PlayerProcess.Run(2400, "-quickstartdbg -mapseed 4242 -autosave_interval 4", out int exitCode, persistentDataPath, timeLimit: 300);
		Assert.True(exitCode == 0, first);
		// autosaves go to the cloud folder, and each one moves the one before it to the local folder
		string cloudFolder = Directory.GetDirectories(Path.Combine(persistentDataPath, "cloud")).Single();
		string world = Path.GetFileName(cloudFolder), localFolder = Path.Combine(persistentDataPath, "save", world);
		var saved = ReadAutosaves(localFolder, cloudFolder);
		Assert.Equal(4242, saved.seed);

		// the newest autosave, which the resume entry names, from the command line; without a seed of its own
		string newest = Path.GetFileName(Directory.GetFiles(cloudFolder).Single());
		string second = PlayerProcess.Run(1800, "-savefile " + world + "/" + newest + " -autosave_interval 4", out exitCode, persistentDataPath, timeLimit: 300);
		Assert.True(exitCode == 0, second);
		Assert.Contains("Loading savegame (CL: ", second);
		Assert.Contains("Map Seed for next game startup: 4242", second);
		var goneOn = ReadAutosaves(localFolder, cloudFolder);
		Assert.Equal(saved.seed, goneOn.seed);
		Assert.True(goneOn.playTime > saved.playTime, saved.playTime + " then " + goneOn.playTime);
	}

	[Fact]
	public void LiquidChunkAndANamedSectionComeBackFromTheSavesCompressedData()
	{
		var chunk = new LiquidChunk(7UL, new byte[LiquidChunk.numCells], 0, new byte[LiquidChunk.numCells], 0, new LiquidChunkCompressor());
		chunk.setLiquidCell(3, 10, 4, 2, 180);
		// as the liquid system leaves every chunk once the world has loaded, before its first save
		chunk.compress();
		var save = new CubeSavegame { liquidSystemSaveData = new LiquidSystemSaveData() };
		save.liquidSystemSaveData.chunks[7UL] = chunk.serialize();
		save.serializedSections[new HashId("TestSection")] = new byte[] { 1, 2, 3 };

		// the save file's game data as the save writes it and the load reads it back
		byte[] data = SaveManager.compressByteArrayInPlace(SaveManager.serializeSavegame(save), out ulong size);
		CubeSavegame back = null;
		SaveManager.deserializeSavegame(ref back, SaveManager.decompressByteArray(data[..(int)size], out _));
		Assert.Equal(new byte[] { 1, 2, 3 }, back.serializedSections[new HashId("TestSection")]);
		var saved = back.liquidSystemSaveData.chunks[7UL];
		var loaded = new LiquidChunk(7UL, saved.cellAmountsArray, saved.cellAmountsCompressedSize, saved.cellContentsArray, saved.cellContentsCompressedSize, new LiquidChunkCompressor());
		loaded.getDecompressedArrays(out byte[] contents, out byte[] amounts);

		int cell = 3 + 4 * LiquidChunk.length + 10 * LiquidChunk.length * LiquidChunk.length;
		Assert.Equal(((byte)2, (byte)180), (contents[cell], amounts[cell]));
		Assert.Equal(180, amounts.Sum(amount => amount));
	}
}
