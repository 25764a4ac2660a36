/*
 * Fetches a small news message as JSON and hands it to the caller's callback, showing a locally
 * cached copy first if one exists and then the freshly downloaded one. GetNews reads the cache
 * file synchronously, then starts an HTTP GET through the global HTTP client. getAsyncRequest
 * retries a failed send once, writes a successful body to a temp file, moves it over the cache and
 * passes the raw text back. The lambda in GetNews parses the text with Newtonsoft.Json and turns
 * failures into eErrorCodes values, so the caller's callback can run twice per call: once from
 * cache and once from the server.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Scripting;

using Newtonsoft.Json;

[Preserve]
public class MessageOfTheDay
{
    [Preserve]
    public class NewsResponse
    {
        /// <summary>
        /// Plain fields filled by Newtonsoft.Json from matching JSON property names; any that are
        /// absent keep their defaults (0 or null).
        /// </summary>
        public int ImageVersion;
        public string Image;
        public string Link;
        public string Text;
    }

    public enum eErrorCodes
    {
        /// <summary>
        /// Numbering starts at 1, so the following members are 2 and 3 and none of them equals the
        /// default value 0.
        /// </summary>
        INVALID_JSON = 1,
        SERVER_ERROR,
        SERVER_CONNECTION_ERROR,
    }

    /// <summary>
    /// Counts retries, not attempts: with 1, a failing request is sent at most twice (attempt 0,
    /// then retry 1).
    /// </summary>
    private const uint MAX_RETRIES = 1;
    private const string PROD_NEWSSERVER_URL = "https://news.example/iga/foundry-motd.json";
    private const string PROD_NEWSSERVER_URL_EXP = "https://news.example/iga/foundry-motd-exp.json";
    private static string NewsserverURL
    {
        get => BuildInfo.isExperimental ? PROD_NEWSSERVER_URL_EXP : PROD_NEWSSERVER_URL;
    }

    private static string CachedNewsPath => Path.Combine(SimpleNetworkCache.CachedDataFolder(), "foundry-motd.json");

    /// <summary>
    /// Checked on every delivery; once it is false, later cached or network results are dropped
    /// without calling the caller's callback.
    /// </summary>
    public bool m_Active = true;

    public void GetNews(Action<NewsResponse, eErrorCodes?, bool> cb)
    {
        Action<string, eErrorCodes?, bool> showAndStoreNews = (response, err, fromCache) =>
        {
            // Results that arrive after deactivation are discarded here, which also covers a
            // network reply that arrives late.
            if (!m_Active)
            {
                return;
            }
            if (err != null)
            {
                // Transport errors are reported with fromCache false, and the response text is not
                // parsed.
                cb(null, err, false);
                return;
            }
            NewsResponse parsed = null;
            try
            {
                // Malformed JSON throws JsonException and leaves parsed null; a body that
                // deserializes to null also ends up in the INVALID_JSON branch below.
                parsed = JsonConvert.DeserializeObject<NewsResponse>(response);
            }
            catch (JsonException e)
            {
                Debug.LogWarning("Invalid news JSON: " + e);
            }
            if (parsed != null)
            {
                cb(parsed, null, fromCache);
            }
            else
            {
                cb(null, eErrorCodes.INVALID_JSON, fromCache);
            }
        };

        // Try to display cached News first
        string cachedNewsPath = CachedNewsPath;
        // Creates the cache folder up front so the later move into CachedNewsPath has a directory
        // to land in; it does nothing when the folder already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(cachedNewsPath));
        if (File.Exists(cachedNewsPath))
        {
            string cachedResponse = File.ReadAllText(cachedNewsPath);
            // The read is synchronous, so the cached news reaches the callback before this method
            // returns and before any network reply.
            showAndStoreNews(cachedResponse, null, true);
        }

        // Retrieve newest response and store it, possibly overwriting the cached one.
        getAsyncRequest(NewsserverURL, showAndStoreNews);
    }

    private void getAsyncRequest(string url, Action<string, eErrorCodes?, bool> cb)
    {
        IHttpClient http_client = GlobalStateManager.singleton.GetHttpClient();
        IHttpRequest req;
        try
        {
            // Only a SocketException thrown while the request is being created becomes
            // SERVER_CONNECTION_ERROR; failures during sending arrive through the AsyncSend error
            // argument instead.
            req = http_client.CreateGetRequest(url);
        }
        catch (System.Net.Sockets.SocketException e)
        {
            Debug.LogWarning("Error contacting News Server: " + e);
            cb(null, eErrorCodes.SERVER_CONNECTION_ERROR, false);
            return;
        }
        req.SetContentType("application/json");

        // Declared as null first so the lambda can refer to itself when it retries.
        Action<IHttpRequest, int> sendAction = null;
        sendAction = (IHttpRequest request, int ret) =>
        {
            http_client.AsyncSend(request, (resp, err) =>
            {
                if (err != null)
                {
                    Debug.LogWarning("Exception while sending request: " + err);
                    // ret is the retry count so far: a first failure (ret 0) retries, and a second
                    // failure (ret 1) reports SERVER_ERROR.
                    if (ret < MAX_RETRIES)
                    {
                        Debug.Log("Retrying failed request to " + request.URL());
                        sendAction(request, (int)(ret + 1));
                    }
                    else
                    {
                        cb(resp, eErrorCodes.SERVER_ERROR, false);
                    }
                    return;
                }

                /* Write News to temp file before deleting the cached one */
                string tempFile = Path.GetTempFileName();
                try
                {
                    File.WriteAllText(tempFile, resp);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"Error writing news: {e}");
                }

                /* News temp file should exist, move it to the cached location. */
                try
                {
                    // Deleting first makes room for File.Move, which does not overwrite an
                    // existing target; File.Delete does nothing when the cache file is absent.
                    File.Delete(CachedNewsPath);
                    File.Move(tempFile, CachedNewsPath);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"Error moving news: {e}");
                }

                // The network body is delivered even when writing or moving the cache failed,
                // because both of those failures are only logged.
                cb(resp, null, false);
                return;
            });
        };

        /* Start sendAction loop. */
        sendAction(req, 0);
    }
}
