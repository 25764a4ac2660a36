/*
 * Keeps a static registry of Entitlement assets loaded from the Resources folder
 * "Entitlements/Released", keyed by id, and refreshes their ownership state. Application start and
 * the Paradox inventory load can finish in either order. Both run under initLock and record their
 * progress in isInitDone and isPdxInitDone, so PARADOX_ACCOUNT entitlements are refreshed by
 * whichever of the two comes second. A log-out refreshes those same entitlements again. After
 * start-up, and after an inventory load that follows start-up, a DLC telemetry coroutine is
 * started that waits for startup before sending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class EntitlementManager
{
    /// <summary>
    /// Maps Entitlement.id to the loaded asset. It is filled at start and read by both
    /// getEntitlement overloads and the refresh methods.
    /// </summary>
    private static Dictionary<ulong, Entitlement> dict_entitlements = new Dictionary<ulong, Entitlement>();
    private static object initLock = new object();
    private static bool isInitDone = false;
    private static bool isPdxInitDone = false;
    public static void InitOnApplicationStart()
    {
        lock (initLock)
        {
            var list = Resources.LoadAll<Entitlement>("Entitlements/Released");

            foreach (var ent in list)
            {
                ent.onLoad();
                // Add throws if two assets share an id, so ids must be unique across the folder
                // and this method must run only once.
                dict_entitlements.Add(ent.id, ent);
            }

            foreach (var ent in list)
            {
                // Paradox-sourced entitlements are skipped until the inventory has loaded. If it
                // already has, they are refreshed here; otherwise onParadoxInventoryLoadComplete
                // refreshes them later.
                if (isPdxInitDone || ent.source != Entitlement.eEntitlementSource.PARADOX_ACCOUNT)
                {
                    ent._refreshEntitlementState();
                }
            }

            Debug.Log("EntitlementMgr.Init [pdx init: " + isPdxInitDone + "]");
            foreach (var ent in list)
            {
                Debug.Log("Entitlement Ownership: " + ent.title + " [" + ((ent.IsUnlocked()) ? "TRUE" : "FALSE") + "]");
            }

            isInitDone = true;
        }

        GlobalStateManager.startDLCTelemetryCoroutine();
    }

    public static void onParadoxInventoryLoadComplete()
    {
        bool sendTelemetry = false;

        lock (initLock)
        {
            // Set even when start-up has not run yet, so that InitOnApplicationStart refreshes the
            // Paradox entitlements itself.
            isPdxInitDone = true;
            if (isInitDone)
            {
                // refresh states of paradox entitlements (may have changed due to account switch / log-in
                foreach (var ent in dict_entitlements.Values)
                {
                    if (ent.source == Entitlement.eEntitlementSource.PARADOX_ACCOUNT)
                    {
                        ent._refreshEntitlementState();
                        Debug.Log("Entitlement Ownership: " + ent.title + " [" + ((ent.IsUnlocked()) ? "TRUE" : "FALSE") + "] (pdx refresh)");
                    }
                }
                // Telemetry is started after the lock is released, and only once start-up is done.
                // Before that the dictionary is still empty, and start-up starts its own
                // telemetry.
                sendTelemetry = true;
            }
        }
        if(sendTelemetry)
        {
            GlobalStateManager.startDLCTelemetryCoroutine();
        }
    }

    public static void onParadoxAccountLogOut()
    {
        lock (initLock)
        {
            // refresh states of paradox entitlements (may have changed due to account switch / log-out
            foreach (var ent in dict_entitlements.Values)
            {
                if (ent.source == Entitlement.eEntitlementSource.PARADOX_ACCOUNT)
                {
                    ent._refreshEntitlementState();
                    Debug.Log("Entitlement Ownership: " + ent.title + " [" + ((ent.IsUnlocked()) ? "TRUE" : "FALSE") + "] (pdx refresh)");
                }
            }
        }
    }

    /// <summary>
    /// Retrieve an entitlement by name.
    /// May return NULL, if the entitlement was not registered.
    /// </summary>
    public static Entitlement getEntitlement(string entitlementIdentifier)
    {
        // The name is hashed with Entitlement.generateStringHash, so that hash must equal the id
        // the asset was registered under.
        return getEntitlement(Entitlement.generateStringHash(entitlementIdentifier));
    }

    /// <summary>
    /// Retrieve an entitlement by id.
    /// May return NULL, if the entitlement was not registered.
    /// </summary>
    public static Entitlement getEntitlement(ulong entitlementId)
    {
        if (!dict_entitlements.TryGetValue(entitlementId, out var entitlement))
        {
            return null; // Entitlement not found
        }

        return entitlement;
    }

    public static Dictionary<string,string> getEntitlementNamesWithOwnership()
    {
        Dictionary<string, string> titleToSourceDict = new Dictionary<string, string>();
        if(dict_entitlements != null)
        {
            foreach(var entitlement in dict_entitlements.Values)
            {
                // Only unlocked entitlements appear, mapped from title to the source enum's name.
                // Add throws if two unlocked entitlements share a title.
                if(entitlement.IsUnlocked())
                {
                    titleToSourceDict.Add(entitlement.title, entitlement.source.ToString());
                }
            }
        }
        return titleToSourceDict;
    }

    public static IEnumerator sendDLCTelemetryEvent()
    {
        float timeWaitedForStartup = 0.0f;
        // Polls every 0.1 s of real time, which is unaffected by Time.timeScale. It gives up
        // silently once the waited total exceeds 5 s.
        while (FoundryParadoxWrapper.isStartupDone() == false) // make sure starting the game caused no error before sending DLC ownership info
        {
            if (timeWaitedForStartup > 5.0f) // stop after waiting for more than 5 seconds
            {
                yield break;
            }
            yield return new WaitForSecondsRealtime(0.1f);
            timeWaitedForStartup += 0.1f;
        }

        if (FoundryParadoxWrapper.isStartupDone())
        {
            FoundryParadoxWrapper.sendDLCEvent();
        }
        else
        {
            Debug.Log("DLC Telemetry could not be sent, Context was not yet initialized.");
        }
    }
}
