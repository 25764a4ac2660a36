/*
 * Drives one row of the elevator station list, switching between a read-only view (name and height
 * texts) and an edit view (two input fields). initElevatorStationEntry sets the row's state and
 * must run first. refreshEntry then swaps which widgets are visible and refills them.
 * refreshErrorState checks the inputs and locks the confirm button while they are invalid. The two
 * buttons move the row between modes and hand confirmed or deleted stations back to
 * ElevatorEditFrame, which also decides whether heights collide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/*
 * Each station is given an unique id (distance of the station in height) and a name.
 */
public class ElevatorStationEntry : MonoBehaviour {

  public UIInputField inputField_stationName;
  public UIInputField inputField_stationHeight;
  public UIText uiText_stationName;
  public UIText uiText_stationHeight;
  public Image uiImage_button_confirmOrEdit;
  public Image uiImage_button_deleteOrCancel;
  public Button uiButton_confirmOrEdit;
  [HideInInspector]
  public bool isEditMode;
  [HideInInspector]
  public ulong relatedEntityId;
  [HideInInspector]
  public int stationHeight;
  [HideInInspector]
  public string stationName = "";
  [HideInInspector]
  public ulong compareId;//used in edit mode, as we can create an unique id on invoke
  public GameObject errorMessageRow;
  public UIText uiText_errorMessage;
  private int botStationSizeY; //the size of the elevator bottom part (Y axis)
  /// <summary>
  /// True only while a never-confirmed station is being edited. It decides whether the second
  /// button deletes the row or just cancels, and whether the height field starts empty.
  /// </summary>
  private bool editModeIsNewStation;

  //station entry can be given an entityID (of the station), name, and height; if the entityId is 0 it means this station entry has not been created

  public void initElevatorStationEntry(ulong entityId, int botStationSizeY, string stationNameInput, int stationHeightInput) {
    this.botStationSizeY = botStationSizeY;
    editModeIsNewStation = entityId==0;
    this.inputField_stationName.tmp_inputField.characterLimit = 20;
    this.relatedEntityId = entityId;
    if (this.relatedEntityId == 0) {
      this.isEditMode = true;
      System.Random rnd = new System.Random();
      // Each Next() returns a non-negative int below int.MaxValue, so the id is two 31-bit halves
      // with one shifted into the upper 32 bits, and bits 31 and 63 are always zero.
      this.compareId = ((ulong)rnd.Next() << 32) | (ulong)rnd.Next();
      this.stationHeight = -100;

    } else {
      this.stationName = stationNameInput;
      this.stationHeight = stationHeightInput;
      this.compareId = relatedEntityId;
    }
    refreshEntry();
    // Runs after refreshEntry so validation reads the freshly filled input fields and the confirm
    // button starts in the matching locked or unlocked state.
    refreshErrorState(out _);
  }

  /// <summary>
  /// Returns true when the row may be confirmed. In view mode that is always so and height stays 0.
  /// In edit mode every check runs, but only the first failing one sets the shown message, in the
  /// order: empty name, name too long, bad height, overlap.
  /// </summary>
  public bool refreshErrorState(out int height) {
    height = 0;
    if (!isEditMode) {
      uiButton_confirmOrEdit.interactable = true;
      errorMessageRow.gameObject.SetActive(false);
      return true;
    } else {
      bool hasErrors = false;
      string errorMessage="";
      //check stationName valid - characterLimit can just be changed from inspector
      if (inputField_stationName.tmp_inputField.text.Length <= 0) {
        if(!hasErrors) errorMessage = PoMgr._po("ELEVATOR_STATION_NAME_CANNOT_BE_EMPTY", "Station name cannot be empty.");
        hasErrors = true;
      }
      if (inputField_stationName.tmp_inputField.text.Length > 20) {
        if(!hasErrors) errorMessage = PoMgr._po("ELEVATOR_STATION_NAME_TOO_LONG", "Station name is too long.");
        hasErrors = true;
      }
      //check stationHeight valid
      bool invalidStationHeight = false;
      // Length 1 to 3 is checked before parsing, so Convert.ToInt32 cannot overflow; signed text
      // such as "-5" still parses and is then rejected by the range test.
      if (inputField_stationHeight.tmp_inputField.text.Length <= 0 || inputField_stationHeight.tmp_inputField.text.Length > 3) {
        invalidStationHeight = true;
      } else {
        bool heightParseSuccess = false;
        try {
          height = Convert.ToInt32(inputField_stationHeight.tmp_inputField.text);
          heightParseSuccess = true;
        } catch (Exception) {
          heightParseSuccess = false;
          invalidStationHeight = true;
        }
        // Valid heights run from 1 to 256 minus the bottom part size; with botStationSizeY 6,
        // "250" passes and "251" fails.
        if (!heightParseSuccess || height < 1 || height > 256 - botStationSizeY) {
          invalidStationHeight = true;
        }
      }
      if (invalidStationHeight) {
        if (!hasErrors) errorMessage = PoMgr._po("ELEVATOR_STATION_HEIGHT", "Station height must be between 1 and {0}.",256-botStationSizeY);
        hasErrors = true;
      }
      //check overlapping station heights
      if (!ElevatorEditFrame.checkIfStationHeightDoesNotCollideWithOtherStations(this.compareId, height)) {
        if (!hasErrors) errorMessage = PoMgr._po("ELEVATOR_STATION_OVERLAPS_WITH_OTHER_STATION", "Station overlaps with other station (heights too close).");
        hasErrors = true;
      }
      //lock button if station name or height not valid
      if (hasErrors) {
        uiText_errorMessage.setText(errorMessage);
        uiButton_confirmOrEdit.interactable = false;
        errorMessageRow.gameObject.SetActive(true);
      } else {
        uiButton_confirmOrEdit.interactable = true;
        errorMessageRow.gameObject.SetActive(false);
      }
      return !hasErrors;
    }
  }

  public void refreshEntry() {
    if (isEditMode) {
      uiText_stationHeight.gameObject.SetActive(false);
      uiText_stationName.gameObject.SetActive(false);
      inputField_stationName.gameObject.SetActive(true);
      inputField_stationHeight.gameObject.SetActive(true);
      // The input fields are refilled from the last confirmed values each time edit mode is
      // entered, so text typed before a cancel is discarded.
      inputField_stationName.tmp_inputField.text = stationName;
      if (editModeIsNewStation) {
        inputField_stationHeight.tmp_inputField.text = "";
      } else {
        inputField_stationHeight.tmp_inputField.text = "" + stationHeight;
      }
      this.uiImage_button_confirmOrEdit.sprite = ResourceDB.resourceLinker.sprite_tickMark;
      if (editModeIsNewStation) {
        this.uiImage_button_deleteOrCancel.sprite = ResourceDB.resourceLinker.sprite_trash;
      } else {
        this.uiImage_button_deleteOrCancel.sprite = ResourceDB.resourceLinker.sprite_crossMark;
      }
      inputField_stationName.gameObject.GetComponent<Selectable>().select_advanced(EventSystem.current);
    } else {
      uiText_stationHeight.gameObject.SetActive(true);
      uiText_stationName.gameObject.SetActive(true);
      inputField_stationHeight.gameObject.SetActive(false);
      inputField_stationName.gameObject.SetActive(false);
      uiText_stationName.setText(stationName);
      uiText_stationHeight.setText("" + stationHeight);
      uiImage_button_confirmOrEdit.sprite = ResourceDB.resourceLinker.sprite_rename;
      uiImage_button_deleteOrCancel.sprite = ResourceDB.resourceLinker.sprite_trash;
    }
  }

  public void destroyEntry() {
    Destroy(gameObject);
  }

  /*
   * button confirm
   */
  public void onClick_confirmOrEditEntry() {
    if (isEditMode) {
      // Nothing is stored unless validation passes, and the stored height is the one parsed by
      // that same validation pass.
      if (refreshErrorState(out int height)) {
        stationName = inputField_stationName.tmp_inputField.text;
        stationHeight = height;
        isEditMode = false;
        // Clearing this makes a later cancel revert the row to its confirmed values instead of
        // deleting it.
        editModeIsNewStation = false;
        refreshEntry();
        ElevatorEditFrame.resortEntriesByHeight();
        ElevatorEditFrame.confirmStationCallback();
      }
    } else {
      isEditMode = true;
      refreshEntry();
    }
  }

  /*
   * is bind on change for input fields
   */
  public void onClick_valueChange() {
    refreshErrorState(out _);
  }

  public void onClick_deleteOrCancel() {
    if (isEditMode) {
      if (editModeIsNewStation) {
        ElevatorEditFrame.deleteStationEntryCallback(this);
      } else {
        isEditMode = false;
        refreshEntry();
        // In view mode this only re-enables the confirm (edit) button and hides any error row left
        // over from editing.
        refreshErrorState(out _);
      }
    } else {
      ElevatorEditFrame.deleteStationEntryCallback(this);
    }
  }
}
