/*
 * Brings the player's Steam Workshop subscriptions up to date and records the folder where each
 * one is installed. gatherWorkshopMods is a coroutine that first queries details for the
 * subscribed items, waiting frame by frame until OnQueryCompleted has stored their update times.
 * It then downloads, one at a time, each item that is missing or needs an update, waiting until
 * OnDownloadItemCompleted marks that item finished. After a further three-second wait it maps each
 * installed item id to its folder, which getWorkshopModFolders returns. The coroutine and the
 * download callback share state through static fields.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Steamworks;

using RENMETIX;

using NGettext;
using Sirenix.Serialization;
using Sirenix.OdinInspector;

public static class WorkshopModManager
{
    public static Dictionary<ulong, string> getWorkshopModFolders()
    {
        // Stays null until gatherWorkshopMods reaches its last step, so it is also null when Steam
        // isn't initialised.
        return dict_workshopModFolders;
    }

    public static IEnumerator gatherWorkshopMods()
    {
        if (!SteamManager.Initialized)
        {
            // steam isn't available
            yield break;
        }

        // query our mods on steam
        // assemble query
        PublishedFileId_t[] array = SteamUGC.GetSubscribedItems();
        // The details request covers at most MAX_WORKSHOP_ITEMS items, while the download and
        // folder loops below still walk every subscribed item.
        UGCQueryHandle_t result = SteamUGC.CreateQueryUGCDetailsRequest(array, (uint)Mathf.Min(array.Length, BaseMod.MAX_WORKSHOP_ITEMS));

        // send query
        using (CallResult<SteamUGCQueryCompleted_t> steamUGCQueryCompleted_TCallResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnQueryCompleted))
        {
            SteamAPICall_t call = SteamUGC.SendQueryUGCRequest(result);
            steamUGCQueryCompleted_TCallResult.Set(call);

            // wait for query to finish
            do
            {
                // Yields one frame at a time while the CallResult is still active, so
                // OnQueryCompleted has filled the timestamps before the downloads start.
                yield return null;
            } while (steamUGCQueryCompleted_TCallResult.IsActive());

            // check each workshop mod...
            using (Callback<DownloadItemResult_t> downloadItemResult_TCallback = Callback<DownloadItemResult_t>.Create(OnDownloadItemCompleted))
            {
                foreach (PublishedFileId_t value in array)
                {
                    ulong nModId = value.m_PublishedFileId;

                    // get mod status
                    ModItemState modItemState = SteamManager.Instance.GetModItemStatus(nModId);

                    // check if we need to download/install the mod
                    if (modItemState.IsSet(EItemState.k_EItemStateNeedsUpdate) || modItemState.HasNot(EItemState.k_EItemStateInstalled))
                    {
                        Debug.LogFormat("Downloading Steam mod {0}...", nModId);
                        // The id is stored before DownloadItem so the callback can match its
                        // result against it; only one download is in progress at a time.
                        currentWorkshopDownload = new PublishedFileId_t(nModId);
                        currentWorkshopDownloadCompleted = false;
                        SteamUGC.DownloadItem(currentWorkshopDownload, true);
                        // Resumes once OnDownloadItemCompleted sets the flag for this id.
                        yield return new WaitUntil(() => currentWorkshopDownloadCompleted);

                        Debug.LogFormat("Downloaded Steam mod {0}", nModId);
                    }
                    else
                    {
                        // mod already installed, skip
                        Debug.LogFormat("Steam mod already installed: {0}", nModId);
                    }
                }
            }
        }

        // wait for steam to finish downloading the mods...
        yield return new WaitForSeconds(3f);

        // hand the installed mods' folders on to the mod manager
        dict_workshopModFolders = new Dictionary<ulong, string>();
        foreach (PublishedFileId_t value in array)
        {
            // Items with no install info are left out. The value 1024 is the buffer size for the
            // returned folder path.
            if (SteamUGC.GetItemInstallInfo(value, out ulong sizeOnDisk, out string folder, 1024u, out uint timeStamp))
            {
                dict_workshopModFolders[value.m_PublishedFileId] = folder;
            }
        }
    }

    /// <summary>
    /// Replaces the timestamp map before checking the result, so a failed or empty query leaves it
    /// empty instead of holding an earlier run's data. Results are read by index from 0 to n-1 and
    /// keyed by item id.
    /// </summary>
    private static void OnQueryCompleted(SteamUGCQueryCompleted_t result, bool bIOFailure)
    {
        {
            // prepare dict
            dict_workshopModTimestamps = new Dictionary<PublishedFileId_t, uint>();

            // validate query
            if (bIOFailure)
            {
                Dbg.Log("SteamUGC.SendQueryUGCRequest IO failed");
                return;
            }
            if (result.m_eResult != EResult.k_EResultOK)
            {
                Dbg.Log("SteamUGC.SendQueryUGCRequest failed: " + result.m_eResult);
                return;
            }
            uint numResultsReturned = result.m_unNumResultsReturned;
            if (numResultsReturned == 0)
            {
                return;
            }

            // process query results
            for (uint i = 0u; i < numResultsReturned; i += 1u)
            {
                if (SteamUGC.GetQueryUGCResult(result.m_handle, i, out SteamUGCDetails_t sd))
                {
                    dict_workshopModTimestamps[sd.m_nPublishedFileId] = sd.m_rtimeUpdated;
                }
            }
        }
    }

    /// <summary>
    /// The callback also fires for downloads belonging to other apps; the app id check ignores
    /// those.
    /// </summary>
    private static void OnDownloadItemCompleted(DownloadItemResult_t result)
    {
        // only count this job if it's for our project
        if (result.m_unAppID.m_AppId != AppVersion.GetAppId())
        {
            // not our app
            return;
        }

        // check the result...
        if (result.m_nPublishedFileId == currentWorkshopDownload)
        {
            // The flag is set before the result is checked, so a failed download still releases
            // the waiting coroutine. Only successful downloads are added to
            // set_installedWorkshopMods.
            currentWorkshopDownloadCompleted = true;
        }
        if (result.m_eResult != EResult.k_EResultOK)
        {
            Dbg.Log("SteamUGC.DownloadItem failed: " + result.m_eResult);
            return;
        }

        // add to installed mods
        set_installedWorkshopMods.Add(result.m_nPublishedFileId);
    }

    /// <summary>
    /// The coroutine sets this flag and the download callback raises it. Together with
    /// currentWorkshopDownload, it tells the coroutine which item it is waiting for.
    /// </summary>
    private static bool currentWorkshopDownloadCompleted = false;
    private static PublishedFileId_t currentWorkshopDownload = PublishedFileId_t.Invalid;
    private static HashSet<PublishedFileId_t> set_installedWorkshopMods = new HashSet<PublishedFileId_t>();
    private static Dictionary<PublishedFileId_t, uint> dict_workshopModTimestamps = null;
    private static Dictionary<ulong, string> dict_workshopModFolders = null;
}
