/*
 * Reads the new-game inputs, falling back to a map seed of 0 and a generated default world name.
 */
using UnityEngine;

public class GameStartSettings : MonoBehaviour
{
    public UIInputField uiInput_mapSeed;
    public UIInputField uiInput_worldName;

    public SessionSettingsContainer sessionSettingsContainer;

    public ulong getMapSeed()
    {
        try
        {
            // Empty, non-numeric, negative or oversized text throws and yields 0. For example,
            // "-5" gives 0.
            return System.Convert.ToUInt64(uiInput_mapSeed.tmp_inputField.text);
        }
        catch
        {
            return 0;
        }
    }

    public string getWorldName()
    {
        string worldName = uiInput_worldName.tmp_inputField.text ?? "";
        worldName = SaveManager.removeIllegalCharactersForSaveAndWorldNames(worldName);

        if (string.IsNullOrEmpty(worldName))
        {
            // The random suffix ranges from 1 to 999,999,999, because the int upper bound is
            // exclusive.
            worldName = PoMgr._po("WORLD_NAME_DEFAULT", "Factory{0}", UnityEngine.Random.Range(1, 1_000_000_000));
        }

        return worldName;
    }

    public void onClick_randomizeMapSeed()
    {
        // The value is always non-negative and below int.MaxValue, so getMapSeed can parse it.
        uiInput_mapSeed.tmp_inputField.text = UnityEngine.Random.Range(0, int.MaxValue - 5).ToString() ?? "";
    }
}
