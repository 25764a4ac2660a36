/*
 * Test scene system that fills a grid with randomly chosen compute-rendered prototypes and/or
 * ordinary GameObjects, using settings from a tuning asset. Refresh tears down the previous setup,
 * reseeds the random generator, creates one prototype per prefab in a new context, then visits
 * each grid cell once. Each cell gets a random scale and Y rotation when randomization is on.
 * Every update it passes the tuning's draw distance and fade range to the rendering system, so
 * changes to those values apply without a refresh.
 */
using System.Collections.Generic;
using RENMETIX;
using RENMETIX.Profiling;
using UnityEngine;

namespace ComputeRendering
{
    public sealed class RenderingTestSystem : RENMETIX.SystemManager.System
    {
        /// <summary>
        /// Loaded from Resources in OnAddedToWorld. Refresh and the update handler read it.
        /// </summary>
        ComputeRenderingTestTuning tuning;

        List<Prototype> prototypes = new List<Prototype>();
        List<GameObject> spawnedObjects = new List<GameObject>();
        /// <summary>
        /// Refresh reseeds this from tuning.seed, so the same seed reproduces the same layout.
        /// </summary>
        DeterministicRandom random = new DeterministicRandom(0);
        private class Markers
        {
            public static readonly ProfilerMarker registerInstance = new ProfilerMarker(nameof(registerInstance));
            public static readonly ProfilerMarker unregisterInstance = new ProfilerMarker(nameof(unregisterInstance));
        }

        public override void OnAddedToWorld()
        {
            tuning = Resources.Load<ComputeRenderingTestTuning>("ComputeRenderingTestTuning");
            Refresh();
        }

        /// <summary>
        /// Runs every update so that edits to the tuning asset take effect live.
        /// </summary>
        [EventHandler]
        void Handle(OnUpdate evt)
        {
            var renderSystem = World.Systems.Get<RenderingSystem>();
            renderSystem.SetDrawDistance(tuning.maxDrawDistance);
            renderSystem.SetFadeOutRange(tuning.fadeOutRange);
        }

        void Refresh()
        {
            // With no prefabs, Refresh returns before clearing, so anything spawned earlier stays
            // in place.
            if (tuning.prefabs == null ||
                tuning.prefabs.Length == 0)
            {
                return;
            }

            var renderSystem = World.Systems.Get<RenderingSystem>();

            // Clear
            {
                prototypes.Clear();

                foreach (var spawnedObject in spawnedObjects)
                {
                    if (spawnedObject != null)
                    {
                        UnityEngine.Object.Destroy(spawnedObject);
                    }
                }
                spawnedObjects.Clear();

                // Clears the rendering system, then registers the first Light found in the scene
                // again.
                renderSystem.Clear();
                var light = UnityEngine.Object.FindObjectOfType<Light>();
                renderSystem.RegisterLight(light);
            }

            // Build prototypes
            random.setSeed(tuning.seed);
            // Each Refresh creates a fresh context named after this system. All prototypes built
            // below belong to it.
            var context = renderSystem.CreateContext(nameof(RenderingTestSystem));
            var materialHasher = FoundryMaterialHasher.GetInstance();
            {
                foreach (var prefab in tuning.prefabs)
                {
                    var template = new PrototypeTemplate(prefab, materialHasher);
                    prototypes.Add(renderSystem.CreatePrototype(template, context));
                }
            }

            // Create instances
            {
                using var scope = Markers.registerInstance.Auto();
                var allocatedInstances = 0UL;

                // The grid is centred on the origin. For example, a gridWidth of 10 with spacingX
                // 2 places x at -10, -8, ... up to 8.
                for (var x = 0; x < tuning.gridWidth; x++)
                {
                    for (var z = 0; z < tuning.gridDepth; z++)
                    {
                        var instanceX = (x * tuning.spacingX) - (tuning.gridWidth * 0.5f * tuning.spacingX);
                        var instanceZ = (z * tuning.spacingZ) - (tuning.gridDepth * 0.5f * tuning.spacingZ);

                        // Get random prefab
                        var prefabIdx = random.range(0, prototypes.Count - 1);

                        // Get random prototype
                        var prototype = prototypes[random.range(0, prototypes.Count - 1)];

                        // Get random scale
                        var scale = 1.0f;
                        // Divides a random integer drawn between 80 and 120 by 100, giving a scale
                        // of about 0.8 to 1.2.
                        if (tuning.enableRandomization)
                        {
                            scale = (float)random.range(80, 120) / 100.0f;
                        }

                        // Get random y rotation
                        var randomYRot = 0.0f;
                        if (tuning.enableRandomization)
                        {
                            // The Y rotation in degrees is the random value modulo 360.
                            randomYRot = random.next() % 360;
                        }

                        // Spawn compute renderer prototypes
                        if (tuning.spawnPrototypes)
                        {
                            var tintColorId = new HashId("_TintColor");
                            // Position, Y rotation and uniform scale match what the GameObject
                            // branch applies below.
                            var transform = Matrix4x4.TRS(new Vector3(instanceX, 0.0f, instanceZ), Quaternion.Euler(0.0f, randomYRot, 0.0f), new Vector3(scale, scale, scale));

                            var instanceId = prototype.RegisterInstance(transform);
                            // The tint's red channel is 1 on even x and blue is 1 on even z. For
                            // example, cell (0,0) is magenta, (1,0) is blue, (0,1) is red and
                            // (1,1) is black.
                            prototype.SetInstancedVector4(instanceId, tintColorId, new Vector4((x % 2 == 0) ? 1 : 0, 0.0f, (z % 2 == 0) ? 1 : 0, 1.0f));
                        }

                        // Spawn game objects
                        if (tuning.spawnGameObjects)
                        {
                            // prefabIdx and the prototype come from separate random draws.
                            var instanceObject = UnityEngine.Object.Instantiate(tuning.prefabs[prefabIdx]);
                            spawnedObjects.Add(instanceObject.gameObject);
                            // Offsets the position by gameObjectOffset, applies the random Y
                            // rotation on top of the prefab's own rotation, and multiplies the
                            // prefab's scale by the random scale.
                            var originalScale = tuning.prefabs[prefabIdx].transform.localScale;

                            instanceObject.transform.position = new Vector3(instanceX, 0.0f, instanceZ) + tuning.gameObjectOffset;
                            instanceObject.transform.rotation = Quaternion.Euler(0.0f, randomYRot, 0.0f) * tuning.prefabs[prefabIdx].transform.rotation;
                            instanceObject.transform.localScale = originalScale * scale;
                        }

                        ++allocatedInstances;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the tuning asset in the editor UI. The Refresh button rebuilds the whole grid.
        /// </summary>
        public override void DrawEditor(EditorGUI gui)
        {
            gui.Object(tuning);
            if (gui.Button("Refresh"))
            {
                Refresh();
            }
            gui.Space();
        }
    }
}
