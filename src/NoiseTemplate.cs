/*
 * Names one set of noise settings and tags it with the world generation role it serves, picked
 * from a fixed list of use types.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewNoiseTemplate", menuName = "FOUNDRY/NoiseTemplate")]
public class NoiseTemplate : FoundryTemplate
{
	/// <summary>
	/// Each member has an explicit uint value, so reordering the entries does not change the number
	/// any use type stores as.
	/// </summary>
	public enum NoiseUseType : uint
	{
		WorldGenHeightMapBase = 0u,
		WorldGenTerrainDetails01 = 1u,
		WorldGenTerrainDetails02 = 2u,
		WorldGenMountain = 3u,
		WorldGenMountainDetail = 4u,
		WorldGenMountainMaxHeightModifier = 5u,
		WorldGenRiver = 6u,
		WorldGenRiverDomainWarp = 7u,
		WorldGenRiverDepth = 8u,
		WorldGenStream = 9u,
		WorldGenStreamDomainWarp = 10u,
		WorldGenBiomeTemperature = 11u,
		WorldGenBiomePrecipitation = 12u,
		WorldGenBiomeShapeDomainWarpNoise = 13u,
		WorldGenLavaCaveHeight = 14u,
		WorldGenLavaCaveHeightModifier = 15u,
		WorldGenLavaCavePillars = 16u,
		WorldGenLavaCaveFloor = 17u,
		WorldGenOreVeinAreaDetail = 18u
	}

	public const string idHash_prefix = "nt_";

	[DoNotLocalize]
	public string name;

	public NoiseUseType noiseUseType;

	public NoiseSettings noiseSettings;
}
