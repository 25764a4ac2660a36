/// <summary>
/// Implementers run their polling update when nativePollingUpdate is called.
/// </summary>
public interface IHasNativePollingUpdate
{
    void nativePollingUpdate();
}
