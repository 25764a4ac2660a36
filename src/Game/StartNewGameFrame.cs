/*
 * Modal new-game dialog. showFrame replaces any open instance with a fresh one built from
 * ResourceDB and randomises its map seed. The start button passes the chosen seed, world name, a
 * random password salt and the session settings to GlobalStateManager.startNewGame. The close
 * button and the frame-close hook both destroy the dialog through hideFrame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    public class StartNewGameFrame : UIFrame
    {
        static StartNewGameFrame singleton;

        public GameStartSettings gameStartSettings;

        #region Frame
        public static void showFrame()
        {
            if (singleton != null)
            {
                hideFrame();
            }

            GameObject newFrameGO = (GameObject)Instantiate(ResourceDB.ui_startNewGameFrame, GlobalStateManager.getDefaultUICanvasTransform(false));
            singleton = newFrameGO.GetComponent<StartNewGameFrame>();

            // The map seed is randomised on every open, so the dialog never opens with a seed left
            // over from a previous instance.
            singleton.gameStartSettings.onClick_randomizeMapSeed();
        }

        public static void hideFrame()
        {
            if (singleton == null)
                return;

            Destroy(singleton.gameObject);
        }
        #endregion

        #region button events
        public void onClick_startGame()
        {
            ulong mapSeed = gameStartSettings.getMapSeed();
            string worldName = gameStartSettings.getWorldName();
            // Random.Range with int arguments excludes the upper bound, so the salt lies between 1
            // and int.MaxValue - 1 and is never 0.
            int passwordSalt = UnityEngine.Random.Range(1, int.MaxValue);

            //tell GSM to unload this world (if it's loaded) and set save game seed
            GlobalStateManager.startNewGame(false, mapSeed, worldName, passwordSalt, false, gameStartSettings.sessionSettingsContainer.getAllEntries());
        }
        #endregion

        public void onClick_close()
        {
            hideFrame();
        }

        public override void iec_triggerFrameClose()
        {
            hideFrame();
        }
        public override bool IsModal() { return true; }
    }
}
