/*
 * Bindings to a native noise generator held behind an opaque pointer. EntryPoint maps each short
 * C# name to a native export carrying the FastNoiseWrapper_ prefix. A caller creates a generator,
 * applies whichever setters it needs, samples it with getScaledNoiseXY and finally destroys it.
 * Every other call needs a live pointer from createNoiseGenerator.
 */
using System.Runtime.InteropServices;

public static class FastNoiseWrapper
{
	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_createNoiseGenerator")]
	public static extern nint createNoiseGenerator();

	/// <summary>
	/// Releases the generator, so the pointer must not be passed to any other function afterwards.
	/// </summary>
	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_destroyNoiseGenerator")]
	public static extern void destroyNoiseGenerator(nint noiseGeneratorPtr);

	/// <summary>
	/// Samples the generator at integer x and y and returns an int, with the scaling controlled by
	/// noiseScale on the native side.
	/// </summary>
	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_getScaledNoiseXY")]
	public static extern int getScaledNoiseXY(nint noiseGeneratorPtr, int x, int y, int noiseScale);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setSeed")]
	public static extern void setSeed(nint noiseGeneratorPtr, int seed);

	/// <summary>
	/// Noise type, fractal type and the cellular options travel as raw ints, and nothing on the
	/// managed side checks their range.
	/// </summary>
	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setNoiseType")]
	public static extern void setNoiseType(nint noiseGeneratorPtr, int noiseType);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setFractalType")]
	public static extern void setFractalType(nint noiseGeneratorPtr, int fractalType);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setFrequency")]
	public static extern void setFrequency(nint noiseGeneratorPtr, float frequency);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setOctaves")]
	public static extern void setOctaves(nint noiseGeneratorPtr, int octaves);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setLacunarity")]
	public static extern void setLacunarity(nint noiseGeneratorPtr, float lacunarity);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setWeightedStrength")]
	public static extern void setWeightedStrength(nint noiseGeneratorPtr, float weightedStrength);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setFractalGain")]
	public static extern void setFractalGain(nint noiseGeneratorPtr, float fractalGain);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setPingPongStrength")]
	public static extern void setPingPongStrength(nint noiseGeneratorPtr, float pingPongStrength);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setCellularDistanceFunction")]
	public static extern void setCellularDistanceFunction(nint noiseGeneratorPtr, int cellularDistanceFunction);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setCellularReturnType")]
	public static extern void setCellularReturnType(nint noiseGeneratorPtr, int cellularReturnType);

	[DllImport("FoundryNative", EntryPoint = "FastNoiseWrapper_setCellularJitter")]
	public static extern void setCellularJitter(nint noiseGeneratorPtr, float cellularJitter);
}
