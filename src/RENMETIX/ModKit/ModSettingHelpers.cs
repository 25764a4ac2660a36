using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Sirenix.Utilities;
using UnityEngine;

namespace RENMETIX.ModKit
{
    public sealed class ModSettings
    {
        public bool hasGroups => list_orderedGroups.Count > 0;

        public bool hasVisibleGroups
        {
            get
            { 
                if (hasGroups is false)
                {
                    return false;
                }
                
                foreach (var group in list_orderedGroups)
                {
                    if (group.hidden is false)
                    {
                        return true;
                    }
                }
                
                return false;
            }
        }

        public ModSettings(string modIdentifier)
        {
            this.modIdentifier = modIdentifier;
        }
        
        public Group getOrCreateGroup(
            string identifier,
            string title = null,
            string description = null,
            int? sortingOrder = null
        )
        {
            if (dict_groupsByIdentifier.TryGetValue(identifier, out var value))
            {
                return value;
            }

            value = new Group(this)
            {
                identifier = identifier,
                title = title ?? identifier,
                description = description ?? string.Empty,
                sortingOrder = sortingOrder ?? getNextSortingOrderIndex(),
                hidden = true,
            };
            list_orderedGroups.Add(value);
            dict_groupsByIdentifier[identifier] = value;
            return value;
        }

        private int getNextSortingOrderIndex()
        {
            var sortingOrder = 0;
            foreach (var group in list_orderedGroups)
            {
                if (group.sortingOrder >= sortingOrder)
                {
                    sortingOrder = group.sortingOrder + 1;
                }
            }
            return sortingOrder;
        }

        public Group this[string groupIdentifier]
        {
#if RELEASE
            [NoStrip]
#endif
            get
            {
                if (dict_groupsByIdentifier.TryGetValue(groupIdentifier, out var group))
                {
                    return group;
                }
                throw new Exception("ModSettings.Group with identifier '" + groupIdentifier + "' not found");
            }
        }
        
        public List<Group> getAllGroups()
        {
            return list_orderedGroups;
        }
        
        internal List<Group> getGroupsWithServerSyncSettings()
        {
            return list_serverSyncGroups;
        }

        internal List<Group> getGroupsWithSaveLockedSettings()
        {
            return list_saveLockedSyncGroups;
        }
        
        internal void postprocessGroups()
        {
            list_orderedGroups.Sort((x, y) =>
            {
                return x.sortingOrder != y.sortingOrder
                    ? x.sortingOrder.CompareTo(y.sortingOrder)
                    : x.title.CompareTo(y.title);
            });
            
            foreach (var group in list_orderedGroups)
            {
                group.sortSettings();
                
                if (group.hasServerSyncSettings)
                {
                    list_serverSyncGroups.Add(group);
                }
                
                if (group.hasSaveLockedSettings)
                {
                    list_saveLockedSyncGroups.Add(group);
                }

                if (group.hasNonSaveLockedSyncSettings)
                {
                    list_nonSaveLockedGroups.Add(group);
                }
            }
        }

        internal bool tryLoadFromFile(string path)
        {
            if (File.Exists(path) is false)
            {
                return false;
            }
            
            Group group = null;
            
            Debug.Log($"Loading mod settings file from '{path}'");
            var lines = File.ReadAllLines(path);
            foreach (var inputLine in lines)
            {
                var line = inputLine.Trim();
                
                if(string.IsNullOrEmpty(line) || line.StartsWith("#"))
                {
                    continue;
                }
                
                if (line.StartsWith("["))
                {
                    if (line.EndsWith("]") is false)
                    {
                        continue;
                    }
                    
                    var groupIdentifier = line.Substring(1, line.Length - 2).Trim();
                    if(dict_groupsByIdentifier.TryGetValue(groupIdentifier, out group) is false)
                    {
                        Debug.Log($"Group '{groupIdentifier}' not found in mod settings file '{path}'");
                        group = null;
                    }
                }
                
                if(group is null)
                {
                    continue;
                }
                
                var keyValue = line.Split(keyValueSeparators, 2);
                if (keyValue.Length != 2)
                {
                    continue;
                }

                var settingIdentifier = keyValue[0].Trim();
                if(group.tryGetSetting(settingIdentifier, out var setting) is false)
                {
                    continue;
                }
                
                var value = keyValue[1].Trim();
                setting.load(value);
            }

            return true;
        }

        internal void saveToPath(string path)
        {
            savePath = path;
            
            if(list_orderedGroups is null || list_orderedGroups.Count == 0)
            {
                return;
            }
            
            Debug.Log($"Saving mod settings to '{path}'");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            
            save();
        }

        internal void save()
        {
            if(string.IsNullOrEmpty(savePath))
            {
                return;
            }
            
            using var writer = new StreamWriter(savePath, append: false, Encoding.UTF8);
            foreach (var group in list_orderedGroups)
            {
                writer.WriteLine();
                writer.WriteLine();
                group.save(writer);
            }
        }

        private List<Group> list_orderedGroups = new List<Group>();
        private Dictionary<string, Group> dict_groupsByIdentifier = new Dictionary<string, Group>();
        private List<Group> list_serverSyncGroups = new List<Group>();
        private List<Group> list_saveLockedSyncGroups = new List<Group>();
        private List<Group> list_nonSaveLockedGroups = new List<Group>();
        
        private string savePath;
        private string modIdentifier;
        
        private readonly char[]keyValueSeparators = { '=' };

        public sealed class Group
        {
            public string identifier;
            public string title;
            public string description;
            public int sortingOrder;
            public bool hidden;
            public bool hasServerSyncSettings => list_serverSyncSettings.Count > 0;
            public bool hasSaveLockedSettings => list_saveLockedSettings.Count > 0;
            public bool hasNonSaveLockedSyncSettings => list_nonSaveLockedSettings.Count > 0;

            public string fullIdentifier => modSettings.modIdentifier + ":" + identifier;

            public List<ModSettingBase> getAllSettings()
            {
                return list_orderedSettings;
            }

            internal List<ModSettingBase> getServerSyncSettings()
            {
                return list_serverSyncSettings;
            }
            
            internal List<ModSettingBase> getSaveLockedSettings()
            {
                return list_saveLockedSettings;
            }

            public bool tryGetSetting(string settingIdentifier, out ModSettingBase setting)
            {
                return dict_settingsByIdentifier.TryGetValue(settingIdentifier, out setting);
            }
            
            public ModSettingBase this[string settingIdentifier]
            {
#if RELEASE
                [NoStrip]
#endif
                get
                {
                    if (dict_settingsByIdentifier.TryGetValue(settingIdentifier, out var setting))
                    {
                        return setting;
                    }
                    throw new Exception("ModSetting with identifier '" + settingIdentifier + "' not found in group '" + identifier + "'");
                }
            }
            
            internal Group(ModSettings modSettings)
            {
                this.modSettings = modSettings;
            }

            internal void save(StreamWriter writer)
            {
                if(string.IsNullOrEmpty(description) is false)
                {
                    var descriptionLines = description.Replace("\r", string.Empty).Split('\n');
                    foreach (var line in descriptionLines)
                    {
                        writer.WriteLine($"# {line}");
                    }
                }

                writer.WriteLine($"[{identifier}]");
                foreach (var setting in list_orderedSettings)
                {
                    if (setting.shouldSave is false)
                    {
                        continue;
                    }
                    
                    writer.WriteLine();

                    var settingDescription = setting.description;
                    if (string.IsNullOrEmpty(settingDescription) is false)
                    {
                        var descriptionLines = settingDescription.Replace("\r", string.Empty).Split('\n');
                        foreach (var line in descriptionLines)
                        {
                            writer.WriteLine($"# {line}");
                        }
                    }

                    writer.WriteLine($"{setting.identifier} = {setting.save()}");
                }
            }

            internal void addSetting(ModSettingBase setting)
            {
                setting.init(this);

                if (setting.hidden is false)
                {
                    hidden = false;
                }
                
                list_orderedSettings.Add(setting);
                dict_settingsByIdentifier[setting.identifier] = setting;

                if (setting.serverSync)
                {
                    list_serverSyncSettings.Add(setting);
                }

                if (setting.saveLocked)
                {
                    list_saveLockedSettings.Add(setting);
                }
                else
                {
                    list_nonSaveLockedSettings.Add(setting);
                }

                setting.onChanged += onModSettingChanged;
            }

            internal void sortSettings()
            {
                list_orderedSettings.Sort((x, y) =>
                {
                    return x.sortingOrder != y.sortingOrder
                        ? x.sortingOrder.CompareTo(y.sortingOrder)
                        : x.title.CompareTo(y.title);
                });
            }

            private void onModSettingChanged()
            {
                modSettings.save();
            }

            private List<ModSettingBase> list_orderedSettings = new List<ModSettingBase>();
            private Dictionary<string, ModSettingBase> dict_settingsByIdentifier = new Dictionary<string, ModSettingBase>();
            private List<ModSettingBase> list_serverSyncSettings = new List<ModSettingBase>();
            private List<ModSettingBase> list_saveLockedSettings = new List<ModSettingBase>();
            private List<ModSettingBase> list_nonSaveLockedSettings = new List<ModSettingBase>();
            
            private ModSettings modSettings;
        }
    }

    public static class ModSettingsManager
    {
        public static bool tryGetSetting(ulong id, out ModSettingBase setting)
        {
            return dict_modSettingsById.TryGetValue(id, out setting);
        }

        public static void gatherServerSyncValues(List<Mod> mods, Dictionary<ulong, string> values)
        {
            foreach (var mod in mods)
            {
                var serverSyncGroups = mod.modSettings.getGroupsWithServerSyncSettings();
                foreach (var group in serverSyncGroups)
                {
                    var serverSyncSettings = group.getServerSyncSettings();
                    foreach (var setting in serverSyncSettings)
                    {
                        values.TryAdd(setting.id, setting.save());
                    }
                }
            }
        }
        
        public static void gatherSaveLockedValues(List<Mod> mods, Dictionary<ulong, string> values)
        {
            foreach (var mod in mods)
            {
                var saveLockedGroups = mod.modSettings.getGroupsWithSaveLockedSettings();
                foreach (var group in saveLockedGroups)
                {
                    var serverSyncSettings = group.getSaveLockedSettings();
                    foreach (var setting in serverSyncSettings)
                    {
                        values.TryAdd(setting.id, setting.save());
                    }
                }
            }
        }
        
        public static void applySettingValues(Dictionary<ulong, string> values)
        {
            if (values is null)
            {
                return;
            }
            
            foreach (var value in values)
            {
                if (tryGetSetting(value.Key, out var setting))
                {
                    setting.load(value.Value);
                }
            }
        }

        public static void processMods(List<Mod> mods)
        {
            foreach (var mod in mods)
            {
                processMod(mod);
            }
            
            foreach (var mod in mods)
            {
                var path = getFilePathForModSettings(mod);
                mod.modSettings.tryLoadFromFile(path);
                mod.modSettings.saveToPath(path);
            }
        }

        private static void processMod(Mod mod)
        {
            foreach (var assembly in mod.getAssemblies())
            {
                processModAssembly(mod, assembly);
            }

            mod.modSettings.postprocessGroups();
        }

        private static void processModAssembly(Mod mod, Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                var groupAttribute = type.GetCustomAttribute<ModSettingGroupAttribute>();
                if (groupAttribute is null)
                {
                    continue;
                }

                // Group properties.
                var groupIdentifier = type.Name;
                string groupTitle = null;
                string groupDescription = null;
                int? groupSortingOrder = null;
                
                var identifierAttribute = type.GetCustomAttribute<ModSettingIdentifierAttribute>();
                if (identifierAttribute is not null)
                {
                    groupIdentifier = identifierAttribute.identifier;
                }
                
                var titleAttribute = type.GetCustomAttribute<ModSettingTitleAttribute>();
                if (titleAttribute is not null)
                {
                    groupTitle = titleAttribute.title;
                }
                
                var descriptionAttribute = type.GetCustomAttribute<ModSettingDescriptionAttribute>();
                if (descriptionAttribute is not null)
                {
                    groupDescription = descriptionAttribute.description;
                }
                
                var orderAttribute = type.GetCustomAttribute<ModSettingOrderAttribute>();
                if (orderAttribute is not null)
                {
                    groupSortingOrder = orderAttribute.sortingOrder;
                }

                var groupServerSync = type.IsDefined<ModSettingServerSyncAttribute>();
                var groupSaveLocked = type.IsDefined<ModSettingSaveLockedAttribute>();
                var groupRequiresRestart = type.IsDefined<ModSettingRequiresRestartAttribute>();
                var groupHidden = type.IsDefined<ModSettingHiddenAttribute>();

                // Setup group.
                var modSettingsGroup = mod.modSettings.getOrCreateGroup(groupIdentifier, groupTitle, groupDescription, groupSortingOrder);
                
                // Process fields.
                var sortingOrder = 0;
                foreach (var field in type.GetFields())
                {
                    var modSetting = processModSettingField(
                        type,
                        field,
                        mod,
                        ref sortingOrder,
                        groupServerSync,
                        groupSaveLocked,
                        groupRequiresRestart,
                        groupHidden
                    );
                    
                    if (modSetting is not null)
                    {
                        modSettingsGroup.addSetting(modSetting);
                        dict_modSettingsById[modSetting.id] = modSetting;
                    }
                }
            }
        }

        private static ModSettingBase processModSettingField(
            Type type,
            FieldInfo field,
            Mod mod,
            ref int lastSortingOrder,
            bool groupServerSync,
            bool groupSaveLocked,
            bool groupRequiresRestart,
            bool groupHidden
        )
        {
            if (field.IsStatic is false)
            {
                return null;
            }

            if (field.IsPublic is false)
            {
                return null;
            }
            
            if(typeof(ModSettingBase).IsAssignableFrom(field.FieldType) is false)
            {
                return null;
            }
            
            var obj = (ModSettingBase)field.GetValue(null);
            if (obj is null) 
            {
                obj = (ModSettingBase)Activator.CreateInstance(field.FieldType);
                if (obj is null)
                {
                    Debug.LogError($"Failed to create {field.FieldType} setting for field '{field.Name}' in type '{type.Name}'");
                    return null;
                }
                field.SetValue(null, obj);
            }
            
            obj.sortingOrder = lastSortingOrder + 1;

            // Identifier
            var identifierAttribute = field.GetCustomAttribute<ModSettingIdentifierAttribute>();
            if (identifierAttribute is not null)
            {
                obj.identifier = identifierAttribute.identifier;
            }
            
            // Title
            var titleAttribute = field.GetCustomAttribute<ModSettingTitleAttribute>();
            if (titleAttribute is not null)
            {
                obj.title = titleAttribute.title;
            }
            
            // Description
            var descriptionAttribute = field.GetCustomAttribute<ModSettingDescriptionAttribute>();
            if (descriptionAttribute is not null)
            {
                obj.description = descriptionAttribute.description;
            }

            if (obj.shouldSave)
            {
                // Server sync
                obj.serverSync = groupServerSync || field.IsDefined<ModSettingServerSyncAttribute>();

                // Save locked
                obj.saveLocked = groupSaveLocked || field.IsDefined<ModSettingSaveLockedAttribute>();

                // Requires restart
                obj.requiresRestart = groupRequiresRestart || field.IsDefined<ModSettingRequiresRestartAttribute>();
                if (obj.requiresRestart && obj.saveLocked)
                {
                    Debug.LogWarning($"Session only settings cannot require restart: '{field.Name}' in type '{type.Name}'");
                    obj.requiresRestart = false;
                }
            }

            obj.hidden = groupHidden || field.IsDefined<ModSettingHiddenAttribute>();

            // Order
            var orderAttribute = field.GetCustomAttribute<ModSettingOrderAttribute>();
            if (orderAttribute is not null)
            {
                obj.sortingOrder = orderAttribute.sortingOrder;
            }

            // Range
            var rangeAttribute = field.GetCustomAttribute<ModSettingRangeAttribute>();
            if (rangeAttribute is not null)
            {
                obj.setRange(rangeAttribute.minimum, rangeAttribute.maximum);
            }

            // Options
            var optionAttributes = field.GetCustomAttributes<ModSettingOptionAttribute>();
            if (optionAttributes is not null)
            {
                if (obj.dropdownOptions is null)
                {
                    obj.dropdownOptions = new List<ModSettingDropdownOption>();
                }

                foreach (var optionAttribute in optionAttributes)
                {
                    obj.dropdownOptions.Add(
                        new ModSettingDropdownOption()
                        {
                            title = optionAttribute.title,
                            value = optionAttribute.value
                        }
                    );
                }
            }

            if (string.IsNullOrEmpty(obj.identifier))
            {
                obj.identifier = field.Name;
            }

            if (string.IsNullOrEmpty(obj.title))
            {
                obj.title = obj.identifier;
            }
            
            lastSortingOrder = obj.sortingOrder;

            return obj;
        }

        private static string getFilePathForModSettings(Mod mod)
        {
            return Path.Combine(
                GlobalStateManager.isDedicatedServer && !string.IsNullOrEmpty(AppCFG.server_persistent_data_override_folder) ? AppCFG.server_persistent_data_override_folder : Application.persistentDataPath,
                "mod_settings",
                mod.modInfo.identifier + ModSettingsFileExtension
            );
        }

        private const string ModSettingsFileExtension = ".ini";
        
        private static Dictionary<ulong, ModSettingBase> dict_modSettingsById = new Dictionary<ulong, ModSettingBase>();
    }
}
