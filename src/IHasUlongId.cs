/// <summary>
/// Exposes a 64-bit unsigned identifier through the Id property.
/// </summary>
public interface IHasUlongId
{
    ulong Id { get; }
}
