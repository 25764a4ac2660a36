/*
 * Drives the host-server dialog. showFrame replaces any open instance, then runs init, resets to
 * the default view and randomizes the map seed. init fills the hosting-mode dropdown and syncs the
 * LAN flag through cb_networkHostingMode_onValueChanged. The button handlers switch between the
 * default, new-game and load-game containers, with exactly one active at a time. Starting a new
 * game passes the settings' map seed, world name and session entries, plus a separate random
 * global seed, to GlobalStateManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class HostServerFrame : UIFrame
{
    private static HostServerFrame singleton;

    public GameObject container_default;
    public GameObject container_newGame;
    public GameStartSettings gameStartSettings;

    public GameObject container_loadGame;
    public LoadGameWorldContainer loadGameWorldContainer;
    public LoadGameContainer loadGameContainer;

    public GameObject advancedOptionsTab;
    
    public TMP_Dropdown networkHostingModeDropDown;
    public UIText uiText_lanInfo;
    
    private bool isInLanServerMode = false;

    public void init(bool isLanServer)
    {
        isInLanServerMode |= isLanServer; // if this application was run as LAN, we want to keep that network mode even if the host frame was invoked from the main menu

        // init network hosting mode dropdown        
        List<string> networkHostingModeOptions = new List<string>() {
            PoMgr._po("POT_TXT_HOST_SERVER_NETWORK_MODE_ONLINE", "Online"),
            PoMgr._po("POT_TXT_HOST_SERVER_NETWORK_MODE_LAN", "Local Area Network (LAN)")
        };
        // The option order fixes the indices the change handler uses: 0 is online, 1 is LAN.
        networkHostingModeDropDown.ClearOptions();
        networkHostingModeDropDown.AddOptions(networkHostingModeOptions);
        this.networkHostingModeDropDown.value = isInLanServerMode ? 1 : 0;

        // Called explicitly so GlobalStateManager.isLANServer and the LAN info text match the
        // dropdown even when the assigned value equals the current one.
        cb_networkHostingMode_onValueChanged();

        // The advanced options start open only in LAN mode. onClick_toggleAdvancedOptions flips
        // them later.
        this.advancedOptionsTab.SetActive(isInLanServerMode);

        // The header reflects the mode chosen in init. Later dropdown changes do not update it.
        if (!isInLanServerMode)
        {
            this.uiHeaderBar.tmp_text.text = PoMgr._po("POT_HB_TXT_HOST_SERVER_STEAM", "Host Server (Steam)");
        }
        else
        {
            this.uiHeaderBar.tmp_text.text = PoMgr._po("POT_HB_TXT_HOST_SERVER_LAN", "Host Server (LAN)");
        }
    }

    public static void showFrame(bool isLANServer)
    {
        if (singleton != null)
        {
            hideFrame();
        }

        singleton = Instantiate(ResourceDB.ui_hostServerFrame, GlobalStateManager.getDefaultUICanvasTransform(alwaysOnTop: false)).GetComponent<HostServerFrame>();
        singleton.init(isLANServer);
        // Resetting first means the frame opens on the default view, not on new or load.
        singleton.onClick_reset();
        singleton.gameStartSettings.onClick_randomizeMapSeed();
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }

        Destroy(singleton.gameObject);
        singleton = null;
    }

    public void onClick_newGame()
    {
        container_default.SetActive(false);
        container_newGame.SetActive(true);
        container_loadGame.SetActive(false);
    }

    public void onClick_loadGame()
    {
        container_default.SetActive(false);
        container_newGame.SetActive(false);
        container_loadGame.SetActive(true);

        // Initialized again each time the load view is opened.
        singleton.loadGameWorldContainer.init(0, null, singleton.loadGameContainer);
    }

    public void onClick_reset()
    {
        container_default.SetActive(true);
        container_newGame.SetActive(false);
        container_loadGame.SetActive(false);
    }

    public void onClick_close()
    {
        hideFrame();
    }

    public void onClick_startNewGame()
    {
        // Range excludes its upper bound, giving 1 to int.MaxValue - 1, independent of the map
        // seed.
        int globalSeed = UnityEngine.Random.Range(1, int.MaxValue);
        GlobalStateManager.startNewGame(true, gameStartSettings.getMapSeed(), gameStartSettings.getWorldName(), globalSeed, false, gameStartSettings.sessionSettingsContainer.getAllEntries());
    }

    public void onClick_toggleAdvancedOptions()
    {
        advancedOptionsTab.SetActive(!advancedOptionsTab.activeSelf);
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

    public override bool IsModal()
    {
        return true; // prevent closing the frame due to updates/network issues.
    }

    public void cb_networkHostingMode_onValueChanged()
    {
        int selectedIndex = this.networkHostingModeDropDown.value;
        
        if (selectedIndex == 0)
        {
            // The flag is written and logged only when it actually changes.
            if (GlobalStateManager.isLANServer)
            {
                GlobalStateManager.isLANServer = false;
                Debug.Log("Set NetworkHostingMode: Online");
            }

            uiText_lanInfo.gameObject.SetActive(false);
        }
        else if (selectedIndex == 1)
        {
            if (!GlobalStateManager.isLANServer)
            {
                GlobalStateManager.isLANServer = true;
                Debug.Log("Set NetworkHostingMode: LAN");
            }

            uiText_lanInfo.gameObject.SetActive(true);
        }
        else
        {
            // Only indices 0 and 1 exist in the options added by init.
            Debug.LogError("[Error] invalid network hosting mode index selected: " + selectedIndex);
        }
    }
}
