/*
 * Builds error texts from numeric codes and shows them as stacked on-screen messages under a
 * single scene instance. Codes come from native code, through a callback registered with the
 * native library, or from managed callers via _generateAndAddErrorMessage and
 * showCharacterErrorMessage. A code is looked up in ErrorMessages.dict_simpleErrorMessages and its
 * ##o1##/##o2## markers are filled. The text is then spawned from a prefab and appended to a list,
 * which maxMessagesToShow caps by dropping the oldest entry first. initSimpleErrorMessages must
 * fill the table before codes resolve, and an instance must have run Awake before any message is
 * added.
 */
using AOT;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/*
 * Manages generation of ui error messages, mostly called by both native and managed code
 */
public class ErrorMessageSystem : MonoBehaviour {
  /// <summary>
  /// Codes of the messages that the managed code raises itself (see ErrorMessages).
  /// </summary>
  public const ushort ERROR_MSG_ID_ITEMTEMPLATE_MISSING = 1004;
  /// <summary>
  /// The values 1004, 1005 and 1006 are keys that initSimpleErrorMessages adds, so these codes
  /// resolve to table texts, with ##o1## filled where the text has it.
  /// </summary>
  public const ushort ERROR_MSG_ID_BACKPACK_FULL = 1005;
  public const ushort ERROR_MSG_ID_INSUFFICIENT_MINER_QUALITY = 1006;
  public const ushort ERROR_MSG_ID_BEACON_TOO_WEAK = 2112;


  /// <summary>
  /// Hands the managed callback to the native library so native code can raise error codes; the
  /// delegate type fixes the signature to a single ushort code.
  /// </summary>
  [DllImport("FoundryNative", EntryPoint = "registerNativeErrorMessageCallback")] public static extern void registerNativeErrorMessageCallback(_nativeErrorMessageCallback cb_errorMessage);
  /// <summary>
  /// The MonoPInvokeCallback attribute lets this static method be called back from native code
  /// under ahead-of-time compilation. It forwards the code with no placeholder arguments, so any
  /// ##o1## or ##o2## in the text stays as written.
  /// </summary>
  [MonoPInvokeCallback (typeof (_nativeErrorMessageCallback))]
  public static void nativeErrorMessageCallback(ushort errorCode) {
    _generateAndAddErrorMessage(errorCode);
  }

  public delegate void _nativeErrorMessageCallback(ushort errorCode);

  /// <summary>
  /// Set by Awake. Every static method here dereferences it, so calling any of them before an
  /// instance has woken throws a NullReferenceException.
  /// </summary>
  private static ErrorMessageSystem singleton;
  public int maxMessagesToShow = 5;
  /// <summary>
  /// Kept oldest first: index 0 is the message removed when the cap is hit or when a message
  /// finishes fading.
  /// </summary>
  private List<ErrorMessage> list_errorMessages = new List<ErrorMessage>();


  private void Awake() {
    singleton = this;
  }

  private static void addErrorMessage(string str) {
    // One message is removed before adding, so with the default cap of 5 a sixth message drops the
    // oldest and the count stays at 5.
    if (singleton.list_errorMessages.Count >= singleton.maxMessagesToShow) {
      singleton._removeFirstMessage();
    }
    // Spawned under this object's transform with worldPositionStays false, so the prefab keeps its
    // local placement relative to this parent.
    GameObject go = Instantiate(ResourceDB.ui_errorMsgPrefab, singleton.transform, false);
    ErrorMessage errMsg = go.GetComponent<ErrorMessage>();
    // Messages added here are always shown in the shared red colour.
    errMsg.init(str, ResourceDB.resourceLinker.color_red);
    singleton.list_errorMessages.Add(errMsg);
  }

  /// <summary>
  /// Called by a fading ErrorMessage when its alpha reaches zero; it removes whichever message is
  /// first in the list.
  /// </summary>
  public static void removeErrorMessage() {
    singleton._removeFirstMessage();
  }

  private void _removeFirstMessage() {
    // Returns without doing anything on an empty list, so extra removal calls have no effect.
    if (singleton.list_errorMessages.Count == 0) return;
    // Despawns the object, then drops its slot so the list stays in step with the messages on
    // screen.
    singleton.list_errorMessages[0].despawnMessage();
    singleton.list_errorMessages.RemoveAt(0);
  }


  /*
   * Is only used by the error messages send from native code.
   * For other messages special functions are created, as in most cases data might be transmitted (entities id)
   */
  public static string _generateErrorMessage(ushort errorCode, string o1 = "", string o2 = "") {
    // A code missing from the table falls to the unknown-code branch, including any code raised
    // before initSimpleErrorMessages ran.
    if (ErrorMessages.dict_simpleErrorMessages.ContainsKey(errorCode)) {
      string msg = ErrorMessages.dict_simpleErrorMessages[errorCode];
      if (o1 != "") {
        msg = msg.Replace("##o1##", o1);
      }
      if (o2 != "") {
        msg = msg.Replace("##o2##", o2);
      }
      return msg;
    } else {
      return PoMgr._po("ERROR_MESSAGE_UNKNOWN_ERROR_CODE", "Unknown error code: {0}", errorCode);
    }
  }

  /// <summary>
  /// Entry point for managed callers and for the native callback: it resolves the text, then adds
  /// it under the message cap.
  /// </summary>
  public static void _generateAndAddErrorMessage(ushort errorCode, string o1 = "", string o2 = "") {
    string str = _generateErrorMessage(errorCode, o1, o2);
    addErrorMessage(str);
  }

  //this combines ErrorMessageSystem and GameRoot functions, this can only be called on the client
  public static void showCharacterErrorMessage(ushort errorCode, Character c, string o1 = "", string o2 = "",bool hideMessage=false) {
    Character cChar = GameRoot.getClientCharacter();
    if (cChar == null) { return; }
    if (cChar.usernameHash == c.usernameHash) {
      if (!hideMessage) { _generateAndAddErrorMessage(errorCode, o1, o2); }
    }
  }

  //needed so modifier keybindings not listen to keypress shift, control, alt
  public static GameObject getErrorMessagesGameObject() {
    // Depends on singleton like the other static members, so it fails if called before Awake.
    return singleton.gameObject;
  }
}


/*
 * All error messages that can be created from native code
 */
public static class ErrorMessages {
  /// <summary>
  /// Maps codes to finished texts that may hold ##o1## and ##o2## markers. It stays empty until
  /// initSimpleErrorMessages runs.
  /// </summary>
  public static Dictionary<ushort, string> dict_simpleErrorMessages = new Dictionary<ushort, string>();

  /// <summary>
  /// Must run once before any code is resolved: Dictionary.Add throws ArgumentException on a key
  /// already present, so a second call throws at its first entry. Each text goes through PoMgr._po
  /// when this runs, so the table stores the strings PoMgr returned at that moment.
  /// </summary>
  public static void initSimpleErrorMessages() {
    //inventory related
    ErrorMessages.dict_simpleErrorMessages.Add(1003, PoMgr._po("ERROR_MESSAGE_NOT_ENOUGH_CRAFTING_MATERIALS", "Not enough crafting materials."));
    // Texts with ##o1## here, and with both markers on 1024, 3013 and 3014, need the matching
    // arguments; otherwise the marker is shown as written.
    ErrorMessages.dict_simpleErrorMessages.Add(1004, PoMgr._po("ERROR_MESSAGE_NOT_ENOUGH_OF_ITEM_IN_INVENTORY", "Not enough \"##o1##\" in inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1005, PoMgr._po("ERROR_MESSAGE_NOT_ENOUGH_SPACE_IN_INVENTORY", "Not enough space in character inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1006, PoMgr._po("ERROR_MESSAGE_MINING_FORCE_LEVEL_TOO_LOW", "This cannot be mined yet, you need to research a higher mining force level (##o1##)."));
    ErrorMessages.dict_simpleErrorMessages.Add(1007, PoMgr._po("ERROR_MESSAGE_MORE_ITEMS_REQUIRED_FOR_SHAPE", "More items required for this shape."));
    ErrorMessages.dict_simpleErrorMessages.Add(1008, PoMgr._po("ERROR_MESSAGE_ITEM_CANNOT_BE_MOVED_THERE", "This item cannot be moved there."));
    ErrorMessages.dict_simpleErrorMessages.Add(1009, PoMgr._po("ERROR_MESSAGE_ONLY_SINGLE_RESEARCH_LAB", "There can only be a single Research Lab."));
    ErrorMessages.dict_simpleErrorMessages.Add(1010, PoMgr._po("ERROR_MESSAGE_RESEARCH_REQUIREMENTS_NOT_FULFILLED", "Research requirements not fulfilled."));
    ErrorMessages.dict_simpleErrorMessages.Add(1011, PoMgr._po("ERROR_MESSAGE_REQUIRED_ITEMS_NOT_IN_INVENTORY", "Required item(s) not in inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1012, PoMgr._po("ERROR_MESSAGE_DOOR_CANNOT_BE_MANUALLY_CONTROLLED", "Doors cannot be manually controlled while \"Auto-Open\" is enabled."));
    ErrorMessages.dict_simpleErrorMessages.Add(1013, PoMgr._po("ERROR_MESSAGE_CANNOT_DROP_LAST_MINING_DRILL", "Can't drop the last mining drill in inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1014, PoMgr._po("ERROR_MESSAGE_NOT_ENOUGH_SPACE_IN_TARGET_INVENTORY", "Not enough space in target inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1015, PoMgr._po("ERROR_MESSAGE_CANNOT_BE_MINED", "This cannot be mined."));
    ErrorMessages.dict_simpleErrorMessages.Add(1016, PoMgr._po("ERROR_MESSAGE_CANNOT_MOVE_ITEMS_TO_THIS_INVENTORY", "You cannot move items to this inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1017, PoMgr._po("ERROR_MESSAGE_MISSING_CRAFTING_MATERIALS", "Not all crafting actions got queued because of missing crafting materials."));
    ErrorMessages.dict_simpleErrorMessages.Add(1018, PoMgr._po("ERROR_MESSAGE_INVALID_COPY_TARGET", "Invalid copy target."));
    ErrorMessages.dict_simpleErrorMessages.Add(1019, PoMgr._po("ERROR_MESSAGE_INVALID_COPY_WITH_SETTINGS_TARGET", "Invalid copy (with settings) target."));
    ErrorMessages.dict_simpleErrorMessages.Add(1020, PoMgr._po("ERROR_MESSAGE_INVALID_TARGET_TO_COPY_SETTINGS", "Invalid target to copy settings."));
    ErrorMessages.dict_simpleErrorMessages.Add(1021, PoMgr._po("ERROR_MESSAGE_INVALID_TARGET_TO_PASTE_SETTINGS", "Invalid target to paste copied settings."));
    ErrorMessages.dict_simpleErrorMessages.Add(1022, PoMgr._po("ERROR_MESSAGE_NEED_TO_COPY_BEFORE_PASTE", "Need to copy settings before trying to paste."));
    ErrorMessages.dict_simpleErrorMessages.Add(1023, PoMgr._po("ERROR_MESSAGE_MISSING_FUEL_FOR_JETPACK", "Missing fuel for jetpack."));
    ErrorMessages.dict_simpleErrorMessages.Add(1024, PoMgr._po("ERROR_MESSAGE_ITEM_CANNOT_BE_CRAFTED_HERE", "\"##o1##\" can only be made in \"##o2##\"."));
    ErrorMessages.dict_simpleErrorMessages.Add(1025, PoMgr._po("ERROR_MESSAGE_CANNOT_BE_DESTROYED", "You cannot destroy \"##o1##\"."));
    ErrorMessages.dict_simpleErrorMessages.Add(1026, PoMgr._po("ERROR_MESSAGE_CANNOT_BE_DROPPED", "You cannot drop \"##o1##\"."));
    ErrorMessages.dict_simpleErrorMessages.Add(1027, PoMgr._po("ERROR_MESSAGE_CANNOT_DESTROY_LAST_IN_INVENTORY", "You cannot destroy the last \"##o1##\" in an inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1028, PoMgr._po("ERROR_MESSAGE_CANNOT_DROP_LAST_IN_INVENTORY", "You cannot drop the last \"##o1##\" in an inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1029, PoMgr._po("ERROR_MESSAGE_CANNOT_QUICK_INSERT", "You cannot quick-insert into this machine before you insert any allowed item (manually or by loader)."));
    ErrorMessages.dict_simpleErrorMessages.Add(1030, PoMgr._po("ERROR_MESSAGE_MISSING_ITEMS_IN_WH", "Not enough items in warehouse."));
    ErrorMessages.dict_simpleErrorMessages.Add(1031, PoMgr._po("ERROR_MESSAGE_MISSING_ITEMS_IN_CHARACTER_INVENTROY", "Missing items in character inventory."));
    ErrorMessages.dict_simpleErrorMessages.Add(1032, PoMgr._po("ERROR_MESSAGE_MISSING_SPACE_IN_WH", "Not enough space in warehouse."));
    ErrorMessages.dict_simpleErrorMessages.Add(1033, PoMgr._po("ERROR_MESSAGE_CANNOT_BE_MINED_ORE_VEIN_MINEABLE", "This cannot be mined by hand, you need a ore vein miner."));
    ErrorMessages.dict_simpleErrorMessages.Add(1034, PoMgr._po("ERROR_MESSAGE_CANNOT_BE_MINED_ORE_VEIN_EXTERN", "This part of the ore vein cannot be mined, use the handheld scanner to find a suitable drill point."));
    ErrorMessages.dict_simpleErrorMessages.Add(1035, PoMgr._po("ERROR_MESSAGE_DOOR_CONTROLLED_BY_DS", "Door is controlled by the data system and cannot be manually interacted with."));
    ErrorMessages.dict_simpleErrorMessages.Add(1036, PoMgr._po("ERROR_MESSAGE_LIGHT_CONTROLLED_BY_DS", "Light is controlled by the data system and cannot be manually toggled."));

    //energy system related
    ErrorMessages.dict_simpleErrorMessages.Add(1100, PoMgr._po("ERROR_MESSAGES_ENERGY_OBJECTS_ALREADY_CONNECTED", "The selected objects are already connected to each other."));
    ErrorMessages.dict_simpleErrorMessages.Add(1101, PoMgr._po("ERROR_MESSAGE_ENERGY_DISTANCE_TOO_BIG", "The distance is too big to connect the selected objects (smaller connection range is used)."));
    ErrorMessages.dict_simpleErrorMessages.Add(1102, PoMgr._po("ERROR_MESSAGE_ENERGY_PATH_BLOCKED_FOR_POWERLINE", "The path for the powerline is blocked."));
    ErrorMessages.dict_simpleErrorMessages.Add(1103, PoMgr._po("ERROR_MESSAGE_ENERGY_MAXIMUM_CONNECTIONS", "Object \"##o1##\" has reached it's maximum amount of powerline connections."));
    ErrorMessages.dict_simpleErrorMessages.Add(1104, PoMgr._po("ERROR_MESSAGE_OBJECTS_MUST_NOT_BE_CONNECTED", "The selected objects must not be connected. (Most likely the object needs to be connected to a power pole.)"));

    //firm related
    ErrorMessages.dict_simpleErrorMessages.Add(1200, PoMgr._po("ERROR_MESSAGE_SUPER_BUILDINGS_ENOUGH_OF_ITEM", "Building doesn't require any more of this item."));

    //single misc
    ErrorMessages.dict_simpleErrorMessages.Add(2001, PoMgr._po("ERROR_MESSAGE_MISC_SHUTDOWN_MINING_BEFORE_DEMOLITION", "Shut down mining operation before demolition."));
    ErrorMessages.dict_simpleErrorMessages.Add(2002, PoMgr._po("ERROR_MESSAGE_MISC_SHUTDOWN_MINING_BEFORE_DEMOLITION_IN_PROGRESS", "Shut down mining operation before demolition (currently shutting down)."));
    ErrorMessages.dict_simpleErrorMessages.Add(2003, PoMgr._po("ERROR_MESSAGE_MISC_ELEVATOR_CANNOT_BE_DEMOLISHED", "Elevator can only be demolished while it is not moving / under construction."));
    ErrorMessages.dict_simpleErrorMessages.Add(2004, PoMgr._po("ERROR_MESSAGE_MISC_ELEVATOR_DEMOLISH", "To demolish an elevator, demolish any station."));
    ErrorMessages.dict_simpleErrorMessages.Add(2005, PoMgr._po("ERROR_MESSAGE_MISC_UPGRADING_FREIGHT_ELEVATOR_NEEDS_ITEMS", "To upgrade a Freight Elevator you need two items in your inventory (for the upper and lower part)."));
    ErrorMessages.dict_simpleErrorMessages.Add(2006, PoMgr._po("ERROR_MESSAGE_MISC_DEMOLISH_PARENT_OBJECT_FIRST", "This cannot be demolished as it's owned by another object, you need to demolish the parent object."));

    ErrorMessages.dict_simpleErrorMessages.Add(2020, PoMgr._po("ERROR_MESSAGE_SHUTDOWN_BEFORE_DEMOLITION", "Machine needs to be fully shut down before it can be demolished."));
    ErrorMessages.dict_simpleErrorMessages.Add(2021, PoMgr._po("ERROR_MESSAGE_STOP_CONSTRUCTION_BEFORE_DEMOLITION", "Cannot demolish while under construction. Use the modular building planner to cancel an ongoing construction."));
    ErrorMessages.dict_simpleErrorMessages.Add(2101, PoMgr._po("ERROR_MESSAGE_CRAFTING_NOT_UNLOCKED", "Crafting not unlocked yet."));
    ErrorMessages.dict_simpleErrorMessages.Add(2102, PoMgr._po("ERROR_MESSAGE_RESEARCH_NOT_UNLOCKED", "Research not unlocked yet."));
    ErrorMessages.dict_simpleErrorMessages.Add(2103, PoMgr._po("ERROR_MESSAGE_MAP_NOT_UNLOCKED", "Map not unlocked yet."));
    ErrorMessages.dict_simpleErrorMessages.Add(2104, PoMgr._po("ERROR_MESSAGE_DEMOLISH_START_STATION_DRONE_MISSING", "Pick-Up stations can only be demolished while the drone is docked. Disable the station to prevent drones from future launches."));
    ErrorMessages.dict_simpleErrorMessages.Add(2105, PoMgr._po("ERROR_MESSAGE_DEMOLISH_CDP_DRONE_NOT_HOME", "Construction Ship Ports can only be demolished when the construction ship is docked. You may shut down the building to order the ship home."));
    ErrorMessages.dict_simpleErrorMessages.Add(2106, PoMgr._po("ERROR_MESSAGE_DEMOLISH_TDP_DRONE_NOT_HOME", "Transportation Drone Ports can only be demolished when all drones are docked. You may shut down the building and drones will return back home once they finished their current task."));
    ErrorMessages.dict_simpleErrorMessages.Add(2107, PoMgr._po("ERROR_MESSAGE_DEMOLISH_AL_END_CONSUMER_INV_NOT_EMPTY", "The warehouse needs to be empty before you can demolish it. You can disable it to stop accepting new objects."));
    ErrorMessages.dict_simpleErrorMessages.Add(2108, PoMgr._po("ERROR_MESSAGE_INSERT_CWH_EMPTYING_MODE", "Warehouse is currently being emptied, during this you cannot insert any new items."));
    ErrorMessages.dict_simpleErrorMessages.Add(2109, PoMgr._po("ERROR_MESSAGE_EMERGENCY_BEACON_DEMOLISH", "Beacon cannot be destroyed while the the drop pod is on it's way."));
    ErrorMessages.dict_simpleErrorMessages.Add(2110, PoMgr._po("ERROR_MESSAGE_EMERGENCY_BEACON_BLOCKED", "Cannot send emergency signal as drop pod landing path is blocked."));
    ErrorMessages.dict_simpleErrorMessages.Add(2111, PoMgr._po("ERROR_MESSAGE_EMERGENCY_BEACON_ALREADY_CALLED", "Cannot send emergency signal twice."));

    //modular buildings produced from FirmGroupModular
    ErrorMessages.dict_simpleErrorMessages.Add(3001, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_MISSING_ADDITIONAL_MODULES", "Missing additional modules, check screen panel for details."));
    // Codes need not be continuous: gaps such as 3002 or 3008 to 3010 have no entry, so raising
    // them yields the unknown-code text.
    ErrorMessages.dict_simpleErrorMessages.Add(3003, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_FOUNDATION_CANNOT_BE_REMOVED", "The modular building above requires this building block as foundation and therefore cannot be removed."));
    ErrorMessages.dict_simpleErrorMessages.Add(3004, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_REMOVE_MODULES_FIRST", "You can only demolish a a modular building when it's fully dismantled (to do so use the modular building planner (handheld item))."));
    ErrorMessages.dict_simpleErrorMessages.Add(3005, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_CANT_REMOVE_MODULES", "Building modules cannot be destroyed by hand. Use the modular building planner (handheld item) to modify or dismantle this building."));
    ErrorMessages.dict_simpleErrorMessages.Add(3006, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_UNDER_CONSTRUCTION", "Building is currently under construction and therefore cannot be enabled or disabled."));
    ErrorMessages.dict_simpleErrorMessages.Add(3007, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_TOO_MANY_PCM", "Only one power source is allowed per building."));

    ErrorMessages.dict_simpleErrorMessages.Add(3011, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_NO_OPERATING_MODE", "No operating mode set."));
    ErrorMessages.dict_simpleErrorMessages.Add(3012, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_SHUTDOWN_ALREADY_IN_PROGRESS", "Shutdown process already active."));
    ErrorMessages.dict_simpleErrorMessages.Add(3013, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_INVALID_INPUT_TYPES_FOR_OPERATING_MODE", "The set operating mode has more input item types (##o1##) than the blast furnace has conveyor inputs (##o2##)."));
    ErrorMessages.dict_simpleErrorMessages.Add(3014, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_INVALID_OUTPUT_TYPES_FOR_OPERATING_MODE", "The set operating mode has more outputs element types (##o1##) than the blast furnace has pipe outputs (##o2##)."));
    ErrorMessages.dict_simpleErrorMessages.Add(3015, PoMgr._po("ERROR_MESSAGE_MODULAR_BUILDING_MISSING_HOT_AIR_PIPELINE", "Missing pipeline input module for hot air."));
    ErrorMessages.dict_simpleErrorMessages.Add(4001, PoMgr._po("ERROR_MESSAGE_ASSEMBLY_LINES_NOT_ENOUGH_PIPE_CONNECTIONS", "Not enough pipe connections to satisfy action requirements, use a different machine."));
  }

}
