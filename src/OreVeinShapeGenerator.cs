/*
 * Gives a vein's radius and horizontal centre at each height from two noise generators scaled by
 * tuning values. Callers set the seed, call RefreshNoise to pick up edited settings, set the vein
 * position and then sample per height. Within one vein only the height varies.
 */
using RENMETIX;
using UnityEngine;
using UnityEngine.Assertions;

public sealed class OreVeinShapeGenerator {
	private DeterministicRandom randomForOreVeinCreation = new DeterministicRandom(seed: 0);
	private Vector3Int oreVeinPosition;

	private NoiseGenerator radiusNoise;
	private NoiseGenerator centerNoise;
	private OreVeinTuning tuning;

	public OreVeinShapeGenerator(OreVeinTuning tuning) {
		this.tuning = tuning;
		this.radiusNoise = new NoiseGenerator(seed: 0, settings: tuning.radiusNoiseSettings);
		this.centerNoise = new NoiseGenerator(seed: 0, settings: tuning.centerNoiseSettings);
	}

	public void RefreshNoise() {
		radiusNoise.applySettings(tuning.radiusNoiseSettings);
		centerNoise.applySettings(tuning.centerNoiseSettings);
	}
	
	public void SetSeed(ulong seed) {
		// Casting to int keeps the low 32 bits for the noise, while the random source gets the
		// full seed.
		radiusNoise.setSeed(seed: (int) seed);
		centerNoise.setSeed(seed: (int) seed);
		randomForOreVeinCreation.setSeed(seed);
	}

	public void SetOreVeinPosition(Vector3Int position) {
		oreVeinPosition = position;
	}

	public int SampleRadius(int y) {
		return tuning.veinRadius + radiusNoise.getScaledNoise(x: oreVeinPosition.x, y: y, noiseScale: tuning.veinRadiusNoiseRange);
	}

	public Vector2Int SampleCenter(int y) {
		int xCenterOffset = centerNoise.getScaledNoise(x: oreVeinPosition.x, y: y, noiseScale: tuning.centerNoiseRange);
		// Sampling 2048 cells away in x gives a z offset unlike the x one; a vein at x 100, z 50
		// with offsets 3 and -2 centres at (103, 48), y holding z.
		int zCenterOffset = centerNoise.getScaledNoise(x: oreVeinPosition.x + 2048, y: y, noiseScale: tuning.centerNoiseRange);
		return new Vector2Int(x: oreVeinPosition.x + xCenterOffset, y: oreVeinPosition.z + zCenterOffset);
	}
}
