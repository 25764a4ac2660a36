/// <summary>
/// Holds index and instance counts plus three buffer offsets for one draw.
/// </summary>
internal struct IndirectArgsData
{
    public int indexCount;

    public int instanceCount;

    public int indexBufferOffset;

    public int vertexBufferOffset;

    public int instanceBufferOffset;
}
