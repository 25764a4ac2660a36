/*
 * Lays out a grid of instances of a tuned prefab through the rendering system so its cost can be
 * profiled, and builds a PrefabProfiler of the prefab's colliders and mesh renderers. The tuning
 * asset supplies the prefab, grid size, spacing factor and draw distance. Each update pushes the
 * draw distance. Each late update compares the tuning with the values cached at the last rebuild
 * and calls refresh on any difference. refresh clears the rendering system, rebuilds the profiler
 * while keeping its expanded flags, then registers one instance per grid cell.
 */
using RENMETIX;
using RENMETIX.Profiling;
using ComputeRendering;
using UnityEngine;

namespace PrefabProfiling
{
    public sealed class MeshRendererProfiler
    {
        private MeshRenderer meshRenderer;
        
        public MeshRendererProfiler(MeshRenderer meshRenderer, ErrorReporter reporter)
        {
            this.meshRenderer = meshRenderer;
        }
    }

    public sealed class RenderingProfiler
    {
        public bool isExpanded = false;
        
        private readonly System.Collections.Generic.List<MeshRendererProfiler> meshRenderers = new System.Collections.Generic.List<MeshRendererProfiler>();
        
        public RenderingProfiler(GameObject prefab, ErrorReporter reporter)
        {
            // Unlike the collider walk, this passes true, so renderers on inactive children are
            // included.
            MeshRenderer[] meshRenderers = prefab.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer renderer in meshRenderers)
            {
                this.meshRenderers.Add(new MeshRendererProfiler(renderer, reporter));
            }
        }
    }
    
    public sealed class PrefabProfiler
    {
        public CollisionProfiler collisionProfiler;
        public RenderingProfiler renderingProfiler;

        private ErrorReporter errorReporter;
        public PrefabProfiler(GameObject prefab)
        {
            errorReporter = new ErrorReporter();
            collisionProfiler = new CollisionProfiler(prefab, errorReporter);
            renderingProfiler = new RenderingProfiler(prefab, errorReporter);
        }
    }
    
    [CreateAssetMenu(fileName = "PrefabProfilingTuning", menuName = "FOUNDRY/Tuning/PrefabProfilingTuning")]
    public sealed class PrefabProfilingTuning : ScriptableObject
    {
        public GameObject prefab = null;
        public int gridWidth = 5;
        public int gridDepth = 5;
        public float boundsMultiplier = 1.05f;
        public float maxDrawDistance = 100.0f;
    }
    
    public class PrefabProfilingSystem : SystemManager.System
    {
        private PrefabProfilingTuning tuning;
        
        private class Markers
        {
            public static readonly ProfilerMarker registerInstances = new ProfilerMarker("registerInstances");
        }
        
        private GameObject prefab;
        private int gridWidth;
        private int gridDepth;
            
        private float boundsMultiplier;
        
        private PrefabProfiler profiler;

        [EventHandler]
        private void handle(OnUpdate onUpdate)
        {
            var renderingSystem = World.Systems.Get<RenderingSystem>();
            // The draw distance is reapplied every update instead of being part of the late-update
            // change check, so editing it needs no rebuild.
            renderingSystem.SetDrawDistance(tuning.maxDrawDistance);
        }
        
        private void refresh()
        {
            var renderingSystem = World.Systems.Get<RenderingSystem>();
            renderingSystem.Clear();
            bool isRenderingExpanded = false;
            bool isCollisionExpanded = false;
            // Carries the old profiler's expanded flags over so the sections keep their state
            // across the rebuild.
            if (profiler != null)
            {
                isRenderingExpanded = profiler.renderingProfiler.isExpanded;
                isCollisionExpanded = profiler.collisionProfiler.isExpanded;
                profiler = null;
            }
           
            // With no prefab, the grid stays cleared and the cached fields keep their previous
            // values.
            if (tuning.prefab == null)
            {
                return;
            }
            
            prefab = tuning.prefab;
            gridWidth = tuning.gridWidth;
            gridDepth = tuning.gridDepth;
            boundsMultiplier = tuning.boundsMultiplier;

            profiler = new PrefabProfiler(prefab);
            profiler.collisionProfiler.isExpanded = isCollisionExpanded;
            profiler.renderingProfiler.isExpanded = isRenderingExpanded;
            
            var renderContext = renderingSystem.CreateContext(nameof(PrefabProfilingSystem));

            var prototypeTemplate = new PrototypeTemplate(prefab, FoundryMaterialHasher.GetInstance());
            var prototype =  renderingSystem.CreatePrototype(prototypeTemplate, renderContext);

            Renderer[] renderers = prefab.GetComponentsInChildren<Renderer>();
            
            Bounds combinedBounds = new Bounds();
            // Starts from the first renderer's bounds because a default Bounds is zero-sized at
            // the origin, and Encapsulate would otherwise stretch it to include the origin. With
            // no renderers the size stays zero, so every instance lands at the origin.
            if (renderers.Length > 0)
            {
                combinedBounds = renderers[0].bounds;
            }
            
            foreach (var renderer in renderers)
            {
                combinedBounds.Encapsulate(renderer.bounds);
            }

            // The scaled size becomes the grid spacing; for example, a width of 2 × 1.05 gives 2.1
            // units between cells.
            combinedBounds.size = combinedBounds.size * boundsMultiplier;
            Vector3 boundsSize = combinedBounds.size;

            using (Markers.registerInstances.Auto())
            {
                for (int x = 0; x < gridWidth; x++)
                {
                    for (int z = 0; z < gridDepth; z++)
                    {
                        // Centres the grid on x but starts z at 0: with gridWidth 5 and spacing 2,
                        // x runs -5, -3, -1, 1, 3 while z runs 0, 2, 4, and so on.
                        float xPos = x * boundsSize.x - tuning.gridWidth * 0.5f * boundsSize.x;
                        float zPos = z * boundsSize.z;
                        var matrix = Matrix4x4.TRS(new Vector3(xPos, 0, zPos), Quaternion.identity,
                            prefab.transform.localScale);
                        prototype.RegisterInstance(matrix);
                    }
                }
            }
        }
        
        [EventHandler]
        private void handle(OnLateUpdate onLateUpdate)
        {
            // Compares the tuning against the copies saved in refresh, so a change to any of these
            // four fields triggers one rebuild.
            if (prefab != tuning.prefab ||
                gridWidth != tuning.gridWidth ||
                gridDepth != tuning.gridDepth ||
                tuning.boundsMultiplier != boundsMultiplier)
            {
                refresh();
            }
        }
    }
}
