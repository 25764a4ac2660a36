/*
 * Debug panel kept as one hidden instance, built by Init, with a spawn button per item, a search
 * filter and switches for debug features. 128 debug flags live in a static array: DebugToggle
 * clicks write them through debugToggleCB, renderUpdate draws the enabled render modes 0 to 7, and
 * savegames copy them in and out. Other buttons queue lockstep events or call GameRoot, and
 * refreshButtonStates recolors the on/off pairs from native state. Init must run before
 * toggleFrame, manuallySetDebugMode, getNextColor or initFromSavegame, which use the singleton
 * without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine.UI;

public class DebugFrame : UIFrame {
    private static DebugFrame singleton = null;
    private static int colorRunningIdx = 0;
    private static bool[] debugModeState = new bool[128];

    public GameObject container_items;

    public UIInputField uiInput_search;

    /// <summary>
    /// Position in this array is treated as the toggle id by manuallySetDebugMode, initFromSavegame
    /// and the map options read at 9, 10 and 12.
    /// </summary>
    public DebugToggle[] debugToggles;
    public Dictionary<ItemTemplate, DebugItemSpawnButton> itemSpawnButtons = new Dictionary<ItemTemplate, DebugItemSpawnButton>();
    /// <summary>
    /// Paired with colorMaterialArray by index; getNextColor reads both at the same index and wraps
    /// by colorArray's length.
    /// </summary>
    public Color[] colorArray;
    public Material[] colorMaterialArray;

    public UIInputField uiInput_walkSpeed;
    public UIInputField uiInput_sprintSpeed;

    // benchmark stuff
    public UIInputField uiInput_subfactoryId;
    public UIInputField uiInput_amountX;
    public UIInputField uiInput_amountY;
    public UIInputField uiInput_amountZ;
    public UIButton uiButton_generateBenchmarkFactory;

    // research stuff
    public UIButton uiBtn_autoResearch_on;
    public UIButton uiBtn_autoResearch_off;

    // modular building stuff
    public UIButton uiBtn_cheapModularBuildings_on;
    public UIButton uiBtn_cheapModularBuildings_off;

    // biome tools stuff
    public UIInputField uiInput_miningLayerHardness;

    // button colors
    private ColorBlock cblock;

    [DllImport("FoundryNative")]
    public static extern void _dbg_reservedAreas();

	[DllImport("FoundryNative")]
	public static extern void _dbg_dronePaths();

    [DllImport("FoundryNative")]
    public static extern void _dbg_loaderSleepStates();

    [DllImport("FoundryNative")]
    public static extern void _dbg_trainSystem();

    public static void Init() {
        // set all debug modes (dev toggles) to off
        for (int i = 0; i < DebugFrame.debugModeState.Length; i++) debugModeState[i] = false;

        // instantiate singleton of debugFrame
        singleton = GameObject.Instantiate(ResourceDB.ui_debugFrame, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<DebugFrame>();
        // Starts hidden until toggleFrame shows it; Start, and with it the search listener, runs
        // only once the panel is first activated.
        singleton.gameObject.SetActive(false);

        // create a button for each item available
        foreach (ItemTemplate iT in ItemTemplateManager.getAllItemTemplates().Values) {
            // we dont want to show mineable world decor items as they will be fetched upon world gen
            if (iT.flags == ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT) {
                // Only templates whose flags equal exactly BUILDABLE_OBJECT are checked for the
                // world decor type; every other template gets a button.
                if (iT.buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble) continue;
            }
            DebugItemSpawnButton button = GameObject.Instantiate(ResourceDB.ui_debugItemSpawnButton, singleton.container_items.transform).GetComponent<DebugItemSpawnButton>();
            button.setItemTemplate(iT);
            singleton.itemSpawnButtons[iT] = button;
        }

        // Keeps the on button's unmodified color block as the plain look that refreshButtonStates
        // starts from.
        singleton.cblock = singleton.uiBtn_autoResearch_on.button.colors;
    }

    public static void toggleFrame() {
        // Opening refreshes the on/off highlights; each open adds a cursor requirement that the
        // matching close removes.
        if (!singleton.gameObject.activeSelf) {
            singleton.gameObject.SetActive(true);
            singleton.refreshButtonStates();
            GlobalStateManager.addCursorRequirement();
        }
        else {
            singleton.gameObject.SetActive(false);
            GlobalStateManager.removeCursorRequirement();
        }
    }

    void Start() {
        uiInput_search.tmp_inputField.onValueChanged.AddListener(onSearchChanged);
    }

    void onSearchChanged(string newValue) {
        refreshSpawnButtons();
    }

    void refreshSpawnButtons() {
        string search = uiInput_search.tmp_inputField.text;
        // Both the search and each name are lowercased, so "iron" keeps the button for an item
        // named "Iron Plate".
        if (search != null) search = search.ToLower();

        foreach (KeyValuePair<ItemTemplate, DebugItemSpawnButton> kvp in itemSpawnButtons) {
            // Empty text shows every button; otherwise only names containing the text stay active.
            kvp.Value.gameObject.SetActive(string.IsNullOrEmpty(search) || kvp.Key.name.ToLower().Contains(search));
        }
    }

    public static Color getNextColor(out Material m) {
        Color col = singleton.colorArray[colorRunningIdx];
        m = singleton.colorMaterialArray[colorRunningIdx];
        // Wraps around: with four colors, successive calls after a reset use indices 0, 1, 2, 3,
        // 0.
        colorRunningIdx++;
        colorRunningIdx %= singleton.colorArray.Length;
        return col;
    }

    public static void debugToggleCB(int id, bool state) {
        // id must be from 0 to 127, the range of debugModeState.
        DebugFrame.debugModeState[id] = state;
    }

    public static void manuallySetDebugMode(int id, bool state) {
        // This only sets the toggle widget; debugModeState is not written here.
        singleton.debugToggles[id].setState(state);
    }

    private static void renderDebugMode(int id) {
        // Set by modes 0 and 3 to 7, which alone end with one BuildingManager._debugRenderer_poll
        // call; modes 1 and 2 skip it, and ids without a case, such as 8 and above, draw nothing.
        bool mainThreadNatvies = false;

        switch (id) {
            case 0:
                mainThreadNatvies = true;
                EnergySystemManager.dbg_visualizeTransformerGroups();
                break;
            case 1:
                ChunkManager.visualizeChunkCorners();
                break;
            case 2:
                ChunkManager.visualizeChunkBorders();
                break;
            case 3:
                mainThreadNatvies = true;
                ChunkManager.visualizeConveyorSegments();
                break;
            case 4:
                mainThreadNatvies = true;
                _dbg_reservedAreas();
                break;
            case 5:
                mainThreadNatvies = true;
                _dbg_dronePaths();
                break;
            case 6:
                mainThreadNatvies = true;
                _dbg_loaderSleepStates();
                break;
            case 7:
                mainThreadNatvies = true;
                _dbg_trainSystem();
                break;
        }
        if (mainThreadNatvies) BuildingManager._debugRenderer_poll();
    }

    public static bool checkDebugState(int id) {
        return DebugFrame.debugModeState[id];
    }

    /// <summary>
    /// Named debug toggles, beside the render modes 0 to 7 and the map options at 9, 10 and 12.
    /// </summary>
    public enum eState {
        DEBUG_JP = 8
    }

    /// <summary>
    /// Casts the enum to its int value, so DEBUG_JP reads debugModeState[8].
    /// </summary>
    public static bool checkDebugState(eState state) {
        return checkDebugState((int)state);
    }

    public void refreshButtonStates() {
        bool researchOn = BuildingManager.buildingManager_getAutoResearchState() == IOBool.iotrue;
        bool modularBuildingsOn = BuildingManager.buildingManager_getCheapModularBuildingsState() == IOBool.iotrue;

        // ColorBlock is a struct, so this is a copy; changing its normalColor leaves cblock as the
        // plain look.
        ColorBlock activeButtonCb = cblock;
        activeButtonCb.normalColor = new Color(1f, 0.41568627450f, 0f, 1f);

        // Exactly one button of each pair gets the highlighted block: the on button when the
        // native state is iotrue, otherwise the off button.
        if (researchOn) {
            uiBtn_autoResearch_on.button.colors = activeButtonCb;
            uiBtn_autoResearch_off.button.colors = cblock;
        }
        else {
            uiBtn_autoResearch_on.button.colors = cblock;
            uiBtn_autoResearch_off.button.colors = activeButtonCb;
        }

        if (modularBuildingsOn) {
            uiBtn_cheapModularBuildings_on.button.colors = activeButtonCb;
            uiBtn_cheapModularBuildings_off.button.colors = cblock;
        }
        else {
            uiBtn_cheapModularBuildings_on.button.colors = cblock;
            uiBtn_cheapModularBuildings_off.button.colors = activeButtonCb;
        }
    }

    public static void triggerRefreshButtonStates() {
        // Returns before Init or while the panel is hidden; opening it through toggleFrame
        // refreshes the colors anyway.
        if (singleton == null) return;
        if (!singleton.gameObject.activeSelf) return;

        singleton.refreshButtonStates();
    }

    public static void renderUpdate() {
        // reset the running color index
        colorRunningIdx = 0;

        // render all toggles
        for (int i = 0; i < 128; i++) {
            if (debugModeState[i]) renderDebugMode(i);
        }
    }

    // ----------------------------------------
    // CALLBACKS
    // ----------------------------------------
    public void onClick_advanceTimeBy1H() {
        GameRoot.addLockstepEvent(new GameRoot.DebugAdvanceTimeEvent(4500));
    }
    public void onClick_autoResearch_on() {
        GameRoot.addLockstepEvent(new SetAutoResearchEvent(true));
    }
    public void onClick_autoResearch_off() {
        GameRoot.addLockstepEvent(new SetAutoResearchEvent(false));
    }
    public void onClick_cheapModularBuildings_on() {
        GameRoot.addLockstepEvent(new SetCheapModularBuildingsEvent(true));
    }
    public void onClick_cheapModularBuildings_off() {
        GameRoot.addLockstepEvent(new SetCheapModularBuildingsEvent(false));
    }
    public void onClick_setMovementSpeed() {
        RenderCharacter rc = GameRoot.getClientRenderCharacter();
        if (rc != null) {
            float parsedWalk = 0f;
            float parsedSprint = 0f;
            // Both fields must parse as floats; if either fails nothing changes, and without a
            // client render character the click does nothing.
            if (float.TryParse(uiInput_walkSpeed.tmp_inputField.text, out parsedWalk) && float.TryParse(uiInput_sprintSpeed.tmp_inputField.text, out parsedSprint)) {
                rc._dbgSetMovementSpeed(parsedWalk, parsedSprint);

                // vertical movement speed also needs to be updated
                rc.characterJetpack._dbgSetVerticalMovementSpeed(parsedWalk);
            }
        }
    }
    public void onClick_generateBenchmarkFactory() {
        // Convert.ToInt32 throws on text that is not a whole number, and the method then stops
        // before the button is disabled or the flag is set.
        int subFactoryId = Convert.ToInt32(uiInput_subfactoryId.tmp_inputField.text);
        int amountX = Convert.ToInt32(uiInput_amountX.tmp_inputField.text);
        int amountY = Convert.ToInt32(uiInput_amountY.tmp_inputField.text);
        int amountZ = Convert.ToInt32(uiInput_amountZ.tmp_inputField.text);
        GameRoot._dbg_createBenchmarkFactory(subFactoryId, amountX, amountY, amountZ);
        // The button is disabled only after the factory call returns, and the used-debug-tools
        // flag records the spawn.
        uiButton_generateBenchmarkFactory.button.interactable = false;
        GameRoot.setUsedDebugToolsFlag(GameRoot.eUsedDebugToolsFlags.SpawnedBenchmarkFactory);
    }
    public void onClick_createResourceDistributionMap() {
        int amountX = Convert.ToInt32(uiInput_amountX.tmp_inputField.text);
        int amountZ = Convert.ToInt32(uiInput_amountZ.tmp_inputField.text);
        int miningLayerHardness = Convert.ToInt32(uiInput_miningLayerHardness.tmp_inputField.text);
        // Toggles 9, 10 and 12 act as options: their widget state is read directly, not their
        // debugModeState flags.
        IOBool noConveyors = debugToggles[9].uiToggle.isOn ? IOBool.iotrue : IOBool.iofalse;
        IOBool noBiomeNoise = debugToggles[10].uiToggle.isOn ? IOBool.iotrue : IOBool.iofalse;
        IOBool no_resources = debugToggles[12].uiToggle.isOn ? IOBool.iotrue : IOBool.iofalse;
        GameRoot._dbg_createResourceDistributionMap(amountX, amountZ, miningLayerHardness, noConveyors, noBiomeNoise, no_resources);
    }

    public void onClick_close() {
        // Closes without toggleFrame but still drops the cursor requirement that opening added.
        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
    }

    public override void iec_triggerFrameClose() {
        // Only closes when open, so the cursor requirement is not removed twice.
        if (singleton.gameObject.activeSelf) DebugFrame.toggleFrame();
    }

    public static void toSavegame(CubeSavegame.MixedGeneralData data) {
        for (int i = 0; i < DebugFrame.debugModeState.Length; i++) {
            // Copies all 128 flags into data.debugModeState, which must hold at least that many.
            data.debugModeState[i] = DebugFrame.debugModeState[i];
        }
    }

    public static void initFromSavegame(CubeSavegame.MixedGeneralData data) {
        for (int i = 0; i < DebugFrame.debugModeState.Length; i++) {
            DebugFrame.debugModeState[i] = data.debugModeState[i];
            // Only enabled flags push state into their widget; widgets of disabled flags keep
            // their current state, and debugToggles needs an entry for each enabled index.
            if (DebugFrame.debugModeState[i]) singleton.debugToggles[i].setState(true);
        }
    }
}
