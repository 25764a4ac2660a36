/*
 * Keeps one static registry of asset processors and sends each lifecycle phase to them in the
 * order they were added. Processors arrive one at a time through AddProcessor, or in bulk by
 * attribute from AssetProcessorTypeCache's type list. Both paths go through InternalAddProcessor,
 * which names the processor, gives it its own profiler marker and calls OnAddedToManager
 * immediately. Each broadcast wraps the whole loop in a phase marker and each processor's call in
 * its own marker, so profiles show time per phase and per processor. Shutdown nulls both
 * registries, so it has to be the final call.
 */
using RENMETIX.Profiling;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENMETIX
{
    public sealed class AssetProcessorManager
    {
        private static List<AssetProcessor> assetProcessors = new List<AssetProcessor>();
        private static Dictionary<Type, AssetProcessor> assetProcessorsByType = new Dictionary<Type, AssetProcessor>();

        public static T AddProcessor<T>(T assetProcessor) where T : AssetProcessor
        {
            InternalAddProcessor(assetProcessor);
            return assetProcessor;
        }

        private static void InternalAddProcessor(AssetProcessor assetProcessor)
        {
            Type type = assetProcessor.GetType();
            // The concrete type name is used both as the label in DrawEditor and as the profiler
            // marker name.
            assetProcessor.name = type.Name;
            assetProcessor.profileMarker = new ProfilerMarker(assetProcessor.name);

            // The dictionary is keyed by concrete type. A second processor of the same type
            // replaces this entry, but the list keeps both, and both still receive every
            // broadcast.
            assetProcessorsByType[type] = assetProcessor;
            assetProcessors.Add(assetProcessor);

            using (Markers.OnAddedToManager.Auto())
            {
                assetProcessor.profileMarker.Begin();
                assetProcessor.OnAddedToManager();
                assetProcessor.profileMarker.End();
            }
        }

        /// <summary>
        /// Request that this asset processor manager should create and initialize asset processors based on the given 
        /// attribute the asset processor was tagged with.
        /// </summary>
        public static void AddProcessorsWithAttribute<T>() where T : Attribute
        {
            var processorTypeCache = AssemblyProcessorManager.GetProcessor<AssetProcessorTypeCache>();
            foreach (var processorType in processorTypeCache.GetAssetProcessorTypes())
            {
                // Types already added by either path are skipped, so repeated calls with different
                // attributes don't create a second instance.
                if (assetProcessorsByType.ContainsKey(processorType) == true)
                {
                    // Skip processors we already know about.
                    continue;
                }

                // Inherited attributes count, so a subclass of a tagged processor type is picked
                // up as well.
                var attributes = processorType.GetCustomAttributes(typeof(T), true);
                if (attributes.Length == 0)
                {
                    continue;
                }

                // Activator needs a public parameterless constructor; a type without one makes it
                // throw, which ends the loop.
                AssetProcessor processor = (AssetProcessor)Activator.CreateInstance(processorType);
                AssetProcessorManager.InternalAddProcessor(processor);
            }
        }

        public static T GetAssetProcessor<T>() where T : AssetProcessor
        {
            // The lookup is by exact type, so asking for a base class of a registered processor
            // throws rather than returning the subclass.
            if (assetProcessorsByType.TryGetValue(typeof(T), out var processor) == false)
            {
                throw new System.Exception($"AssetProcessorManager does not have an asset processor of type {typeof(T).Name}.");
            }
            return (T)processor;
        }

        public static void LateUpdate()
        {
            using (Markers.LateUpdate.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.LateUpdate();
                    assetProcessor.profileMarker.End();
                }
            }
        }

        public static void DrawEditor(EditorGUI gui)
        {
            foreach (var assetProcessor in assetProcessors)
            {
                // TreePop runs only when TreeNode reports the node as open, which keeps each push
                // paired with a pop.
                if (gui.TreeNode($"{assetProcessor.name}") == true)
                {
                    using (var indent = gui.AutoIndent(1))
                    {
                        assetProcessor.profileMarker.Begin();
                        assetProcessor.DrawEditor(gui);
                        assetProcessor.profileMarker.End();
                    }
                    gui.TreePop();
                }
            }
        }

        public static void Shutdown()
        {
            using (Markers.OnRemovedFromManager.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    // Unlike the other broadcasts, these calls are not timed with per-processor
                    // markers.
                    assetProcessor.OnRemovedFromManager();
                }
            }

            // After this, any add, lookup or broadcast dereferences a null collection and throws.
            assetProcessors = null;
            assetProcessorsByType = null;
        }

        public static void OnAllAssetsLoaded()
        {
            using (Markers.OnAllAssetsLoaded.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.OnAllAssetsLoaded();
                    assetProcessor.profileMarker.End();
                }
            }
        }

        public static void OnAllAssetsPostProcessed()
        {
            using (Markers.OnAllAssetsPostProcessed.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.OnAllAssetsPostProcessed();
                    assetProcessor.profileMarker.End();
                }
            }
        }

        /// <summary>
        /// Runs once for each warmed-up prefab; every processor receives the same template and
        /// instance, in the order the processors were added.
        /// </summary>
        public static void OnWarmupPrefab(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
        {
            using (Markers.OnWarmupPrefab.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.OnWarmupPrefab(bot, warmedUpPrefab);
                    assetProcessor.profileMarker.End();
                }
            }
        }


        public static void OnWarmupPrefabPostProcess(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
        {
            using (Markers.OnWarmupPrefabPostProcess.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.OnWarmupPrefabPostProcess(bot, warmedUpPrefab);
                    assetProcessor.profileMarker.End();
                }
            }
        }

        public static void OnWarmupPlaceholderPrefab(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab)
        {
            using (Markers.OnWarmupPlaceholderPrefab.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.OnWarmupPlaceholderPrefab(bot, warmedUpPlaceholderPrefab);
                    assetProcessor.profileMarker.End();
                }
            }
        }

        public static void OnWarmupPlaceholderPrefabPostProcess(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
        {
            using (Markers.OnWarmupPlaceholderPrefabPostProcess.Auto())
            {
                foreach (var assetProcessor in assetProcessors)
                {
                    assetProcessor.profileMarker.Begin();
                    assetProcessor.OnWarmupPlaceholderPrefabPostProcess(bot, warmedUpPrefab);
                    assetProcessor.profileMarker.End();
                }
            }
        }
    }
}
