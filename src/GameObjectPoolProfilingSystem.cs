/*
 * Compares the cost of plain GameObjects with prototype instancing for one prefab. After the Spawn
 * button is pressed, each late update runs one step: instantiate copies, record their matrices and
 * disable them, time enabling and disabling, then time destroying them and registering the same
 * matrices with a rendering prototype. The timers are shown in the editor panel.
 */
using ComputeRendering;
using System.Collections.Generic;
using UnityEngine;

public sealed class GameObjectPoolProfilingSystem : RENMETIX.SystemManager.System
{
    private GameObjectPoolProfilingTuning tuning;

    enum SpawnStep
    {
        Instantiate,
        Disable,
        Enable,
        Destroy,
        Done
    }
    /// <summary>
    /// Done is the idle state. The Spawn button restarts the sequence at Instantiate.
    /// </summary>
    SpawnStep spawnStep = SpawnStep.Done;

    List<GameObject> spawnedItems = new List<GameObject>();
    List<Matrix4x4> matrices = new List<Matrix4x4>();
    bool showSpawnTime = false;
    public override void OnAddedToWorld()
    {
        tuning = Resources.Load<GameObjectPoolProfilingTuning>("GameObjectPoolProfilingTuning");
    }

    static class Markers
    {
        public static readonly RENMETIX.Profiling.Timer instantiateTimer = new RENMETIX.Profiling.Timer("Instantiate Time: ");
        public static readonly RENMETIX.Profiling.Timer enableTimer = new RENMETIX.Profiling.Timer("Enable Time: ");
        public static readonly RENMETIX.Profiling.Timer disableTimer = new RENMETIX.Profiling.Timer("Disable Time: ");
        public static readonly RENMETIX.Profiling.Timer destroyTimer = new RENMETIX.Profiling.Timer("Destroy Time: ");
        public static readonly RENMETIX.Profiling.Timer prototypeSpawnTimer = new RENMETIX.Profiling.Timer("Prototype Spawn Time: ");
    }

    [EventHandler]
    private void handle(OnLateUpdate evt)
    {
        if (spawnStep == SpawnStep.Done)
        {
            return;
        }
        else if(spawnStep == SpawnStep.Instantiate)
        {
            spawnedItems.Clear();
            matrices.Clear();
            using (Markers.instantiateTimer.Auto())
            {
                // Copies start at height 250 and step 10 units along x, e.g. 3 copies at x = 0, 10
                // and 20.
                Vector3 position = new Vector3(0, 250, 0);
                for (int i = 0; i < tuning.numberToSpawn; i++)
                {
                    GameObject go = GameObject.Instantiate(tuning.template.prefab, position, Quaternion.identity);
                    spawnedItems.Add(go);

                    position += new Vector3(10, 0, 0);
                }
            }
        }
        else if(spawnStep == SpawnStep.Disable)
        {
            foreach(GameObject go in spawnedItems)
            {
                // World matrices are captured before deactivation, for the prototype instances
                // registered in the Destroy step. This step is not timed.
                matrices.Add(go.transform.localToWorldMatrix);
                go.SetActive(false);
            }
        }
        else if (spawnStep == SpawnStep.Enable)
        {
            // Times enabling and then disabling every copy, leaving them inactive for the Destroy
            // step.
            using (Markers.enableTimer.Auto())
            {
                foreach (GameObject go in spawnedItems)
                {
                    go.SetActive(true);
                }
            }

            using (Markers.disableTimer.Auto())
            {
                foreach (GameObject go in spawnedItems)
                {
                    go.SetActive(false);
                }
            }
        }
        else if (spawnStep == SpawnStep.Destroy)
        {
            using (Markers.destroyTimer.Auto())
            {
                foreach (GameObject go in spawnedItems)
                {
                    GameObject.Destroy(go);
                }
            }

            // Once the GameObjects are destroyed, a prototype is built from the same prefab and
            // one instance is registered per saved matrix, timed for comparison.
            RenderContext renderContext = World.Systems.Get<RenderingSystem>().CreateContext("GameObjectPoolProfilingSystem");
            PrototypeTemplate template = new PrototypeTemplate(tuning.template.prefab, FoundryMaterialHasher.GetInstance());
            Prototype prototype = World.Systems.Get<RenderingSystem>().CreatePrototype(template, renderContext);

            using (Markers.prototypeSpawnTimer.Auto())
            {
                foreach (Matrix4x4 matrix in matrices)
                {
                    prototype.RegisterInstance(matrix);
                }
            }
        }

        // The enum order drives the sequence. After Destroy the step reaches Done, and the early
        // return holds it there.
        spawnStep++;
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        gui.Object(tuning);
        gui.Int("Number to Spawn:", ref tuning.numberToSpawn, tuning);
        if (gui.Button("Spawn"))
        {
            spawnStep = SpawnStep.Instantiate;
            showSpawnTime = true;
        }
        // The timers appear only after a spawn has been started.
        if (showSpawnTime)
        {
            gui.Text(Markers.instantiateTimer.ToString());
            gui.Text(Markers.enableTimer.ToString());
            gui.Text(Markers.disableTimer.ToString());
            gui.Text(Markers.destroyTimer.ToString());
            gui.Text(Markers.prototypeSpawnTimer.ToString());
        }
    }
}
