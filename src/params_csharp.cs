/// <summary>
/// The chunk dimensions that the native library is built with.
/// </summary>
public static class params_csharp
{
    public const int CHUNK_DIM_XZ = 32;
    public const int CHUNK_DIM_Y = 256;
    public const int CHUNK_DIM_XZ_SQUARED = CHUNK_DIM_XZ * CHUNK_DIM_XZ;
}
