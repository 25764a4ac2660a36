/*
 * Owns a handle to a native noise generator and forwards configuration and sampling calls to it
 * through FastNoiseWrapper. The constructor creates the native object, sets the seed and then
 * applies every field of a NoiseSettings. Each setter passes its value straight through, sending
 * enum values as their integers. The finalizer destroys the native object once the garbage
 * collector reclaims this wrapper.
 */
using System;
using UnityEngine;

public class NoiseGenerator
{
    /// <summary>
    /// Native handle created in the constructor and released only in the finalizer; every other
    /// method passes it along.
    /// </summary>
    private IntPtr noiseGeneratorPtr;

    public NoiseGenerator(ulong seed, NoiseSettings settings)
    {
        noiseGeneratorPtr = FastNoiseWrapper.createNoiseGenerator();
        // Casting the ulong seed to int keeps only its low 32 bits in the default unchecked
        // context, so seeds that differ only above bit 31 produce the same noise.
        setSeed((int)seed);
        applySettings(settings);
    }

    /* Finalizer function for the noise generator. Prevents the noise generator smart ptr
     * from staying alive after the managed object is disposed. */
    ~NoiseGenerator()
    {
        FastNoiseWrapper.destroyNoiseGenerator(noiseGeneratorPtr);
    }

    public int getScaledNoise(int x, int y, int noiseScale)
    {
        // Sampling is done entirely in native code, with noiseScale passed through unchanged.
        return FastNoiseWrapper.getScaledNoiseXY(noiseGeneratorPtr, x, y, noiseScale);
    }

    public void setSeed(int seed)
    {
        FastNoiseWrapper.setSeed(noiseGeneratorPtr, seed);
    }

    public void setNoiseType(FastNoiseLite.NoiseType noiseType)
    {
        // The native side receives the enum's underlying integer, so the enum's numbering has to
        // line up with the values native code expects.
        FastNoiseWrapper.setNoiseType(noiseGeneratorPtr, (int)noiseType);
    }

    public void setFractalType(FastNoiseLite.FractalType fractalType)
    {
        FastNoiseWrapper.setFractalType(noiseGeneratorPtr, (int)fractalType);
    }

    public void setFrequency(float frequency)
    {
        FastNoiseWrapper.setFrequency(noiseGeneratorPtr, frequency);
    }

    public void setOctaves(int octaves)
    {
        FastNoiseWrapper.setOctaves(noiseGeneratorPtr, octaves);
    }

    public void setLacunarity(float lacunarity)
    {
        FastNoiseWrapper.setLacunarity(noiseGeneratorPtr, lacunarity);
    }

    public void setWeightedStrength(float weightedStrength)
    {
        FastNoiseWrapper.setWeightedStrength(noiseGeneratorPtr, weightedStrength);
    }

    public void setFractalGain(float fractalGain)
    {
        FastNoiseWrapper.setFractalGain(noiseGeneratorPtr, fractalGain);
    }

    public void setPingPongStrength(float pingPongStrength)
    {
        FastNoiseWrapper.setPingPongStrength(noiseGeneratorPtr, pingPongStrength);
    }

    public void setCellularDistanceFunction(FastNoiseLite.CellularDistanceFunction cellularDistanceFunction)
    {
        FastNoiseWrapper.setCellularDistanceFunction(noiseGeneratorPtr, (int)cellularDistanceFunction);
    }

    public void setCellularReturnType(FastNoiseLite.CellularReturnType cellularReturnType)
    {
        FastNoiseWrapper.setCellularReturnType(noiseGeneratorPtr, (int)cellularReturnType);
    }

    public void setCellularJitter(float cellularJitter)
    {
        FastNoiseWrapper.setCellularJitter(noiseGeneratorPtr, cellularJitter);
    }

    public void applySettings(NoiseSettings settings)
    {
        // Every field is pushed on each call, so applying a settings object replaces all earlier
        // per-setter changes; the seed is not part of the settings and stays as it was.
        setNoiseType(settings.noiseType);
        setFractalType(settings.fractalType);
        setFrequency(settings.frequency);
        setOctaves(settings.octaves);
        setLacunarity(settings.lacunarity);
        setWeightedStrength(settings.weightedStrength);
        setFractalGain(settings.gain);
        setPingPongStrength(settings.pingPongStrength);
        setCellularDistanceFunction(settings.cellularDistanceFunction);
        setCellularReturnType(settings.cellularReturnType);
        setCellularJitter(settings.cellularJitter);
    }

}
