/*
 * Runs a world-noise preview driven by a tuning asset, and only while testWorldSize is not zero.
 * On every update it rebuilds a noise texture, pushes layer textures and cutoff values to the
 * ground material, refreshes one spawn layer per ground layer, and respawns entities and
 * vegetation on each cell. The layer chosen for a cell depends on the cell's noise value. On late
 * update it draws the scaled ground mesh and the spawned instances, then applies wind, fog,
 * ambient and light settings from the tuning.
 */
using UnityEngine;
using Unity.Profiling;

public sealed class WorldNoiseTestSystem : RENMETIX.SystemManager.System
{
	private class Markers
	{
		public static readonly ProfilerMarker apply = new ProfilerMarker("apply");
		public static readonly ProfilerMarker initNoise = new ProfilerMarker("initNoise");
		public static readonly ProfilerMarker fillNoiseArray = new ProfilerMarker("fillNoiseArray");
	}
	
	[EventHandler]
	private void handle(OnUpdate onUpdate)
	{
		// A world size of 0 turns the preview off, and nothing is rebuilt.
		if (tuning.testWorldSize == 0)
		{
			return;
		}
		
		WorldNoiseLayer[] layers = new WorldNoiseLayer[2];
		layers[0] = tuning.layer0;
		layers[1] = tuning.layer1;
		
		refreshTexture(tuning.testWorldSize);
		refreshMaterial(layers[0], layers[1]);
		random.setSeed((ulong)tuning.testSeed);
		// Spawn layers are kept while their count matches the two ground layers.
		if (spawnLayers.Length != layers.Length)
		{
			spawnLayers = new WorldNoiseSpawnLayer[layers.Length];
			for (int i = 0; i < spawnLayers.Length; i++)
			{
				spawnLayers[i] = new WorldNoiseSpawnLayer();
			}
		}
		
		for (int i = 0; i < spawnLayers.Length; i++)
		{
			// refresh resets every renderer's matrix count, so each update's spawns replace the
			// last update's.
			spawnLayers[i].refresh(layers[i], (ulong)tuning.testSeed);
		}
		spawnStuff(true);
		spawnStuff(false);
	}
	
	private void spawnStuff(bool isSpawningEntities)
	{
		for (int z = 0; z < tuning.testWorldSize; z++)
		{
			for (int x = 0; x < tuning.testWorldSize; x++)
			{
				// Row-major index that matches the layout refreshTexture writes into noiseBuffer.
				int i = x + z * tuning.testWorldSize;
				
				WorldNoiseSpawnLayer spawnLayer = spawnLayers[0];
				
				// There is allegedly some floating inaccuracy
				if (noiseBuffer[i] > tuning._GroundTexCutoff)
				{
					spawnLayer = spawnLayers[1];
				}
				
				spawnLayer.spawn(x, z, isSpawningEntities);
			}
		}
	}
	
	[EventHandler]
	private void handle(OnLateUpdate onLateUpdate)
	{
		// The ground mesh is scaled by the world size on X and Z only.
		Matrix4x4 localToWorldMatrix = Matrix4x4.Scale(new Vector3(tuning.testWorldSize, 1f, tuning.testWorldSize));
		Graphics.DrawMesh(mesh, localToWorldMatrix, material, 0);
		
		foreach (WorldNoiseSpawnLayer spawnLayer in spawnLayers)
		{
			spawnLayer.render();
		}
		
		// A diagonal wind of about (0.707, 0, 0.707), with 1 in the w component.
		Vector3 windDirection = new Vector3(1, 0, 1).normalized;
		Shader.SetGlobalVector("_GlobalWindForce", new Vector4(windDirection.x, 0f, windDirection.z, 1f));
		
		// Reassign everytime for tuning.
		WorldNoiseFogSettings fogSettings = tuning.fogSettings;
		RenderSettings.fogColor = fogSettings.color;
		RenderSettings.fogMode = fogSettings.fogMode;
		RenderSettings.fogDensity = fogSettings.density;
		RenderSettings.fogStartDistance = fogSettings.start;
		RenderSettings.fogEndDistance = fogSettings.end;
		
		RenderSettings.ambientEquatorColor = tuning.lightSettings.ambientColor;
		RenderSettings.ambientGroundColor = tuning.lightSettings.ambientColor;
		RenderSettings.ambientSkyColor = tuning.lightSettings.ambientColor;
		
		// Uses the first Light that FindObjectOfType returns.
		Light light = UnityEngine.Object.FindObjectOfType<Light>();
		light.color = tuning.lightSettings.lightColor;
		light.intensity = tuning.lightSettings.intensity;
	}
	
	private void refreshMaterial(WorldNoiseLayer layer0, WorldNoiseLayer layer1)
	{
		material.SetFloat(WORLD_NOISE_SIZE_ID, tuning.testWorldSize);
		material.SetTexture(WORLD_NOISE_TEX_ID, texture);
		material.SetTexture(GROUND_TEX0_ID, layer0._GroundTex);
		material.SetTexture(GROUND_TEX1_ID, layer1._GroundTex);
		// Tiling is divided by 10, so 2 becomes 0.2; softness is divided by 100, so 5 becomes
		// 0.05.
		material.SetFloat(GROUND_TEX0_TILING_ID, layer0._GroundTexTiling / 10f);
		material.SetFloat(GROUND_TEX1_TILING_ID, layer1._GroundTexTiling / 10f);
		material.SetFloat(GROUND_TEX_CUTOFF_ID, tuning._GroundTexCutoff);
		material.SetFloat(GROUND_TEX_CUTOFF_SOFTNESS_ID, tuning._GroundTexCutoffSoftness / 100f);
	}
	
	private void refreshTexture(int textureSize)
	{
		// The texture and buffer are rebuilt only when the size changes. The texture is
		// single-channel float, linear, with no mipmaps.
		if (texture == null || texture.width != textureSize)
		{
			texture = new Texture2D(textureSize, textureSize, TextureFormat.RFloat, false, true);
			noiseBuffer = new float[textureSize * textureSize];
		}
		
		FastNoiseLite fastNoiseLite = null;
		using (Markers.initNoise.Auto())
		{
			fastNoiseLite = new FastNoiseLite(tuning.testSeed);
			tuning.noiseSettings.applySettings(fastNoiseLite);
		}
		
		using (Markers.fillNoiseArray.Auto())
		{
			for (int z = 0; z < textureSize; z++)
			{
				for (int x = 0; x < textureSize; x++)
				{
					float noise = fastNoiseLite.GetNoise(x, z);
					
					// Convert the noise value from [-1, 1] to [0, 1]
					noise = (noise * 0.5f) + 0.5f;
					
					// A value of 0.3 after remapping becomes 0.7 when inverted.
					if (tuning.invertNoise)
					{
						noise = 1f - noise;
					}
					
					noiseBuffer[(z * textureSize) + x] = noise;
				}
			}
		}
		
		using (Markers.apply.Auto())
		{
			// Uploads the float buffer as the texture's pixel data, then Apply sends it to the
			// GPU.
			texture.SetPixelData(noiseBuffer, 0);
			texture.Apply();
		}
	}
	
	/// <summary>
	/// Shader property IDs are looked up once and reused for every material update.
	/// </summary>
	private static int WORLD_NOISE_TEX_ID = Shader.PropertyToID("_WorldNoiseTex");
	private static int WORLD_NOISE_SIZE_ID = Shader.PropertyToID("_WorldNoiseSize");
	private static int GROUND_TEX0_ID = Shader.PropertyToID("_GroundTex0");
	private static int GROUND_TEX1_ID = Shader.PropertyToID("_GroundTex1");
	private static int GROUND_TEX0_TILING_ID = Shader.PropertyToID("_GroundTex0Tiling");
	private static int GROUND_TEX1_TILING_ID = Shader.PropertyToID("_GroundTex1Tiling");
	private static int GROUND_TEX_CUTOFF_ID = Shader.PropertyToID("_GroundTexCutoff");
	private static int GROUND_TEX_CUTOFF_SOFTNESS_ID = Shader.PropertyToID("_GroundTexCutoffSoftness");
	
	private WorldNoiseTestTuning tuning;
	private Texture2D texture;
	private Mesh mesh;
	private Material material;
	
	private WorldNoiseSpawnLayer[] spawnLayers;
	
	private DeterministicRandom random;
	
	// Buffer to minimize needless allocations.
	private float[] noiseBuffer;
}
