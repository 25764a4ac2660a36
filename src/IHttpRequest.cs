/// <summary>
/// A request that reports its URL and lets the caller set its content type.
/// </summary>
public interface IHttpRequest
{
    string URL();

    void SetContentType(string type);
}
