/*
 * Tracks play time across sessions by adding up frame time and storing whole minutes in
 * PlayerPrefs, starting from the stored total.
 */
using UnityEngine;

public class TotalPlaytimeTrackingSystem : RENMETIX.SystemManager.System
{
    private static readonly string TOTAL_PLAYTIME_IN_MINUTES_ID = "totalPlaytimeInMinutesId";

    private int totalPlaytimeInMinutes = 0;
    private float secondsCounter = 0;

    public override void OnAddedToWorld()
    {
        totalPlaytimeInMinutes = PlayerPrefs.GetInt(TOTAL_PLAYTIME_IN_MINUTES_ID, 0);
    }

    [EventHandler]
    void handle(OnUpdate evt)
    {
        secondsCounter += Time.deltaTime;
        // At most one minute is added per frame. Subtracting 60 keeps the remainder, so 60.3
        // seconds leaves 0.3.
        if (secondsCounter > 60)
        {
            totalPlaytimeInMinutes++;
            PlayerPrefs.SetInt(TOTAL_PLAYTIME_IN_MINUTES_ID, totalPlaytimeInMinutes);
            secondsCounter -= 60;
        }
    }
}
