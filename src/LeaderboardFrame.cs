/*
 * Shows a leaderboard of characters in the world that lasts only while showFrame keeps being
 * called. showFrame creates the frame on demand, then keeps one row per character keyed by
 * username hash. It updates each row's position and ping, destroys rows for characters that left
 * and updates the total count. Update counts down a frame budget that each showFrame call tops up.
 * When the budget runs out, the frame destroys itself and clears the singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardFrame : UIFrame
{
    public GameObject content_scrollview;
    public UIText uiText_bottom;

    private Dictionary<ulong, LeaderboardRow> dict_rows = new Dictionary<ulong, LeaderboardRow>();

    private static LeaderboardFrame singleton; // game is single threaded
    /// <summary>
    /// Increased by each showFrame call and decreased by each Update; when an Update finds it at
    /// zero, the frame is torn down.
    /// </summary>
    private int framesPast;

    public static void showFrame()
    {
        if (LeaderboardFrame.singleton == null)
        {
            LeaderboardFrame.singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_leaderboardFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<LeaderboardFrame>();
            // Starts at 1 so that, with the increment at the end, a new frame holds 2. Example: if
            // showFrame is not called again, Updates take it to 1, then to 0, and the third Update
            // destroys the frame.
            LeaderboardFrame.singleton.framesPast = 1;
            // Paired with removeCursorRequirementSoft when the frame destroys itself.
            GlobalStateManager.addCursorRequirementSoft();
        }

        // Starts as a copy of all rows. Each character still present is removed from it, so the
        // rows that remain belong to characters no longer in the world.
        Dictionary<ulong, LeaderboardRow> toDestroy = new Dictionary<ulong, LeaderboardRow>();
        foreach (KeyValuePair<ulong, LeaderboardRow> kvp in LeaderboardFrame.singleton.dict_rows)
        {
            toDestroy.Add(kvp.Key, kvp.Value);
        }

        LinkedList<Character> charactersInWorld = CharacterManager.getCharactersInWorld();
        foreach (Character c in charactersInWorld)
        {
            LeaderboardRow lbr = null;
            if (!LeaderboardFrame.singleton.dict_rows.TryGetValue(c.usernameHash, out lbr))
            {
                lbr = UnityEngine.Object.Instantiate(ResourceDB.ui_leaderboardFrameRow, LeaderboardFrame.singleton.content_scrollview.transform).GetComponent<LeaderboardRow>();
                LeaderboardFrame.singleton.dict_rows.Add(c.usernameHash, lbr);
                lbr.init(c);
            }
            else
            {
                toDestroy.Remove(c.usernameHash);
            }

            // Coordinates are floored per axis; for example (12.7, -3.2, 5.0) is shown as "12 / -4
            // / 5".
            lbr.uiText_pos.setText(Mathf.FloorToInt(c.position.x).ToString() + " / " + Mathf.FloorToInt(c.position.y).ToString() + " / " + Mathf.FloorToInt(c.position.z).ToString());

            // A ping is shown only in multiplayer; otherwise a dash is shown.
            if (GameRoot.IsMultiplayerEnabled)
            {
                lbr.uiText_ping.setText(PoMgr._po("LEADERBOARD_PING", "{0}ms", c.pingMS));
            }
            else
            {
                lbr.uiText_ping.setText("-");
            }
        }

        foreach (KeyValuePair<ulong, LeaderboardRow> kvp in toDestroy)
        {
            LeaderboardFrame.singleton.dict_rows.Remove(kvp.Key);
            UnityEngine.Object.Destroy(kvp.Value.gameObject);
        }

        toDestroy.Clear();

        LeaderboardFrame.singleton.uiText_bottom.setText(PoMgr._po("LEADERBOARD_ONLINE_CHARACTERS", "Total online characters on server: {0}", charactersInWorld.Count));
        
        LeaderboardFrame.singleton.framesPast++;
    }

    void Update()
    {
        if (framesPast > 0)
        {
            LeaderboardFrame.singleton.framesPast--;
        }
        else
        {
            // reset singleton and destroy
            LeaderboardFrame.singleton.framesPast = 0;
            LeaderboardFrame.singleton = null;
            UnityEngine.Object.Destroy(this.gameObject);
            GlobalStateManager.removeCursorRequirementSoft();
        }

    }

    public override void iec_triggerFrameClose()
    {
    }
}
