using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps downloaded files on disk, one per URL, tagged with a version: a request for a version
/// that is already cached reads the file, any other version downloads it again and replaces the
/// cached copy.
/// </summary>
public static class SimpleNetworkCache
{
    public static string CachedDataFolder()
    {
        string folder = Path.Combine(Application.persistentDataPath, "NetworkCache");
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Runs the prepared request against the cached file or the URL and hands it to onComplete once
    /// it is done; a successful download is written to the cache.
    /// </summary>
    public static IEnumerator LoadFromCacheOrDownload(string url, int version, UnityWebRequest request, Action<UnityWebRequest> onComplete)
    {
        string cachedPath = Path.Combine(CachedDataFolder(), urlHash(url).ToString("X8") + "_v" + version);
        bool isCached = File.Exists(cachedPath);
        request.url = isCached ? new Uri(cachedPath).AbsoluteUri : url;
        yield return request.SendWebRequest();

        if (!isCached && string.IsNullOrEmpty(request.error) && request.downloadHandler != null && request.downloadHandler.data != null)
        {
            try
            {
                File.WriteAllBytes(cachedPath, request.downloadHandler.data);
            }
            catch (IOException e)
            {
                Debug.LogWarning("SimpleNetworkCache: could not cache " + url + ": " + e.Message);
            }
        }
        onComplete(request);
    }

    /// <summary>
    /// FNV-1a of the URL, the same in every run (string.GetHashCode is not).
    /// </summary>
    private static uint urlHash(string url)
    {
        uint hash = 2166136261;
        foreach (char c in url)
        {
            hash = (hash ^ c) * 16777619;
        }
        return hash;
    }
}
