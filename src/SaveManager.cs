/*
 * Manages where the game keeps its files on disk and how savegames and settings become bytes and
 * back again. InitOnApplicationStart fills a static singleton with the folder paths. It must run
 * first, because the path getters and the read/write helpers all read that instance. writeSaveFile
 * produces a fixed 64-byte header, then a table of contents of (id, offset, size) triples, then
 * the compressed MessagePack data, playtime, map seed and mod bytes, and loadCustomHeaderData
 * reads that same layout back. Loading runs readFromFile, a magic-byte check, the header parse,
 * native decompression and then MessagePack deserialization; a file without the magic bytes is
 * treated as an older save made of one compressed block.
 */
using System;
using System.Buffers;
using System.IO;
using System.Text;
using System.Threading;
using MessagePack;
using MessagePack.Internal;
using Nerdbank.Streams;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Text.RegularExpressions;


/// <summary>
/// Handles creating folders and reading/writing to the filesystem.
/// Also handles compression and serialization of in-game data. <see cref="CubeSavegame"/>
/// </summary>
public class SaveManager
{
    /// <summary>
    /// Root folder for all paths below. On a dedicated server it can be replaced by a configured
    /// folder; otherwise it is Unity's persistent data path.
    /// </summary>
    private string persistentDataPath = "";
    private string folderPathSavegames = "";
    private string folderPathCloudSavegames = "";
    private string folderPathSettings = "";
    private string filePathSettings = "";

    private static SaveManager singleton;
    /// <summary>
    /// Holds the revision stored by the previous run, not the current one, because
    /// InitOnApplicationStart reads it before overwriting the stored value.
    /// </summary>
    private int lastChangelistPlayed;

    /// <summary>
    /// Call ONCE per applicaiton start.
    ///
    /// The purpose of this call is to organize/create a folder structure on the fileststem.
    /// Then it parses SaveManager.lastChangelistPlayed from disk, so it can be compared with the current
    /// game version (see calls to getLastChangelistPlayed()).
    /// </summary>
    public static void InitOnApplicationStart()
    {
        // The instance is assigned before any path is set, because writeSettingsData further down
        // already reads singleton.filePathSettings.
        singleton = new SaveManager();
        // The override is used only when running as a dedicated server and the configured folder
        // is non-empty.
        singleton.persistentDataPath = GlobalStateManager.isDedicatedServer && !string.IsNullOrEmpty(AppCFG.server_persistent_data_override_folder) ? AppCFG.server_persistent_data_override_folder : Application.persistentDataPath;

        if (!Application.isEditor)
        {
            singleton.folderPathSavegames = getPersistentDataPath() + Path.DirectorySeparatorChar + "save" + Path.DirectorySeparatorChar;
            singleton.folderPathCloudSavegames = getPersistentDataPath() + Path.DirectorySeparatorChar + "cloud" + Path.DirectorySeparatorChar;
            singleton.folderPathSettings = getPersistentDataPath() + Path.DirectorySeparatorChar + "settings" + Path.DirectorySeparatorChar;
            singleton.filePathSettings = singleton.folderPathSettings + Path.DirectorySeparatorChar + "settings.cfg";
        }
        else
        {
            // Editor runs keep their saves, cloud saves and settings under an extra "editor"
            // subfolder, so they never share files with a built player.
            singleton.folderPathSavegames = getPersistentDataPath() + Path.DirectorySeparatorChar + "editor" + Path.DirectorySeparatorChar + "save" + Path.DirectorySeparatorChar;
            singleton.folderPathCloudSavegames = getPersistentDataPath() + Path.DirectorySeparatorChar + "editor" + Path.DirectorySeparatorChar + "cloud" + Path.DirectorySeparatorChar;
            singleton.folderPathSettings = getPersistentDataPath() + Path.DirectorySeparatorChar + "editor" + Path.DirectorySeparatorChar + "settings" + Path.DirectorySeparatorChar;
            singleton.filePathSettings = singleton.folderPathSettings + Path.DirectorySeparatorChar + "settings.cfg";
        }

        int currentChangelist = AppVersion.GetRevision();
        // When the key was never stored, the default int.MaxValue is returned, which differs from
        // any real revision, so the current revision gets recorded below.
        singleton.lastChangelistPlayed = PlayerPrefs.GetInt("lastChangelistPlayed", int.MaxValue);
        Debug.Log($"Last played changelist: {singleton.lastChangelistPlayed}");

        if (currentChangelist != singleton.lastChangelistPlayed)
        {
            // Only the stored preference is updated here; the field keeps the previous value for
            // getLastChangelistPlayed.
            PlayerPrefs.SetInt("lastChangelistPlayed", currentChangelist);
            PlayerPrefs.Save();
        }

        // A missing settings file is replaced with default values; writeToFile creates the
        // settings folder if needed.
        if (!File.Exists(singleton.filePathSettings))
        {
            SaveManager.writeSettingsData(new SettingsSaveData());
            var fileName = Path.GetFileName(singleton.filePathSettings);
            Debug.Log($"Created non-existent settings file ({fileName}).");
        }

        if (Directory.Exists(getFolderPathSavegames()))
        {
            // Directory.GetFiles returns files only, so world subfolders stay in place and only
            // loose files at the top level are moved.
            var saveFiles = Directory.GetFiles(getFolderPathSavegames(), "*", SearchOption.TopDirectoryOnly);

            if (saveFiles.Length > 0)
            {
                var legacySavesDir = getFolderPathSavegames() + Path.DirectorySeparatorChar + $"LegacySaves{'_'}42";
                if (!Directory.Exists(legacySavesDir))
                {
                    Directory.CreateDirectory(legacySavesDir);
                }

                foreach (var save in saveFiles)
                {
                    var savePathNew = legacySavesDir + Path.DirectorySeparatorChar + Path.GetFileName(save);
                    // If a file of the same name already exists in the target folder, "42" is
                    // appended again and again until the name is free, e.g. "a.sav" becomes
                    // "a.sav42", then "a.sav4242".
                    while (File.Exists(savePathNew))
                    {
                        savePathNew += "42";
                    }
                    try
                    {
                        File.Move(save, savePathNew);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Could not move legacy save file: " + e);
                        // The first failed move ends the loop, so any files after it stay in the
                        // save folder until the next start.
                        break;
                    }
                }
            }
        }
    }

    public static int getLastChangelistPlayed()
    {
        // Throws an explicit error when called before initialization; the plain path getters below
        // would instead fail with a NullReferenceException.
        if (singleton == null)
        {
            throw new System.Exception("SaveManager has not been initialized");
        }
        return singleton.lastChangelistPlayed;
    }

    public static void writeSettingsData(SettingsSaveData settingsData)
    {
        // Settings use the compact MessagePack options, which differ from the savegame options
        // used in serializeSavegame.
        byte[] buffer = MessagePackSerializer.Serialize(settingsData, GlobalStateManager.msgp_options_compact);
        writeToFile(buffer, buffer.Length, singleton.filePathSettings);
    }

    public static SettingsSaveData readSettingsData()
    {
        // readFromFile returns null for a missing, empty or unreadable file, and so does a failed
        // deserialization, so callers must handle a null result.
        var buffer = readFromFile(singleton.filePathSettings, "settings");

        if (buffer != null)
        {
            try
            {
                return MessagePackSerializer.Deserialize<SettingsSaveData>(buffer, GlobalStateManager.msgp_options_compact);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not deserialize settings file: " + e);
            }
        }

        return null;
    }

    public static bool tryGetSettingsPath(out string path)
    {
        // Returns false instead of throwing when called before InitOnApplicationStart.
        if (singleton != null && singleton.filePathSettings != null)
        {
            path = singleton.filePathSettings;
            return true;
        }
        path = null;
        return false;
    }

    public static string getFolderPathSavegames()
    {
        return singleton.folderPathSavegames;
    }

    public static string getFolderPathSavegamesCloud()
    {
        return singleton.folderPathCloudSavegames;
    }

    public static string getPersistentDataPath()
    {
        return singleton.persistentDataPath;
    }

    /// <summary>
    /// Populates the data/savegame/global header portion of the CubeSavegame data structure.
    /// </summary>
    public static bool loadSaveGame(ref CubeSavegame savegame, string name, bool isCloudsave)
    {
        try
        {
            // The name is relative to either the cloud or the local save folder, e.g.
            // "World_3/auto" for a save inside a world folder.
            var folderPath = isCloudsave ? singleton.folderPathCloudSavegames : singleton.folderPathSavegames;
            var filePath = folderPath + Path.DirectorySeparatorChar + name;

            // The path is recorded before parsing, so it is already set if loading throws.
            ErrorReporter.setLastKnownSaveFilePath(filePath);
            DeveloperMainMenu.updateLastLoadedSaveFile(filePath);

            if (!_loadData(ref savegame, filePath)) {
                return false;
            }
        }
        catch (Exception e)
        {
            // Any exception from reading, decompressing or deserializing is logged and turned into
            // a false result.
            Debug.LogError(e.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Loads header information to visualize it on the front-end GUI.
    /// </summary>
    public static bool tryGetHeaderInformation(string filePath,
        out int v_major, out int v_minor, out int v_revision, out int v_cl,
        out bool isAutoSave, out ulong totalPlaytime_seconds, out long mapSeed)
    {
        var buffer = readFromFile(filePath, "save file");

        // The file must be longer than the 8-byte prefix and begin with the seven magic letters
        // that writeSaveFile writes; anything else goes to the zero defaults below.
        if (buffer != null &&
            buffer.Length > 8 &&
            buffer[0] == (byte)'F' &&
            buffer[1] == (byte)'O' &&
            buffer[2] == (byte)'U' &&
            buffer[3] == (byte)'N' &&
            buffer[4] == (byte)'D' &&
            buffer[5] == (byte)'R' &&
            buffer[6] == (byte)'Y')
        {
            try
            {
                // Only header fields, playtime and map seed are read; the game data and mod data
                // blocks are skipped.
                loadCustomHeaderData(skipGameData: true, skipModData: true, buffer,
                    out v_major, out v_minor, out v_revision, out v_cl, out isAutoSave,
                    out var _, out totalPlaytime_seconds, out mapSeed, out var _);

                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not read save file header: " + e);
            }
        }

        // All outputs are zero when the file is missing, lacks the magic bytes or has an
        // unreadable header.
        v_major = 0;
        v_minor = 0;
        v_revision = 0;
        v_cl = 0;
        isAutoSave = false;
        totalPlaytime_seconds = 0;
        mapSeed = 0;
        return false;
    }

    public static bool tryGetModData(string filePath, out byte[] modData)
    {
        var buffer = readFromFile(filePath, "save file");

        if (buffer != null &&
            buffer.Length > 8 &&
            buffer[0] == (byte)'F' &&
            buffer[1] == (byte)'O' &&
            buffer[2] == (byte)'U' &&
            buffer[3] == (byte)'N' &&
            buffer[4] == (byte)'D' &&
            buffer[5] == (byte)'R' &&
            buffer[6] == (byte)'Y')
        {
            // Unlike tryGetHeaderInformation, this call is not wrapped in a try, so a malformed
            // header or an out-of-range mod data entry throws to the caller.
            loadCustomHeaderData(skipGameData: true, skipModData: false, buffer,
                out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out modData);

            // Also false when the file has no ModData entry in its table of contents.
            return modData != null;
        }

        modData = null;
        return false;
    }

    private static bool _loadData(ref CubeSavegame data, string filePath)
    {
        var buffer = readFromFile(filePath, "save file");

        if (buffer != null)
        {
            if (buffer.Length > 8 &&
                buffer[0] == (byte)'F' &&
                buffer[1] == (byte)'O' &&
                buffer[2] == (byte)'U' &&
                buffer[3] == (byte)'N' &&
                buffer[4] == (byte)'D' &&
                buffer[5] == (byte)'R' &&
                buffer[6] == (byte)'Y')
            {
                loadCustomHeaderData(skipGameData: false, skipModData: true, buffer,
                    out int version_major, out int version_minor, out var _, out var _,out var _, out byte[] compressedMsgPackData, out var _, out var _, out var _);

                // Saves with major version 0 and minor version 1 to 4 are rejected; minor 0 or 5
                // and above pass.
                if (version_minor <= 4 && version_minor > 0 && version_major == 0)
                {
                    Debug.LogWarning($"Legacy save file with version: major={version_major}, minor={version_minor}");
                    return false;
                }

                // compressedMsgPackData holds exactly the bytes of the CompressedMsgPackData table
                // entry, and it is decompressed before deserializing.
                var msgpData = decompressByteArray(compressedMsgPackData, out var _);
                deserializeSavegame(ref data, msgpData);
            }
            else
            {
                //Backward compatibility.
                var msgpData = decompressByteArray(buffer, out var _);

                // A failed version probe is ignored, so deserialization is still attempted on the
                // decompressed data.
                try
                {
                    if (tryExtractLegacySaveFileVersion(msgpData, out int version_major, out int version_minor))
                    {
                        if (version_minor <= 4 && version_minor > 0 && version_major == 0)
                        {
                            Debug.LogWarning($"Legacy save file with version: major={version_major}, minor={version_minor}");
                            return false;
                        }
                    }
                }
                catch
                {
                    //IGNORE!!
                }

                deserializeSavegame(ref data, msgpData);
            }

            return true;
        }

        return false;
    }

    // The serializer's own LZ4 step; the package keeps it to itself.
    private delegate bool TryDecompressDelegate(ref MessagePackReader reader, IBufferWriter<byte> writer, MessagePackSerializerOptions options);
    /// <summary>
    /// The non-public method is looked up by reflection once, when SaveManager's static fields are
    /// initialized; the delegate's signature has to match that method for CreateDelegate to
    /// succeed.
    /// </summary>
    private static readonly TryDecompressDelegate tryDecompress = typeof(MessagePackSerializer)
        .GetMethod("TryDecompress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
        .CreateDelegate<TryDecompressDelegate>();

    /// <summary>
    /// Reads the major and minor version from the start of a decompressed legacy save file
    /// (a save file without the custom header).
    /// Returns false if they could not be found.
    /// </summary>
    public static bool tryExtractLegacySaveFileVersion(byte[] decompressedBuffer, out int versionMajor, out int versionMinor)
    {
        var options = GlobalStateManager.msgp_options_save_game;
        versionMajor = -1;
        versionMinor = -1;

        // Both outputs stay -1 unless the matching properties are found.
        var reader = new MessagePackReader(decompressedBuffer.AsMemory()) { CancellationToken = default(CancellationToken) };

        using Sequence<byte> decompressedBuffer2 = new Sequence<byte>();
        MessagePackReader scopedReader = reader;

        // If the data starts with MessagePack's own LZ4 block, it is expanded into the sequence
        // and the reader is cloned over that output; otherwise scopedReader keeps reading the
        // original buffer.
        if (tryDecompress(ref reader, decompressedBuffer2, options))
        {
            ReadOnlySequence<byte> data = decompressedBuffer2.AsReadOnlySequence;
            scopedReader = reader.Clone(in data);
        }

        if (scopedReader.TryReadNil())
        {
            return false;
        }

        // DepthStep applies the options' nesting-depth limit before the map is read.
        options.Security.DepthStep(ref scopedReader);
        IFormatterResolver formatterResolver = options.Resolver;

        // The top-level value must be a map whose keys are strings; ReadMapHeader throws on any
        // other type, and that error reaches the caller.
        int encounteredPropertyCount = scopedReader.ReadMapHeader();
        for (int i = 0; i < encounteredPropertyCount; i++)
        {
            ReadOnlySpan<byte> encodedProperty = CodeGenHelpers.ReadStringSpan(ref scopedReader);
            // Only a 17-byte property name can match. Each GetKey call consumes the next chunk of
            // the span, so the outer and inner checks compare successive parts of the name.
            if (encodedProperty.Length == 17)
            {
                if (AutomataKeyGen.GetKey(ref encodedProperty) == 8318822883449987431UL)
                {
                    switch (AutomataKeyGen.GetKey(ref encodedProperty))
                    {
                        case 8028336408121732969UL:
                            versionMajor = scopedReader.ReadInt32();
                            // continue moves on to the next map entry, so the major version must
                            // come before the minor one to be reported.
                            continue;
                        case 8029471104121597801UL:
                            versionMinor = scopedReader.ReadInt32();
                            // Returns as soon as the minor version is read; if no major version
                            // came first, versionMajor is still -1.
                            return true;
                        default:
                            // Any other property with a matching first chunk ends the search, as
                            // do the two returns below, so only properties at the start of the map
                            // are examined.
                            return false;
                    }
                }

                return false;
            }

            return false;
        }

        return false;
    }

    public static FileStream getSaveFileWriteStream(string filePath)
    {
        // Missing parent folders are created; FileMode.Create truncates an existing file.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
        FileStream file = File.Open(filePath, FileMode.Create);
        return file;
    }

    /// <summary>
    /// Writes a binary file to the filesystem.
    /// The input can be an uncompressed MessagePack buffer or/and a compressed msgpack buffer.
    /// </summary>
    public static void writeToFile(byte[] data, int dataSize, string filePath)
    {
        FileStream file = getSaveFileWriteStream(filePath);
        // Only the first dataSize bytes are written, so a buffer larger than its payload can be
        // passed.
        file.Write(data, 0, dataSize);
        file.Dispose();
    }

    /// <summary>
    /// Returns a byte buffer containing the contents of a file or null if the file does not exist.
    /// </summary>
    public static byte[] readFromFile(string filePath, string context)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }

        try
        {
            byte[] buffer;

            // FileShare.Read lets other readers open the file at the same time, but not writers.
            using (var fstream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var fileSize = (int)fstream.Length;
                buffer = new byte[fileSize];

                int numBytesToRead = (int)fstream.Length;
                int numBytesRead = 0;
                int tmp;
                // Read can return fewer bytes than asked for, so the loop keeps reading until it
                // returns 0.
                while ((tmp = fstream.Read(buffer, numBytesRead, numBytesToRead - numBytesRead)) > 0)
                {
                    numBytesRead += tmp;
                }

                // A zero-length file counts as absent, the same as a missing one.
                if (fileSize == 0)
                {
                    return null;
                }
            }

            return buffer;
        }
        catch (Exception e)
        {
            // context only labels the log message, e.g. "settings" or "save file".
            Debug.LogError("Could not read (existing) " + context + " file: " + e);
            return null;
        }
    }

    /// <summary>
    /// Serializable with public fields is what JsonUtility needs to write these fields in
    /// writeResumeFile.
    /// </summary>
    [Serializable]
    public record ParadoxResumeData
    {
        public string title;
        public string desc;
        public string date;
    }

    public static void writeResumeFile(string title, string worldname, DateTime date)
    {
        // The title keeps only its last path segment, split on both slash kinds, e.g.
        // "World_3\\auto" becomes "auto"; the date is written in 24-hour format.
        var pngJson = new ParadoxResumeData
        {
            title = title.Split('\\', '/').Last(),
            desc = worldname,
            date = date.ToString("yyyy-MM-dd HH:mm:ss")
        };

        // Always written to the same file name under the persistent data root, replacing any
        // earlier resume file.
        File.WriteAllText(Path.Combine(getPersistentDataPath(), "continue_game.json"), JsonUtility.ToJson(pngJson));
    }

    public static void removeResumeFile(string worldName, string savegameName)
    {
        // The file is deleted only if the stored resume entry equals Path.Combine(worldName,
        // savegameName) exactly, e.g. "World_3/auto" on systems using '/'.
        if (PlayerPrefs.GetString("resumeSaveFile") == Path.Combine(worldName, savegameName))
        {
            string jsonPath = Path.Combine(getPersistentDataPath(), "continue_game.json");
            if (File.Exists(jsonPath))
            {
                File.Delete(jsonPath);
            }
        }
    }

    public static byte[] serializeSavegame(CubeSavegame data)
    {
        return MessagePackSerializer.Serialize(data, GlobalStateManager.msgp_options_save_game);
    }

    public static void deserializeSavegame(ref CubeSavegame data, byte[] buffer)
    {
        data = MessagePackSerializer.Deserialize<CubeSavegame>(buffer, GlobalStateManager.msgp_options_save_game);
    }

    /// <summary>
    /// Caller must allocate the outputted buffer!
    /// </summary>
    public static byte[] compressByteArrayInPlace(byte[] data, out ulong compressedDataSizeOut)
    {
        // The native call gets the array and its full length and returns the compressed size; the
        // same array is returned, so callers should use only its first compressedDataSizeOut
        // bytes.
        compressedDataSizeOut = GameRoot.savegameManager_serializeInPlace(data, (ulong)data.Length);
        return data;
    }

    public static byte[] decompressByteArray(byte[] data, out ulong decompressedDataSizeOut)
    {
        // The native library first reports the output size, then an array of that size is filled.
        ulong buffer_size = GameRoot.decompressZSTD_getRequiredBufferSize(data, (ulong)data.Length);
        var output_buffer = new byte[buffer_size];
        uint errorCode = 0;
        decompressedDataSizeOut = 0;
        int status = (int)GameRoot.decompressZSTD(data, (ulong)data.Length, output_buffer, buffer_size, ref errorCode, ref decompressedDataSizeOut);

        // Status 0 is only logged; the full-size buffer is returned anyway, and
        // decompressedDataSizeOut tells how much of it was written.
        if (status == 0)
        {
            Debug.LogError("decompressZSTD FAILED, errorCode: " + errorCode + ", decompressedDataSizeOut: " + decompressedDataSizeOut);
        }

        return output_buffer;
    }

    public static string getSaveWorldFolderName(string worldName, int worldIdentifier)
    {
        // e.g. ("Alpha", 7) gives "Alpha_7".
        return $"{worldName}{'_'}{worldIdentifier}";
    }

    public static string getSaveFileName(string worldName, int worldIdentifier, string saveName)
    {
        // e.g. ("Alpha", 7, "save1") gives "Alpha_7/save1" where the separator is '/'.
        return $"{getSaveWorldFolderName(worldName, worldIdentifier)}{Path.DirectorySeparatorChar}{saveName}";
    }

    public static string getDedicatedSaveFileName(string worldName, string saveName)
    {
        // Dedicated-server paths leave out the world identifier, e.g. "Alpha/save1".
        return $"{worldName}{Path.DirectorySeparatorChar}{saveName}";
    }

    public static string removeIllegalCharactersForSaveAndWorldNames(string baseStr)
    {
        // Keeps only ASCII letters and digits, e.g. "My World #2!" becomes "MyWorld2"; a name with
        // none of them becomes an empty string.
        return Regex.Replace(baseStr, "[^a-zA-Z0-9]", string.Empty);
    }

    /// <summary>
    /// These values are written as Int32 ids in the table of contents; loadCustomHeaderData stores
    /// ids it does not know but never reads them.
    /// </summary>
    public enum SavegameTocIds : int
    {
        Invalid = 0,
        CompressedMsgPackData = 1,
        PreviewImage = 2, //DEPRECATED
        TotalPlayTimeSeconds = 3,
        MapSeed = 4,
        ModData = 5
    }

    public static void writeSaveFile(BinaryWriter bw, byte[] compressedMsgPackData, ulong compressedMsgPackDataSize, bool isAutoSave, ulong totalPlayTime_seconds, long mapSeed, byte[] modData, ulong modDataSize)
    {
        if (compressedMsgPackDataSize > int.MaxValue)
        {
            Debug.LogError("writeCustomHeaderData: compressedMsgPackDataSize too large!");
        }

        // The reader reads the four version fields as Int32 values; together with the 8 prefix
        // bytes, the flag byte and 39 padding bytes that makes 8 + 16 + 1 + 39 = 64 bytes.
        int headerSize = 64;
        // BinaryWriter writes each char in its encoding; the reader expects one byte per letter.
        bw.Write('F');
        bw.Write('O');
        bw.Write('U');
        bw.Write('N');
        bw.Write('D');
        bw.Write('R');
        bw.Write('Y');
        bw.Write((byte)0); //reserved

        bw.Write(ResourceDB.resourceLinker.version_major);
        bw.Write(ResourceDB.resourceLinker.version_minor);
        bw.Write(ResourceDB.resourceLinker.version_revision);
        bw.Write(BuildInfo.kRevision);
        bw.Write((byte)(isAutoSave ? 1 : 0));

        //padding
        for (int i = 0; i < 39; i++)
        {
            bw.Write((byte)0);
        }

        // Four entries are written; PreviewImage is never among them.
        int TOC_numEntries = 4;
        bw.Write(TOC_numEntries);

        // With 4 entries this is 64 + 4 + 4 * 12 = 116, the offset of the first data block. With
        // 1000 compressed bytes, playtime then starts at 1116, the map seed at 1124 and the mod
        // data at 1132.
        int cursor = headerSize + sizeof(int) + TOC_numEntries * sizeof(int) * 3; //Data beginnt direkt nach Daten-Header. TOC startet nach fester Header + TOC-num
        bw.Write((int)SavegameTocIds.CompressedMsgPackData);
        bw.Write(cursor);
        bw.Write((int)compressedMsgPackDataSize);
        cursor += (int)compressedMsgPackDataSize;
        bw.Write((int)SavegameTocIds.TotalPlayTimeSeconds);
        bw.Write(cursor);
        bw.Write(8);
        cursor += 8;
        bw.Write((int)SavegameTocIds.MapSeed);
        bw.Write(cursor);
        bw.Write(8);
        cursor += 8;
        bw.Write((int)SavegameTocIds.ModData);
        bw.Write(cursor);
        bw.Write((int)modDataSize);
        cursor += (int)modDataSize;

        // The blocks must follow in the same order as their table entries, because the offsets
        // above assume them back to back.
        bw.Write(compressedMsgPackData, 0, (int)compressedMsgPackDataSize);
        bw.Write(totalPlayTime_seconds);
        bw.Write(mapSeed);
        bw.Write(modData, 0, (int)modDataSize);
    }

    public static void loadCustomHeaderData(
        bool skipGameData,
        bool skipModData,
        byte[] data,
        out int version_major, out int version_minor, out int version_revision, out int version_cl,
        out bool isAutoSave,
        out byte[] compressedMsgPackData,
        out ulong totalPlaytimeSeconds,
        out long mapSeed,
        out byte[] modData)
    {
        using (MemoryStream ms = new MemoryStream(data))
        {
            var br = new BinaryReader(ms);
            // This reads the 64-byte layout written by writeSaveFile field by field; callers check
            // the magic bytes beforehand.
            br.ReadBytes(7); //skip "FOUNDRY"
            br.ReadByte(); //skip reserved
            version_major = br.ReadInt32();
            version_minor = br.ReadInt32();
            version_revision = br.ReadInt32();
            version_cl = br.ReadInt32();
            byte isAutoSaveByte = br.ReadByte();
            isAutoSave = isAutoSaveByte == 1;
            _ = br.ReadBytes(39); //skip padding

            int TOC_numEntries = br.ReadInt32();

            // Each entry maps an id to (offset, size). Add throws if an id appears twice.
            var lookupTable = new Dictionary<SaveManager.SavegameTocIds, KeyValuePair<int, int>>();

            for (int i = 0; i < TOC_numEntries; i++)
            {
                int id = br.ReadInt32();
                int dataOffset = br.ReadInt32();
                int dataSize = br.ReadInt32();
                lookupTable.Add((SavegameTocIds)id, new KeyValuePair<int, int>(dataOffset, dataSize));
            }

            if (!skipGameData)
            {
                if (lookupTable.TryGetValue(SaveManager.SavegameTocIds.CompressedMsgPackData, out var val))
                {
                    // Checked before seeking, so an offset or size that is negative or beyond the
                    // file throws instead of reading past the end.
                    if (!isTocEntryInRange(val, ms.Length))
                    {
                        throw new InvalidDataException("Save file game data entry lies outside of the file.");
                    }
                    ms.Seek(val.Key, SeekOrigin.Begin);
                    compressedMsgPackData = new byte[val.Value];
                    // MemoryStream.Read returns all requested bytes here, because the range check
                    // above ensures they exist.
                    ms.Read(compressedMsgPackData, 0, val.Value);
                }
                else
                {
                    compressedMsgPackData = null;
                }
            }
            else
            {
                compressedMsgPackData = null;
            }

            //NOTE: This is guaranteed to exist. For legacy save games it's zero!
            if (lookupTable.TryGetValue(SaveManager.SavegameTocIds.TotalPlayTimeSeconds, out var totalPlayTimeValues))
            {
                ms.Seek(totalPlayTimeValues.Key, SeekOrigin.Begin);
                // Reads 8 bytes at the stored offset; the size field of this entry is not used.
                BinaryReader br2 = new BinaryReader(ms);
                totalPlaytimeSeconds = br2.ReadUInt64();
            }
            else
            {
                totalPlaytimeSeconds = 0;
            }

            //NOTE: This is guaranteed to exist. For legacy save games it's zero!
            if (lookupTable.TryGetValue(SaveManager.SavegameTocIds.MapSeed, out var mapSeedValues))
            {
                ms.Seek(mapSeedValues.Key, SeekOrigin.Begin);
                BinaryReader br3 = new BinaryReader(ms);
                mapSeed = br3.ReadInt64();
            }
            else
            {
                mapSeed = 0;
            }

            // Mod data is read only when the caller asks for it, which tryGetModData does.
            if (!skipModData)
            {
                if (lookupTable.TryGetValue(SaveManager.SavegameTocIds.ModData, out var modDataValues))
                {
                    if (!isTocEntryInRange(modDataValues, ms.Length))
                    {
                        throw new InvalidDataException("Save file mod data entry lies outside of the file.");
                    }
                    ms.Seek(modDataValues.Key, SeekOrigin.Begin);
                    modData = new byte[modDataValues.Value];
                    ms.Read(modData, 0, modDataValues.Value);
                }
                else
                {
                    modData = null;
                }
            }
            else
            {
                modData = null;
            }
        }
    }

    private static bool isTocEntryInRange(KeyValuePair<int, int> entry, long length)
    {
        // Written as a subtraction so offset + size cannot overflow, e.g. length 100, offset 90:
        // size 10 passes and size 11 fails.
        return entry.Key >= 0 && entry.Value >= 0 && entry.Key <= length - entry.Value;
    }
}
