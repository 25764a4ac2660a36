/*
 * Shows a single-instance dialog for renaming a drone transport station and sends the new name as
 * a lockstep event. showFrame creates the frame from a prefab and pre-fills the input with the
 * name read from native code using selector 0. The event sent on save uses that same selector.
 * Update checks the text every frame: a name that is empty or over the limit disables the save
 * button, and the button label shows the reason. showFrame adds a cursor requirement and a UI
 * sound, and hideFrame reverses both before destroying the instance.
 */
using System;
using System.Text;
using MessagePack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DroneTransportSetNameFrame : UIFrame
{
    public static DroneTransportSetNameFrame singleton;

    public UIInputField inputField_stationName;
    public TextMeshProUGUI uiText_buttonText;
    public Button uiButton_save;

    /// <summary>
    /// Makes the input field take focus once, on the first Update after the frame is created.
    /// </summary>
    private bool firstFrame = true;
    private ulong relatedEntityId;

    /// <summary>
    /// Returns at once while a frame is already open, so repeated calls never stack copies or add a
    /// second cursor requirement.
    /// </summary>
    public static void showFrame(ulong entityId)
    {
        if (singleton != null)
        {
            return;
        }

        GlobalStateManager.addCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);

        GameObject frame = UnityEngine.Object.Instantiate(ResourceDB.ui_droneStationSetNameFrame, GlobalStateManager.getDefaultUICanvasTransform(false));
        singleton = frame.GetComponent<DroneTransportSetNameFrame>();
        singleton.transform.SetAsLastSibling();
        // Kept on the instance so that onClick_save targets the entity the frame was opened for.
        singleton.relatedEntityId = entityId;

        byte[] buffer = new byte[128];
        uint outLength = 0;
        // The native call writes up to 128 bytes and reports in outLength how many are valid.
        DroneTransportGO.droneTransportEntity_getStationName(entityId, 0, buffer, (uint)buffer.Length, ref outLength);

        // Only the reported prefix is decoded, so an unnamed station shows an empty field.
        String currentName = Encoding.UTF8.GetString(buffer, 0, (int)outLength);
        singleton.inputField_stationName.tmp_inputField.text = currentName;
    }

    void Update()
    {
        const int STATE_CORRECT = 0;
        const int STATE_EMPTY = 1;
        const int STATE_TOO_LONG = 2;

        if (firstFrame)
        {
            inputField_stationName.gameObject.GetComponent<Selectable>().select_advanced(EventSystem.current);
            firstFrame = false;
        }

        String name = inputField_stationName.tmp_inputField.text;
        int nameByteCount = Encoding.UTF8.GetByteCount(name);
        int state = STATE_CORRECT;

        // Emptiness is checked first, so the length limit only applies to non-empty text.
        if (state == STATE_CORRECT && name.Length == 0)
        {
            state = STATE_EMPTY;
        }
        if (state == STATE_CORRECT)
        {
            // Both limits are 128. For example, 100 copies of 'é' are 100 UTF-16 characters but
            // 200 UTF-8 bytes, so that name counts as too long.
            if (name.Length > 128 || nameByteCount > 128)
            {
                state = STATE_TOO_LONG;
            }
        }

        switch (state)
        {
            case STATE_CORRECT:
                uiText_buttonText.text = PoMgr._po("DRONE_TRANSPORT_SET_NAME_FRAME_SAVE_BTN", "Save");
                break;
            case STATE_EMPTY:
                uiText_buttonText.text = PoMgr._po("DRONE_TRANSPORT_SET_NAME_FRAME_ERR_EMPTY", "Station name cannot be empty.");
                break;
            case STATE_TOO_LONG:
                uiText_buttonText.text = PoMgr._po("DRONE_TRANSPORT_SET_NAME_FRAME_ERR_TOO_LONG", "Station name is too long.");
                break;
        }

        // Unlike the destination frame, here empty text also disables the button.
        uiButton_save.interactable = (state == STATE_CORRECT);
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }

        GlobalStateManager.removeCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);

        UnityEngine.Object.Destroy(singleton.gameObject);
        singleton = null;
    }

    public void onClick_save()
    {
        String _name = inputField_stationName.tmp_inputField.text;
        // Repeats the Update rule that empty names are never sent, in case this handler runs
        // without the button check.
        if (_name == "")
        {
            return;
        }
        // The cap is 128 UTF-16 characters, not bytes.
        _name = _name.Substring(0, Math.Min(_name.Length, 128));

        DroneTransportSetNameEvent evt = new DroneTransportSetNameEvent(GameRoot.getClientCharacter().usernameHash, _name, this.relatedEntityId, 0);
        GameRoot.addLockstepEvent(evt);

        // Closing clears the singleton, so the next showFrame builds a fresh frame.
        hideFrame();
    }

    public void onClick_close()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
