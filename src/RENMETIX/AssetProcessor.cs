/*
 * Base class for pluggable asset processors. Every hook is an empty virtual method, so subclasses
 * override only the phases they need. AssetProcessorManager sets name and profileMarker when it
 * adds a processor. It then calls the hooks during asset loading, prefab warmup, per-frame
 * updates, editor drawing and shutdown.
 */
using RENMETIX.Profiling;
using UnityEngine;

namespace RENMETIX
{
    public class AssetProcessor
    {
        internal ProfilerMarker profileMarker;
        internal string name;

        public virtual void OnAddedToManager()
        {
        }

        public virtual void OnRemovedFromManager()
        {
        }

        public virtual void OnAllAssetsLoaded()
        {
        }

        public virtual void OnAllAssetsPostProcessed()
        {
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void DrawEditor(EditorGUI gui)
        {
        }

        public virtual void OnWarmupPrefab(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
        {
        }

        public virtual void OnWarmupPrefabPostProcess(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
        {
        }
        public virtual void OnWarmupPlaceholderPrefab(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab)
        {
        }
        public virtual void OnWarmupPlaceholderPrefabPostProcess(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab)
        {
        }

        public override string ToString()
        {
            // Returns the concrete type name once the manager has added this processor, and null
            // before that.
            return name;
        }
    }
}
