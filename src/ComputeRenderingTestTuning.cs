/*
 * Editor asset with compute rendering test settings: a seed, a grid of gridWidth by gridDepth
 * cells spaced spacingX and spacingZ apart, a prefab list, a draw distance with its fade range,
 * and toggles for randomization and for spawning game objects or prototypes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ComputeRenderingTestTuning",
    menuName = "FOUNDRY/Tuning/ComputeRendering/ComputeRenderingTestTuning")]
public sealed class ComputeRenderingTestTuning : ScriptableObject
{
    public ulong seed;

    public bool spawnGameObjects = false;

    public Vector3 gameObjectOffset;

    public Material crcTestMaterial;

    public int gridWidth = 5;
    public int gridDepth = 5;
    public float spacingX = 1.0f;
    public float spacingZ = 1.0f;

    public bool enableRandomization = true;

    public bool spawnPrototypes = true;

    public float maxDrawDistance = 100.0f;
    public float fadeOutRange = 5.0f;

    public GameObject[] prefabs = new GameObject[0];
}
