/*
 * Extends BuildInfo with static version and distribution-platform queries.
 * onDistributionPlatformInitialized records whether the game runs on a Steam Deck. Until it is
 * called, IsSteamDeck returns false and GetPlatform reports plain "Steam". GetLongVersionString
 * appends the revision to the application version, e.g. "1.4" with revision string "200" gives
 * "1.4.200".
 */
using Steamworks;
using UnityEngine;

public class AppVersion : BuildInfo
{
    private static bool isSteam = true;
    private static bool isSteamDeck = false;
    private static bool hasDistributionPlatformBeenInitialized = false;

    private const uint kAppIdDemo = 0u;     // placeholder
    private const uint kAppIdRelease = 0u;  // placeholder

    public static void onDistributionPlatformInitialized()
    {
        // Deck detection needs the Steam user API to be in use and the Steam manager to be
        // initialized; otherwise the flag stays false, yet initialization is still marked done.
        if ( GlobalStateManager.useSteamUserAPI() && SteamManager.Initialized )
        {
            isSteamDeck = SteamUtils.IsSteamRunningOnSteamDeck();
        }
        hasDistributionPlatformBeenInitialized = true;
    }

    public static int GetRevision()
    {
        return kRevision;
    }

    public static string GetRevisionString()
    {
        return kRevisionString;
    }

    public static string GetLongVersionString()
    {
        return Application.version + "." + GetRevisionString();
    }

    public static bool IsSteamDeck()
    {
        return isSteamDeck;
    }

    public static bool IsSteam()
    {
        return isSteam;
    }

    public static string GetConfiguration()
    {
        return "RELEASE";
    }

    public static uint GetAppId()
    {
        return isDemo ? kAppIdDemo : kAppIdRelease;
    }

    public static string GetPlatform()
    {
        if ( isSteamDeck )
        {
            return "Steam(Deck)";
        }
        return "Steam";
    }
}
