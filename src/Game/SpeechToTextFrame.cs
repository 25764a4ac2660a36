/*
 * Push-to-talk speech-to-text indicator. Awake sets up SpeechToTextSystem with the Whisper manager
 * and microphone recorder only when the system reports it is enabled with a valid microphone;
 * otherwise it hides the widget. Update records while the STT button is held, starting on the
 * press and stopping on release, and tints the microphone icon to match. A static singleton lets
 * the error callback and refreshKeybind reach the instance: an error marks the device unsupported,
 * after which Update does nothing, and OnDestroy shuts the system down only when it was set up.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Whisper;
using Whisper.Utils;

namespace Game
{
    public class SpeechToTextFrame : MonoBehaviour
    {
        public Image uiImage_background;
        public Image uiImage_microphone;
        public Color color_default;
        public Color color_recording;
        public Color color_error;
        public UIText uiText_error;
        public UIText uiText_keybind;

        public WhisperManager whisper;
        public MicrophoneRecord record;

        static SpeechToTextFrame singleton;

        /// <summary>
        /// Holds the button state from the previous frame, so startRecording and stopRecording run
        /// once per press and release instead of every frame.
        /// </summary>
        bool pressedButtonLastUpdate;
        bool isFullyInitialized;
        bool isUnsupportedDevice;
        Player rewired;        

        void Awake()
        {
            singleton = this;
            if (!SpeechToTextSystem.isEnabledAndIsMicrophoneDeviceValid())
            {
                uiImage_background.gameObject.SetActive(false);
                uiText_error.gameObject.SetActive(false);
                singleton.isFullyInitialized = false;
                return;
            }

            SpeechToTextSystem.init(whisper, record, cb_onError);
            // rewired is set only on this path, and Update reaches it only after checking
            // isFullyInitialized.
            singleton.rewired = GlobalStateManager.getRewiredPlayer0();

            uiImage_background.gameObject.SetActive(true);
            uiText_error.gameObject.SetActive(false);
            uiImage_microphone.color = color_default;
            singleton.isFullyInitialized = true;
        }

        void Update()
        {
            // Once cb_onError has set isUnsupportedDevice, nothing in this class clears it, so
            // polling stays off for the life of this instance.
            if (singleton == null || !singleton.isFullyInitialized || singleton.isUnsupportedDevice)
                return;

            if (rewired.GetButton("STT") == true)
            {
                if (pressedButtonLastUpdate == false)
                {
                    uiImage_microphone.color = color_recording;
                    SpeechToTextSystem.startRecording();
                }

                pressedButtonLastUpdate = true;
            }
            else
            {
                if (pressedButtonLastUpdate == true)
                {
                    uiImage_microphone.color = color_default;
                    SpeechToTextSystem.stopRecording();
                }

                pressedButtonLastUpdate = false;
            }
        }

        void OnDestroy()
        {
            if (singleton == null)
            {
                return;
            }

            // Shutdown pairs with init, so it is skipped when Awake returned early without calling
            // init.
            if (singleton.isFullyInitialized == true)
            {
                SpeechToTextSystem.shutdown();
            }

            singleton = null;
        }

        static void cb_onError()
        {
            if (singleton == null)
            {
                return;
            }

            // Runs as a static callback passed to SpeechToTextSystem.init, so it reaches the UI
            // through the singleton.
            singleton.uiText_error.gameObject.SetActive(true);
            singleton.uiImage_microphone.color = singleton.color_error;
            singleton.isUnsupportedDevice = true;
        }

        public static void refreshKeybind()
        {
            if (singleton == null || !singleton.isFullyInitialized)
            {
                return;
            }

            // Shows the binding for the same STT action that Update polls; does nothing until
            // Awake has fully initialised.
            string hotkeyString = GameRoot.getHotkeyStringFromAction("STT");
            singleton.uiText_keybind.setText(hotkeyString);
        }
    }
}
