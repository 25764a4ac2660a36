/*
 * Holds shared profiler markers labelled with AssetProcessorManager phases: adding to and removing
 * from the manager, late update, asset loading and post-processing, and prefab warmup. Prefab and
 * placeholder-prefab warmup each have a separate post-process marker. Each marker is a static
 * readonly field created once when the class is initialized, and every use shares that instance.
 * The class is internal, so only code in this assembly can reach the markers.
 */
using RENMETIX;

using RENMETIX.Profiling;

namespace RENMETIX
{
	internal class Markers
	{
		/// <summary>
		/// The string passed to each marker is the label it carries, written as the manager's name
		/// followed by the phase.
		/// </summary>
		public static readonly ProfilerMarker OnAddedToManager = new ProfilerMarker("AssetProcessorManager.OnAddedToManager");

		public static readonly ProfilerMarker OnRemovedFromManager = new ProfilerMarker("AssetProcessorManager.OnRemovedFromManager");

		public static readonly ProfilerMarker LateUpdate = new ProfilerMarker("AssetProcessorManager.LateUpdate");

		public static readonly ProfilerMarker OnAllAssetsPostProcessed = new ProfilerMarker("AssetProcessorManager.OnAllAssetsPostProcessed");

		public static readonly ProfilerMarker OnAllAssetsLoaded = new ProfilerMarker("AssetProcessorManager.OnAllAssetsLoaded");

		public static readonly ProfilerMarker OnWarmupPrefab = new ProfilerMarker("AssetProcessorManager.OnWarmupPrefab");

		public static readonly ProfilerMarker OnWarmupPrefabPostProcess = new ProfilerMarker("AssetProcessorManager.OnWarmupPrefabPostProcess");

		public static readonly ProfilerMarker OnWarmupPlaceholderPrefab = new ProfilerMarker("AssetProcessorManager.OnWarmupPlaceholderPrefab");

		public static readonly ProfilerMarker OnWarmupPlaceholderPrefabPostProcess = new ProfilerMarker("AssetProcessorManager.OnWarmupPlaceholderPrefabPostProcess");
	}
}
