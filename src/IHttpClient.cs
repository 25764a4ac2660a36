/*
 * Creates GET requests and sends them asynchronously; the string and HttpError callback is
 * optional.
 */
using System;

public interface IHttpClient
{
    void AsyncSend(IHttpRequest req, Action<string, HttpError> cb = null);

    IHttpRequest CreateGetRequest(string url);
}
