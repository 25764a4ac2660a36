/*
 * Runs the modal dialog for joining a multiplayer server: it reads an IP, port and password,
 * checks them, saves them to PlayerPrefs and starts a join through GlobalStateManager. The static
 * callbacks only store values on the singleton, and Update acts on them in its next frame. On an
 * error it closes the frame and shows a message box. On mod data it compares the server's mods
 * with the active ones and either shows the comparison frame or applies the server's mod settings
 * and sends the join request. The callbacks do nothing while no frame exists, so showFrame must
 * run first.
 */
using RENMETIX.ModKit;
using System.Collections.Generic;
using System.Net;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConnectToServerFrame : UIFrame
{
    /// <summary>
    /// Null while no frame exists; showFrame and hideFrame keep at most one instance.
    /// </summary>
    public static ConnectToServerFrame singleton;

    public GameObject container_input;
    public GameObject container_connectionTry;
    public UIText uiText_connectionTry;
    public UIInputField uiInput_ip;
    public UIInputField uiInput_port;
    public UIInputField uiInput_password;

    /// <summary>
    /// Written to uiText_connectionTry on every Update, so callbacks change this string instead of
    /// the text element.
    /// </summary>
    string nextStringToDisplay = "";
    /// <summary>
    /// A value of -1 means no pending error. Any other value is an error code stored by
    /// connectionErrorCallback, handled once in Update and then reset.
    /// </summary>
    int connectionErrorReset = -1;
    string connectionErrorMessage = "";
    /// <summary>
    /// The saved server values are loaded on the first Update, not in showFrame.
    /// </summary>
    bool isFirstUpdate = true;

    public static void showFrame()
    {
        if (singleton != null) {
            return;
        }

        singleton = Instantiate(ResourceDB.ui_connectToServerFrame, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent<ConnectToServerFrame>();
        singleton.container_input.SetActive(true);
        singleton.container_connectionTry.SetActive(false);
        // Masks the characters typed into the password field.
        singleton.uiInput_password.tmp_inputField.contentType = TMP_InputField.ContentType.Password;

        singleton.uiInput_ip.gameObject.GetComponent<Selectable>().select_advanced(EventSystem.current);
    }

    public static void hideFrame()
    {
        if (singleton == null) {
            return;
        }

        Destroy(singleton.gameObject);
        singleton = null;
    }

    void Update()
    {
        if (isFirstUpdate) {
            // Restores the last server used, with port 3724 when no port was saved.
            singleton.uiInput_ip.tmp_inputField.text = PlayerPrefs.GetString("lastServer_ip", "");
            singleton.uiInput_port.tmp_inputField.text = PlayerPrefs.GetInt("lastServer_port", 3724).ToString();
            singleton.uiInput_password.tmp_inputField.text = PlayerPrefs.GetString("lastServer_password", "");

            isFirstUpdate = false;

            // When AppCFG gives a target address, the multiplayer name gets a _client suffix and a
            // connect is started at once, using the restored port and password.
            if (AppCFG.connect_to != null) {
                singleton.uiInput_ip.tmp_inputField.text = AppCFG.connect_to;
                GlobalStateManager.getSettingsData().mp_name = GlobalStateManager.getSettingsData().mp_name + "_client";
                onClick_connect();
            }
        }

        // Tab moves focus to the selectable below the current one, or to the one above when
        // nothing lies below.
        if (Input.GetKeyUp(KeyCode.Tab)) {
            if (EventSystem.current.currentSelectedGameObject == null) {
                return;
            }

            Selectable currentSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if (currentSelectable == null) {
                return;
            }

            Selectable nextSelectable = currentSelectable.FindSelectableOnDown();
            if (nextSelectable == null) {
                nextSelectable = currentSelectable.FindSelectableOnUp();
            }

            if (nextSelectable != null) {
                nextSelectable.select_advanced(EventSystem.current);
            }
        }

        // The frame is closed before the message box is shown. Codes 203 to 206 get their own
        // titles, and any other code appears in the generic failure message.
        if (connectionErrorReset != -1) {
            hideFrame();

            if(connectionErrorReset == 203) {
                MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_VERSION_MISMATCH", "Version Mismatch"), connectionErrorMessage);
            } else if(connectionErrorReset == 204) {
                MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_USERNAME_IN_USE", "Username In Use"), PoMgr._po("CONNECT_TO_SERVER_USERNAME_IN_USE_MESSAGE", "A client using that username is already connected. Change your multiplayer name at the settings menu."));
            } else if (connectionErrorReset == 205) {
                MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_SETTINGS_MISMATCH", "Settings Mismatch"), connectionErrorMessage);
            } else if (connectionErrorReset == 206) {
                MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_INCORRECT_PASSWORD", "Incorrect Password"), connectionErrorMessage);
            } else {
                MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_ATTEMPT_FAILED", "Connection Try"), PoMgr._po("CONNECT_TO_SERVER_ATTEMPT_FAILED_MESSAGE", "Could not connect to server.") + "\n" + PoMgr._po("CONNECT_TO_SERVER_ATTEMPT_FAILED_ERRORCODE", "(EC: {0})", connectionErrorReset));
            }
            connectionErrorReset = -1;
        }

        if(serverModDataReceived) {
            if (serverModDataList == null) {
                Debug.LogError("Server mod list is null!");

            } else {
                List < ModManager.ModCompareResult > list_compareResults;
                // Returns true when the mod differences must stop the join; the comparison frame
                // is then shown and no join request is sent.
                bool bool_cancelJoinRequest = ModManager.compareModListToActiveMods(true, false, serverModDataList, out list_compareResults);

                if(bool_cancelJoinRequest == true) {
                    ModListComparisonFrame.showFrame(list_compareResults, true, null, false);

                } else {
                    ModSettingsManager.applySettingValues(serverModSettingValues);
                    GlobalStateManager.client_sendJoinRequest();
                }
            }

            // Clearing the flag and the list means each mod data callback is handled only once.
            serverModDataReceived = false;
            serverModDataList = null;
        }

        uiText_connectionTry.setText(nextStringToDisplay);
    }

    public void onClick_connect()
    {
        // Checks run in order: empty fields, then the IP format through IPAddress.TryParse, which
        // accepts only numeric addresses, then a port from 1 to 65535.
        if (uiInput_ip.tmp_inputField.text == "" || uiInput_port.tmp_inputField.text == "") {
            MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_ERROR", "Error"), PoMgr._po("CONNECT_TO_SERVER_IP_OR_PORT_EMPTY", "Please enter IP and port."));
            return;
        }

        if (!IPAddress.TryParse(uiInput_ip.tmp_inputField.text, out IPAddress ipAddress)) {
            MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_ERROR", "Error"), PoMgr._po("CONNECT_TO_SERVER_INVALID_IP", "Please enter a valid IP address."));
            return;
        }

        uint port = uiInput_port.tmp_inputField.text.tryParseUInt(out bool conversionError);
        if (conversionError || port == 0 || port > 65535) {
            MessageBox.showBox(PoMgr._po("CONNECT_TO_SERVER_ERROR", "Error"), PoMgr._po("CONNECT_TO_SERVER_INVALID_PORT", "Invalid port."));
            return;
        }

        // Values are saved only after all checks pass, so the next first Update restores an entry
        // that passed them.
        ShowConnectingContainer();
        PlayerPrefs.SetString("lastServer_ip", uiInput_ip.tmp_inputField.text);
        PlayerPrefs.SetInt("lastServer_port", (int)port);
        PlayerPrefs.SetString("lastServer_password", uiInput_password.tmp_inputField.text);
        GlobalStateManager.targetServerPassword = uiInput_password.tmp_inputField.text;
        GlobalStateManager.tryJoinServer(uiInput_ip.tmp_inputField.text, port);
    }

    /// <summary>
    /// Creates the frame if it does not exist, so callers can show the connecting state without
    /// opening the input form first.
    /// </summary>
    public static void ShowConnectingContainer()
    {
        showFrame();
        singleton.container_input.SetActive(false);
        singleton.container_connectionTry.SetActive(true);
        singleton.nextStringToDisplay = PoMgr._po("CONNECT_TO_SERVER_CONNECTING", "<b>Connecting...</b>") + "\n" + PoMgr._po("CONNECT_TO_SERVER_CONNECTING_MESSAGE", "Trying to connect.");
    }

    public void onClick_cancel()
    {
        onClick_abortConnectionTry();
    }

    public void onClick_abortConnectionTry()
    {
        // The client connection is reset with code 0 before the frame is hidden and destroyed.
        GlobalStateManager.singleton.berylClient.forceConnectionReset(0, PoMgr._po("CONNECT_TO_SERVER_CLIENT_ABORTED_CONNECTION_ATTEMPT", "Client clicked abort connection try."));
        singleton.gameObject.SetActive(false);
        ConnectToServerFrame.hideFrame();

        if (singleton != null) {
            singleton.container_connectionTry.SetActive(false);
        }
    }

    /// <summary>
    /// Only records the code and message; Update shows the message box and closes the frame.
    /// </summary>
    public static void connectionErrorCallback(string message, int errorCode)
    {
        if (singleton == null) {
            return;
        }
        singleton.connectionErrorReset = errorCode;
        singleton.connectionErrorMessage = message;
    }

    public static void connectionEstablishedCallback(string message)
    {
        if (singleton == null) {
            return;
        }
        singleton.nextStringToDisplay = PoMgr._po("CONNECT_TO_SERVER_CONNECTING", "<b>Connecting...</b>") + "\n" + message;
    }

    bool serverModDataReceived;
    List < ModDataSerialization.ModData > serverModDataList;
    Dictionary<ulong, string> serverModSettingValues;
    /// <summary>
    /// Stores the server's mod list and setting values for Update to handle; a null list is logged
    /// there as an error.
    /// </summary>
    public static void connectionModDataCallback(List< ModDataSerialization.ModData > modDataList, Dictionary<ulong, string> modSettingValues)
    {
        if (singleton == null) {
            return;
        }

        singleton.serverModDataList = modDataList;
        singleton.serverModSettingValues = modSettingValues;
        singleton.serverModDataReceived = true;
    }

    public override void iec_triggerFrameClose()
    {
        ConnectToServerFrame.hideFrame();
    }

    public override bool IsModal()
    {
        return true;
    }
}
