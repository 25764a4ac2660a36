/*
 * Tuning asset that the world-noise test reads every frame: noise settings, inversion, seed, world
 * size, ground cutoff and softness, two layers, and fog and light settings.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "WorldNoiseTestTuning", menuName = "FOUNDRY/Tuning/WorldNoiseTestTuning")]
public class WorldNoiseTestTuning : ScriptableObject
{
	public NoiseSettings noiseSettings;
	public bool invertNoise;
	
	public int testWorldSize;
	public int testSeed;
	
	public Shader shader;
	public float _GroundTexCutoff;
	public float _GroundTexCutoffSoftness;
	
	public WorldNoiseLayer layer0;
	public WorldNoiseLayer layer1;
	
	public WorldNoiseFogSettings fogSettings;
	public WorldNoiseLightSettings lightSettings;
}
