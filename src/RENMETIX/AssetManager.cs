using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace RENMETIX
{
    public static class AssetManager
    {
        public interface IAsset : ISerializable
        {
            ulong initId();
            bool shouldIncludeInGame();
            bool shouldIncludeInBuild();
        }

        /// <summary>
        /// This callback can be used to screen out assets that shouldn't even be loaded into the database.
        /// Useful for saving memory in performance-sensitive situations. 
        /// </summary>
        public static Action<Object[]> onAssetBundleAssetsPreLoad;

        /// <summary>
        /// True after the game loaded all assets and then called AssetManager.initialize
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// The root folder of the templates.
        /// </summary>
        private static string rootFolder;

        #region Asset and Resource Database APIs

        public static IAssetManagerResources Resources => resources;
        public static IAssetManagerDatabase Database => database;

        // These are the new resource and database systems that are intended to enable mod compatibility in the future.
        // It's the plan to replace 'Resources.Load' with 'AssetManager.Resources.Load' and 'AssetDatabase.LoadAsset'
        // with 'AssetManager.Database.LoadAsset', where possible.
        private static AssetManagerResourcesImpl resources = new AssetManagerResourcesImpl();
        private static AssetManagerDatabaseImpl database = new AssetManagerDatabaseImpl();

        #endregion

        /// <summary>
        /// Mapping of asset types to their collections.
        /// </summary>
        private static Dictionary<Type, AssetCollection> assetsByType = new Dictionary<Type, AssetCollection>();

        /// <summary>
        /// Mapping of asset types to their id prefix stored as a non-readonly field.
        /// </summary>
        private static Dictionary<Type, string> assetIdPrefixes = new Dictionary<Type, string>();

        /// <summary>
        /// Gets all assets of the given type.
        /// </summary>
        public static Dictionary<ulong, T> getAllAssetsOfType<T>() where T : UnityEngine.Object, IAsset
        {
            // Creates an empty collection on first use, so an unknown type yields an empty
            // dictionary rather than null.
            return ((AssetCollection<T>)getOrCreateAssetCollectionForType(typeof(T))).getAssets();
        }

        /// <summary>
        /// Attempts to find an asset by it's ID and returns true if the asset was found.
        /// </summary>
        /// <returns>True if the asset was found by id. False if the asset id was invalid or unknown.</returns>
        public static bool tryGetAsset<T>(ulong id, out T asset) where T : UnityEngine.Object, IAsset
        {
            return getAllAssetsOfType<T>().TryGetValue(id, out asset);
        }

        /// <summary>
        /// Attempts to find an asset by it's ID and returns true if the asset was found.
        /// When using this override, the 'id' can be a string that is later hashed to an actual 'id'.
        /// </summary>
        /// <returns>True if the asset was found by id. False if the asset id was invalid or unknown.</returns>
        public static bool tryGetAsset<T>(string id, out T asset) where T : UnityEngine.Object, IAsset
        {
            string prefix = getAssetIdPrefix<T>();
            string idPrefixed = prefix + id;
            // The string id gets the type's prefix before hashing, so it matches the id produced
            // by initId for the same identifier.
            return getAllAssetsOfType<T>().TryGetValue(GameRoot.generateStringHash64(idPrefixed), out asset);
        }

        /// <summary>
        /// Gets an asset by it's ID. For code safety, you must know the asset exists before calling this method.
        /// Otherwise, an exception will be thrown.
        /// </summary>
        public static T getAsset<T>(ulong id) where T : UnityEngine.Object, IAsset
        {
            var assets = getAllAssetsOfType<T>();
            T asset;
            if (assets.TryGetValue(id, out asset) == false)
            {
                // Callers that cannot guarantee the asset exists should use tryGetAsset instead.
                throw new System.Exception($"Missing {typeof(T).Name}: {id}");
            }
            return asset;
        }

        /// <summary>
        /// Some asset types are expected to only ever have a single asset.
        /// This is the preferred way to access such assets.
        /// 
        /// Examples include:
        ///     - UberAssets
        ///     
        /// Unlike traditional asset access, this approach enables support for asset id remapping without any code changes.
        /// </summary>
        public static T getSingletonAsset<T>() where T : UnityEngine.Object, IAsset
        {
            var allAssets = getAllAssetsOfType<T>();
            if (allAssets.Count == 0)
            {
                throw new System.Exception($"Missing singleton asset of type: {typeof(T).Name}.");
            }
            else if (allAssets.Count > 1)
            {
                throw new System.Exception($"Invalid number of singleton assets of type {typeof(T).Name}. Found {allAssets.Count} assets.");
            }

            // Exactly one entry remains here, so the loop returns on its first pass; the trailing
            // return is never reached.
            foreach (var kvp in allAssets)
            {
                return kvp.Value;
            }

            return default;
        }

        /// <summary>
        /// Gets an asset by it's identifier. An exception is thrown if the asset is unknown.
        /// </summary>
        public static T getAsset<T>(string id) where T : UnityEngine.Object, IAsset
        {
            string prefix = getAssetIdPrefix<T>();
            string idPrefixed = prefix + id;
            return getAsset<T>(GameRoot.generateStringHash64(idPrefixed));
        }

        /// <summary>
        /// Gets the mod id string prefix for the given type or empty.
        /// </summary>
        public static string getAssetIdPrefix<T>() where T : IAsset
        {
            return getAssetIdPrefix(typeof(T));
        }

        /// <summary>
        /// Gets the mod id string prefix for the given type or empty.
        /// </summary>
        public static string getAssetIdPrefix(Type type)
        {
            // Cache the id toggling code since it doesn't change at runtime.
            if (assetIdPrefixes.TryGetValue(type, out string prefix) == false)
            {
                // FlattenHierarchy lets a subclass inherit a public static prefix declared on a
                // base type. A missing field yields the empty prefix.
                var field = type.GetField("idHash_prefix", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                prefix = "";
                if (field != null)
                {
                    prefix = (string)field.GetValue(null);
                }

                // The result is cached per type, including the empty result, so later changes to
                // the field are not seen.
                assetIdPrefixes[type] = prefix;
            }

            return prefix;
        }

        /// <summary>
        /// Generates a hash from the given identifier with the asset type specific string.
        /// We need this built-in perfect hashing solution to avoid collisions between the different asset types.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public static ulong generateStringHash<T>(string identifier) where T : IAsset
        {
            return generateStringHash(typeof(T), identifier);
        }

        public static ulong generateStringHash(Type type, string identifier)
        {
            // Two types with different prefixes hash the same identifier to different ids; types
            // without a prefix share a hash space.
            return GameRoot.generateStringHash64(getAssetIdPrefix(type) + identifier);
        }


        public static void initialize()
        {
            // A second call does nothing until cleanup resets the flag.
            if (initialized == true)
            {
                return;
            }

            rootFolder = "Assets/FoundryTemplates/";

            loadEditorAssets();

            initialized = true;
        }

        public static bool isInitialized() => initialized;


        private static void loadEditorAssets()
        {
        }
        /// <summary>
        /// This method marks the provided path with assets that should be loaded into the AssetManager.
        /// The asset bundle system uses const file paths to bundle assets and create separate files that should be
        /// loaded. It can be difficult to detect if an asset bundle was generated before the game actually has the files.
        /// This method exists to perform a user input based load of assets, which can then skip the asset bundle system.
        /// </summary>
		public static void preloadAssetBundle(string path, bool enableAssetOverwriting, string modIdentifier)
        {
            // A missing file is logged and skipped, so the rest of the load continues without that
            // bundle.
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists == false)
            {
                Debug.LogError("Asset bundle does not exist: " + path);
                return;
            }

            preloadingAssetBundles.Add(new PreloadingAssetBundle()
            {
                path = path,
                enableAssetOverwriting = enableAssetOverwriting,
                creationRequest = AssetBundle.LoadFromFileAsync(path),
                modIdentifier = modIdentifier
            });
        }

        /// <summary>
        /// Coroutine that must run after all preloadAssetBundle calls. It waits for the bundles,
        /// registers their assets, indexes the optional .abdb paths, then loads tweaks for all
        /// mods.
        /// </summary>
        public static IEnumerator finalizeAssetBundleLoading()
        {
            AssetBundle.memoryBudgetKB = 104857600u;

            // Yields at most one frame per unfinished bundle and does not re-check afterwards. The
            // later assetBundle access completes any bundle that is still pending.
            foreach (var preloadingAssetBundle in preloadingAssetBundles)
            {
                // Give the package a frame if it hasn't loaded yet.
                if (preloadingAssetBundle.creationRequest.isDone == false)
                {
                    yield return null;
                }

                Debug.Log("Finished loading asset bundle: " + preloadingAssetBundle.path);
            }

            // All asset loads start before any is waited on, so the bundles load alongside each
            // other.
            for (int i = 0; i < preloadingAssetBundles.Count; i++)
            {
                var preloadingAssetBundle = preloadingAssetBundles[i];
                preloadingAssetBundle.loadRequest = preloadingAssetBundle.creationRequest.assetBundle.LoadAllAssetsAsync<Object>();
            }

            foreach (var preloadingAssetBundle in preloadingAssetBundles)
            {
                // Give the package a frame if it hasn't loaded yet.
                if (preloadingAssetBundle.loadRequest.isDone == false)
                {
                    yield return null;
                }

                // Index the assets. Handle exceptions currently isn't a thing as it needs to be 100% fool proof
                // prior to release. For now, making it a terminating action would allow mod makers to wonder why their
                // assets are missing.
                var assets = preloadingAssetBundle.loadRequest.allAssets;
                Debug.Log($"Finished loading {preloadingAssetBundle.loadRequest.allAssets.Length} assets from asset bundle: {preloadingAssetBundle.path}");

                // The hook gets the same array that is registered below, so it can screen assets
                // before registration.
                if (onAssetBundleAssetsPreLoad != null)
                {
                    onAssetBundleAssetsPreLoad(assets);
                }

                foreach (var asset in assets)
                {
                    if (asset == null)
                    {
                        continue;
                    }

                    AssetManager.IAsset assetInterface;
                    bool hasAssetInterface = tryGetAssetInterface(asset, out assetInterface);

                    // Don't consider something excluded unless we're certain we know.
                    // To have certainty that this asset should be excluded, the asset must have the asset interface.
                    if ((hasAssetInterface && shouldExcludeAsset(assetInterface, Application.isEditor) == true))
                    {
                        Debug.Log($"Ignoring Asset: {asset}");
                    }
                    else
                    {
                        AssetManager.registerAsset(asset, preloadingAssetBundle.enableAssetOverwriting);
                    }
                }

                Debug.Log($"Finished registering {preloadingAssetBundle.loadRequest.allAssets.Length} assets from asset bundle: {preloadingAssetBundle.path}");

                // Database metadata
                string dbFilePath = preloadingAssetBundle.path + ".abdb";
                // The .abdb sidecar file is optional; without it the bundle's assets are
                // registered only by id, not by path.
                if (File.Exists(dbFilePath) == true)
                {
                    var assetBundle = preloadingAssetBundle.creationRequest.assetBundle;
                    var database = AssetBundleDB.loadFrom(dbFilePath);
                    foreach (var entry in database.entries)
                    {
                        var entryAssets = assetBundle.LoadAssetWithSubAssets(entry.path);

                        // Register "Resources" paths.
                        // This logic helps a resources asset know what other resources assets its
                        // sub-assets reference and how they reference them.
                        {
                            // Legacy resources system.
                            if (ResourcesV2.IsAssetInResourcesFolder(entry.path) == true)
                            {
                                foreach (var asset in entryAssets)
                                {
                                    ResourcesV2.TryRegisterResource(entry.path, asset);
                                }
                            }

                            // New resources system. Register top level assets and components to fix resolution with
                            //  Resources.Load
                            string rootPathToken = "/Resources/";
                            // LastIndexOf uses the innermost Resources folder. For
                            // "Assets/Mod/Resources/Items/Gear.prefab" the key becomes
                            // "Items/Gear".
                            int index = entry.path.LastIndexOf(rootPathToken);
                            if (index == -1)
                            {
                                // If our asset isn't a resource, we add it to the database instead.
                                foreach (var asset in entryAssets)
                                {
                                    // Non-resource assets are keyed by their full project path, as
                                    // with an editor-style path lookup.
                                    AssetManager.database.registerAsset(entry.path, asset);

                                    // Also register all components on the top-level asset.
                                    if (asset.GetType() == typeof(GameObject))
                                    {
                                        var gameObject = (GameObject)asset;
                                        foreach (var component in gameObject.GetComponents<Component>())
                                        {
                                            AssetManager.database.registerAsset(entry.path, component);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Strip off the project relative path...
                                string path = entry.path.Substring(index + rootPathToken.Length);

                                // ... and the extension.
                                int extensionIndex = path.LastIndexOf('.');
                                if (extensionIndex != -1)
                                {
                                    path = path.Substring(0, extensionIndex);
                                }

                                foreach (var asset in entryAssets)
                                {
                                    AssetManager.resources.registerResource(path, asset);

                                    // Also register all components on the top-level asset.
                                    if (asset.GetType() == typeof(GameObject))
                                    {
                                        var gameObject = (GameObject)asset;
                                        foreach (var component in gameObject.GetComponents<Component>())
                                        {
                                            AssetManager.resources.registerResource(path, component);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    Debug.Log("Finished loading abdb: " + dbFilePath);
                }

                // Track the loaded bundle together with its assets.
                loadedAssetBundles.Add(preloadingAssetBundle.creationRequest.assetBundle, preloadingAssetBundle.loadRequest.allAssets);
            }

            // Cleared so a later round of preloads does not process these bundles again.
            preloadingAssetBundles.Clear();

            // Tweaks load only after every bundle's assets are registered, so they can refer to
            // any loaded asset.
            RENMETIX.ModKit.TweakManager.loadTweaks(RENMETIX.ModKit.ModManager.getAllMods());
        }

        public static Dictionary<AssetBundle, Object[]> getAllLoadedAssetBundles() => loadedAssetBundles;

        public static void registerAsset(Object asset, bool enableAssetOverwriting)
        {
            if (tryGetAssetInterface(asset, out var assetInterface))
            {
                // The collection is picked by the interface object's runtime type. For a
                // GameObject that is the component's type, and the component is what gets
                // registered.
                getOrCreateAssetCollectionForType(assetInterface.GetType()).registerAsset((Object)assetInterface, enableAssetOverwriting);
            }
        }

        private static AssetCollection getOrCreateAssetCollectionForType(Type type)
        {
            if (assetsByType.TryGetValue(type, out var assetCollection) == false)
            {
                assetCollection = (AssetCollection)Activator.CreateInstance(typeof(AssetCollection<>).MakeGenericType(type));
                assetsByType[type] = assetCollection;
            }
            return assetCollection;
        }

        public static bool tryGetAssetInterface(UnityEngine.Object asset, out AssetManager.IAsset assetInterface)
        {
            // Only these can be included in our database.
            if (typeof(AssetManager.IAsset).IsAssignableFrom(asset.GetType()) == true)
            {
                assetInterface = (AssetManager.IAsset)asset;
                return true;
            }

            // Only an exact GameObject is searched, and only for a component on the root object.
            if ((asset.GetType() == typeof(GameObject)) && ((GameObject)asset).TryGetComponent<IAsset>(out assetInterface))
            {
                return true;
            }

            assetInterface = null;
            return false;
        }

        private class PreloadingAssetBundle
        {
            public string path;
            public bool enableAssetOverwriting;
            public string modIdentifier;
            public AssetBundleCreateRequest creationRequest;
            public AssetBundleRequest loadRequest;
        }

        public static void drawEditor(EditorGUI gui)
        {
            gui.Text("Assets:");
            using (var indent = gui.AutoIndent(1))
            {
                foreach (var kvp in assetsByType)
                {
                    kvp.Value.drawEditor(gui);
                }
            }

            resources.drawEditor(gui);

            global::ResourcesV2.DrawEditor(gui);
        }

        public static void cleanup()
        {
            foreach (var assetCollection in assetsByType.Values)
            {
                assetCollection.cleanup();
            }

            // The preload queue and loaded-bundle map are not cleared, and the database and
            // resources indexes are not cleared either.
            initialized = false;
            rootFolder = null;
            // Collections are recreated on demand, so lookups after cleanup return empty results
            // rather than failing.
            assetsByType.Clear();
        }

        public static List<RequestedType> getAllAssetsOfTypeSlow<RequestedType>() where RequestedType : Object, IAsset
        {
            List<RequestedType> requestedAssets = new List<RequestedType>();
            foreach (var assetCollection in assetsByType.Values)
            {
                assetCollection.getAllAssetsOfTypeSlow(requestedAssets);
            }
            return requestedAssets;
        }

        /// <summary>
        /// Returns true if the user has disabled an asset
        /// </summary>
        public static bool shouldExcludeAsset(AssetManager.IAsset asset, bool isEditor)
        {
            // Assets turned off for the game are always excluded. Assets turned off for the build
            // are excluded only outside the editor.
            return asset.shouldIncludeInGame() == false || (asset.shouldIncludeInBuild() == false && isEditor == false);
        }

        private static Dictionary<AssetBundle, Object[]> loadedAssetBundles = new Dictionary<AssetBundle, Object[]>();
        private static List<PreloadingAssetBundle> preloadingAssetBundles = new List<PreloadingAssetBundle>();
    }
}
