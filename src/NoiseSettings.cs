/*
 * Holds one serializable set of FastNoiseLite parameters as Unity fields, and applySettings copies
 * all of them into a given FastNoiseLite instance, so several generators can be configured from
 * the same stored values. Nothing is validated here; values pass through exactly as stored.
 */
using System;
using UnityEngine;

[Serializable]
public class NoiseSettings
{
    // Noise Settings

    public FastNoiseLite.NoiseType noiseType;

    public FastNoiseLite.FractalType fractalType = FastNoiseLite.FractalType.FBm;

    public float frequency = 0.01f;

    // Fractal Settings

    public int octaves = 3;

    public float lacunarity = 2f;

    public float gain = 0.5f;

    public float weightedStrength;

    public float pingPongStrength = 2f;

    public FastNoiseLite.CellularDistanceFunction cellularDistanceFunction = FastNoiseLite.CellularDistanceFunction.EuclideanSq;

    public FastNoiseLite.CellularReturnType cellularReturnType = FastNoiseLite.CellularReturnType.Distance;

    public float cellularJitter = 1;

    public FastNoiseLite.DomainWarpType domainWarpType;

    public float domainWarpAmp = 50f;

    /// <summary>
    /// The instance is dereferenced on the first call, so it must not be null.
    /// </summary>
    public void applySettings(FastNoiseLite noise)
    {
        noise.SetNoiseType(noiseType);

        noise.SetFractalType(fractalType);
        noise.SetFrequency(frequency);
        noise.SetFractalOctaves(octaves);
        noise.SetFractalWeightedStrength(weightedStrength);
        noise.SetFractalLacunarity(lacunarity);
        noise.SetFractalGain(gain);
        noise.SetFractalPingPongStrength(pingPongStrength);

        noise.SetCellularDistanceFunction(cellularDistanceFunction);
        noise.SetCellularReturnType(cellularReturnType);
        noise.SetCellularJitter(cellularJitter);

        noise.SetDomainWarpType(domainWarpType);
        noise.SetDomainWarpAmp(domainWarpAmp);
    }
}
