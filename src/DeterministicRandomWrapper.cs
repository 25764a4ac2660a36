/*
 * Bindings to a native random number generator addressed by an opaque pointer. Create returns the
 * handle, next and setSeed act on it, and destroy releases it.
 */
using System.Runtime.InteropServices;

public static class DeterministicRandomWrapper
{
	[DllImport("FoundryNative")]
	public static extern nint DeterministicRandomWrapper_createRandomNumberGenerator(ulong seed);

	[DllImport("FoundryNative")]
	public static extern ulong DeterministicRandomWrapper_next(nint randomNumberGeneratorPtr);

	[DllImport("FoundryNative")]
	public static extern ulong DeterministicRandomWrapper_setSeed(nint randomNumberGeneratorPtr, ulong seed);

	/// <summary>
	/// Call this once per handle from create, and do not pass the handle to any function
	/// afterwards.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern void DeterministicRandomWrapper_destroyRandomNumberGenerator(nint randomNumberGeneratorPtr);
}
