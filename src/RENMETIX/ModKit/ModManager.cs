/*
 * Discovers mods from a local folder and from workshop folders, reconciles them with the saved
 * load order in modList.json, and loads the enabled ones with their dependencies first. Preloading
 * fills dict_modsByIdentifier with the first mod found for each identifier. The mod list then
 * decides order and enabled state, and each successful load is appended to mods. loadMods must run
 * before getModListEntries, setModListEntries or the comparison methods give meaningful answers,
 * because they read this shared static state. Comparing against a save game's or server's mod data
 * sorts each mod into a state that says whether it matches, must be enabled, must be disabled or
 * is missing.
 */
using RENMETIX.ModKit;
using MessagePack;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Scripting;

namespace RENMETIX.ModKit
{
    /// <summary>
    /// Persisted load order, written as indented JSON. Newtonsoft serializes public fields by
    /// default, so only mods reaches the file, and filePath is assigned after loading instead.
    /// </summary>
    public sealed class ModList
    {
        /// <summary>
        /// Null means the list has no place on disk, and save then writes nothing.
        /// </summary>
        private string filePath = null;

        /// <summary>
        /// Preserve keeps this parameterless constructor in stripped builds, so JSON
        /// deserialization can still create instances.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public ModList()
        {
            // needed for serialization
        }

        /// <summary>
        /// Returns false without writing when filePath is unset. Otherwise the whole list
        /// overwrites the file, and the folder is created first so a missing mods folder does not
        /// stop the write.
        /// </summary>
        public bool save()
        {
            if (filePath == null)
            {
                return false;
            }

            // Make sure directory exists first!
            string directoryPath = System.IO.Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(filePath, json);
            return true;
        }

        /// <summary>
        /// Returns the list stored in folder/modList.json, or an empty list bound to that same path
        /// when no file exists. The empty list is not written until save is called.
        /// </summary>
        public static ModList loadFromOrDefault(string folder)
        {
            string modListPath = getModListPath(folder);
            if (!File.Exists(modListPath))
            {
                var newModList = new ModList();
                newModList.mods = new ModList.Entry[0];
                newModList.filePath = modListPath;
                return newModList;
            }

            string json = File.ReadAllText(modListPath);
            // filePath is assigned after deserializing because the JSON never contains it.
            var modList = JsonConvert.DeserializeObject<ModList>(json);
            modList.filePath = modListPath;
            return modList;
        }

        // Stored mods from file in order they should be loaded.
        // Every mod that will be loaded should be stored here.
        public ModList.Entry[] mods = new ModList.Entry[]
        {
        };

        /// <summary>
        /// One mod's slot in the load order; identifier matches the key preloaded mods are
        /// registered under.
        /// </summary>
        [System.Serializable]
        public struct Entry
        {
            public string identifier;
            /// <summary>
            /// Zero marks a mod that did not come from the workshop.
            /// </summary>
            public ulong workshopFileId;
            public bool enabled;
        }
        private static string getModListPath(string folder) => Path.Combine(folder, "modList.json");
    }

    /// <summary>
    /// Static registry of discovered and loaded mods. All of its state lives for the whole process
    /// and is shared by every caller.
    /// </summary>
    public static class ModManager
    {
        /// <summary>
        /// One list reused by every comparison: each call clears it, so results returned earlier
        /// change when the next comparison runs.
        /// </summary>
        private static List<ModManager.ModCompareResult> cached_modCompareResults = new List<ModManager.ModCompareResult>();
        /// <summary>
        /// Holds only mods whose tryLoad succeeded, in the order they finished loading, so
        /// dependencies come before dependents.
        /// </summary>
        private static List<Mod> mods = new List<Mod>();
        private static ModList modList = null;
        /// <summary>
        /// Every preloaded mod, loaded or not, keyed by identifier; only preloadMod adds to it.
        /// </summary>
        private static Dictionary<string, Mod> dict_modsByIdentifier = new Dictionary<string, Mod>();
        /// <summary>
        /// Set as soon as loading of the first mod begins, even if that load then fails.
        /// </summary>
        private static bool _hasAttemptedToLoadAnyMods = false;

        /// <summary>
        /// Coroutine that preloads local mods and then workshop mods, merges them into the saved
        /// order, and writes the order back. It then loads the enabled mods, hands the loaded ones
        /// to the settings manager, and finally waits for startup before sending telemetry.
        /// </summary>
        public static IEnumerator loadMods(string path)
        {
            Dictionary<ulong, string> workshopFolders = WorkshopModManager.getWorkshopModFolders();

            // Stops only when neither source exists; a missing local folder alone still lets
            // workshop mods load.
            if (!Directory.Exists(path) && workshopFolders == null)
            {
                Dbg.LogWarning("Could not find mod directory: " + path);
                yield break;
            }

            // Collects the identifiers of preloaded mods, not folder paths. Any identifiers still
            // in it after the saved list has been walked belong to newly found mods.
            var loadedModFolders = new HashSet<string>();

            if (Directory.Exists(path))
            {
                Dbg.Log("Loading Mods from: " + Path.GetFullPath(path));

                string[] folders = Directory.GetDirectories(path);
                foreach (string modFolder in folders)
                {
                    // Local folders pass workshop id 0. Because they are preloaded first, they win
                    // any identifier clash with a workshop copy.
                    preloadMod(loadedModFolders, modFolder, 0);
                }
            }

            if (workshopFolders != null)
            {
                Dbg.Log("Loading workshop mods");
                foreach (KeyValuePair<ulong, string> kvp in workshopFolders)
                {
                    preloadMod(loadedModFolders, kvp.Value, kvp.Key);
                }
            }


            // The list file lives in the local mods folder, even when that folder is missing and
            // only workshop mods were found.
            modList = ModList.loadFromOrDefault(path);

            // update workshop file ids if any.
            for (int i = 0; i < modList.mods.Length; i++)
            {
                var modEntry = modList.mods[i];
                string modIdentifier = modEntry.identifier;
                ulong modWorkshopFileId = modEntry.workshopFileId;
                // Workshop ids move in one direction per mod. A mod preloaded from the workshop
                // overwrites the stored id, while a local mod adopts a nonzero stored id. For
                // example, a stored 0 for a workshop mod with id 42 becomes 42, and a stored 42
                // for a local mod sets that mod's id to 42.
                if (dict_modsByIdentifier.TryGetValue(modIdentifier, out Mod mod))
                {
                    if (mod.workshopFileId != 0)
                    {
                        // Workshop mods keep their workshop file IDs no matter what.
                        modWorkshopFileId = mod.workshopFileId;
                    }
                    else if (modWorkshopFileId != 0)
                    {
                        mod.setWorkshopFileId(modWorkshopFileId);
                    }
                }

                // Entry is a struct, so the updated copy has to be written back into the array.
                modList.mods[i] = new ModList.Entry()
                {
                    identifier = modIdentifier,
                    enabled = modEntry.enabled,
                    workshopFileId = modWorkshopFileId
                };
            }


            // Saved entries keep their order, and they stay even when their mod was not found this
            // time, so an absent mod keeps its place.
            var requestedOrder = new List<ModList.Entry>(loadedModFolders.Count);
            foreach (ModList.Entry entry in modList.mods)
            {
                requestedOrder.Add(entry);
                loadedModFolders.Remove(entry.identifier);
            }

            if (loadedModFolders.Count > 0)
            {
                // Mods that were found but are not yet listed are appended as enabled, in the
                // set's iteration order, which HashSet does not define.
                foreach (string unloadedModIdentifier in loadedModFolders)
                {
                    ulong workshopId = 0;
                    if(dict_modsByIdentifier.TryGetValue(unloadedModIdentifier, out Mod mod))
                    {
                        workshopId = mod.workshopFileId;
                    }

                    requestedOrder.Add(new ModList.Entry()
                    {
                        identifier = unloadedModIdentifier,
                        enabled = true,
                        workshopFileId = workshopId
                    });
                }
            }

            // Writes the merged order to modList.json before any mod loads.
            setModListEntries(requestedOrder.ToArray());
                
            // loadedMods is shared across all entries, so a mod reached both as a dependency and
            // as its own entry loads only once. checkedMods is reset for each entry's dependency
            // walk.
            var loadedMods = new HashSet<Mod>();
            var checkedMods = new HashSet<Mod>();
            foreach (ModList.Entry entry in requestedOrder)
            {
                // Disabled entries and entries with no preloaded mod are skipped.
                if (!entry.enabled || !dict_modsByIdentifier.TryGetValue(entry.identifier, out Mod mod))
                {
                    continue;
                }

                // initialize all mods so we know if a depedency is loaded
                mod.enable();
                checkedMods.Clear();
                // A mod whose dependency chain is missing, disabled or cyclic is left unloaded,
                // though enable was already called on it above.
                if(checkModDependencies(mod, requestedOrder, checkedMods, mod.modInfo.identifier) == false)
                {
                    continue;
                }

                // Yielding the nested enumerator makes Unity's coroutine runner step through the
                // dependency loads in sequence.
                yield return loadModAfterDependencies(mod, loadedMods);
            }

            // Receives only mods that loaded successfully.
            ModSettingsManager.processMods(ModManager.mods);

            // Wait until startup is done before sending telemetry data.

            float timeWaitedForStartup = 0;
            float timeOutDuration = 5;

            // Polls every 0.1 seconds of real time and gives up after about five seconds of
            // accumulated waiting.
            while (!FoundryParadoxWrapper.isStartupDone())
            {
                if (timeWaitedForStartup > timeOutDuration) break;
                
                yield return new WaitForSecondsRealtime(0.1f);
                timeWaitedForStartup += 0.1f;
            }

            // Startup is checked again so that a timeout still sends telemetry if startup finished
            // during the last wait.
            if (FoundryParadoxWrapper.isStartupDone())
            {
                FoundryParadoxWrapper.sendMod();
            }
            else
            {
                Debug.Log("Mod Telemetry could not be sent, Context was not yet initialized.");
            }
        }

        /// <summary>
        /// Registers one folder's mod under its identifier and records that identifier in the
        /// caller's set. Legacy-format local folders, failed preloads and duplicate identifiers are
        /// skipped, and the first registration of an identifier wins.
        /// </summary>
        private static void preloadMod(HashSet<string> set_modIdentifiersToAdd, string modFolder, ulong workshopFileId)
        {
            // The legacy check applies only to local folders; workshop folders always go straight
            // to tryPreLoadFrom.
            if (workshopFileId == 0 && Mod.isLegacyMod(modFolder))
            {
                Debug.Log("Skipping legacy mod: " + modFolder);
                return;
            }

            if(!Mod.tryPreLoadFrom(modFolder, workshopFileId, out Mod mod))
            {
                return;
            }

            if(dict_modsByIdentifier.TryGetValue(mod.modInfo.identifier, out Mod conflictingMod))
            {
                Debug.Log("Mod '" + mod.modInfo.identifier + "' already loaded. Ignoring.");
                return;
            }

            dict_modsByIdentifier[mod.modInfo.identifier] = mod;
            set_modIdentifiersToAdd.Add(mod.modInfo.identifier);
        }

        /// <summary>
        /// Tries to load one mod and adds it to mods on success. A false result is only logged,
        /// while a thrown exception is logged and also marks the mod as errored.
        /// </summary>
        public static IEnumerator loadMod(Mod mod)
        {
            try
            {

                if (mod.tryLoad())
                {
                    mods.Add(mod);
                    Dbg.Log("Mod successfully loaded: " + mod.modInfo.identifier);
                    yield break;
                }
                else
                {
                    Dbg.LogError("Error Loading mod from: " + mod.sourceFolder);
                }
            }
            catch (Exception err)
            {
                Dbg.LogError(string.Format("Could not load Mod:{0}\nError:{1}", mod.sourceFolder, err));
                mod.markError();
            }
        }

        /// <summary>
        /// Loads depth-first, so each dependency found in the registry loads before the mod itself.
        /// The mod is marked in loadedMods before its dependencies are visited, which stops a cycle
        /// instead of recursing forever. Dependencies that were never preloaded are passed over.
        /// </summary>
        static IEnumerator loadModAfterDependencies(Mod mod, HashSet<Mod> loadedMods)
        {
            if (loadedMods.Contains(mod))
            {
                yield break;
            }
            loadedMods.Add(mod);

            // Load any deps first
            foreach (string modDepIdentifier in mod.modInfo.dependsOn)
            {
                if (dict_modsByIdentifier.TryGetValue(modDepIdentifier, out Mod modDep))
                {
                    yield return loadModAfterDependencies(modDep, loadedMods);
                }
            }

            _hasAttemptedToLoadAnyMods = true;
            yield return loadMod(mod);
        }

        /// <summary>
        /// Classifies each mod in modDataList against this session and reports whether anything
        /// differs. Example: the data lists A and B, A is preloaded and enabled, B was never found,
        /// and active mod C is absent from the data. The results are A Valid, B Missing and C
        /// Disable, and the method returns true; with ignoreModsToDisable it still returns true
        /// because of B.
        /// </summary>
        public static bool compareModListToActiveMods(bool isForServerJoin, bool ignoreModsToDisable, List<ModDataSerialization.ModData> modDataList, out List<ModManager.ModCompareResult> results)
        {
            cached_modCompareResults.Clear();
            results = cached_modCompareResults;
            bool hasMismatch = false;

            foreach (ModDataSerialization.ModData modData in modDataList)
            {
                if (!dict_modsByIdentifier.TryGetValue(modData.identifier, out Mod mod))
                {
                    results.Add(new ModManager.ModCompareResult
                    {
                        identifier = modData.identifier,
                        workshopFileId = modData.workshopFileId,
                        displayName = modData.displayName,
                        state = ModCompareResult.State.Missing
                    });
                    hasMismatch = true;
                    continue;
                }

                // A mod that was found but is disabled counts as a mismatch, with state Enable.
                if (!mod.isEnabled)
                {
                    results.Add(new ModManager.ModCompareResult
                    {
                        identifier = modData.identifier,
                        workshopFileId = modData.workshopFileId,
                        displayName = modData.displayName,
                        state = ModCompareResult.State.Enable
                    });
                    hasMismatch = true;
                    continue;
                }

                results.Add(new ModManager.ModCompareResult
                {
                    identifier = modData.identifier,
                    workshopFileId = modData.workshopFileId,
                    displayName = modData.displayName,
                    state = ModCompareResult.State.Valid
                });
            }

            // The reverse check covers only successfully loaded mods. Client-only mods never need
            // to match, and server-only mods are exempt when joining a server.
            foreach (Mod mod in mods)
            {
                if (mod.modInfo.isClientOnly)
                {
                    continue;
                }

                if (isForServerJoin && mod.modInfo.isServerOnly)
                {
                    continue;
                }

                // If it is not in results, it is not in the save game, so we should disable it.
                if (!results.Any(x => x.identifier == mod.modInfo.identifier))
                {
                    results.Add(new ModManager.ModCompareResult
                    {
                        identifier = mod.modInfo.identifier,
                        workshopFileId = mod.workshopFileId,
                        displayName = mod.modInfo.displayName,
                        state = ModCompareResult.State.Disable
                    });
                    // Each active mod absent from the data is listed as Disable, but it counts as
                    // a mismatch only when the caller does not ignore such mods.
                    if (!ignoreModsToDisable)
                    {
                        hasMismatch = true;
                    }
                }
            }

            return hasMismatch;
        }

        /// <summary>
        /// Reads the mod data stored with a save game and compares it with isForServerJoin set to
        /// false. It returns false with null results when the save has no mod data or anything
        /// throws, so false alone does not mean the mods match.
        /// </summary>
        public static bool compareSaveGameToModList(string saveGameName, bool isCloudsave, bool ignoreModsToDisable, out List<ModManager.ModCompareResult> results)
        {
            try
            {
                var saveDir = isCloudsave
                    ? SaveManager.getFolderPathSavegamesCloud()
                    : SaveManager.getFolderPathSavegames();

                // The save is addressed as the chosen save folder joined with saveGameName.
                if (!SaveManager.tryGetModData(saveDir + Path.DirectorySeparatorChar + saveGameName, out byte[] modData))
                {
                    Debug.Log("Mod data not found for save game: " + saveGameName);
                    results = null;
                    return false;
                }

                List<ModDataSerialization.ModData> modDataList = new List<ModDataSerialization.ModData>();
                ModDataSerialization.tryDeserialize(modData, modDataList, null);
                return compareModListToActiveMods(isForServerJoin: false, ignoreModsToDisable, modDataList, out results);
            }
            catch (System.Exception error)
            {
                Debug.LogError(error.ToString());
                results = null;
                return false;
            }
        }

        /// <summary>
        /// Draws a heading, then each loaded mod's own editor, indented until the scope is disposed
        /// at the end of the method.
        /// </summary>
        public static void drawEditor(EditorGUI gui)
        {
            gui.Text("Mods:");
            using var indentationScope = gui.AutoIndent();

            foreach (Mod mod in mods)
            {
                mod.drawEditor(gui);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later loads and can change its
        /// contents.
        /// </summary>
        public static List<Mod> getAllMods() => mods;
        [NoStrip] // Need to preserve method because windpane target may not be used by any other scripts.
        public static bool tryGetMod(string identifier, out Mod mod) => dict_modsByIdentifier.TryGetValue(identifier, out mod);

        public static bool hasAttemptedToLoadAnyMods() => _hasAttemptedToLoadAnyMods;


        /// <summary>
        /// Shuts down only mods that loaded; preloaded mods that never loaded are not called.
        /// </summary>
        public static void shutdown()
        {
            foreach (Mod mod in mods)
            {
                mod.shutdown();
            }
        }

        /// <summary>
        /// Requires loadMods to have loaded the list first; before that, modList is null.
        /// </summary>
        public static ModList.Entry[] getModListEntries() => modList.mods;
        /// <summary>
        /// Replaces the whole order and writes it to disk immediately.
        /// </summary>
        public static void setModListEntries(ModList.Entry[] entries)
        {
            modList.mods = entries;
            modList.save();
        }

        /// <summary>
        /// Yields preloaded mods in mod-list order, enabled or not, and skips entries whose mod was
        /// not found. It yields nothing before the list is loaded.
        /// </summary>
        public static IEnumerable<Mod> eachAvailableMod()
        {
            if (modList == null)
            {
                yield break;
            }

            foreach (var modEntry in modList.mods)
            {
                if (dict_modsByIdentifier.TryGetValue(modEntry.identifier, out Mod mod))
                {
                    yield return mod;
                }
            }
        }

        //recursively checks if the mod has any dependencies that are not loaded
        private static bool checkModDependencies(Mod mod, List<ModList.Entry> modListEntries, HashSet<Mod> visited, string errorIdentifier)
        {
            // Walks the dependency graph from mod. visited holds the chain currently being
            // descended, so meeting a mod already on it means a cycle. errorIdentifier stays the
            // root mod's identifier, so every log names the mod that will not load. Example: A
            // depends on B and B depends on A. Checking A adds A, checking B adds B, and B's
            // dependency A is then found in visited, so A is rejected.
            if (visited.Contains(mod))
            {
                Debug.Log("Mod " + errorIdentifier + " has a cyclic dependency.");
                return false;
            }
            
            // A mod with no dependencies passes. This test comes after the cycle test, so a
            // repeated mod is still caught.
            if(mod.modInfo.dependsOn == null || mod.modInfo.dependsOn.Length == 0)
            {
                return true;
            }
            
            foreach (var dependency in mod.modInfo.dependsOn)
            {
                //check if the dependency is in the modList
                if(!dict_modsByIdentifier.TryGetValue(dependency, out Mod dependencyMod))
                {
                    Debug.Log("Mod " + errorIdentifier + " depends on " + dependency + " which is not loaded.");
                    return false;
                }

                // A dependency with no entry passes this test; only an entry that exists and is
                // disabled fails it.
                foreach (var modEntry in modListEntries)
                {
                    if (modEntry.identifier == dependency)
                    {
                        if (modEntry.enabled)
                        {
                            break;
                        }

                        Debug.Log("Mod " + errorIdentifier + " depends on " + dependency + " which is not enabled.");
                        return false;
                    }
                }

                // The mod stays on the chain only while its dependency is checked and is taken off
                // after success. A shared dependency reached along two paths is therefore not
                // mistaken for a cycle.
                visited.Add(mod);
                bool success = checkModDependencies(dependencyMod, modListEntries, visited, errorIdentifier);
                if (!success)
                {
                    return false;
                }
                visited.Remove(mod);
            }

            return true;
        }

        /// <summary>
        /// One row of a comparison: which mod it is and which state it was given.
        /// </summary>
        public struct ModCompareResult
        {
            public string identifier;
            public ulong workshopFileId;
            public string displayName;
            public State state;

            /// <summary>
            /// Valid means listed and enabled here; Disable means active here but absent from the
            /// compared data; Enable means found here but disabled; Missing means not found here at
            /// all.
            /// </summary>
            public enum State
            {
                Valid,
                Disable,
                Enable,
                Missing
            }
        }
    }

    /// <summary>
    /// Forwards the system's editor drawing to ModManager.drawEditor, which lists each loaded mod.
    /// </summary>
    public sealed class ModManagerInspectorSystem : SystemManager.System
    {
        public override void DrawEditor(EditorGUI gui)
        {
            ModManager.drawEditor(gui);
        }
    }
}
