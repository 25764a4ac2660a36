/*
 * Opens and closes the in-game escape menu as a single instance on the escape-menu canvas and
 * routes its buttons to other frames or to game exit. showFrame and hideFrame add and remove a
 * cursor requirement in pairs. The static singleton field is what tells them whether the menu is
 * open. The exit paths skip the confirmation when a savegame completed within the last 20 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * The ESC menu (you can toggle it by hitting ESC, it's at the middle of the screen)
 */
public class EscapeMenu : UIFrame {

  private static EscapeMenu singleton;
  public Button uiButton_loadGame;
  public UIRaycastTooltip uiRaycastTooltip_loadGame;

  public static void showFrame() {
    // A second call while the menu is open does nothing, so the cursor requirement is added only
    // once per open menu.
    if (singleton != null) { return; }
    GameObject goUiProduction = GameObject.Instantiate(ResourceDB.ui_escapeMenu, GameRoot.getEscapeMenuCanvas().transform);
    singleton = goUiProduction.GetComponent<EscapeMenu>();

    // In multiplayer the load button is always disabled; only the tooltip text differs between
    // host and client.
    if (GameRoot.IsMultiplayerEnabled) {
      singleton.uiButton_loadGame.interactable = false;
      if (GameRoot.IsHostMode) {
        singleton.uiRaycastTooltip_loadGame.setTooltipText(PoMgr._po("ESCAPE_MENU_ONLY_HOST_LOADS_GAMES", "Loading games is not possible as host. Exit to main menu to host a savegame."));
      } else {
        singleton.uiRaycastTooltip_loadGame.setTooltipText(PoMgr._po("ESCAPE_MENU_CLIENT_CANNOT_LOAD_GAME", "Loading games is not possible as client."));
      }
    }

    GlobalStateManager.addCursorRequirement();
    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
  }

  public static void hideFrame() {
    if (singleton == null) {
      return;
    }
    GameObject.Destroy(singleton.gameObject);
    // Clearing the reference lets showFrame and toggleFrame open a new menu later.
    singleton = null;
    GlobalStateManager.removeCursorRequirement();
    GameRoot.refreshUIKeybindingTexts();
    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
  }

  public static void toggleFrame() {
    if (singleton == null) {
      showFrame();
    } else {
      hideFrame();
    }
  }

  public void onClick_saveGame() {
    SavegameFrame.showFrame();
  }

  public void onClick_loadGame() {
    LoadGameFrame.showFrame((int)LoadGameFrame.LoadGameFrameState.ShowLoadGame);
  }

  public void onClick_toMainMenu() {
    if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game) {
      // Example: if a save finished 10 seconds ago, the game exits straight to the main menu; if
      // it finished 30 seconds ago, the confirmation frame is shown first.
      if ((DateTime.UtcNow - GameRoot.LastTimeSavegameCompleted).TotalSeconds > 20) {
        ExitGameConfirmationFrame.showFrame((int)ExitGameConfirmationFrame.ConfirmationType.MenuToMainMenu);
      } else {
        GameRoot.triggerGameExit(GameExitDestination.MainMenu);
      }
    } else {
      // Outside the Game state no save age is checked and the state is switched directly.
      GlobalStateManager.setState(GlobalStateManager.GameState.MainMenu);
    }
  }

  public void onClick_keybindings() {
    GlobalStateManager.toggleControlMapper();
  }

  public void onClick_exit() {
    if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game) {
      if (BuildInfo.isDemo) {
        DemoExitFrame.showFrame((int)DemoExitFrame.DemoExitFrameType.MenuToDesktop);
        return; // don't ask for confirmation in demo
      }
      if ((DateTime.UtcNow - GameRoot.LastTimeSavegameCompleted).TotalSeconds > 20) {
        ExitGameConfirmationFrame.showFrame((int)ExitGameConfirmationFrame.ConfirmationType.MenuToDesktop);
      } else {
        GameRoot.triggerGameExit(GameExitDestination.Desktop);
      }
    } else {
      // Outside the Game state the application quits with no confirmation.
      Application.Quit();
    }
  }

  public void onClick_closeFrame() {
    hideFrame();
  }

  public void onClick_tutorialMessages() {
    InfoDatabaseFrame.showFrame();
  }

  public void onClick_settings() {
    SettingsFrame.showFrame();
  }

  public void onClick_respawn() {
    RespawnConfirmationFrame.showFrame();
  }

  public void onClick_feedback() {
    FeedbackFrame.showFrame(GlobalStateManager.getDefaultUICanvasTransform(false));
    // The menu closes after the feedback frame opens; that frame is placed on the default UI
    // canvas transform, not on this menu's canvas.
    hideFrame();
  }

  /// <summary>
  /// Closes through hideFrame so the cursor requirement and the UI sounds stay paired with
  /// showFrame.
  /// </summary>
  public override void iec_triggerFrameClose() {
    hideFrame();
  }



}
