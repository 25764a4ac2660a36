using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RENMETIX.ModKit.Yaml;
using UnityEngine;

namespace RENMETIX.ModKit
{
    /// <summary>
    /// Reads each mod's Tweaks folder and either edits existing template assets in place or clones
    /// a named template under a new identifier, then registers the clone.
    /// </summary>
    public static class TweakManager
    {
        /// <summary>
        /// Resolved once through reflection; if AssetManager has no public static tryGetAsset
        /// taking a string plus one more parameter, this is null and applyTweaks throws on first
        /// use.
        /// </summary>
        static readonly MethodInfo tryGetAssetMethod = getTryGetAssetMethod();
        /// <summary>
        /// Looked up by name, so renaming applyTweakFields breaks every tweak at the first
        /// MakeGenericMethod call.
        /// </summary>
        static readonly MethodInfo applyTweakFieldsMethod =
            typeof(TweakManager).GetMethod("applyTweakFields", BindingFlags.Static | BindingFlags.NonPublic);

        static YamlConverter yamlConverter = null;

        static bool initialized = false;

        /// <summary>
        /// Idempotent: repeated calls keep the first YamlConverter.
        /// </summary>
        public static void initialize()
        {
            if (initialized)
            {
                return;
            }

            yamlConverter = new YamlConverter();

            initialized = true;
        }

        public static void loadTweaks(IEnumerable<Mod> mods)
        {
            initialize();

            foreach (var mod in mods)
            {
                loadTweaksForMod(mod, yamlConverter);
            }
        }

        /// <summary>
        /// Only *.yaml files directly inside "&lt;sourceFolder&gt;/Tweaks" are read; subfolders are
        /// ignored and a missing folder is not an error.
        /// </summary>
        private static void loadTweaksForMod(Mod mod, YamlConverter yamlConverter)
        {
            var tweaksPath = mod.sourceFolder + Path.DirectorySeparatorChar + "Tweaks";
            if (!Directory.Exists(tweaksPath))
            {
                return;
            }

            var tweakFilePaths = Directory.GetFiles(tweaksPath, "*.yaml");
            foreach (var tweakFilePath in tweakFilePaths)
            {
                YamlObject templateMap = null;
                // The reader owns the FileStream, so disposing it here closes the file before
                // tweaks are applied.
                using (var reader = new YamlTokenReader(new FileStream(tweakFilePath, FileMode.Open, FileAccess.Read), tweakFilePath))
                {
                    templateMap = reader.Read();
                }

                // A file that yields no root map is logged and skipped; later files still load.
                if (templateMap == null)
                {
                    Debug.Log("Tweak file not valid: " + tweakFilePath);
                    continue;
                }

                // For each template type in the yaml file...
                foreach (var template in templateMap)
                {
                    // Top-level keys are type names; entries whose value is not a map are skipped
                    // silently.
                    var templateTweaks = template.Value as YamlObject;
                    if (templateTweaks == null)
                    {
                        continue;
                    }
                    
                    // Assemble the template type name from the yaml field...
                    var templateTypeName = template.Key;

                    // Resolve the template name string into a Type.
                    var templateType = Type.GetType(templateTypeName, false);
                    // Type.GetType without an assembly-qualified name only searches the calling
                    // assembly and mscorlib, so other types need their assembly in the key.
                    if (templateType == null)
                    {
                        Debug.Log($"Tweak template type not found: {templateTypeName}");
                    }
                    else
                    {
                        // Now we have a template type, we can apply all of the tweaks for the types in the file, using this type...
                        applyTweaks(templateType, templateTweaks, yamlConverter);
                    }
                }
            }
        }

        /// <summary>
        /// Each key under a type is an asset identifier; an unknown identifier becomes a clone only
        /// when it carries a string "__template" naming an existing asset of the same type.
        /// </summary>
        private static void applyTweaks(Type templateType, YamlObject templateTweaks, YamlConverter yamlConverter)
        {
            var tryGetAssetFunc = tryGetAssetMethod.MakeGenericMethod(templateType);
            var applyTweakFieldsFunc = applyTweakFieldsMethod.MakeGenericMethod(templateType);

            // Now we have the type, we need to resolve each field in the tweak file. This could be: an existing asset or a cloned definition based on a template.
            foreach (var templateTweak in templateTweaks)
            {
                // Key is the name of the object in the game (the asset schema id).
                // Value is a set of field tweaks, optionally with a template to clone.
                var tweakName = templateTweak.Key;

                // Check if the name is something we already know about.
                var targetArgs = new object[] { tweakName, null };
                // Invoke writes the out parameter back into targetArgs[1], which the
                // existing-asset branch reads.
                bool isCustomDefinition = !(bool)tryGetAssetFunc.Invoke(null, targetArgs);

                // Needs definition, but is a custom new object?
                if (isCustomDefinition)
                {
                    // "__template" stays in the map passed to applyTweakFields, so the converter
                    // sees it as a field too.
                    if (templateTweak.Value is YamlObject customDef &&
                        customDef.TryGetValue("__template", out var templateValueToken))
                    {
                        // Is a named cloned object.
                        if (templateValueToken.Type != YamlToken.TokenType.Value)
                        {
                            Debug.Log($"Tweak __template field must be string in {templateType.Name}->{tweakName}.");
                        }
                        else
                        {
                            // Find template asset to clone.
                            var templateValue = (templateValueToken as YamlValue).Value;

                            var templateTargetArgs = new object[] { templateValue, null };
                            if (!(bool)tryGetAssetFunc.Invoke(null, templateTargetArgs))
                            {
                                Debug.Log($"Tweak {templateType.Name} not found: {templateValue}");
                            }
                            else
                            {
                                // Got a template asset. Clone it under new name.
                                var templateAsset = templateTargetArgs[1];
                                if (templateAsset == null)
                                {
                                    Debug.Log($"Tweak {templateType.Name} not found: {templateValue}");
                                }
                                else
                                {
                                    // Got a template to clone. Clone it and insert.
                                    var templateInstance = UnityEngine.Object.Instantiate(templateAsset as FoundryTemplate);
                                    // The identifier is set before fields are applied, so a tweak
                                    // field can still overwrite it.
                                    templateInstance.identifier = templateTweak.Key;

                                    applyTweakFieldsFunc.Invoke(null, new object[] { templateInstance, templateTweak.Value, yamlConverter });

                                    // Insert the new cloned object into the registry.
                                    AssetManager.registerAsset(templateInstance, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A new name without a "__template" cannot be created, only reported.
                        Debug.Log($"Tweak {templateType.Name} not found: {tweakName}");
                    }
                }
                else
                {
                    var reference = targetArgs[1];
                    if (reference == null)
                    {
                        Debug.Log($"Tweak {templateType.Name} not found: {tweakName}");
                    }
                    else
                    {
                        // Apply Value as a set of field tweaks on an existing named object.
                        var target = reference;

                        // Populate the existing object with the new data from the tweak file.
                        applyTweakFieldsFunc.Invoke(null, new object[] { target, templateTweak.Value, yamlConverter });
                    }
                }
            }
        }

        /// <summary>
        /// Generic so Populate receives a ref of the concrete template type.
        /// </summary>
        private static void applyTweakFields<T>(T template, YamlToken tweakFields, YamlConverter yamlConverter)
            where T : FoundryTemplate
        {
            yamlConverter.Populate(tweakFields, ref template);
        }

        /// <summary>
        /// Takes the first public static tryGetAsset with two parameters and a string first;
        /// overload order decides if several match.
        /// </summary>
        private static MethodInfo getTryGetAssetMethod()
        {
            foreach (var method in typeof(AssetManager).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name != "tryGetAsset")
                {
                    continue;
                }

                var args = method.GetParameters();
                if (args.Length != 2)
                {
                    continue;
                }

                if (args[0].ParameterType != typeof(string))
                {
                    continue;
                }

                return method;
            }

            return null;
        }
    }
}
