/// <summary>
/// A bool kept in one byte, so the structs that hold it stay blittable and of a fixed size.
/// </summary>
public struct Bool1
{
    private byte value;

    public static implicit operator bool(Bool1 b) => b.value != 0;

    public static implicit operator Bool1(bool b) => new Bool1 { value = b ? (byte)1 : (byte)0 };
}
