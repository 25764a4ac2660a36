/*
 * showFrame stores the mode and waypoint id and fills the inputs, and onClick_confirm reads them
 * back and queues an add or edit event through GameRoot.addLockstepEvent, so showFrame must run
 * first. Nothing here changes a waypoint directly. The mode number also picks the colour row that
 * is shown and the colour read from WaypointFrameManager.
 */
using UnityEngine;

/// <summary>
/// Adds a waypoint at the player's position or at typed coordinates, or edits one. The mode also
/// selects the colour row that the frame reads (WaypointFrameManager keeps one row per mode).
/// </summary>
public class WaypointEditFrame : MonoBehaviour
{
    /// <summary>
    /// These values index colorRowPerMode and the manager's colour rows, so reordering them changes
    /// which row each mode uses.
    /// </summary>
    public enum eFrameMode
    {
        NEW_FROM_PLAYER_POSITION = 0,
        NEW_FROM_COORDINATES = 1,
        EDIT = 2,
    }

    public UIInputField uiInput_description;
    public UIInputField uiInput_x;
    public UIInputField uiInput_y;
    public UIInputField uiInput_z;
    public GameObject coordinatesContainer;
    public GameObject[] colorRowPerMode;

    private eFrameMode mode;
    private ulong waypointId;

    public void showFrame(eFrameMode mode, ulong waypointId)
    {
        this.mode = mode;
        this.waypointId = waypointId;
        gameObject.SetActive(true);

        // These stay zero and empty when there is no client character, or in edit mode when the id
        // finds no waypoint.
        Vector3Int position = Vector3Int.zero;
        string description = "";
        Character player = GameRoot.getClientCharacter();
        if (mode == eFrameMode.EDIT && player != null)
        {
            Waypoint waypoint = player.getWaypointById(waypointId);
            if (waypoint != null)
            {
                position = waypoint.waypointPosition;
                description = waypoint.description;
                WaypointFrameManager.setColorSelectionForEditMode(waypoint.colorHexCode);
            }
        }
        else if (player != null && player.renderCharacter != null)
        {
            // FloorToInt rounds down: an x of 2.7 gives 2 and -0.5 gives -1.
            position = Vector3Int.FloorToInt(player.renderCharacter.transform.position);
        }

        uiInput_description.tmp_inputField.text = description;
        setCoordinates(position);
        if (coordinatesContainer != null)
        {
            coordinatesContainer.SetActive(mode != eFrameMode.NEW_FROM_PLAYER_POSITION);
        }
        for (int i = 0; colorRowPerMode != null && i < colorRowPerMode.Length; i++)
        {
            // Only the row at the mode's index is shown; every element must be set.
            colorRowPerMode[i].SetActive(i == (int)mode);
        }
    }

    public void showFrameExternalCoords(Vector3Int coordinates)
    {
        showFrame(eFrameMode.NEW_FROM_COORDINATES, 0);
        // showFrame has already filled in the player's position, so this overwrites it.
        setCoordinates(coordinates);
    }

    private void setCoordinates(Vector3Int position)
    {
        uiInput_x.tmp_inputField.text = position.x.ToString();
        uiInput_y.tmp_inputField.text = position.y.ToString();
        uiInput_z.tmp_inputField.text = position.z.ToString();
    }

    /// <summary>
    /// Sends the new or changed waypoint as a lockstep event; coordinates that are not whole
    /// numbers keep the frame open.
    /// </summary>
    public void onClick_confirm()
    {
        Character player = GameRoot.getClientCharacter();
        if (player == null)
        {
            return;
        }

        Vector3Int position;
        if (mode == eFrameMode.NEW_FROM_PLAYER_POSITION)
        {
            // The position is read again at confirm time, not taken from the hidden inputs.
            position = player.renderCharacter != null ? Vector3Int.FloorToInt(player.renderCharacter.transform.position) : Vector3Int.zero;
        }
        else if (!int.TryParse(uiInput_x.tmp_inputField.text, out int x) || !int.TryParse(uiInput_y.tmp_inputField.text, out int y) || !int.TryParse(uiInput_z.tmp_inputField.text, out int z))
        {
            // int.TryParse rejects text such as an empty field or 1.5, and returning here leaves
            // the frame open with its inputs.
            return;
        }
        else
        {
            position = new Vector3Int(x, y, z);
        }

        string description = uiInput_description.tmp_inputField.text;
        string colorHexCode = WaypointFrameManager.getSelectedColorHexCode((int)mode);
        if (mode == eFrameMode.EDIT)
        {
            GameRoot.addLockstepEvent(new Character.EditWaypointEvent(player.usernameHash, waypointId, description, colorHexCode, position.x, position.y, position.z));
        }
        else
        {
            GameRoot.addLockstepEvent(new Character.AddWaypointEvent(player.usernameHash, position.x, position.y, position.z, description, colorHexCode));
        }
        // The frame closes as soon as the event is queued.
        gameObject.SetActive(false);
    }

    public void onClick_cancel()
    {
        gameObject.SetActive(false);
    }
}
