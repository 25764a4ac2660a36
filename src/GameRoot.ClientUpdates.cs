/*
 * Runs the local player's client work for one frame. Rewired input for player 0 is turned into
 * keyHandler calls first. While a render character exists, the equipped item is cached and drives
 * demolition, bulk demolition, interactable clicks, build placement, critter placement, train
 * track and vehicle placement, and mining. Raycast results flow into local position, rotation and
 * replacement variables, which feed the building placeholder, its validity tint, and finally
 * client_tryBuild calls or lockstep events. State that spans frames lives in GameRoot fields such
 * as drag mode data, bulk demolition state, radial menu visibility and pickup timers.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reflection;
using Rewired;
using System.Linq;
using RENMETIX;
using C3.Profiling;
using TMPro;
using Unity.Burst;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using UnityEngine.Rendering;

public partial class GameRoot : MonoBehaviour
{
    /// <summary>
    /// Expects to run once per rendered frame, because several parts depend on that. Timers here
    /// add Time.deltaTime. Rewired GetButtonDown and GetButtonUp report only the frame in which a
    /// button changes. Highlighter boxes, tooltips and info text are pushed again on every call.
    /// The order of the steps matters: input is handled first, then the held item is resolved, then
    /// demolition and interactables are checked. The demolition mode flags and
    /// isLookingAtInteractable computed there gate the build, critter, train and mining branches
    /// that come after them.
    /// </summary>
    private void handleClientUpdates()
    {
        // The player is fetched once and reused for every action query in this frame. The action
        // names passed to GetButton, GetButtonDown and GetButtonUp must match the action names
        // configured in the Rewired input map exactly, including spaces and capital letters.
        Player rewiredPlayer0 = GlobalStateManager.getRewiredPlayer0();

        // One-shot flag: after the flashlight entry has been unlocked, this method never clears
        // the flag again, so the range check below stops running on later frames.
        if (!flashLightNotificationHasBeenSent)
        {
            // Triggers only when dayPercentage_fpm is above 8650 or below 2650. For example, 9000
            // or 1000 unlock the entry, while 5000 does not. The two boundary values themselves,
            // 2650 and 8650, fall in the band that does not trigger.
            if (dayPercentage_fpm > 8650L ||
                dayPercentage_fpm < 2650L)
            {
                triggerInfoDbUnlock(ItemTemplateManager.getInfoDbTemplate("_base_flashlight"), clientCharacter);
                // Setting the flag right after the unlock stops the same info entry from being
                // unlocked again on every later frame that is also out of range.
                flashLightNotificationHasBeenSent = true;
            }
        }

        if (!oneTimeCharacterChecksDone)
        {
            // The unbound-key check runs only on the first call of this method. The flag set right
            // after it keeps it from repeating every frame.
            disableActionsBasedOnUnboundKeys();
            oneTimeCharacterChecksDone = true;
        }

        // Each Markers scope is a Unity ProfilerMarker AutoScope. The using block ends the
        // profiler sample when the block is left, including when it is left through an exception.
        using (Markers.nativeCraftingQueue.Auto())
        {
            // native crafting queue visuals
            nativeCraftingQueue.refreshVisualsFromNative(clientCharacter.usernameHash);
        }

        // cleanup cached dragMode data
        dragModeWorkingData.cleanupMatrixData();

        // Nearly all of the per-frame work needs the render character's transform, camera and
        // raycasts. Without a render character, only the critter placeholder sync and the
        // copied-settings text at the end of the method run.
        if (hasClientRenderCharacter)
        {
            // update character position
            CharacterManager.characterManager_setLastCharacterPosition(clientCharacter.usernameHash, new v3(clientRenderCharacter.transform.position));

            // Input is handled before any interaction code, so mode toggles made this frame (build
            // mode, demolition, drag mode, bulk demolition) already affect the demolition and
            // placement logic further down in the same call.
            using (Markers.handleClientInput.Auto())
            {
                // check chat then early out
                bool allowDefaultChatKey = true;
                // Looks up the keyboard binding of the chat action to find out whether it is
                // Return or KeypadEnter. Only those two keys are affected by the return-key block
                // below. If the chat action is bound to another key, or has no keyboard binding
                // (null), the block check is skipped.
                ActionElementMap chatMapping = rewiredPlayer0.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, "Send Chat Message", true);
                if (chatMapping != null && (chatMapping.keyCode == KeyCode.Return || chatMapping.keyCode == KeyCode.KeypadEnter))
                {
                    // While Return is blocked or an input field has focus, the chat key is
                    // suppressed for this frame only. allowDefaultChatKey starts out true again on
                    // every call, so the suppression never carries over to the next frame.
                    if (GlobalStateManager.isReturnKeyBlocked() || GlobalStateManager.IsInputFieldFocused())
                    {
                        // if return key has been blocked don't open chat window
                        allowDefaultChatKey = false;
                    }
                }
                if (NarrativeManager.isFullScreenVideoPlaying())
                {
                    // don't open chat window while video is playing
                    allowDefaultChatKey = false;
                }
                // GetButtonDown is true only on the frame the button goes down, so holding the
                // chat key opens the chat once instead of on every frame.
                if (allowDefaultChatKey && rewiredPlayer0.GetButtonDown("Send Chat Message"))
                {
                    keyHandler_openChat();
                }

                // All the remaining hotkeys are ignored while an input field has focus or a
                // full-screen video is playing. This way, letters typed into a text field never
                // also trigger game actions.
                if (!GlobalStateManager.IsInputFieldFocused() && !NarrativeManager.isFullScreenVideoPlaying())
                {
                    // handle debug hotkeys
                    if (debugCommandsEnabled)
                    {
                        // The debug hotkeys read raw UnityEngine.Input keys, not Rewired actions,
                        // so rebinding keys in the Rewired map does not move them. Shift+F1
                        // switches the debug text to mode 1.
                        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F1))
                        {
                            setDebugTextMode(1);
                        }

                        // O triggers the single-frame debug only once debugCommandsEnabled is
                        // already true. In the frame that enables debug commands, execution is in
                        // the else branch, so O has to be pressed again afterwards.
                        if (Input.GetKeyDown(KeyCode.O))
                        {
                            // debug single frame
                            keyHandler_debugFrame();
                        }
                    }
                    else if (Input.GetKey(KeyCode.O) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift))
                    {
                        // Enabling needs O, LeftAlt and LeftShift all held in the same frame,
                        // checked with GetKey. Nothing in this method ever sets
                        // debugCommandsEnabled back to false.
                        debugCommandsEnabled = true;
                    }

                    // From here on, every action is checked with its own independent if. Several
                    // toggles whose keys are pressed in the same frame therefore all fire, in the
                    // order they are written, and a later handler sees the state left by an
                    // earlier one.
                    if (rewiredPlayer0.GetButtonDown("Inventory"))
                    {
                        keyHandler_inventory();
                    }

                    // The three forward rotation actions and their Back counterparts call the same
                    // three handlers. The Back actions pass true and the forward ones pass false,
                    // so one key per axis and direction is enough.
                    if (rewiredPlayer0.GetButtonDown("RotateY"))
                    {
                        keyHandler_rotateY(false);
                    }

                    if (rewiredPlayer0.GetButtonDown("RotateX"))
                    {
                        keyHandler_rotateX(false);
                    }

                    if (rewiredPlayer0.GetButtonDown("RotateZ"))
                    {
                        keyHandler_rotateZ(false);
                    }

                    if (rewiredPlayer0.GetButtonDown("RotateYBack"))
                    {
                        keyHandler_rotateY(true);
                    }

                    if (rewiredPlayer0.GetButtonDown("RotateXBack"))
                    {
                        keyHandler_rotateX(true);
                    }

                    if (rewiredPlayer0.GetButtonDown("RotateZBack"))
                    {
                        keyHandler_rotateZ(true);
                    }

                    if (rewiredPlayer0.GetButtonDown("Crafting"))
                    {
                        keyHandler_crafting();
                    }

                    if (rewiredPlayer0.GetButtonDown("Creative"))
                    {
                        keyHandler_creative();
                    }

                    if (rewiredPlayer0.GetButtonDown("Demolish"))
                    {
                        keyHandler_toggleDemolitionMode();
                    }

                    if (rewiredPlayer0.GetButtonDown("BulkDemolish"))
                    {
                        keyHandler_toggleBulkDemolitionMode();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Build Mode"))
                    {
                        keyHandler_toggleBuildMode();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Auto Climb"))
                    {
                        keyHandler_toggleAutoClimb();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Drag Mode"))
                    {
                        keyHandler_toggleDragMode();
                    }

                    if (rewiredPlayer0.GetButtonDown("Spotlight"))
                    {
                        keyHandler_spotLightToggle();
                    }

                    if (rewiredPlayer0.GetButtonDown("Map"))
                    {
                        keyHandler_map();
                    }

                    if (rewiredPlayer0.GetButtonDown("Research Frame"))
                    {
                        keyHandler_researchFrame();
                    }

                    // Unlike its neighbours, this check uses GetButton. keyHandler_leaderboard is
                    // therefore called on every frame the Leaderboards button is held, not only on
                    // the frame it is pressed.
                    if (rewiredPlayer0.GetButton("Leaderboards"))
                    {
                        keyHandler_leaderboard();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Performance Stats"))
                    {
                        keyHandler_toggleGraphy();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Performance Stats Mode"))
                    {
                        keyHandler_toggleGraphyMode();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Tablet"))
                    {
                        keyHandler_toggleTablet();
                    }

                    // Camera Tools and Info Database use ifs without braces. The info database
                    // frame is toggled directly on InfoDatabaseFrame instead of through a
                    // keyHandler method.
                    if (rewiredPlayer0.GetButtonDown("Camera Tools"))
                        keyHandler_toggleCameraTool();

                    if (rewiredPlayer0.GetButtonDown("Toggle Info Database"))
                        InfoDatabaseFrame.toggleFrame();

                    if (rewiredPlayer0.GetButtonDown("Toggle Advanced Task Info Frame"))
                    {
                        keyHandler_toggleAdvancedTaskInfoFrame();
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Feedback Frame"))
                    {
                        keyHandler_toggleFeedbackFrame();
                    }

                    // Branch for holding the pick-up button. A fresh press while the critter
                    // interaction frame is open only closes that frame. Otherwise, if the held
                    // item allows pick-up, the belt pick-up handler repeats at the rate set by
                    // pickupItemFromBeltTimer for as long as the button is held.
                    if (rewiredPlayer0.GetButton("Conveyor Belt Item Pick Up"))
                    {
                        // Only the press frame can close the critter frame. On later held frames
                        // GetButtonDown is false, so execution falls through to the pick-up path
                        // even if the frame is still shown.
                        if (rewiredPlayer0.GetButtonDown("Conveyor Belt Item Pick Up") && CritterInteractionFrame.isActive())
                        {
                            // single click to leave critter interaction
                            CritterInteractionFrame.hideFrame();
                        }
                        else
                        {
                            if (_allowPickUpInteraction(clientCharacter.clientData.getEquippedItemTemplate()))
                            {
                                // Repeat timer: the handler fires when the timer is at or below
                                // zero, then re-arms it to 0.1 s. Otherwise the timer counts down
                                // by Time.deltaTime. At 60 fps (about 0.0167 s per frame),
                                // counting down takes six to seven frames, so pick-ups repeat
                                // about every seventh frame while the button is held.
                                if (pickupItemFromBeltTimer <= 0f)
                                {
                                    // The bool passed in is true only on the initial press frame.
                                    // The repeat calls that follow pass false, so the handler can
                                    // tell a new press from a repeat.
                                    keyHandler_pickUpItemFromBelt(rewiredPlayer0.GetButtonDown("Conveyor Belt Item Pick Up"));
                                    pickupItemFromBeltTimer = 0.1f;
                                }
                                else
                                {
                                    pickupItemFromBeltTimer -= Time.deltaTime;
                                }
                            }
                        }
                    }

                    // Releasing the button zeroes the timer, so the next press fires at once
                    // instead of waiting out what was left of the 0.1 s repeat delay.
                    if (rewiredPlayer0.GetButtonUp("Conveyor Belt Item Pick Up"))
                    {
                        pickupItemFromBeltTimer = 0f;
                    }

                    if (rewiredPlayer0.GetButtonDown("Toggle Sprint"))
                    {
                        keyHandler_toggleSprint();
                    }

                    // If the action is bound to Tab and LeftAlt is held, cycling is skipped, so
                    // the Alt+Tab combination does not also cycle the hotkey bar. Any other
                    // binding, and Tab without LeftAlt, cycles as usual.
                    if(rewiredPlayer0.GetButtonDown("Cycle Hotkeybar"))
                    {
                        // check for tab key in combination with left alt
                        bool doDefaultTabCycle = true;
                        // Only the keyboard binding is checked. With no keyboard binding (null),
                        // or a key other than Tab, doDefaultTabCycle stays true and the bar cycles
                        // forward.
                        ActionElementMap cycleHotkeybarMap = GlobalStateManager.getRewiredPlayer0().controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, "Cycle Hotkeybar", true);
                        if (cycleHotkeybarMap != null && cycleHotkeybarMap.keyCode == KeyCode.Tab && Input.GetKey(KeyCode.LeftAlt))
                        {
                            doDefaultTabCycle = false;
                        }

                        if (doDefaultTabCycle)
                            keyHandler_cycleHotkeyBar(true);
                    }

                    // Backwards cycling skips cycling under the same Tab plus LeftAlt condition.
                    // The binding it tests is the keyboard mapping of the forward "Cycle
                    // Hotkeybar" action.
                    if(rewiredPlayer0.GetButtonDown("Cycle Hotkeybar Backwards"))
                    {
                        // check for tab key in combination with left alt
                        bool doDefaultTabCycle = true;
                        ActionElementMap cycleHotkeybarMap = GlobalStateManager.getRewiredPlayer0().controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, "Cycle Hotkeybar", true);
                        if (cycleHotkeybarMap != null && cycleHotkeybarMap.keyCode == KeyCode.Tab && Input.GetKey(KeyCode.LeftAlt))
                        {
                            doDefaultTabCycle = false;
                        }

                        if (doDefaultTabCycle)
                            keyHandler_cycleHotkeyBar(false);
                    }

                    // Stepping slots with HotKeyBar Next and Previous is skipped while a UI cursor
                    // is required or a special camera mode is active. Because of the else-if, only
                    // Next is applied when both fire in the same frame.
                    if (!GlobalStateManager.checkIfCursorIsRequired(false) && !CameraTool.isAnySpecialCameraModeActive())
                    {
                        if (rewiredPlayer0.GetButtonDown("HotKeyBar Next"))
                        {
                            HotkeyBar.makeNextSlotActive();
                        }
                        else if (rewiredPlayer0.GetButtonDown("HotKeyBar Previous"))
                        {
                            HotkeyBar.makePreviousSlotActive();
                        }
                    }

                    // Deselect is checked before the slot keys. If both are pressed in one frame,
                    // keyHandler_deselect runs before userPressedBarSlotCallback.
                    if (rewiredPlayer0.GetButtonDown("Deselect"))
                    {
                        keyHandler_deselect();
                    }

                    // The slot checks form an else-if ladder, so at most one slot is handled per
                    // frame, and the lowest-numbered pressed action wins. The action "Hotkeybar
                    // Slot N" passes the zero-based index N-1, so Slot 1 sends 0 and Slot 10 sends
                    // 9.
                    if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 1"))
                        clientCharacter.clientData.userPressedBarSlotCallback(0);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 2"))
                        clientCharacter.clientData.userPressedBarSlotCallback(1);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 3"))
                        clientCharacter.clientData.userPressedBarSlotCallback(2);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 4"))
                        clientCharacter.clientData.userPressedBarSlotCallback(3);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 5"))
                        clientCharacter.clientData.userPressedBarSlotCallback(4);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 6"))
                        clientCharacter.clientData.userPressedBarSlotCallback(5);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 7"))
                        clientCharacter.clientData.userPressedBarSlotCallback(6);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 8"))
                        clientCharacter.clientData.userPressedBarSlotCallback(7);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 9"))
                        clientCharacter.clientData.userPressedBarSlotCallback(8);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar Slot 10"))
                        clientCharacter.clientData.userPressedBarSlotCallback(9);

                    // The same kind of ladder switches the active bar. "Hotkeybar N" selects bar
                    // index N-1, and only the first pressed action in the list is applied in a
                    // frame.
                    if (rewiredPlayer0.GetButtonDown("Hotkeybar 1"))
                        HotkeyBar.setActiveBar(0);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 2"))
                        HotkeyBar.setActiveBar(1);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 3"))
                        HotkeyBar.setActiveBar(2);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 4"))
                        HotkeyBar.setActiveBar(3);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 5"))
                        HotkeyBar.setActiveBar(4);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 6"))
                        HotkeyBar.setActiveBar(5);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 7"))
                        HotkeyBar.setActiveBar(6);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 8"))
                        HotkeyBar.setActiveBar(7);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 9"))
                        HotkeyBar.setActiveBar(8);
                    else if (rewiredPlayer0.GetButtonDown("Hotkeybar 10"))
                        HotkeyBar.setActiveBar(9);
                }
            }

            // The hotkey bar and item action bar are refreshed after input, so a slot or bar
            // change made above is already drawn in this frame.
            using (Markers.handleClientUI.Auto())
            {
                HotkeyBar.renderUpdate();
                itemActionBar.renderUpdate(clientCharacter);
            }

            // waypoint rendering
            float normalTarget;
            // The waypoint canvas fades out while the character looks at a screen panel and fades
            // back in otherwise. normalTarget is the alpha value to move toward: 0 or 1.
            if (ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel())
            {
                normalTarget = 0f;
            }
            else
            {
                normalTarget = 1f;
            }

            // Mathf.Approximately stops the fade once alpha has reached its target, so an idle
            // canvas does not have its alpha written every frame.
            if (!Mathf.Approximately(uiCanvasGroup_waypoint.alpha, normalTarget))
            {
                // The fade speed is 2 × 2 = 4 alpha units per second, so a full 0-to-1 fade takes
                // 0.25 s. At 60 fps each step is about 0.067, which is roughly 15 frames.
                float dt = 2f * 2f * Time.deltaTime;
                if (normalTarget > uiCanvasGroup_waypoint.alpha)
                {
                    // Clamping keeps alpha inside [0, 1] after a long frame. For example, 0.95
                    // plus a step of 0.2 lands on 1, which then passes the Approximately check and
                    // ends the fade.
                    uiCanvasGroup_waypoint.alpha = Mathf.Min(1f, uiCanvasGroup_waypoint.alpha + dt);
                }
                else
                {
                    uiCanvasGroup_waypoint.alpha = Mathf.Max(0f, uiCanvasGroup_waypoint.alpha - dt);
                }
            }

            // Equipment mode 1 is passed to the tablet usability manager as the related-equipment
            // flag. Any other mode passes false.
            bool showRelatedEquipment = false;

            // hide tablet when related equipment sheet is shown
            if (clientCharacter.clientData.getEquipmentMode() == 1)
            {
                showRelatedEquipment = true;
            }

            // Right after this update, the desired critter template is cleared on every frame.
            // Only the critter placement branch further down sets it again. On a frame where that
            // branch does not run, the sync at the end of the method therefore destroys the
            // critter placeholder.
            clientCharacter.tabletUsabilityManager.renderUpdate(clientCharacter, showRelatedEquipment);

            // RENDER CRITTER PLACEHOLDER
            critterPlaceholderSystem.critterPlaceholderTemplate_desired = null;

            // cached item template
            ItemTemplate cachedItemTemplate = clientCharacter.clientData.getEquippedItemTemplate();
            // Per-frame cache of the held item. The count and item mode stay 0 while nothing is
            // held. Later branches test this cached template and count instead of querying the
            // inventory again.
            uint itemsInInventory_countCached = 0;
            int itemMode_ofHeldItemCached = 0;
            // Set to true only by the build branch when multiplayer is enabled. When it is still
            // false at the end of the frame, the multiplayer build preview may be cleared.
            bool requiredAsfFeatureNoMpSync = false;

            if (cachedItemTemplate != null)
            {
                itemsInInventory_countCached = InventoryManager.inventoryManager_countByItemTemplateByPtr(clientCharacter.inventoryPtr, cachedItemTemplate.id, IOBool.iotrue);
                // If the last unit of the held item was used up, the selection is cleared both in
                // clientData and in the local cache. The rest of the frame then behaves as if
                // nothing were held, and the handheld model is unequipped below.
                if (itemsInInventory_countCached <= 0)
                {
                    clientCharacter.clientData.setEquippedItemTemplate(null);
                    cachedItemTemplate = null;
                }
                else
                {
                    // Reads the current mode of the held template. It selects the buildable and
                    // track templates below, and it is compared in the freight elevator, slope
                    // conveyor, walkway and upgrade code.
                    getClientCharacter().getItemMode(cachedItemTemplate.id, out itemMode_ofHeldItemCached);
                }
            }

            // update highlighters
            worldHighlighterSystem.renderUpdate();

            // Check which hotkey is being pressed and set ALT_ACT / EMOTE as desired
            bool pressedDown_alternateAction = rewiredPlayer0.GetButton("Alternate Action");
            // Emote counts only while the render character is in a valid emote state. If that
            // state check fails, holding Emote cannot open the emote radial menu.
            bool pressedDown_emote = rewiredPlayer0.GetButton("Emote") && clientRenderCharacter.isInValidEmoteState();

            // The radial menu may open only when radialMenuBlockCount is 0, the (0, 0) modifier
            // check passes, and no cursor is required. In every other case, an open menu is hidden
            // and radialMenuVisible is cleared.
            if (radialMenuBlockCount == 0 && GlobalStateManager.checkForKeyboardModifier(0, 0) && !GlobalStateManager.checkIfCursorIsRequired(true))
            {
                // Alternate Action opens the held item's mode menu only outside drag mode, and
                // only when the item has more than one toggleable mode: a template with two modes
                // qualifies, one with a single mode does not. Emote opens the emote menu only
                // while Alternate Action is not held, so Alternate Action has priority.
                if ((pressedDown_alternateAction && dragModeActive == false && cachedItemTemplate != null && itemsInInventory_countCached > 0 && cachedItemTemplate.toggleableModes != null && cachedItemTemplate.toggleableModes.Length > 1) || // alt action
                    (!pressedDown_alternateAction && pressedDown_emote))// emote
                {
                    // The emote template is fetched through AssetManager by its asset name on each
                    // frame this branch runs. It supplies the modes shown in the emote menu.
                    ItemTemplate emote_itemTemplate = AssetManager.getAsset<ItemTemplate>("_base_emotes");
                    // radialMenuVisible records whether this code opened the menu. showMenu is
                    // therefore called only on the first frame a button qualifies, not on every
                    // frame it is held.
                    if (!radialMenuVisible)
                    {
                        if (pressedDown_alternateAction)
                        {
                            RadialMenu.showMenu(cachedItemTemplate, cachedItemTemplate.toggleableModes);
                        }
                        else
                        {
                            RadialMenu.showMenu(emote_itemTemplate, emote_itemTemplate.toggleableModes);
                        }

                        radialMenuVisible = true;
                    }
                    else
                    {
                        // If the button behind the open menu has changed, for example Emote was
                        // released while Alternate Action is now held, the shown template no
                        // longer matches. The menu is hidden in this frame and reopened with the
                        // other template on the next frame, once radialMenuVisible is false.
                        if(RadialMenu.getLastShownItemTemplate() != (pressedDown_alternateAction ? cachedItemTemplate : emote_itemTemplate))
                        {
                            // different radial menu
                            RadialMenu.hideMenu(true);
                            radialMenuVisible = false;
                        }
                    }
                }
                else
                {
                    // Neither button qualifies any more, so the menu is closed with
                    // hideMenu(false). The template-switch case above passes true instead.
                    if (radialMenuVisible)
                    {
                        RadialMenu.hideMenu(false);
                        radialMenuVisible = false;
                    }
                }
            }
            else
            {
                // A registered block, a required cursor or a failed modifier check also closes a
                // menu that is currently open.
                if (radialMenuVisible)
                {
                    RadialMenu.hideMenu(false);
                    radialMenuVisible = false;
                }
            }

            // buildable object template of the held item
            BuildableObjectTemplate boTemplate = null;
            // Only templates flagged BUILDABLE_OBJECT resolve a buildable template, picked by the
            // cached item mode. In every other case boTemplate stays null, which ends an active
            // drag below and is passed on as null to ensureBuildingPlaceholder.
            if (cachedItemTemplate != null && ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
            {
                boTemplate = cachedItemTemplate.getBuildableObjectTemplate(itemMode_ofHeldItemCached);
            }

            // equip or unequip the handheld object
            if (cachedItemTemplate == null || itemsInInventory_countCached == 0 || !ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.HANDHELD))
            {
                // Unequip path: no held item, a count of zero, or a template without the HANDHELD
                // flag removes the handheld model and resets the cached template id to 0, so a
                // later equip always rebuilds it.
                if (currentHandheld_gameObject != null)
                {
                    currentHandheld_gameObject.unequip();
                    currentHandheld_gameObject = null;
                    currentHandheld_templateIdx = 0ul;
                }
            }
            else if (currentHandheld_gameObject == null ||
                currentHandheld_templateIdx != cachedItemTemplate.id ||
                currentHandheld_gameObject.skinTemplate != clientCharacter.getSkinTemplateForSkinGroup(cachedItemTemplate.skinGroup))
            {
                // The model is re-equipped when nothing is equipped, when the held template id has
                // changed, or when the skin chosen for the template's skin group no longer matches
                // the equipped one. Changing the skin therefore swaps the handheld model too.
                if (currentHandheld_gameObject != null)
                {
                    currentHandheld_gameObject.unequip();
                }

                // Takes the handheld prefab chosen for the character, fetches its
                // HandheldGameObject component, and equips it with the template and the main
                // camera transform. The returned object becomes the current handheld.
                currentHandheld_gameObject = cachedItemTemplate.getHandheldObjectPrefab(clientCharacter).GetComponent<HandheldGameObject>().equip(getClientCharacter(), cachedItemTemplate, mainCamera.transform, false);
                // Stores the skin that was used, or null when the template has no skin group, so
                // that the comparison above can notice a later skin change.
                currentHandheld_gameObject.skinTemplate = cachedItemTemplate.skinGroup != null ? getClientCharacter().getSkinTemplateForSkinGroup(cachedItemTemplate.skinGroup) : null;
                currentHandheld_templateIdx = cachedItemTemplate.id;
            }

            // demolition interactions
            try
            {
                // Records whether a power line preview was drawn this frame. After the demolition
                // checks, the preview object is hidden when no preview was drawn.
                bool powerLinePreviewRendered = false;

                // Single-target demolition needs the regular demolition mode and no required
                // cursor. The target query is passed 25f, which is more than the 16f used for
                // placing train vehicles further down.
                if (clientCharacter.clientData.isRegularDemolitionModeActive() && !GlobalStateManager.checkIfCursorIsRequired(false))
                {
                    // The out values describe one targeting result: the hit buildable GameObject,
                    // the entity id, a byte index, decor and terrain flags, the target template, a
                    // placeholder flag and id, and any power line. The three branches below handle
                    // the entity-type check against 69, power lines, and all other buildables.
                    if (clientRenderCharacter.getDemolitionInteractionTarget(25f,
                        out BuildableObjectGO out_demolitionTargetGO,
                        out ulong out_demolitionTargetEntityId,
                        out byte out_bpByteIdx,
                        out bool out_hitWorldDecor,
                        out bool out_hitTerrain,
                        out BuildableObjectTemplate out_demolitionTargetBOT,
                        out bool out_isPlaceholder,
                        out int out_placeholderId,
                        out PowerLineGO out_powerlineGO))
                    {
                        if (EntityManager.checkForEntityType(out_demolitionTargetEntityId, 69ul))
                        {
                            // train tracks
                            TrainTracksGO trackGO = StreamingSystem.getTrainTrackGOByEntityId(out_demolitionTargetEntityId);
                            if (trackGO != null)
                            {
                                // Highlights a unit box at the track's anchored position.
                                // Demolition progress advances only while Action is held and the
                                // (0, 0) modifier check passes. The call passes 3f in the argument
                                // slot that receives demolitionTimeSec for ordinary buildings.
                                pushPerFrameHighlighterBox((Vector3)trackGO.anchoredPos, Vector3.one, 0, HighlighterBoxSystem.EdgeWeight.Default);

                                if (GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButton("Action"))
                                {
                                    ClientActionSystem.advanceDemolishBuildingAction(out_demolitionTargetEntityId, 0, new Vector3Int(0, 0, 0), 0ul, 3f, Time.deltaTime);
                                }
                            }
                        }
                        else if (out_powerlineGO != null)
                        {
                            // power line
                            v3i lineAnchorStart = default(v3i);
                            v3i lineAnchorEnd = default(v3i);
                            // Fills in the two anchor voxels of the targeted line from native
                            // building data. The preview is then drawn between those anchors, so
                            // the whole line is shown, not only the hit segment.
                            PowerLineHH.buildingManager_powerlineDemolish_getLineAnchors(out_powerlineGO.entityId, ref lineAnchorStart, ref lineAnchorEnd);
                            PowerLineHH.DrawPowerLinePreview(ref powerLinePreview, ref powerlineRenderPointQueryArray, new v3((Vector3)lineAnchorStart), new v3((Vector3)lineAnchorEnd), false, true);
                            // Marks the preview as used this frame, so the hide step after this
                            // block leaves it visible.
                            powerLinePreviewRendered = true;

                            if (GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButton("Action"))
                            {
                                // Power lines pass 0.66f in the same slot where tracks and train
                                // vehicles pass 3f and ordinary buildings pass their
                                // demolitionTimeSec.
                                ClientActionSystem.advanceDemolishBuildingAction(out_powerlineGO.entityId, 0, Vector3Int.zero, 0ul, 0.66f, Time.deltaTime);
                            }
                        }
                        else
                        {
                            // These defaults stay as zero or null when none of the target cases
                            // below apply. A null demolishTemplate skips both highlighting and
                            // demolition for this frame.
                            ulong demolishEntityId = 0;
                            BuildableObjectTemplate demolishTemplate = null;
                            Vector3Int demolishPos = Vector3Int.zero;
                            int demolishPlaceholderId = 0;

                            // Logs the raw targeting data, and the name of the hit GameObject,
                            // when the result has no buildable template.
                            if (out_demolitionTargetBOT == null)
                            {
                                Debug.Log("ISSUE FOUND!");
                                Debug.Log("out_demolitionTargetBOT == null, entityId" + out_demolitionTargetEntityId + ", out_bpByteIdx:" + out_bpByteIdx + ", out_hitWorldDecor:" + out_hitWorldDecor + ", out_hitTerrain:" + out_hitTerrain + ", out_isPlaceholder:" + out_isPlaceholder + ", out_placeholderId:" + out_placeholderId);
                                if (out_demolitionTargetGO != null)
                                {
                                    Debug.Log("out_demolitionTargetGO: " + out_demolitionTargetGO.name);
                                }
                                else
                                {
                                    Debug.Log("out_demolitionTargetGO: null");
                                }
                            }

                            // Building parts are the size of one voxel. A finished part takes its
                            // position from native general data and is skipped if that query
                            // fails. A placeholder part takes the anchor of its GameObject's AABB
                            // and keeps its placeholder id, so demolition can address it.
                            if (out_demolitionTargetBOT.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
                            {
                                if (!out_isPlaceholder)
                                {
                                    BuildableEntity.BuildableEntityGeneralData generalData = default(BuildableEntity.BuildableEntityGeneralData);
                                    if (BuildingManager.buildingManager_getBuildableEntityGeneralData(out_demolitionTargetEntityId, ref generalData) == IOBool.iotrue)
                                    {
                                        demolishEntityId = out_demolitionTargetEntityId;
                                        demolishTemplate = out_demolitionTargetBOT;
                                        demolishPos = ExtensionMethods.toUnityV3I(generalData.pos);
                                    }
                                }
                                else
                                {
                                    demolishEntityId = out_demolitionTargetEntityId;
                                    demolishTemplate = out_demolitionTargetBOT;
                                    if (out_demolitionTargetGO == null || out_demolitionTargetGO.aabb == null)
                                    {
                                        Debug.Log("ISSUE2 FOUND!, entityId" + out_demolitionTargetEntityId + ", out_bpByteIdx:" + out_bpByteIdx + ", out_hitWorldDecor:" + out_hitWorldDecor + ", out_hitTerrain:" + out_hitTerrain + ", out_isPlaceholder:" + out_isPlaceholder + ", out_placeholderId:" + out_placeholderId);
                                    }
                                    demolishPos = out_demolitionTargetGO.aabb.anchorToV3I();
                                    demolishPlaceholderId = out_placeholderId;
                                }
                            }
                            else if (out_isPlaceholder)
                            {
                                // Placeholders of other building types also use their GameObject's
                                // AABB anchor and placeholder id. The entity id and template come
                                // from the targeting result itself.
                                demolishEntityId = out_demolitionTargetEntityId;
                                demolishTemplate = out_demolitionTargetBOT;
                                if (out_demolitionTargetGO == null || out_demolitionTargetGO.aabb == null)
                                {
                                    Debug.Log("ISSUE3 FOUND!, entityId" + out_demolitionTargetEntityId + ", out_bpByteIdx:" + out_bpByteIdx + ", out_hitWorldDecor:" + out_hitWorldDecor + ", out_hitTerrain:" + out_hitTerrain + ", out_isPlaceholder:" + out_isPlaceholder + ", out_placeholderId:" + out_placeholderId);
                                }
                                demolishPos = out_demolitionTargetGO.aabb.anchorToV3I();
                                demolishPlaceholderId = out_placeholderId;
                            }
                            else if (out_demolitionTargetGO.relatedEntityId != 0)
                            {
                                // For a finished building that is not a part, the GameObject's
                                // relatedEntityId and template are used instead of the raw entity
                                // id. A GameObject whose relatedEntityId is 0 produces no
                                // demolition target.
                                if (out_demolitionTargetGO == null || out_demolitionTargetGO.aabb == null)
                                {
                                    Debug.Log("ISSUE4 FOUND!, entityId" + out_demolitionTargetEntityId + ", out_bpByteIdx:" + out_bpByteIdx + ", out_hitWorldDecor:" + out_hitWorldDecor + ", out_hitTerrain:" + out_hitTerrain + ", out_isPlaceholder:" + out_isPlaceholder + ", out_placeholderId:" + out_placeholderId);
                                }
                                demolishEntityId = out_demolitionTargetGO.relatedEntityId;
                                demolishTemplate = out_demolitionTargetGO.template;
                                demolishPos = out_demolitionTargetGO.aabb.anchorToV3I();
                            }

                            if (demolishTemplate != null)
                            {
                                // A building part gets one unit box centred on its voxel. For
                                // example, position (4, 2, 7) draws a box centred at (4.5, 2.5,
                                // 7.5).
                                if (demolishTemplate.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
                                {
                                    pushPerFrameHighlighterBox(new Vector3(demolishPos.x + 0.5f, demolishPos.y + 0.5f, demolishPos.z + 0.5f), Vector3.one, 0, HighlighterBoxSystem.EdgeWeight.Default);
                                }
                                else
                                {
                                    if (out_demolitionTargetGO == null || out_demolitionTargetGO.aabb == null)
                                    {
                                        Debug.Log("ISSUE5 FOUND!, entityId" + out_demolitionTargetEntityId + ", out_bpByteIdx:" + out_bpByteIdx + ", out_hitWorldDecor:" + out_hitWorldDecor + ", out_hitTerrain:" + out_hitTerrain + ", out_isPlaceholder:" + out_isPlaceholder + ", out_placeholderId:" + out_placeholderId);
                                    }

                                    // Larger objects may chain several AABBs through next. Each
                                    // one gets its own highlight box, so a composite shape is
                                    // outlined piece by piece until next is null.
                                    for (AABB3D aabb = out_demolitionTargetGO.aabb; aabb != null; aabb = aabb.next)
                                    {
                                        pushPerFrameHighlighterBox(aabb.getCenter(), new Vector3(aabb.wx, aabb.wy, aabb.wz), 0, HighlighterBoxSystem.EdgeWeight.Default);
                                    }
                                }

                                // Generic demolition uses the (2, 2) modifier check, while the
                                // track, power line and train vehicle branches use (0, 0). Each
                                // frame with Action held passes Time.deltaTime along with the
                                // template's demolitionTimeSec.
                                if (GlobalStateManager.checkForKeyboardModifier(2, 2) && rewiredPlayer0.GetButton("Action"))
                                {
                                    // The placeholder id (0 for finished objects), the position
                                    // and the template id are passed along with the entity id.
                                    ClientActionSystem.advanceDemolishBuildingAction(demolishEntityId, demolishPlaceholderId, demolishPos, demolishTemplate.id, demolishTemplate.demolitionTimeSec, Time.deltaTime);
                                }
                            }
                        }
                    }
                    else if (out_hitWorldDecor || out_hitTerrain)
                    {
                        // Decor and terrain cannot be removed in demolition mode. Instead, the
                        // player gets a high-visibility hint to use a mining tool.
                        setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_DESTROY_WITH_MINING_TOOL", "This object needs to be destroyed with a mining tool."));
                    }
                    else
                    {
                        // Train vehicles are found by a separate query passed 20f, which runs only
                        // when the general demolition query returned no target at all.
                        TrainVehicleGO trainVehicleGO = clientCharacter.renderCharacter.getDemolitionInteractionTargetForTrainVehicle(20f);
                        if (trainVehicleGO != null)
                        {
                            ulong trainVehicleId = trainVehicleGO.id;
                            if (GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButton("Action"))
                            {
                                ClientActionSystem.advanceDemolishBuildingAction(trainVehicleId, 0, new Vector3Int(0, 0, 0), 0ul, 3f, Time.deltaTime);
                            }
                        }
                    }
                }

                // Hides the power line preview on any frame where the demolition target was not a
                // power line. The Unity object truth test on powerLinePreview skips the step when
                // the preview is unassigned or destroyed.
                if (!powerLinePreviewRendered && powerLinePreview && powerLinePreview.gameObject.activeSelf)
                {
                    powerLinePreview.gameObject.SetActive(false);
                }
            }
            catch (Exception e)
            {
                // Any exception in the demolition code is logged and caught here, so the rest of
                // the frame, including building and mining, still runs.
                Debug.LogError("demolition crash: " + e.ToString());
            }

            // bulk demolition
            if (clientCharacter.clientData.isBulkDemolitionModeActive() && !GlobalStateManager.checkIfCursorIsRequired(false))
            {
                // Bulk demolition is a three-step state machine held in bulkDemolitionState. Step
                // 0 picks the start voxel, step 1 drags the floor rectangle, and step 2 sets the
                // height and sends the event. Releasing Alternate Action in any step toggles the
                // mode, and every frame with the mode inactive resets the state to 0.
                if (bulkDemolitionState == 0)
                {
                    // select start point
                    clientCharacter.renderCharacter.getVoxelInteractionTarget(10f, out Vector3Int bulkTargetPos, out int bulkTargetNormal, out RaycastHit bulkTargetHit, 0, 0);
                    // A normal of -1 means the voxel query found no usable face, and step 0 waits
                    // for the next frame.
                    if (bulkTargetNormal != -1)
                    {
                        // While the (2, 1) modifier check passes, the start moves one voxel
                        // outward along the hit normal index. Indices 0 and 1 add +1 and -1 to x,
                        // indices 2 and 3 do the same for y, and 4 and 5 for z. For example,
                        // hitting block (4, 7, 1) with normal 2 gives (4, 8, 1).
                        if (GlobalStateManager.checkForKeyboardModifier(2, 1))
                        {
                            // snap to the outer block
                            if (bulkTargetNormal == 0)
                                bulkTargetPos.x += 1;
                            if (bulkTargetNormal == 1)
                                bulkTargetPos.x -= 1;

                            if (bulkTargetNormal == 2)
                                bulkTargetPos.y += 1;
                            if (bulkTargetNormal == 3)
                                bulkTargetPos.y -= 1;

                            if (bulkTargetNormal == 4)
                                bulkTargetPos.z += 1;
                            if (bulkTargetNormal == 5)
                                bulkTargetPos.z -= 1;
                        }

                        // The box is centred inside the voxel, so start (4, 8, 1) is drawn centred
                        // at (4.5, 8.5, 1.5).
                        pushPerFrameHighlighterBox((Vector3)bulkTargetPos + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one, 0, HighlighterBoxSystem.EdgeWeight.Default);
                        // The instructions are rebuilt every frame with the current hotkey labels.
                        // {0} is the mode key, {1} the snapping modifier, {2} cancel and {3}
                        // confirm.
                        setInfoText(PoMgr._po("GAME_ROOT_BULK_DEMOLISH_START", "[{0}] Bulk demolish lets you drag a rectangular prism and demolish everything inside with a few actions.\nStart by selecting the start point of the floor (x/z) area and press {3} to confirm.\nHold {1} to snap the selection to the outer block.\n{2} to cancel.",
                            getHotkeyStringFromAction("BulkDemolish"),
                            getHotkeyStringFromAction("Modifier 2"),
                            getHotkeyStringFromAction("Alternate Action"),
                            getHotkeyStringFromAction("Action")));

                        // The start point is confirmed on Action release, not on press. The later
                        // steps also confirm on release, so one click never carries over into the
                        // next step.
                        if (rewiredPlayer0.GetButtonUp("Action"))
                        {
                            bulkDemolitionStartPoint = bulkTargetPos;
                            bulkDemolitionState++;
                        }
                    }
                }
                else if (bulkDemolitionState == 1)
                {
                    // select floor area
                    if (!dragHelperGO_bulkDemolish.gameObject.activeSelf)
                    {
                        // The drag helper is turned on only once, at the start voxel's floor
                        // centre (y offset 0). After that it is the surface the camera ray hits in
                        // this step.
                        dragHelperGO_bulkDemolish.gameObject.SetActive(true);
                        dragHelperGO_bulkDemolish.transform.position = (Vector3)bulkDemolitionStartPoint + new Vector3(0.5f, 0f, 0.5f);
                    }

                    bool isCharacterLookingUpwards = false;
                    // A camera below the helper counts as looking upwards. This flag is passed to
                    // setMode so the helper's shape fits viewing from below.
                    if (clientCharacter.renderCharacter.cameraTransform.position.y < dragHelperGO_bulkDemolish.transform.position.y)
                    {
                        isCharacterLookingUpwards = true;
                    }

                    dragHelperGO_bulkDemolish.setMode(null,
                        BuildingManager.BuildOrientation.xPos,
                        Quaternion.identity,
                        BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor,
                        0,
                        0,
                        isCharacterLookingUpwards,
                        0,
                        Quaternion.identity,
                        0,
                        Quaternion.identity,
                        1f);

                    int bulkSizeX = 0;
                    int bulkSizeZ = 0;

                    // Casts the view ray, up to 100 units, only against the drag helper layer,
                    // into the preallocated hitinfo_bulkDemolish buffer. RaycastNonAlloc returns
                    // hits in no particular order, so findNearestHit picks the closest one.
                    int hitCount = Physics.RaycastNonAlloc(
                        new Ray(mainCamera.transform.position, mainCamera.transform.forward),
                        hitinfo_bulkDemolish,
                        100f,
                        GlobalStaticCache.s_LayerMask_DragHelper,
                        QueryTriggerInteraction.Ignore);

                    if (hitCount > 0)
                    {
                        int idx = ExtensionMethods.findNearestHit(hitinfo_bulkDemolish, hitCount);
                        Vector3 hitPoint = hitinfo_bulkDemolish[idx].point;
                        // FloorToInt rounds negative coordinates down, so -0.3 becomes -1, not 0,
                        // and the hit stays in the voxel it is really in.
                        Vector3Int hitPosWorld = new Vector3Int(Mathf.FloorToInt(hitPoint.x), Mathf.FloorToInt(hitPoint.y), Mathf.FloorToInt(hitPoint.z));

                        // The end point keeps the start's height, so this step spans only x and z.
                        Vector3Int bulkEndPoint = new Vector3Int(hitPosWorld.x, bulkDemolitionStartPoint.y, hitPosWorld.z);
                        Vector3Int bulkDelta = bulkEndPoint - bulkDemolitionStartPoint;
                        Vector3Int bulkDeltaAbs = new Vector3Int(Mathf.Abs(bulkDelta.x), Mathf.Abs(bulkDelta.y), Mathf.Abs(bulkDelta.z));

                        // Centre and size of the floor box. Start (0, 5, 0) and hit cell (3, y,
                        // -2) give a delta of (3, 0, -2), a centre of (2, 5.5, -0.5) and a size of
                        // (4, 1, 3), which the text shows as Size 4x3.
                        Vector3 boxCenter = (Vector3)bulkDemolitionStartPoint + (Vector3)bulkDelta / 2f + new Vector3(0.5f, 0.5f, 0.5f);
                        Vector3 boxSize = (Vector3)bulkDeltaAbs + new Vector3(1f, 0f, 1f);
                        boxSize.y = 1f;

                        // The sizes are whole numbers by construction. RoundToInt only removes
                        // float noise before the values go into the info text.
                        bulkSizeX = Mathf.RoundToInt(boxSize.x);
                        bulkSizeZ = Mathf.RoundToInt(boxSize.z);

                        pushPerFrameHighlighterBox(boxCenter, boxSize, 0, HighlighterBoxSystem.EdgeWeight.Default);

                        // On Action release, the end point is stored, the helper moves there for
                        // the height step, and a wall lock is chosen from the character's yaw.
                        if (rewiredPlayer0.GetButtonUp("Action"))
                        {
                            bulkDemolitionEndPoint = bulkEndPoint;
                            dragHelperGO_bulkDemolish.transform.position = (Vector3)bulkDemolitionEndPoint + new Vector3(0.5f, 0f, 0.5f);

                            // lock the wall depending on the viewing direction
                            float characterYaw = clientCharacter.renderCharacter.transform.rotation.eulerAngles.y % 360f;
                            // Yaw strictly between 45 and 135, or between 225 and 315, gives lock
                            // 1. Any other yaw, including exactly 45, gives 0. For example, facing
                            // 90° gives 1 and facing 10° gives 0. eulerAngles.y is already in [0,
                            // 360), so the modulo leaves it unchanged.
                            if ((characterYaw > 45f && characterYaw < 135f) || (characterYaw > 225f && characterYaw < 315f))
                            {
                                bulkDemolish_dragWallLock = 1;
                            }
                            else
                            {
                                bulkDemolish_dragWallLock = 0;
                            }

                            bulkDemolitionState++;
                        }
                    }

                    // Shown on every frame of step 1. When the ray misses the helper, both sizes
                    // stay 0 and the text shows 0x0.
                    setInfoText(PoMgr._po("GAME_ROOT_BULK_DEMOLISH_SIZE", "[{0}] Now point to the opposite end of the floor (x/z) area and press {3} to confirm. At the next step you can set the height of the box.\nSize: {1}x{2}\n{4} to cancel.",
                        getHotkeyStringFromAction("BulkDemolish"),
                        bulkSizeX,
                        bulkSizeZ,
                        getHotkeyStringFromAction("Action"),
                        getHotkeyStringFromAction("Alternate Action")));
                }
                else if (bulkDemolitionState == 2)
                {
                    // select height
                    if (!dragHelperGO_bulkDemolish.gameObject.activeSelf)
                    {
                        // Turns the helper back on at the end point only if it is inactive.
                        // Normally step 1 has already moved it there.
                        dragHelperGO_bulkDemolish.gameObject.SetActive(true);
                        dragHelperGO_bulkDemolish.transform.position = (Vector3)bulkDemolitionEndPoint + new Vector3(0.5f, 0f, 0.5f);
                    }

                    // In this step, setMode receives bulkDemolish_dragWallLock and 1 in the two
                    // slots where step 1 passed 0 and 0, and the looking-upwards flag is always
                    // false.
                    dragHelperGO_bulkDemolish.setMode(null,
                        BuildingManager.BuildOrientation.xPos,
                        Quaternion.identity,
                        BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor,
                        bulkDemolish_dragWallLock,
                        1,
                        false,
                        0,
                        Quaternion.identity,
                        0,
                        Quaternion.identity,
                        1f);

                    int hitCount = Physics.RaycastNonAlloc(
                        new Ray(mainCamera.transform.position, mainCamera.transform.forward),
                        hitinfo_bulkDemolish,
                        100f,
                        GlobalStaticCache.s_LayerMask_DragHelper,
                        QueryTriggerInteraction.Ignore);

                    if (hitCount > 0)
                    {
                        int idx = ExtensionMethods.findNearestHit(hitinfo_bulkDemolish, hitCount);
                        Vector3 hitPoint = hitinfo_bulkDemolish[idx].point;
                        Vector3Int hitPosWorld = new Vector3Int(Mathf.FloorToInt(hitPoint.x), Mathf.FloorToInt(hitPoint.y), Mathf.FloorToInt(hitPoint.z));

                        Vector3Int boxStart = bulkDemolitionStartPoint;
                        Vector3Int boxEnd = bulkDemolitionEndPoint;

                        // Height counts voxels inclusively. End y 5 with hit y 8 gives 4 layers, 5
                        // to 8. A hit below turns the box downward: hit y 3 gives -2, which
                        // becomes 3 layers, and the start and end y both drop by 2, so the box
                        // covers 3 to 5.
                        int boxHeight = hitPosWorld.y - bulkDemolitionEndPoint.y;
                        if (boxHeight >= 0)
                        {
                            boxHeight++;
                        }
                        else
                        {
                            // box grows downwards
                            boxHeight *= -1;
                            boxHeight++;
                            boxStart.y -= boxHeight - 1;
                            boxEnd.y -= boxHeight - 1;
                        }

                        Vector3Int boxDelta = boxEnd - boxStart;
                        Vector3Int boxDeltaAbs = new Vector3Int(Mathf.Abs(boxDelta.x), Mathf.Abs(boxDelta.y), Mathf.Abs(boxDelta.z));

                        // Start and end share one y, so boxDelta.y is 0, and the centre height is
                        // start y plus half the height. For example, start y 3 with height 3
                        // centres at 4.5, covering 3 up to 6.
                        bulkDemolish_stepTwoRenderCubeCenter = (Vector3)boxStart + (Vector3)boxDelta / 2f + new Vector3(0.5f, boxHeight / 2f, 0.5f);
                        bulkDemolish_stepTwoRenderCubeScale = (Vector3)boxDeltaAbs + new Vector3(1f, 0f, 1f);
                        // These two fields persist across frames. When the ray misses, they keep
                        // their last values, so the drawn box and the reported sizes stay the
                        // same.
                        bulkDemolish_stepTwoRenderCubeScale.y = boxHeight;

                        if (rewiredPlayer0.GetButtonUp("Action"))
                        {
                            // Minimum corner: the centre minus half the scale gives the lower x,
                            // the lower z and the bottom y. All of these are whole numbers, so the
                            // int casts lose nothing. For example, centre (2, 4.5, -0.5) with
                            // scale (4, 3, 3) gives (0, 3, -2).
                            Vector3 boxMin = new Vector3(
                                bulkDemolish_stepTwoRenderCubeCenter.x - bulkDemolish_stepTwoRenderCubeScale.x / 2f,
                                bulkDemolish_stepTwoRenderCubeCenter.y - bulkDemolish_stepTwoRenderCubeScale.y / 2f,
                                bulkDemolish_stepTwoRenderCubeCenter.z - bulkDemolish_stepTwoRenderCubeScale.z / 2f);

                            // The demolition is sent as a lockstep event with the integer minimum
                            // corner and size. The mode is then toggled from this code, ending the
                            // state machine.
                            addLockstepEvent(new Character.BulkDemolishBuildingEvent(clientCharacter.usernameHash,
                                new Vector3Int((int)boxMin.x, (int)boxMin.y, (int)boxMin.z),
                                new Vector3Int((int)bulkDemolish_stepTwoRenderCubeScale.x, (int)bulkDemolish_stepTwoRenderCubeScale.y, (int)bulkDemolish_stepTwoRenderCubeScale.z)));
                            keyHandler_toggleBulkDemolitionMode();
                        }
                    }

                    int bulkSizeX = Mathf.RoundToInt(bulkDemolish_stepTwoRenderCubeScale.x);
                    int bulkSizeZ = Mathf.RoundToInt(bulkDemolish_stepTwoRenderCubeScale.z);
                    int bulkSizeY = Mathf.RoundToInt(bulkDemolish_stepTwoRenderCubeScale.y);

                    pushPerFrameHighlighterBox(bulkDemolish_stepTwoRenderCubeCenter, bulkDemolish_stepTwoRenderCubeScale, 0, HighlighterBoxSystem.EdgeWeight.Default);
                    setInfoText(PoMgr._po("GAME_ROOT_BULK_DEMOLISH_HEIGHT", "[{0}] Look up or down to set the height of your box and press {4} to confirm the demolition of everything inside.\nSize: {1}x{2}, Height: {3}\n{5} to cancel.",
                        getHotkeyStringFromAction("BulkDemolish"),
                        bulkSizeX,
                        bulkSizeZ,
                        bulkSizeY,
                        getHotkeyStringFromAction("Action"),
                        getHotkeyStringFromAction("Alternate Action")));
                }

                // Releasing Alternate Action cancels from any step by toggling the mode. The next
                // frame in which the mode is inactive resets the state and hides the helper.
                if (rewiredPlayer0.GetButtonUp("Alternate Action"))
                {
                    keyHandler_toggleBulkDemolitionMode();
                }
            }
            else
            {
                // Leaving bulk demolition mode always resets to step 0, so entering the mode again
                // starts with a new start point.
                bulkDemolitionState = 0;
                if (dragHelperGO_bulkDemolish.gameObject.activeSelf)
                {
                    dragHelperGO_bulkDemolish.gameObject.SetActive(false);
                }
            }

            // interactable objects
            GameObject interactableGO = null;
            // Looking at a screen panel, or having one selected, turns off world interactables
            // completely. Otherwise, the render character's raycast supplies the targeted
            // GameObject.
            bool isLookingAtInteractable = !(ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() || ScreenPanelSelector.selectedScreenPanel != null) && clientRenderCharacter.isLookingAtInteractibleObject(out interactableGO);
            // Interactables are ignored in any demolition mode, so Action only demolishes there.
            if (isLookingAtInteractable && !clientCharacter.clientData.isAnyDemolitionModeActive())
            {
                InteractableObject interactableObject = interactableGO.GetComponent<InteractableObject>();
                if (interactableObject != null)
                {
                    // Releasing Action clicks any interactable. Dropped items can also be clicked
                    // by releasing the pick-up action. Both need no required cursor and a passing
                    // (0, 0) modifier check.
                    if ((!GlobalStateManager.checkIfCursorIsRequired(false) && GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButtonUp("Action")) ||
                        (interactableObject is InteractableDroppedItem && !GlobalStateManager.checkIfCursorIsRequired(false) && GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButtonUp("Conveyor Belt Item Pick Up")))
                    {
                        interactableObject.onClick();
                    }

                    bool allowHighlight = true;
                    // Dynamite whose parent object has no related entity gets no highlight, but it
                    // can still be clicked above.
                    if (interactableObject is InteractableDynamite && ((InteractableDynamite)interactableObject).parentGameObject.relatedEntity == null)
                    {
                        allowHighlight = false;
                    }

                    if (allowHighlight)
                    {
                        // Only stores the object in pendingInteractableObjectHighlight. This
                        // method does not draw the highlight itself.
                        pendingInteractableObjectHighlight = interactableObject;
                    }
                }

                // fluid box filter tooltips
                IOFluidBoxFilterControlPanel filterPanel = interactableGO.GetComponent<IOFluidBoxFilterControlPanel>();
                // Fluid box filter panels show a tooltip for the current frame. Regular panels
                // show their element or Any. Generic ports show Input or Output with their element
                // or Unset. Fuel manager inputs show a locked element or the accepted fuel types,
                // with or without residual. Fuel manager outputs show the residual, plus its fixed
                // element when one is set.
                if (filterPanel != null)
                {
                    if (filterPanel.isRegularFluidBoxPanel)
                    {
                        if (filterPanel.lastSetElementTemplate == null)
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_TT_FB_FILTER_NONE", "Input/Output: Any"), false);
                        }
                        else
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_TT_FB_FILTER", "Input/Output: {0}", filterPanel.lastSetElementTemplate.name), false);
                        }
                    }
                    else if (filterPanel.lastSetIofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.Generic)
                    {
                        if (filterPanel.lastSetElementTemplate == null)
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_NO_IO", "{0}: Unset",
                                filterPanel.lastSetIsInput ? PoMgr._po("GAME_ROOT_LIQUID_INPUT", "Input") : PoMgr._po("GAME_ROOT_LIQUID_OUTPUT", "Output")), false);
                        }
                        else
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_IO", "{0}: {1}",
                                filterPanel.lastSetIsInput ? PoMgr._po("GAME_ROOT_LIQUID_INPUT", "Input") : PoMgr._po("GAME_ROOT_LIQUID_OUTPUT", "Output"),
                                filterPanel.lastSetElementTemplate.name), false);
                        }
                    }
                    else if (filterPanel.lastSetIofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.FuelMgrInput)
                    {
                        // A locked element wins over the fuel type text. Only when no element is
                        // locked does disallowFuelWithResidual choose between the two fuel texts.
                        if (filterPanel.fme_lockedTemplate != null)
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_IO", "{0}: {1}",
                                filterPanel.lastSetIsInput ? PoMgr._po("GAME_ROOT_LIQUID_INPUT", "Input") : PoMgr._po("GAME_ROOT_LIQUID_OUTPUT", "Output"),
                                filterPanel.fme_lockedTemplate.name), false);
                        }
                        else if (!filterPanel.disallowFuelWithResidual)
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_FUEL_INPUT", "Input: Any fuel of type \"{0}\")", ElementTemplate.getTextForFuelFlags(filterPanel.fuelTypeFlags)), false);
                        }
                        else
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_FUEL_INPUT_NO_RESIDUAL", "Input: Any fuel of type \"{0}\" without residual", ElementTemplate.getTextForFuelFlags(filterPanel.fuelTypeFlags)), false);
                        }
                    }
                    else if (filterPanel.lastSetIofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.FuelMgrOutput)
                    {
                        if (filterPanel.lastFixedElementTemplate == null)
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_FUEL_OUTPUT", "Output: Fuel Residual"), false);
                        }
                        else
                        {
                            PerFrameTooltip.displayOnce(PoMgr._po("GAME_ROOT_LIQUID_FUEL_OUTPUT_FIXED", "Output: Fuel Residual (\"{0}\")", filterPanel.lastFixedElementTemplate.name), false);
                        }
                    }
                }
            }

            // reset drag mode if the buildable changed
            if (dragModeActive && dragMode_lastBot != boTemplate)
            {
                // Switching to another buildable ends an active drag, and so does switching to a
                // non-buildable, where boTemplate is null. This way, drag data never mixes two
                // templates.
                dragMode_reset();
            }

            // Called every frame with the current template and mode, null included, so the
            // building placeholder always follows what is held.
            placeholder_buildableObject.ensureBuildingPlaceholder(boTemplate, itemMode_ofHeldItemCached, false);

            // mining state
            bool miningHitState = false;
            // Default mining results for this frame. The mining branch may overwrite them. Near
            // the end they are compared with clientData, so only changes are synced.
            ulong miningTargetId = 0;
            uint miningTargetType = 0;
            Vector3 miningHitPoint = Vector3.zero;
            Vector3 miningHitNormal = Vector3.zero;

            // Process item action related stuff
            if (cachedItemTemplate != null && itemsInInventory_countCached > 0)
            {
                // build mode interactions
                if (ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT) && !clientCharacter.clientData.isAnyDemolitionModeActive() && !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() && !isLookingAtInteractable)
                {
                    // Build handling runs only for BUILDABLE_OBJECT items, outside any demolition
                    // mode, and when the character is looking at neither a screen panel nor an
                    // interactable. dmCached_0 picks the sub-variant of some drag types below.
                    clientCharacter.getDragMode(boTemplate, out int dmCached_0);

                    // Collects warning lines. appendLine joins them with the help of fpoo_first,
                    // and all of them are shown together as info text after the snap logic if any
                    // were added.
                    string fixPoOrderString = "";
                    bool fpoo_first = true;

                    // modular warnings
                    bool modularRequiresMorePlaceholders = false;
                    bool modularMissingResearch_preventSnapping = false;
                    // Modules are checked in three ways. Their research must be complete, except
                    // in debug mode. Enough items must be held when one module costs more than one
                    // item. In free mode, a hint to switch to snap mode is added.
                    if (boTemplate.isModularBuilding &&
                        boTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
                    {
                        // check research
                        if (boTemplate.modularBuildingModule_unlockedByResearchTemplate != null &&
                            !boTemplate.modularBuildingModule_unlockedByResearchTemplate.isResearched(-1))
                        {
                            fixPoOrderString = fixPoOrderString.appendLine("<color=red>" + PoMgr._po("GAME_ROOT_MODULAR_BUILDING_REQUIRES_RESEARCH", "\"{0}\" requires research \"{1}\" to be completed.",
                                boTemplate.modularBuildingModule_descriptionName,
                                boTemplate.modularBuildingModule_unlockedByResearchTemplate.name) + "</color>", ref fpoo_first);
                            // Missing research later vetoes placement through canPlaceBuildable.
                            // In debug mode the flag is cleared again, so placement stays possible
                            // there.
                            modularMissingResearch_preventSnapping = true;

                            if (IsDebugMode)
                            {
                                // allow placing in debug mode
                                modularMissingResearch_preventSnapping = false;
                            }
                        }

                        // check placeholder count
                        if (!modularMissingResearch_preventSnapping && boTemplate.modularBuildingModule_amountItemCost > 1)
                        {
                            // With a cost of 4 and 3 items held, a red line reports 1 more needed,
                            // and modularRequiresMorePlaceholders vetoes placement. With 4 or more
                            // held, only an orange note appears.
                            if (itemsInInventory_countCached >= boTemplate.modularBuildingModule_amountItemCost)
                            {
                                fixPoOrderString = fixPoOrderString.appendLine("<color=#ff6600>" + PoMgr._po("GAME_ROOT_MODULAR_BUILDING_REQUIRES_TO_BUILD", "Note: \"{0}\" requires {1} \"{2}\" to build.",
                                    boTemplate.modularBuildingModule_descriptionName,
                                    boTemplate.modularBuildingModule_amountItemCost,
                                    cachedItemTemplate.name) + "</color>", ref fpoo_first);
                            }
                            else
                            {
                                fixPoOrderString = fixPoOrderString.appendLine("<color=red>" + PoMgr._po("GAME_ROOT_MODULAR_BUILDING_REQUIRES_MORE", "Note: \"{0}\" requires {1} \"{2}\" to build. You need {3} more.",
                                    boTemplate.modularBuildingModule_descriptionName,
                                    boTemplate.modularBuildingModule_amountItemCost,
                                    cachedItemTemplate.name,
                                    (boTemplate.modularBuildingModule_amountItemCost - itemsInInventory_countCached)) + "</color>", ref fpoo_first);
                                modularRequiresMorePlaceholders = true;
                            }
                        }


                        // check free mode
                        if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE)
                        {
                            fixPoOrderString = fixPoOrderString.appendLine("<color=#ff8000>" + PoMgr._po("GAME_ROOT_MODULAR_BUILDING_SWITCH_TO_SNAP", "Modules are difficult to place in free mode - switch to snap mode! (Hotkey: {0})",
                                getHotkeyStringFromAction("Toggle Build Mode")) + "</color>", ref fpoo_first);
                        }
                    }

                    int buildRotationY = 0;
                    // Templates that do not allow rotation always use orientation 0, whatever
                    // orientation the player has chosen.
                    if (boTemplate.rotationAllowed)
                    {
                        buildRotationY = clientCharacter.clientData.buildOrientationY;
                    }

                    int w, h, d;
                    Vector3Int itemDim;
                    int dim_maxComponentValue;

                    // calc item dimensions for the current rotation
                    if (!boTemplate.canBeRotatedAroundXAxis)
                    {
                        // For orientation-locked templates, the extent is taken per orientation.
                        // dim_maxComponentValue is the largest extent, including additional input
                        // AABBs, and it lengthens the placement raycasts. For example, a template
                        // 5 wide reaches 25 units with the 20f base.
                        BuildingManager.getWidthFromOrientation(boTemplate, (BuildingManager.BuildOrientation)buildRotationY, out w, out h, out d); // calc width, height and depth based on rotation
                        itemDim = new Vector3Int((int)w, (int)h, (int)d);

                        // get maximum component from itemDim for raycast detection
                        dim_maxComponentValue = Mathf.Max(itemDim.x, itemDim.y, itemDim.z);
                        foreach (BuildableObjectTemplate.AdditionalAABB3D addAABB in boTemplate.additionalAABBs_input)
                        {
                            var aa = addAABB;
                            dim_maxComponentValue = Mathf.Max(dim_maxComponentValue, aa.size.x, aa.size.y, aa.size.z);
                        }
                    }
                    else
                    {
                        // Templates that rotate around X take their extent from the free rotation
                        // quaternion. Additional AABBs are not included in the maximum on this
                        // path.
                        BuildingManager.getWidthFromUnlockedOrientation(boTemplate, clientCharacter.clientData.buildOrientationUnlocked, out w, out h, out d); // calc width, height, and depth for Y-X-rotation assuming that the model is in it's default orientation (xPos)
                        itemDim = new Vector3Int((int)w, (int)h, (int)d);

                        // get maximum component from itemDim for raycast detection
                        dim_maxComponentValue = Mathf.Max(itemDim.x, itemDim.y, itemDim.z);
                    }

                    // cancel drag mode
                    if (GlobalStateManager.checkForKeyboardModifier(0, 2) &&
                        rewiredPlayer0.GetButtonUp("Alternate Action"))
                    {
                        // If Action is still held when a drag is cancelled,
                        // blockBuildUntilMouse0Up is set. The coming Action release then only
                        // clears the flag and does not place anything.
                        if (GlobalStateManager.checkForKeyboardModifier(0, 2) &&
                            rewiredPlayer0.GetButton("Action"))
                        {
                            // block next build until LMB up
                            blockBuildUntilMouse0Up = true;
                        }

                        dragMode_reset();
                    }

                    // combined data
                    ulong replacement_itemTemplateId = 0;
                    // Per-frame placement state. replacement_itemTemplateId holds the entity id of
                    // a building to replace, with 0 meaning none. placeholderActive means a snap
                    // target was found. replacePlaceholder means the position still needs centring
                    // by item size. hitForTransformOverride allows starting a drag.
                    // csmPlacementBlocked vetoes placement. hitRelatedEntityId is passed to
                    // client_tryBuild.
                    Vector3 replacement_pos = Vector3.zero;
                    BuildingManager.BuildOrientation hitBuildOrientationY = BuildingManager.BuildOrientation.xPos;
                    Quaternion replacement_rotation = Quaternion.identity;
                    bool ycsData_replacePl_placeholderActive = false;
                    Vector3Int ycsData_replacePl_pos = new Vector3Int(0, 0, 0);
                    int hitDirectionIdx = 0;
                    bool replacementObjectReplacesWithoutDemolition = false;
                    bool ycsData_replacePl_replacePlaceholder = true;
                    BuildingManager.BuildOrientation buildRotation_cached = (BuildingManager.BuildOrientation)buildRotationY;
                    Quaternion rotateAroundOrigin_orientationUnlocked = clientCharacter.clientData.buildOrientationUnlocked;
                    bool csmPlacementBlocked = false;
                    ulong hitRelatedEntityId = 0;
                    bool hitForTransformOverride = false;

                    // drag mode (update)
                    if (dragModeActive)
                    {
                        bool isCharacterLookingUpwards = false;
                        // A camera below the helper counts as looking upwards. setMode rebuilds
                        // the drag helper every frame from the synced drag start data, so its
                        // collider follows the drag type, wall lock, pipe mode and slope settings.
                        if (clientCharacter.renderCharacter.cameraTransform.position.y < dragHelperGO.transform.position.y) // we check if character is facing down or up  to get backface raycasts for overen multilayer walls and similar abominations
                        {
                            isCharacterLookingUpwards = true;
                        }

                        float dragPlaneMultiplier = 1f;
                        // Line drags may scale the helper plane by the template's multiplier.
                        // Every other drag type uses 1.
                        if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Line)
                            dragPlaneMultiplier = boTemplate.dragModeLine_dragPlaneMultipler;

                        dragHelperGO.setMode(boTemplate,
                            dragModeWorkingData.syncData.dragStartOrientationY,
                            dragModeWorkingData.syncData.dragStartOrientationUnlocked,
                            boTemplate.dragBuildType,
                            dragModeWorkingData.syncData.dragWallLock,
                            dmCached_0,
                            isCharacterLookingUpwards,
                            dragPipeMode,
                            dragSlopeAngle,
                            dragModeWorkingData.syncData.dragSlopeOrientationY,
                            dragModeWorkingData.syncData.dragSlopeOrientationUnlocked,
                            dragPlaneMultiplier);


                        int raycastHit = Physics.RaycastNonAlloc(
                            new Ray(mainCamera.transform.position, mainCamera.transform.forward),
                            hitinfo_dragMode,
                            100f,
                            GlobalStaticCache.s_LayerMask_DragHelper,
                            QueryTriggerInteraction.Ignore
                            );

                        if (raycastHit > 0)
                        {
                            int idx = ExtensionMethods.findNearestHit(hitinfo_dragMode, raycastHit);

                            // The hit point is floored onto the voxel grid. Each branch below then
                            // copies only the axes its drag type may change, and keeps the other
                            // axes at the drag start.
                            Vector3 hitPosWorld = new Vector3(
                                Mathf.FloorToInt(hitinfo_dragMode[idx].point[0]),
                                Mathf.FloorToInt(hitinfo_dragMode[idx].point[1]),
                                Mathf.FloorToInt(hitinfo_dragMode[idx].point[2]));

                            // XZ_Line moves along x or along z, whichever keeps the end closer to
                            // the hit. For example, start (0, 0, 0) and hit (5, 0, 2) give
                            // candidates (5, 0, 0) at distance 2 and (0, 0, 2) at distance 5, so
                            // the line runs along x to (5, 0, 0).
                            if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Line)
                            {
                                Vector3 tmp_xPos = dragModeWorkingData.syncData.dragStartPos;
                                Vector3 tmp_zPos = dragModeWorkingData.syncData.dragStartPos;

                                tmp_xPos.x = hitPosWorld.x;
                                tmp_zPos.z = hitPosWorld.z;

                                Vector3 tmp_closestPos = Vector3.zero;

                                if (Vector3.Distance(tmp_xPos, hitPosWorld) <
                                    Vector3.Distance(tmp_zPos, hitPosWorld))
                                {
                                    tmp_closestPos = tmp_xPos;
                                }
                                else
                                {
                                    tmp_closestPos = tmp_zPos;
                                }

                                ycsData_replacePl_pos[0] = (int)tmp_closestPos[0];
                                ycsData_replacePl_pos[1] = (int)tmp_closestPos[1];
                                ycsData_replacePl_pos[2] = (int)tmp_closestPos[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor && dmCached_0 == 0)
                            {
                                // XZ_WallAndFloor with drag mode 0 stays at the start height, so
                                // it spans x and z. With mode 1, all three axes follow the hit.
                                ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                                ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor && dmCached_0 == 1)
                            {
                                ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                ycsData_replacePl_pos[1] = (int)hitPosWorld[1];
                                ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Slope)
                            {
                                // XZ_Slope also keeps the start height and drags over x and z.
                                ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                                ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XYZ_Pipes)
                            {
                                // Pipes drag along one axis chosen by dragPipeMode: 0 is x, 1 is
                                // y, 2 is z. The other two axes stay at the drag start.
                                if (dragPipeMode == 0)
                                {
                                    ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                    ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                                    ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                                }
                                else if (dragPipeMode == 1)
                                {
                                    ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                                    ycsData_replacePl_pos[1] = (int)hitPosWorld[1];
                                    ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                                }
                                else if (dragPipeMode == 2)
                                {
                                    ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                                    ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                                    ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                                }
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope)
                            {
                                // Orientation slopes keep the start height unless the template
                                // rotates around X. In that case, all three axes follow the hit
                                // first.
                                if (!boTemplate.canBeRotatedAroundXAxis)
                                {
                                    ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                    ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                                    ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                                }
                                else
                                {
                                    ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                    ycsData_replacePl_pos[1] = (int)hitPosWorld[1];
                                    ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                                }

                                if (boTemplate.dragModeOrientationSlope_allowSideways == false)
                                {
                                    if (boTemplate.canBeRotatedAroundXAxis)
                                    {
                                        Debug.LogError("missing implementation");

                                        // Picks, among the six unit axes, the one with the largest
                                        // dot product with the drag direction. For example, a
                                        // direction of (0.9, 0.1, 0.4) selects Vector3.right.
                                        var dragDir = dragModeWorkingData.syncData.dragStartOrientationUnlocked * Vector3.forward;

                                        Vector3[] checkAxis = new Vector3[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };

                                        var closest = checkAxis[0];
                                        float closestDot = Vector3.Dot(dragDir, closest);
                                        for (int i = 1; i < checkAxis.Length; i++)
                                        {
                                            var dot = Vector3.Dot(dragDir, checkAxis[i]);
                                            if (dot > closestDot)
                                            {
                                                closestDot = dot;
                                                closest = checkAxis[i];
                                            }
                                        }

                                        Debug.Log("closest axis: " + closest);

                                        if (closest == Vector3.forward)
                                        {
                                            ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                                        }
                                        else if (closest == Vector3.back)
                                        {
                                            ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                                        }
                                        else if (closest == Vector3.up)
                                        {
                                            ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[1];
                                        }
                                        else if (closest == Vector3.down)
                                        {
                                            ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[1];
                                        }
                                        else if (closest == Vector3.left)
                                        {
                                            ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                                        }
                                        else if (closest == Vector3.right)
                                        {
                                            ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                                        }
                                        else
                                        {
                                            Debug.Log("orientation is invalid!");
                                        }
                                    }
                                    else
                                    {
                                        // Adds the template's modifier to the start orientation
                                        // and wraps at 4. Results 0 and 2 pin x to the start; 1
                                        // and 3 pin z. For example, start 3 with modifier 2 gives
                                        // 1, so z is pinned.
                                        int tmpOrientationModified = (((int)dragModeWorkingData.syncData.dragStartOrientationY + boTemplate.dragModeOrientationSlope_yOrientationModifier) % 4);

                                        if (tmpOrientationModified == 0 || tmpOrientationModified == 2) // zPos and zNeg
                                        {
                                            ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0]; // default x
                                        }
                                        else // xPos and xNeg
                                        {
                                            ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2]; // default z
                                        }
                                    }
                                }
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Y_Line)
                            {
                                // Y_Line follows only the hit height. x and z stay at the drag
                                // start.
                                ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                                ycsData_replacePl_pos[1] = (int)hitPosWorld[1];
                                ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Line)
                            {
                                ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                ycsData_replacePl_pos[1] = (int)hitPosWorld[1];
                                ycsData_replacePl_pos[2] = (int)hitPosWorld[2];

                                Vector3 dragDir = Vector3.zero;

                                // Line drags turn their drag axis into world space, using the free
                                // quaternion or the start orientation index times 90° about Y.
                                Quaternion orientation = boTemplate.canBeRotatedAroundXAxis ? dragModeWorkingData.syncData.dragStartOrientationUnlocked : Quaternion.Euler(0f, (float)dragModeWorkingData.syncData.dragStartOrientationY * 90f, 0f);

                                if (boTemplate.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.X)
                                {
                                    dragDir = orientation * new Vector3(1f, 0f, 0f);
                                }
                                else if (boTemplate.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.Y)
                                {
                                    dragDir = orientation * new Vector3(0f, 1f, 0f);
                                }
                                else if (boTemplate.dragModeLine_dragAxis == BuildableObjectTemplate.DragAxis.Z)
                                {
                                    dragDir = orientation * new Vector3(0f, 0f, 1f);
                                }

                                // The rounded absolute components mark which world axes the line
                                // may move along, and any zero component is pinned to the start.
                                // For example, orientation 1 (90°) with axis X turns (1, 0, 0)
                                // into about (0, 0, -1), giving lock (0, 0, 1), so only z follows
                                // the hit.
                                Vector3Int lockAxxis = new Vector3Int(Mathf.RoundToInt(Mathf.Abs(dragDir.x)), Mathf.RoundToInt(Mathf.Abs(dragDir.y)), Mathf.RoundToInt(Mathf.Abs(dragDir.z)));

                                if (lockAxxis.x == 0)
                                    ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                                if (lockAxxis.y == 0)
                                    ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                                if (lockAxxis.z == 0)
                                    ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Plane)
                            {
                                // Plane drags copy all three hit coordinates without pinning any
                                // axis to the start.
                                ycsData_replacePl_pos[0] = (int)hitPosWorld[0];
                                ycsData_replacePl_pos[1] = (int)hitPosWorld[1];
                                ycsData_replacePl_pos[2] = (int)hitPosWorld[2];
                            }
                            else if (boTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.DataCables)
                            {
                                // Data cables in mode 0 behave like XZ_Line. Mode 1 compares y
                                // with one horizontal axis: with wall lock 1 it compares y with z,
                                // otherwise y with x. The closer candidate sets the end.
                                if (dmCached_0 == 0)
                                {
                                    Vector3 tmp_xPos = dragModeWorkingData.syncData.dragStartPos;
                                    Vector3 tmp_zPos = dragModeWorkingData.syncData.dragStartPos;

                                    tmp_xPos.x = hitPosWorld.x;
                                    tmp_zPos.z = hitPosWorld.z;

                                    Vector3 tmp_closestPos = Vector3.zero;

                                    if (Vector3.Distance(tmp_xPos, hitPosWorld) <
                                        Vector3.Distance(tmp_zPos, hitPosWorld))
                                    {
                                        tmp_closestPos = tmp_xPos;
                                    }
                                    else
                                    {
                                        tmp_closestPos = tmp_zPos;
                                    }

                                    ycsData_replacePl_pos[0] = (int)tmp_closestPos[0];
                                    ycsData_replacePl_pos[1] = (int)tmp_closestPos[1];
                                    ycsData_replacePl_pos[2] = (int)tmp_closestPos[2];
                                }
                                else if (dmCached_0 == 1)
                                {
                                    Vector3 tmp_xPos = dragModeWorkingData.syncData.dragStartPos;
                                    Vector3 tmp_yPos = dragModeWorkingData.syncData.dragStartPos;
                                    Vector3 tmp_zPos = dragModeWorkingData.syncData.dragStartPos;

                                    tmp_xPos.x = hitPosWorld.x;
                                    tmp_yPos.y = hitPosWorld.y;
                                    tmp_zPos.z = hitPosWorld.z;

                                    Vector3 tmp_closestPos = Vector3.zero;

                                    if (dragModeWorkingData.syncData.dragWallLock == 1)
                                    {

                                        if (Vector3.Distance(tmp_yPos, hitPosWorld) <
                                            Vector3.Distance(tmp_zPos, hitPosWorld))
                                        {
                                            tmp_closestPos = tmp_yPos;
                                        }
                                        else
                                        {
                                            tmp_closestPos = tmp_zPos;
                                        }
                                    }
                                    else
                                    {
                                        if (Vector3.Distance(tmp_yPos, hitPosWorld) <
                                                Vector3.Distance(tmp_xPos, hitPosWorld))
                                        {
                                            tmp_closestPos = tmp_yPos;
                                        }
                                        else
                                        {
                                            tmp_closestPos = tmp_xPos;
                                        }
                                    }

                                    ycsData_replacePl_pos[0] = (int)tmp_closestPos[0];
                                    ycsData_replacePl_pos[1] = (int)tmp_closestPos[1];
                                    ycsData_replacePl_pos[2] = (int)tmp_closestPos[2];
                                }
                            }
                            else
                            {
                                Debug.LogWarning("MISSING IMPLEMENTATION!");
                            }
                        }
                        else
                        {
                            // When nothing hits the helper, the end falls back to the drag start,
                            // so the drag covers only its first position.
                            ycsData_replacePl_pos[0] = dragModeWorkingData.syncData.dragStartPos[0];
                            ycsData_replacePl_pos[1] = dragModeWorkingData.syncData.dragStartPos[1];
                            ycsData_replacePl_pos[2] = dragModeWorkingData.syncData.dragStartPos[2];
                        }
                    }
                    else
                    {
                        // Outside drag mode, the position comes from snap mode or free mode. Snap
                        // mode tries the template's custom snap first and regular voxel snapping
                        // second.
                        if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE)
                        {
                            // The customSnap variables record a successful custom snap. When set,
                            // regular snapping is skipped, and UpdatePlacementHelper receives the
                            // stored object and hit instead.
                            bool customSnap_buildableObjectHit = false;
                            BuildableObjectGO customSnap_buildableObjectGO = null;
                            RaycastHit customSnap_hitInfoRef = new RaycastHit();

                            // custom snapping modes
                            if (boTemplate.customSnapMode != BuildableObjectTemplate.CustomSnapMode.None)
                            {
                                if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.Loaders)
                                {
                                    // Loader snapping runs only when the loader_auto_snap setting
                                    // is 1. With any other value, loaders use regular snapping.
                                    if (GlobalStateManager.getSettingsData().loader_auto_snap == 1)
                                    {
                                        // proper building snapping
                                        int hit = clientRenderCharacter.getConstructionRaycastInteractionTarget(20f + dim_maxComponentValue,
                                                                    out ycsData_replacePl_pos,
                                                                    out hitDirectionIdx,
                                                                    out RaycastHit raycastHit,
                                                                    itemDim, // ext
                                                                    0,
                                                                    0);

                                        // Custom snaps accept only hits on the terrain tile
                                        // collider layer and the two buildable object layers.
                                        if (hit == GlobalStaticCache.s_Layer_TerrainTileCollider || hit == GlobalStaticCache.s_Layer_BuildableObjectFullSize || hit == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                                        {
                                            var go = raycastHit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();
                                            // The target must be a live entity that accepts
                                            // loaders, or pipe loaders.
                                            // populateCustomSnapModeForLoader writes the position
                                            // and orientation and returns whether it produced a
                                            // placement.
                                            if (go != null && go.relatedEntityId != 0 && (!go.template.disableLoaders || go.template.hasPipeLoaderSupport) && go.populateCustomSnapModeForLoader(ref ycsData_replacePl_pos, ref buildRotation_cached, hitDirectionIdx))
                                            {
                                                // retrieved new position and rotation
                                                BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d); // calc width, height and depth based on rotation
                                                // The dimensions are recomputed because the snap may
                                                // turn the loader. Later checks and the helper box
                                                // use these new dimensions.
                                                itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                                // A custom snap produces the final corner position,
                                                // so replacePlaceholder is cleared and the
                                                // size-centring step is skipped.
                                                ycsData_replacePl_placeholderActive = true;
                                                ycsData_replacePl_replacePlaceholder = false;
                                                customSnap_buildableObjectHit = true;
                                                customSnap_buildableObjectGO = go;
                                                customSnap_hitInfoRef = raycastHit;
                                            }
                                        }
                                    }
                                }
                                else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.ModularBuildings)
                                {
                                    // try modular building
                                    bool validModularHighlight = false;

                                    // proper building snapping
                                    int hit = clientRenderCharacter.getConstructionRaycastInteractionTarget(125f + dim_maxComponentValue,
                                                                out ycsData_replacePl_pos,
                                                                out hitDirectionIdx,
                                                                out RaycastHit raycastHit,
                                                                itemDim, // ext
                                                                0,
                                                                0);

                                    // Modular snapping searches 125 units plus the item size, much
                                    // farther than the 20-unit base used by the other snaps.
                                    if (hit == GlobalStaticCache.s_Layer_TerrainTileCollider || hit == GlobalStaticCache.s_Layer_BuildableObjectFullSize || hit == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                                    {
                                        var go = raycastHit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();
                                        if (go != null)
                                        {
                                            // walkways can also be hit, but we need the parent of the walkway
                                            if (go is WalkwayGO && go.transform.parent != null)
                                            {
                                                // A walkway hit is redirected to the
                                                // BuildableObjectGO of its parent transform, which
                                                // is then checked as a modular building.
                                                go = go.transform.parent.GetComponentInParent<BuildableObjectGO>();
                                            }

                                            if (go.relatedEntityId != 0 && go.template.isModularBuilding)
                                            {
                                                // get base position
                                                Vector3 baseEntityPos = Vector3.zero;
                                                // The distance is measured on the XZ plane from the
                                                // base building. A hit on a module is traced back to
                                                // its base through the module manager's base entity
                                                // id.
                                                if (go.template.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base)
                                                {
                                                    baseEntityPos = new Vector3(go.transform.position.x, 0f, go.transform.position.z);
                                                }
                                                else
                                                {
                                                    // hit object is a module, so we need the position of its base
                                                    var parentBuildableGO = StreamingSystem.getBuildableObjectGOByEntityId(((IHasModularEntityModuleManager)go).ModularEntityModuleManager.getBaseEntityId());
                                                    if (parentBuildableGO != null)
                                                    {
                                                        baseEntityPos = new Vector3(parentBuildableGO.transform.position.x, 0f, parentBuildableGO.transform.position.z);
                                                    }
                                                    else
                                                    {
                                                        // If the base GameObject is not loaded, a far-off
                                                        // position of 1e9 makes the 60-unit check below
                                                        // fail, so no attachment points are shown.
                                                        baseEntityPos = new Vector3(1000000000f, 1000000000f, 1000000000f);
                                                    }
                                                }

                                                // The base must be within 60 units of the character
                                                // horizontally before attachment points are
                                                // rendered.
                                                if (Vector3.Distance(baseEntityPos, new Vector3(clientCharacter.renderCharacter.transform.position.x, 0f, clientCharacter.renderCharacter.transform.position.z)) < 60f)
                                                {
                                                    // base is nearby
                                                    validModularHighlight = true;

                                                    int tmp_amountAttachmentPointsFree = 0;
                                                    int tmp_nearestAttachmentPointBasePivotIdx = -1;
                                                    v3i tmp_calculatedModulePosition = v3i.zero;
                                                    int tmp_calculatedOrientationYIdx = 0;

                                                    // Native code renders the attachment points and
                                                    // returns four values: the number of free points,
                                                    // the index of the point nearest the hit, and the
                                                    // resulting module position and orientation index.
                                                    BuildingManager.buildingManager_renderModularBuildingAttachmentPoints(
                                                        go.relatedEntityId,
                                                        boTemplate.id, new v3(raycastHit.point),
                                                        ref tmp_amountAttachmentPointsFree,
                                                        ref tmp_nearestAttachmentPointBasePivotIdx,
                                                        ref tmp_calculatedModulePosition,
                                                        ref tmp_calculatedOrientationYIdx);

                                                    // Snapping needs both at least one free point and a
                                                    // nearest index above -1. The orientation index is
                                                    // cast directly to BuildOrientation.
                                                    if (tmp_amountAttachmentPointsFree > 0 && tmp_nearestAttachmentPointBasePivotIdx > -1)
                                                    {
                                                        customSnap_buildableObjectHit = true;
                                                        ycsData_replacePl_replacePlaceholder = false;
                                                        ycsData_replacePl_placeholderActive = true;
                                                        ycsData_replacePl_pos[0] = tmp_calculatedModulePosition.x;
                                                        ycsData_replacePl_pos[1] = tmp_calculatedModulePosition.y;
                                                        ycsData_replacePl_pos[2] = tmp_calculatedModulePosition.z;
                                                        buildRotation_cached = (BuildingManager.BuildOrientation)tmp_calculatedOrientationYIdx;

                                                        // hitRelatedEntityId carries the attachment point
                                                        // index into client_tryBuild, not an entity id.
                                                        hitRelatedEntityId = (ulong)tmp_nearestAttachmentPointBasePivotIdx;

                                                        BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d); // calc width, height and depth based on rotation
                                                        itemDim = new Vector3Int((int)w, (int)h, (int)d);
                                                    }

                                                    // A count of 0 adds a red note. Any positive count
                                                    // adds a green note with the number of possible
                                                    // points.
                                                    if (tmp_amountAttachmentPointsFree == 0)
                                                    {
                                                        fixPoOrderString = fixPoOrderString.appendLine("<color=red>" + PoMgr._po("GAME_ROOT_MODULAR_BUILDING_NO_ATTACHMENT_POINTS", "There is currently no available attachment point for this module.") + "</color>", ref fpoo_first);
                                                    }
                                                    else
                                                    {
                                                        fixPoOrderString = fixPoOrderString.appendLine("<color=green>" + PoMgr._po("GAME_ROOT_MODULAR_BUILDING_POSSIBLE_ATTACHMENT_POINTS", "Possible attachment points for selected module: {0}. LMB to build it at the closest attachment point.", tmp_amountAttachmentPointsFree) + "</color>", ref fpoo_first);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The generic aiming hint is added whenever no modular
                                    // building within the base distance was hit.
                                    if (!validModularHighlight)
                                    {
                                        fixPoOrderString = fixPoOrderString.appendLine(PoMgr._po("GAME_ROOT_MODULAR_BUILDING_MORE_INFORMATION", "Aim at modular building to get more information about module attachment."), ref fpoo_first);
                                    }
                                }
                                else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.Walkways)
                                {
                                    // try walkway
                                    int csm_raycast_hitCount = Physics.RaycastNonAlloc(clientRenderCharacter.cameraTransform.position,
                                        clientRenderCharacter.cameraTransform.forward,
                                        hitInfoArray_csm,
                                        20f + dim_maxComponentValue,
                                        GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize |
                                        GlobalStaticCache.s_LayerMask_BuildableObjectFullSize |
                                        GlobalStaticCache.s_LayerMask_TerrainTileCollider |
                                        GlobalStaticCache.s_LayerMask_Terrain,
                                        QueryTriggerInteraction.Ignore
                                        );

                                    // Walkway snapping casts its own ray against the partial and
                                    // full buildable, terrain tile and terrain layers.
                                    if (csm_raycast_hitCount > 0)
                                    {
                                        // The first csm_raycast_hitCount hits are sorted with the
                                        // sort extension before the scan below.
                                        hitInfoArray_csm.sort(csm_raycast_hitCount);
                                        int hitIdx = 0;
                                        // Skips terrain tile collider hits that belong to a
                                        // walkway and stops at the first other hit. If every hit
                                        // is such a collider, the last one is used.
                                        for (int i = 0; i < csm_raycast_hitCount; i++)
                                        {
                                            hitIdx = i;
                                            if (!(hitInfoArray_csm[i].collider.gameObject.layer == GlobalStaticCache.s_Layer_TerrainTileCollider && hitInfoArray_csm[i].collider.gameObject.GetComponentInParent<WalkwayGO>() != null))
                                            {
                                                break;
                                            }
                                        }
                                        RaycastHit raycastHit = hitInfoArray_csm[hitIdx];

                                        bool hitValid = true;
                                        // A hit on a full-size buildable layer cancels walkway
                                        // snapping for this frame.
                                        if (raycastHit.collider.gameObject.layer == GlobalStaticCache.s_Layer_BuildableObjectFullSize)
                                        {
                                            hitValid = false;
                                        }

                                        if (hitValid)
                                        {
                                            var go = raycastHit.collider.gameObject.GetComponentInParent<WalkwayGO>();
                                            if (go != null)
                                            {
                                                // all hit detection is OBB based
                                                Vector3 goCenterPoint = go.aabb.getCenter();

                                                // A normal with almost no y component marks a side
                                                // hit. If the normal is strong (above 0.75) on x or
                                                // z and the hit lies more than 0.25 from the walkway
                                                // centre along that axis, it counts as a railing hit
                                                // and uses that normal. Other side hits pass the
                                                // reversed normal.
                                                if (Mathf.Abs(raycastHit.normal.y) < 0.001f)
                                                {
                                                    // hit side of building - BOUNDING BOX

                                                    if (                          // hit is considered to be a side railing check
                                                        (raycastHit.normal.x > 0.75f && (raycastHit.point - goCenterPoint).x > 0.25f) || // right
                                                        (raycastHit.normal.x < -0.75f && (raycastHit.point - goCenterPoint).x < -0.25f) || // left
                                                        (raycastHit.normal.z > 0.75f && (raycastHit.point - goCenterPoint).z > 0.25f) || // forward
                                                        (raycastHit.normal.z < -0.75f && (raycastHit.point - goCenterPoint).z < -0.25f) // backward
                                                        )
                                                    {
                                                        go.populateCSMForRailingHit(raycastHit.normal, ref ycsData_replacePl_pos, ref buildRotation_cached, itemMode_ofHeldItemCached);
                                                        customSnap_buildableObjectGO = go;
                                                        customSnap_hitInfoRef = raycastHit;
                                                    }
                                                    else
                                                    {
                                                        // walkway welding
                                                        go.populateCSMForRailingHit(raycastHit.normal * -1f, ref ycsData_replacePl_pos, ref buildRotation_cached, itemMode_ofHeldItemCached); // calculate position for next walkway
                                                    }

                                                    // Both kinds of side hit turn placement on and allow
                                                    // a drag to start. Only railing hits store the
                                                    // walkway for UpdatePlacementHelper.
                                                    ycsData_replacePl_placeholderActive = true;
                                                    ycsData_replacePl_replacePlaceholder = false;
                                                    customSnap_buildableObjectHit = true;
                                                    hitForTransformOverride = true;
                                                }
                                                else
                                                {
                                                    // hit top or bottom of building - BOUNDING BOX
                                                    if (raycastHit.normal.y > 0.65f) // top
                                                    {
                                                        // A top hit, with normal y above 0.65, places the
                                                        // new walkway at the hit walkway's anchor. Hits on
                                                        // the bottom produce no snap.
                                                        ycsData_replacePl_pos = go.aabb.anchorToV3I();
                                                        ycsData_replacePl_placeholderActive = true;
                                                        ycsData_replacePl_replacePlaceholder = false;
                                                        customSnap_buildableObjectHit = true;
                                                        hitForTransformOverride = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.VoxelCubes)
                                {
                                    // try voxel cube
                                    if (clientRenderCharacter.getConstructionRaycastInteractionTarget(20f + dim_maxComponentValue,
                                        out ycsData_replacePl_pos, out hitDirectionIdx,
                                        out RaycastHit raycastHit,
                                        itemDim, 0, 0) == GlobalStaticCache.s_Layer_Terrain)
                                    {
                                        // A y of -1000 marks that no voxel has been chosen yet.
                                        // The face logic below replaces it only when the hit lies
                                        // far enough from the face centre.
                                        Vector3Int voxelBlockTarget = new Vector3Int(0, -1000, 0);

                                        // calc target voxel block
                                        if (raycastHit.normal.y >= 0.99f)
                                        {
                                            // facing up
                                            Vector3 hp2 = (raycastHit.point + new Vector3(0f, -0.5f, 0f));
                                            // Casting to int truncates toward zero, so x and z
                                            // below zero are decremented to match flooring. For
                                            // example, -0.3 truncates to 0 and then becomes -1.
                                            Vector3Int hp2_i = new Vector3Int((int)hp2.x, (int)hp2.y, (int)hp2.z);

                                            if (hp2.x < 0f) hp2_i.x--;
                                            if (hp2.z < 0f) hp2_i.z--;

                                            // Centre of the top face of the block under the hit.
                                            // For example, block (3, 4, 2) gives (3.5, 5, 2.5).
                                            var tmpBlockPos = (Vector3)(hp2_i) + new Vector3(0.5f, 1f, 0.5f);
                                            var tmpBlockDist = Vector3.Distance(tmpBlockPos, raycastHit.point);

                                            var tmpBlockDir = raycastHit.point - tmpBlockPos;
                                            var tmpBlockRel = new Vector3(1f, 0f, 0f);
                                            // Angle in degrees (57.29578 converts from radians)
                                            // between +x and the offset from the face centre to
                                            // the hit.
                                            var tmpBlockFactor = Mathf.Acos(Vector3.Dot(tmpBlockDir, tmpBlockRel) / (tmpBlockDir.magnitude * tmpBlockRel.magnitude)) * 57.29578f;

                                            var c180_cornerTolerance = 0.3f;
                                            var c180_cornerTolerance_corner = Mathf.Sqrt(c180_cornerTolerance * c180_cornerTolerance * 2);

                                            // The angle is folded into [0, 45], so 0 means the
                                            // offset points at an edge midpoint and 45 means it
                                            // points along a corner diagonal.
                                            var tmpBlockDeg = tmpBlockFactor % 90f;

                                            if (tmpBlockDeg > 45f)
                                            {
                                                tmpBlockDeg = (90f - tmpBlockDeg);
                                            }

                                            // The dead zone around the face centre grows from 0.3
                                            // toward an edge to sqrt(0.18), about 0.4243, toward a
                                            // corner, scaled by the folded angle.
                                            c180_cornerTolerance = Mathf.Lerp(c180_cornerTolerance, c180_cornerTolerance_corner, (tmpBlockDeg / 45f));
                                            // A hit inside the dead zone chooses no neighbour, and
                                            // voxelBlockTarget keeps its -1000 marker.
                                            if (tmpBlockDist >= c180_cornerTolerance) // 0.3; corners might need different offsets (max. 0.4243)
                                            {
                                                Vector3Int tmpPos = Vector3Int.zero;

                                                var tmpVal2 = raycastHit.point - tmpBlockPos;
                                                // Rotating the offset by 45° about Y turns the four
                                                // quadrants into the four side directions. For
                                                // example, a hit at (3.9, 5, 2.5) on block (3, 4, 2)
                                                // has offset (0.4, 0, 0), which is past 0.3. It
                                                // becomes (0.283, 0, -0.283), so x is incremented
                                                // and the target is (4, 4, 2).
                                                tmpVal2 = Quaternion.Euler(0f, 45f, 0f) * tmpVal2;

                                                if (tmpVal2.x >= 0f && tmpVal2.z >= 0f) tmpPos.z++;
                                                else if (tmpVal2.x < 0f && tmpVal2.z < 0f) tmpPos.z--;
                                                else if (tmpVal2.x >= 0f && tmpVal2.z < 0f) tmpPos.x++;
                                                else if (tmpVal2.x < 0f && tmpVal2.z >= 0f) tmpPos.x--;
                                                voxelBlockTarget = hp2_i + tmpPos;
                                            }
                                        }
                                        else if (raycastHit.normal.y <= -0.99f)
                                        {
                                            // facing down
                                            Vector3 hp2 = (raycastHit.point + new Vector3(0f, 0.5f, 0f));
                                            // Bottom face: the same neighbour choice, with the
                                            // probe lifted into the block above and the face
                                            // centre taken at that block's bottom.
                                            Vector3Int hp2_i = new Vector3Int((int)hp2.x, (int)hp2.y, (int)hp2.z);

                                            if (hp2.x < 0f) hp2_i.x--;
                                            if (hp2.z < 0f) hp2_i.z--;

                                            var tmpBlockPos = (Vector3)(hp2_i) + new Vector3(0.5f, 0f, 0.5f);
                                            var tmpBlockDist = Vector3.Distance(tmpBlockPos, raycastHit.point);

                                            var tmpBlockDir = raycastHit.point - tmpBlockPos;
                                            var tmpBlockRel = new Vector3(1f, 0f, 0f);
                                            var tmpBlockFactor = Mathf.Acos(Vector3.Dot(tmpBlockDir, tmpBlockRel) / (tmpBlockDir.magnitude * tmpBlockRel.magnitude)) * 57.29578f;

                                            var c180_cornerTolerance = 0.3f;
                                            var c180_cornerTolerance_corner = Mathf.Sqrt(c180_cornerTolerance * c180_cornerTolerance * 2);

                                            var tmpBlockDeg = tmpBlockFactor % 90f;

                                            if (tmpBlockDeg > 45f)
                                            {
                                                tmpBlockDeg = (90f - tmpBlockDeg);
                                            }

                                            c180_cornerTolerance = Mathf.Lerp(c180_cornerTolerance, c180_cornerTolerance_corner, (tmpBlockDeg / 45f));
                                            if (tmpBlockDist >= c180_cornerTolerance) // 0.3; corners might need different offsets (max. 0.4243)
                                            {
                                                Vector3Int tmpPos = Vector3Int.zero;

                                                var tmpVal2 = raycastHit.point - tmpBlockPos;
                                                tmpVal2 = Quaternion.Euler(0f, 45f, 0f) * tmpVal2;

                                                if (tmpVal2.x >= 0f && tmpVal2.z >= 0f) tmpPos.z++;
                                                else if (tmpVal2.x < 0f && tmpVal2.z < 0f) tmpPos.z--;
                                                else if (tmpVal2.x >= 0f && tmpVal2.z < 0f) tmpPos.x++;
                                                else if (tmpVal2.x < 0f && tmpVal2.z >= 0f) tmpPos.x--;
                                                voxelBlockTarget = hp2_i + tmpPos;
                                            }
                                        }

                                        // The chosen voxel must be empty according to
                                        // ChunkManager. If so, a single 1x1x1 placement with
                                        // orientation xPos is used.
                                        if (voxelBlockTarget.y != -1000 && ChunkManager.chunks_checkBlockEmpty(voxelBlockTarget.x, voxelBlockTarget.y, voxelBlockTarget.z, IOBool.iotrue, IOBool.iotrue) == IOBool.iotrue)
                                        {
                                            ycsData_replacePl_pos[0] = voxelBlockTarget.x;
                                            ycsData_replacePl_pos[1] = voxelBlockTarget.y;
                                            ycsData_replacePl_pos[2] = voxelBlockTarget.z;
                                            buildRotation_cached = BuildingManager.BuildOrientation.xPos;
                                            itemDim = Vector3Int.one;
                                            ycsData_replacePl_placeholderActive = true;
                                            ycsData_replacePl_replacePlaceholder = false;
                                            customSnap_buildableObjectHit = true;
                                            hitForTransformOverride = true;
                                        }
                                        else
                                        {
                                            // try targeting build object
                                            Vector3 tmp_posOffsetAdd = Vector3.zero;

                                            // Fallback: for top and bottom faces, the probe is
                                            // moved half a voxel into the hit block, and then that
                                            // block or a corner neighbour is tried.
                                            if (raycastHit.normal.y >= 0.99f)
                                            {
                                                tmp_posOffsetAdd = raycastHit.point + new Vector3(0f, -0.5f, 0f);
                                            }
                                            else if (raycastHit.normal.y <= -0.99f)
                                            {
                                                tmp_posOffsetAdd = raycastHit.point + new Vector3(0f, 0.5f, 0f);
                                            }

                                            Vector3Int tmp_posOffsetAdd_i = new Vector3Int((int)tmp_posOffsetAdd.x, (int)tmp_posOffsetAdd.y, (int)tmp_posOffsetAdd.z);

                                            if (tmp_posOffsetAdd.x < 0f) tmp_posOffsetAdd_i.x--;
                                            if (tmp_posOffsetAdd.z < 0f) tmp_posOffsetAdd_i.z--;

                                            Vector3 tmp_closestToCornerOffsetAdd = raycastHit.point - (((Vector3)tmp_posOffsetAdd_i) + new Vector3(0.5f, 0.5f, 0.5f)); // calc distance between hitpoint and block center depending on normal
                                            tmp_closestToCornerOffsetAdd = Quaternion.Euler(0f, 45f, 0f) * tmp_closestToCornerOffsetAdd; // rotate by 45 for accurate cornercheck

                                            Vector3Int tmp_targetOffset = Vector3Int.zero;

                                            // The fractional parts of the hit's x and z, moved
                                            // into [0, 1) for negatives. For example, x = -2.3
                                            // gives -0.3, which becomes 0.7.
                                            Vector2 tmp_commonOffset = new Vector3(raycastHit.point.x - (int)raycastHit.point.x, raycastHit.point.z - (int)raycastHit.point.z);

                                            if (tmp_commonOffset.x < 0f) { tmp_commonOffset.x++; }
                                            if (tmp_commonOffset.y < 0f) { tmp_commonOffset.y++; }

                                            // Only hits within 0.18 of a cell corner shift the
                                            // target by one, and the rotated offset picks which
                                            // neighbour. Anywhere else, the target is the probe
                                            // block itself.
                                            if (tmp_commonOffset.x < 0.18f && tmp_commonOffset.y < 0.18f)
                                            {
                                                // top left
                                                if (tmp_closestToCornerOffsetAdd.x < 0f && tmp_closestToCornerOffsetAdd.z < 0f) tmp_targetOffset.x--;
                                                else if (tmp_closestToCornerOffsetAdd.x < 0f && tmp_closestToCornerOffsetAdd.z >= 0f) tmp_targetOffset.z--;
                                            }
                                            else if (tmp_commonOffset.x > 0.82f && tmp_commonOffset.y < 0.18f)
                                            {
                                                // top right
                                                if (tmp_closestToCornerOffsetAdd.x < 0f && tmp_closestToCornerOffsetAdd.z < 0f) tmp_targetOffset.x++;
                                                else if (tmp_closestToCornerOffsetAdd.x >= 0f && tmp_closestToCornerOffsetAdd.z < 0f) tmp_targetOffset.z--;
                                            }
                                            else if (tmp_commonOffset.x < 0.18f && tmp_commonOffset.y > 0.82f)
                                            {
                                                // bottom left
                                                if (tmp_closestToCornerOffsetAdd.x >= 0f && tmp_closestToCornerOffsetAdd.z >= 0f) tmp_targetOffset.x--;
                                                else if (tmp_closestToCornerOffsetAdd.x < 0f && tmp_closestToCornerOffsetAdd.z >= 0f) tmp_targetOffset.z++;
                                            }
                                            else if (tmp_commonOffset.x > 0.82f && tmp_commonOffset.y > 0.82f)
                                            {
                                                // bottom right
                                                if (tmp_closestToCornerOffsetAdd.x >= 0f && tmp_closestToCornerOffsetAdd.z >= 0f) tmp_targetOffset.x++;
                                                else if (tmp_closestToCornerOffsetAdd.x >= 0f && tmp_closestToCornerOffsetAdd.z < 0f) tmp_targetOffset.z++;
                                            }

                                            Vector3Int tmp_placeholderTargetPos = tmp_posOffsetAdd_i + tmp_targetOffset;

                                            // The same emptiness check as above before the
                                            // fallback position is accepted.
                                            if (tmp_placeholderTargetPos.y != -1000 && ChunkManager.chunks_checkBlockEmpty(tmp_placeholderTargetPos.x, tmp_placeholderTargetPos.y, tmp_placeholderTargetPos.z, IOBool.iotrue, IOBool.iotrue) == IOBool.iotrue)
                                            {
                                                ycsData_replacePl_pos[0] = tmp_placeholderTargetPos.x;
                                                ycsData_replacePl_pos[1] = tmp_placeholderTargetPos.y;
                                                ycsData_replacePl_pos[2] = tmp_placeholderTargetPos.z;
                                                buildRotation_cached = BuildingManager.BuildOrientation.xPos;
                                                itemDim = Vector3Int.one;
                                                ycsData_replacePl_placeholderActive = true;
                                                ycsData_replacePl_replacePlaceholder = false;
                                                customSnap_buildableObjectHit = true;
                                                hitForTransformOverride = true;
                                            }
                                        }
                                    }
                                }
                                else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.Escalators)
                                {
                                    int hit = clientRenderCharacter.getConstructionRaycastInteractionTarget(20f + dim_maxComponentValue,
                                        out ycsData_replacePl_pos,
                                        out hitDirectionIdx,
                                        out RaycastHit raycastHit,
                                        itemDim, // ext
                                        0,
                                        0);

                                    if (hit == GlobalStaticCache.s_Layer_TerrainTileCollider || hit == GlobalStaticCache.s_Layer_BuildableObjectFullSize || hit == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                                    {
                                        var go = raycastHit.collider.gameObject.GetComponentInParent<EscalatorGO>();
                                        // Escalators snap only onto a live escalator of the same
                                        // escalator_tier, and populateCSM on that escalator
                                        // decides the new pose.
                                        if (go != null && go.relatedEntityId != 0 && go.template.escalator_tier == boTemplate.escalator_tier && go.populateCSM(raycastHit.normal, ref ycsData_replacePl_pos, ref buildRotation_cached, boTemplate))
                                        {
                                            // retrieved new position and rotation
                                            BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d);
                                            itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                            ycsData_replacePl_placeholderActive = true;
                                            ycsData_replacePl_replacePlaceholder = false;
                                            customSnap_buildableObjectHit = true;
                                            hitForTransformOverride = true;
                                            customSnap_buildableObjectGO = go;
                                            customSnap_hitInfoRef = raycastHit;
                                        }
                                    }
                                }
                                else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.AssemblyLines)
                                {
                                    // Assembly line snapping is tried only while the (2, 0)
                                    // modifier check passes. Otherwise, regular snapping runs.
                                    if (GlobalStateManager.checkForKeyboardModifier(2, 0)) // ctrl
                                    {
                                        int hit = clientRenderCharacter.getConstructionRaycastInteractionTarget(20f + dim_maxComponentValue,
                                            out ycsData_replacePl_pos,
                                            out hitDirectionIdx,
                                            out RaycastHit raycastHit,
                                            itemDim, // ext
                                            0,
                                            0);

                                        if (hit == GlobalStaticCache.s_Layer_TerrainTileCollider || hit == GlobalStaticCache.s_Layer_BuildableObjectFullSize || hit == GlobalStaticCache.s_Layer_BuildableObjectPartialSize)
                                        {
                                            var go = raycastHit.collider.gameObject.GetComponentInParent<AL_ObjectGO>();
                                            if (go != null && go.relatedEntityId != 0 && go.populateCSM(raycastHit.point, raycastHit.normal, ref ycsData_replacePl_pos, ref buildRotation_cached, boTemplate))
                                            {
                                                // retrieved new position and rotation
                                                BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d);
                                                itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                                ycsData_replacePl_placeholderActive = true;
                                                ycsData_replacePl_replacePlaceholder = false;
                                                customSnap_buildableObjectHit = true;
                                                hitForTransformOverride = true;
                                                customSnap_buildableObjectGO = go;
                                                customSnap_hitInfoRef = raycastHit;
                                            }
                                        }
                                    }
                                }
                                else // custom snap mode triggers
                                {
                                    // The remaining modes cast only against the custom snap
                                    // trigger layer and then branch on the hit trigger's tag.
                                    if (clientRenderCharacter.getConstructionRaycastInteractionTarget(20f + dim_maxComponentValue,
                                        out ycsData_replacePl_pos, out hitDirectionIdx,
                                        out RaycastHit raycastHit,
                                        itemDim, GlobalStaticCache.s_LayerMask_CustomSnapModeTrigger, 0) == GlobalStaticCache.s_Layer_CustomSnapModeTrigger)
                                    {
                                        if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.FreightElevator &&
                                            raycastHit.collider.gameObject.CompareTag("CSM_FREIGHT_ELEVATOR"))
                                        {
                                            var elevatorComp = raycastHit.collider.gameObject.GetComponent<FreightElevatorIndicator>();
                                            // x and z come from the indicator's related world
                                            // position, y comes from the floored hit height, and
                                            // the orientation comes from the indicator.
                                            ycsData_replacePl_pos[0] = elevatorComp.relatedWorldPos.x;
                                            ycsData_replacePl_pos[1] = Mathf.FloorToInt(raycastHit.point.y);
                                            ycsData_replacePl_pos[2] = elevatorComp.relatedWorldPos.z;
                                            buildRotation_cached = elevatorComp.relatedBuildOrientation;

                                            BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d); // calc width, height and depth based on rotation
                                            itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                            ycsData_replacePl_placeholderActive = true;
                                            ycsData_replacePl_replacePlaceholder = false;
                                            customSnap_buildableObjectHit = true;

                                            // The placement stays visible but is vetoed when the
                                            // tiers differ, or when the held item mode matches the
                                            // indicator's original part.
                                            if (elevatorComp.elevatorTierId != boTemplate.freightElevator_tierID)
                                            {
                                                csmPlacementBlocked = true;
                                                setInfoText(PoMgr._po("GAME_ROOT_FREIGHT_ELEVATOR_TIER_DOES_NOT_MATCH", "<color=#ff6600>Selected Freight Elevator is not the same tier as target.</color>"));
                                            }
                                            else if (elevatorComp.originalIsBottom == (itemMode_ofHeldItemCached == 0))
                                            {
                                                // top<top, bottom<bottom
                                                csmPlacementBlocked = true;
                                                setInfoText(PoMgr._po("GAME_ROOT_FREIGHT_ELEVATOR_SELECT_OPPOSITE_PART", "<color=#ff6600>You need to select the opposite part (bottom/top) to complete the freight elevator.</color>"));
                                            }
                                        }
                                        else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.MinecartTracks)
                                        {
                                            // A depot trigger lets the tracks snap to the depot.
                                            // Track triggers extend a track, and the bool tells
                                            // whether the hit was the depot-side trigger.
                                            if (raycastHit.collider.gameObject.CompareTag("CSM_MINECART_DEPOT"))
                                            {
                                                var minecartDepot = raycastHit.collider.gameObject.GetComponentInParent<MinecartDepotGO>();
                                                minecartDepot.populateCustomSnapModeForMinecartTracks(ref ycsData_replacePl_pos, ref buildRotation_cached);

                                                BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d); // calc width, height and depth based on rotation
                                                itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                                ycsData_replacePl_placeholderActive = true;
                                                ycsData_replacePl_replacePlaceholder = false;
                                                customSnap_buildableObjectHit = true;
                                                customSnap_buildableObjectGO = minecartDepot;
                                                customSnap_hitInfoRef = raycastHit;
                                            }
                                            else if (raycastHit.collider.gameObject.CompareTag("CSM_MINECART_TRACKS_DEPOT") ||
                                                raycastHit.collider.gameObject.CompareTag("CSM_MINECART_TRACKS_MINER"))
                                            {
                                                var minecartTracks = raycastHit.collider.gameObject.GetComponentInParent<MinecartTracksGO>();
                                                minecartTracks.populateCustomSnapModeForMinecartTracks(ref ycsData_replacePl_pos, ref buildRotation_cached,
                                                    raycastHit.collider.gameObject.CompareTag("CSM_MINECART_TRACKS_DEPOT"));

                                                BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d); // calc width, height and depth based on rotation
                                                itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                                ycsData_replacePl_placeholderActive = true;
                                                ycsData_replacePl_replacePlaceholder = false;
                                                customSnap_buildableObjectHit = true;
                                                customSnap_buildableObjectGO = minecartTracks;
                                                customSnap_hitInfoRef = raycastHit;
                                            }
                                        }
                                        else if (boTemplate.customSnapMode == BuildableObjectTemplate.CustomSnapMode.MinecartDepot)
                                        {
                                            // A depot snaps only to the two track trigger tags,
                                            // through populateCustomSnapModeForMinecartDepot.
                                            if (raycastHit.collider.gameObject.CompareTag("CSM_MINECART_TRACKS_DEPOT") ||
                                                raycastHit.collider.gameObject.CompareTag("CSM_MINECART_TRACKS_MINER"))
                                            {
                                                var minecartTracks = raycastHit.collider.gameObject.GetComponentInParent<MinecartTracksGO>();
                                                minecartTracks.populateCustomSnapModeForMinecartDepot(ref ycsData_replacePl_pos, ref buildRotation_cached);

                                                BuildingManager.getWidthFromOrientation(boTemplate, buildRotation_cached, out w, out h, out d); // calc width, height and depth based on rotation
                                                itemDim = new Vector3Int((int)w, (int)h, (int)d);

                                                ycsData_replacePl_placeholderActive = true;
                                                ycsData_replacePl_replacePlaceholder = false;
                                                customSnap_buildableObjectHit = true;
                                                customSnap_buildableObjectGO = minecartTracks;
                                                customSnap_hitInfoRef = raycastHit;
                                            }
                                        }
                                    }
                                }
                            }

                            // Regular snapping is used when no custom snap succeeded. The position
                            // is stepped one voxel out of the hit face by hitDirectionIdx, using
                            // the same mapping as bulk demolition: 0 and 1 for x, 2 and 3 for y, 4
                            // and 5 for z.
                            if (!customSnap_buildableObjectHit)
                            {
                                // proper building snapping
                                int hit = clientRenderCharacter.getConstructionRaycastInteractionTarget(20f + dim_maxComponentValue,
                                                            out ycsData_replacePl_pos,
                                                            out hitDirectionIdx,
                                                            out RaycastHit raycastHit,
                                                            itemDim, // ext
                                                            0,
                                                            0);

                                // A result of -1 means nothing was hit. placeholderActive then
                                // stays false, and the too-far hint is shown below.
                                if (hit != -1)
                                {
                                    ycsData_replacePl_placeholderActive = true;

                                    if (hitDirectionIdx == 0)
                                        ycsData_replacePl_pos.x += 1;
                                    if (hitDirectionIdx == 1)
                                        ycsData_replacePl_pos.x -= 1;

                                    if (hitDirectionIdx == 2)
                                        ycsData_replacePl_pos.y += 1;
                                    if (hitDirectionIdx == 3)
                                        ycsData_replacePl_pos.y -= 1;

                                    if (hitDirectionIdx == 4)
                                        ycsData_replacePl_pos.z += 1;
                                    if (hitDirectionIdx == 5)
                                        ycsData_replacePl_pos.z -= 1;

                                    // A regular snap hit allows a drag to start from this
                                    // position.
                                    hitForTransformOverride = true;

                                    var hitGO = raycastHit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();
                                    // A walkway that sits inside a walkway parent is redirected to
                                    // that parent, both for upgrades and for the placement helper.
                                    if (hitGO != null && hitGO is WalkwayGO && ((WalkwayGO)hitGO).intraWalkwayParent != null)
                                    {
                                        // walkway is not directly targetable, its always the parent object
                                        hitGO = ((WalkwayGO)hitGO).intraWalkwayParent;
                                    }

                                    // The upgrade preview runs only while the (2, 0) modifier
                                    // check passes.
                                    if (GlobalStateManager.checkForKeyboardModifier(2, 0))  // ctrl
                                    {
                                        // Freight elevator middle sections have no
                                        // BuildableObjectGO parent, so the elevator is looked up
                                        // by the entity id stored on the middle part instead.
                                        if (hitGO == null)
                                        {
                                            // if no parent go, check for middle part of freight elevator
                                            var middlePartComp = raycastHit.collider.gameObject.GetComponentInParent<FreightElevatorMiddlePartGO>();
                                            if (middlePartComp != null)
                                            {
                                                hitGO = StreamingSystem.getBuildableObjectGOByEntityId(middlePartComp.elevatorEntityId);
                                            }
                                        }

                                        // Upgrades need a live target with a different template in
                                        // the same conversion group. The group type then chooses
                                        // the branch.
                                        if (hitGO != null && // valid parent
                                            hitGO.relatedEntityId != 0 &&
                                            hitGO.template.id != boTemplate.id && // do not upgrade if it is the same itemTemplate
                                            hitGO.template.conversionGroup != null && boTemplate.conversionGroup != null && // must have a conversion group
                                            hitGO.template.conversionGroup.id == boTemplate.conversionGroup.id) // has same conversion group
                                        {
                                            if (hitGO.template.conversionGroup.groupType == BuildableObjectConversionGroup.ConversionGroupType.ConveyorBelts)
                                            {
                                                // Conveyors count as an upgrade only when the belt
                                                // speed in slots per tick differs.
                                                if (hitGO.template.conveyor_speed_slotsPerTick != boTemplate.conveyor_speed_slotsPerTick)
                                                {
                                                    // do belt upgrade prediction
                                                    replacementObjectReplacesWithoutDemolition = true;

                                                    int mode = 0;
                                                    // Holding Modifier 3 switches to single-belt mode.
                                                    // Otherwise the whole line is previewed.
                                                    if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 3"))
                                                    {
                                                        mode = 1; // swap single conveyor
                                                    }

                                                    byte upgradePreview_targetIsBeltArchetype = 0;
                                                    byte upgradePreview_targetIsSlopeArchetype = 0;
                                                    int upgradePreview_targetBeltCount = 0;
                                                    int upgradePreview_targetSlopeCount = 0;
                                                    int upgradePreview_missingBelts = 0;
                                                    int upgradePreview_missingSlopes = 0;

                                                    // Native upgrade preview: the archetype flags come
                                                    // back as bytes, and the belt, slope and missing
                                                    // counts come back as ints through the ref
                                                    // arguments.
                                                    buildingManager_conveyorSystemUpgradeHandler(hitGO.relatedEntityId, mode, boTemplate.id,
                                                        ref upgradePreview_targetIsBeltArchetype,
                                                        ref upgradePreview_targetBeltCount,
                                                        ref upgradePreview_targetSlopeCount,
                                                        ref upgradePreview_missingBelts,
                                                        ref upgradePreview_missingSlopes,
                                                        ref upgradePreview_targetIsSlopeArchetype);

                                                    bool upgradePreview_targetIsBeltArchetype_b = upgradePreview_targetIsBeltArchetype == 1;
                                                    bool upgradePreview_targetIsSlopeArchetype_b = upgradePreview_targetIsSlopeArchetype == 1;


                                                    // Single mode and line mode both target the hit
                                                    // belt's entity, position, rotation and orientation.
                                                    // They differ only in the text and in whether the
                                                    // archetype matched.
                                                    if (mode == 1)
                                                    {
                                                        // conveyor belt single mode
                                                        if (upgradePreview_targetIsBeltArchetype_b)
                                                        {

                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_SINGLE_CONVEYOR", "{2} to replace single conveyor belt.\nRelease {0}: Upgrade complete conveyor belt line.\nHold {1}: Disable building replacement mode.",
                                                                getHotkeyStringFromAction("Modifier 3"),
                                                                getHotkeyStringFromAction("Modifier 2"),
                                                                getHotkeyStringFromAction("Action")
                                                                ));

                                                        }
                                                        else
                                                        {
                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_MISSING_BELT_TYPE", "<color=\"red\">Missing required belt type to replace target.</color>"));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // conveyor belt line mode
                                                        if (upgradePreview_targetIsBeltArchetype_b)
                                                        {
                                                            string missingTxt_conveyors = "";

                                                            // The missing text lists belts, slopes, or both. It
                                                            // is appended after the slope count only when the
                                                            // target is not the slope archetype, for example
                                                            // "Slopes: 3, missing 2 Belt(s)...".
                                                            if (upgradePreview_missingBelts > 0 && upgradePreview_missingSlopes > 0)
                                                            {
                                                                missingTxt_conveyors = ", " + PoMgr._po("GAME_ROOT_UPGRADE_MISSING_BELTS_AND_SLOPES", "<color=\"red\">missing {0} Belt(s) and {1} Slope(s) - will upgrade as much as possible without creating gaps</color>", upgradePreview_missingBelts, upgradePreview_missingSlopes);
                                                            }
                                                            else if (upgradePreview_missingBelts > 0)
                                                            {
                                                                missingTxt_conveyors = ", " + PoMgr._po("GAME_ROOT_UPGRADE_MISSING_BELTS", "<color=\"red\">missing {0} Belt(s) - will upgrade as much as possible without creating gaps</color>", upgradePreview_missingBelts);
                                                            }
                                                            else if (upgradePreview_missingSlopes > 0)
                                                            {
                                                                missingTxt_conveyors = ", " + PoMgr._po("GAME_ROOT_UPGRADE_MISSING_SLOPES", "<color=\"red\">missing {0} Slope(s) - will upgrade as much as possible without creating gaps</color>", upgradePreview_missingSlopes);
                                                            }

                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_CONVEYOR_LINE", "{4} to replace complete conveyor line.\nBelts: {0}, Slopes: {1}\n\nHold {2}: Only upgrade targeted belt.\nHold {3}: Disable building replacement mode.",
                                                                upgradePreview_targetBeltCount,
                                                                upgradePreview_targetSlopeCount + (upgradePreview_targetIsSlopeArchetype_b ? "" : missingTxt_conveyors),
                                                                getHotkeyStringFromAction("Modifier 3"),
                                                                getHotkeyStringFromAction("Modifier 2"),
                                                                getHotkeyStringFromAction("Action")
                                                                ));

                                                        }
                                                        else
                                                        {
                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_MISSING_BELT_TYPE", "<color=\"red\">Missing required belt type to replace target.</color>"));
                                                        }
                                                    }
                                                }
                                            }
                                            else if (hitGO.template.conversionGroup.groupType == BuildableObjectConversionGroup.ConversionGroupType.Escalators)
                                            {
                                                // Escalators follow the same pattern as conveyors
                                                // and trigger when the tiers differ. Modifier 3
                                                // again selects single mode.
                                                if (hitGO.template.escalator_tier != boTemplate.escalator_tier)
                                                {
                                                    // do escalator upgrade prediction
                                                    replacementObjectReplacesWithoutDemolition = true;

                                                    int mode = 0;
                                                    if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 3"))
                                                    {
                                                        mode = 1; // swap single escalator
                                                    }

                                                    byte upgradePreview_targetIsEscalatorArchetype = 0;
                                                    int upgradePreview_targetCount = 0;
                                                    int upgradePreview_missing = 0;
                                                    byte upgradePreview_targetEscalatorTier = 0;

                                                    buildingManager_escalatorSystemUpgradeHandler(hitGO.relatedEntityId, mode, boTemplate.id,
                                                        ref upgradePreview_targetIsEscalatorArchetype,
                                                        ref upgradePreview_targetCount,
                                                        ref upgradePreview_missing,
                                                        ref upgradePreview_targetEscalatorTier);

                                                    bool upgradePreview_targetIsEscalatorArchetype_b = upgradePreview_targetIsEscalatorArchetype == 1;


                                                    if (mode == 1)
                                                    {
                                                        // single mode
                                                        if (upgradePreview_targetIsEscalatorArchetype_b)
                                                        {

                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_SINGLE_ESCALATOR", "{2} to replace single escalator belt.\nRelease {0}: Upgrade complete escalator line.\nHold {1}: Disable building replacement mode.",
                                                                getHotkeyStringFromAction("Modifier 3"),
                                                                getHotkeyStringFromAction("Modifier 2"),
                                                                getHotkeyStringFromAction("Action")
                                                                ));

                                                        }
                                                        else
                                                        {
                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_MISSING_ESCALATOR", "<color=\"red\">Missing required escalator type to replace target.</color>"));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // line mode
                                                        if (upgradePreview_targetIsEscalatorArchetype_b)
                                                        {
                                                            string missingTxt_conveyors = "";

                                                            // The missing text here is appended after the item
                                                            // count.
                                                            if (upgradePreview_missing > 0)
                                                            {
                                                                missingTxt_conveyors = ", " + PoMgr._po("GAME_ROOT_UPGRADE_MISSING_ESCALATORS", "<color=\"red\">missing {0} Escalator(s) - will upgrade as many as possible without creating gaps</color>", upgradePreview_missing);
                                                            }

                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_ESCALATOR_LINE", "{3} to replace complete escalator line.\nItems: {0}\n\nHold {1}: Only upgrade targeted belt.\nHold {2}: Disable building replacement mode.",
                                                                upgradePreview_targetCount + missingTxt_conveyors,
                                                                getHotkeyStringFromAction("Modifier 3"),
                                                                getHotkeyStringFromAction("Modifier 2"),
                                                                getHotkeyStringFromAction("Action")
                                                                ));

                                                        }
                                                        else
                                                        {
                                                            replacement_itemTemplateId = hitGO.relatedEntityId;
                                                            replacement_pos = hitGO.transform.position;
                                                            replacement_rotation = hitGO.transform.rotation;
                                                            hitBuildOrientationY = hitGO.buildOrientation;

                                                            setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_MISSING_ESCALATOR", "<color=\"red\">Missing required escalator type to replace target.</color>"));
                                                        }
                                                    }

                                                }
                                            }
                                            else if (hitGO.template.conversionGroup.groupType == BuildableObjectConversionGroup.ConversionGroupType.FreightElevators)
                                            {
                                                // upgradeable when the elevator is complete and working
                                                if (hitGO.template.size.x == boTemplate.size.x &&
                                                    hitGO.template.size.z == boTemplate.size.z &&
                                                    hitGO.template.freightElevator_tierID != boTemplate.freightElevator_tierID)
                                                {
                                                    var elevatorGO = (FreightElevatorGO)hitGO;
                                                    // Freight elevators upgrade only when the x and z
                                                    // sizes match, the tiers differ, the elevator is in
                                                    // state 2, and it has an opposite part.
                                                    if (elevatorGO.state == 2 &&
                                                        elevatorGO.oppositeEntityId != 0)
                                                    {

                                                        FreightElevatorBottomGO bottomGO = null;
                                                        FreightElevatorTopGO topGO = null;

                                                        if (elevatorGO.isBottomPart())
                                                        {
                                                            topGO = (FreightElevatorTopGO)StreamingSystem.getBuildableObjectGOByEntityId(elevatorGO.oppositeEntityId);
                                                            bottomGO = (FreightElevatorBottomGO)elevatorGO;
                                                        }
                                                        else
                                                        {
                                                            topGO = (FreightElevatorTopGO)elevatorGO;
                                                            bottomGO = (FreightElevatorBottomGO)StreamingSystem.getBuildableObjectGOByEntityId(elevatorGO.oppositeEntityId);
                                                        }

                                                        // If either part is not loaded, the method returns
                                                        // immediately, so the rest of this frame is skipped:
                                                        // placement, critters, mining, the critter
                                                        // placeholder sync and the info text.
                                                        if (bottomGO == null || topGO == null)
                                                        {
                                                            Debug.LogWarning("Could not get both elevator entities for upgrading.");
                                                            return;
                                                        }

                                                        // freight elevator upgrade preview
                                                        if (itemMode_ofHeldItemCached == 0)
                                                        {
                                                            // get bottom go
                                                            replacement_itemTemplateId = bottomGO.relatedEntityId;
                                                            replacement_pos = bottomGO.transform.position;
                                                            replacement_rotation = bottomGO.transform.rotation;
                                                            hitBuildOrientationY = bottomGO.buildOrientation;

                                                            // The gap between the two parts is the top part's y0
                                                            // minus the bottom part's y1. For example, 30 - 14 =
                                                            // 16.
                                                            int topGO_upgrade_hh = topGO.aabb.y0 - bottomGO.aabb.y1;

                                                            // Mode 0 draws a green box above the bottom part, as
                                                            // tall as the top part plus the gap. Mode 1 instead
                                                            // draws from the bottom anchor, with the bottom
                                                            // part's height plus the gap.
                                                            UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                                                                Matrix4x4.TRS(
                                                                    bottomGO.aabb.anchorToV3I() +
                                                                    new Vector3((bottomGO.aabb.wx / 2.0f),
                                                                        bottomGO.aabb.wy,
                                                                        (bottomGO.aabb.wz / 2.0f)),
                                                                    Quaternion.identity,
                                                                    new Vector3(bottomGO.aabb.wx,
                                                                        topGO.aabb.wy + topGO_upgrade_hh,
                                                                        bottomGO.aabb.wz)),
                                                                ResourceDB.material_placeholder_green,
                                                                GlobalStaticCache.s_Layer_Default);
                                                        }
                                                        else
                                                        {
                                                            // get top go
                                                            replacement_itemTemplateId = topGO.relatedEntityId;
                                                            replacement_pos = topGO.transform.position;
                                                            replacement_rotation = topGO.transform.rotation;
                                                            hitBuildOrientationY = topGO.buildOrientation;

                                                            int topGO_upgrade_hh = topGO.aabb.y0 - bottomGO.aabb.y1;

                                                            UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                                                                                                Matrix4x4.TRS(
                                                                                                    bottomGO.aabb.anchorToV3I() +
                                                                                                    new Vector3((bottomGO.aabb.wx / 2.0f),
                                                                                                        0,
                                                                                                        (bottomGO.aabb.wz / 2.0f)),
                                                                                                    Quaternion.identity,
                                                                                                    new Vector3(bottomGO.aabb.wx,
                                                                                                        bottomGO.aabb.wy + topGO_upgrade_hh,
                                                                                                        bottomGO.aabb.wz)),
                                                                                                ResourceDB.material_placeholder_green,
                                                                                                GlobalStaticCache.s_Layer_Default);
                                                        }

                                                        setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_BUILDING", "{1} to replace the targeted building. Hold {0} to disable building replacement mode.",
                                                            getHotkeyStringFromAction("Modifier 2"),
                                                            getHotkeyStringFromAction("Action")
                                                            ));

                                                    }
                                                }
                                            }
                                            else // default building upgrade
                                            {
                                                // we check producers specially as they need to support fluid connections from filters
                                                bool allowProducerReplacing = true;

                                                // check for producer -> producer upgrading something
                                                if (hitGO.template.conversionGroup.groupType == BuildableObjectConversionGroup.ConversionGroupType.Producers)
                                                {
                                                    // Producers that have a recipe set are checked for
                                                    // fluid capacity. The new template's Generic input
                                                    // and output fluid boxes must cover the recipe's
                                                    // elemental inputs and outputs.
                                                    ProducerPollingUpdateData ppud = new ProducerPollingUpdateData();
                                                    if (ProducerGO.producerEntity_queryPollingData(hitGO.relatedEntityId, ref ppud, null, 0u, null, 0u) == IOBool.iotrue && ppud.craftingRecipeId != 0)
                                                    {
                                                        CraftingRecipe craftingRecipe = ItemTemplateManager.getCraftingRecipeById(ppud.craftingRecipeId);

                                                        if (craftingRecipe != null)
                                                        {
                                                            int maxInFluidBoxes = 0;
                                                            int maxOutFluidBoxes = 0;
                                                            if (boTemplate.hasFluidBoxManager)
                                                            {
                                                                foreach (var x in boTemplate.fbm_ioFluidBoxes)
                                                                {
                                                                    if (x.type == BuildableObjectTemplate.IOFluidBoxData.IOFBType.Generic)
                                                                    {
                                                                        if (x.isInput) maxInFluidBoxes++;
                                                                        else maxOutFluidBoxes++;
                                                                    }
                                                                }
                                                            }

                                                            // For example, a recipe with 2 elemental inputs and
                                                            // a new machine with 1 Generic input fails. The pipe
                                                            // warning is shown and replacing is refused.
                                                            if (craftingRecipe.input_elemental.Length > maxInFluidBoxes ||
                                                                craftingRecipe.output_elemental.Length > maxOutFluidBoxes)
                                                            {
                                                                setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_NOT_ENOUGH_PIPE_CONNECTIONS", "<color=\"red\">Upgrading not possible because the new machine does not support enough pipe connections for the currently configured recipe.</color>"));
                                                                allowProducerReplacing = false;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (hitGO.template.conversionGroup.groupType == BuildableObjectConversionGroup.ConversionGroupType.AutoProducers &&
                                                    hitGO.template.autoProducer_craftingTag != boTemplate.autoProducer_craftingTag)
                                                {
                                                    // Auto producers must share the crafting tag. The
                                                    // text names both tags' descriptions.
                                                    setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_NOT_SUPPORTING_CATEGORY", "<color=\"red\">Upgrading not possible because the new machine does not support the same category as the existing one (\"{0}\" vs \"{1}\").</color>",
                                                        hitGO.template.autoProducer_craftingTag.slotLockDescription,
                                                        boTemplate.autoProducer_craftingTag.slotLockDescription));
                                                    allowProducerReplacing = false;
                                                }

                                                // All three template sizes must match, so only
                                                // machines with the same footprint can be swapped in
                                                // place.
                                                if (allowProducerReplacing && (
                                                    hitGO.template.size.x == boTemplate.size.x &&
                                                    hitGO.template.size.y == boTemplate.size.y &&
                                                    hitGO.template.size.z == boTemplate.size.z))
                                                {
                                                    // do generic upgrade prediction
                                                    replacement_itemTemplateId = hitGO.relatedEntityId;
                                                    replacement_pos = hitGO.transform.position;
                                                    replacement_rotation = hitGO.transform.rotation;
                                                    hitBuildOrientationY = hitGO.buildOrientation;

                                                    setInfoText(PoMgr._po("GAME_ROOT_UPGRADE_BUILDING", "{1} to replace the targeted building. Hold {0} to disable building replacement mode.",
                                                       getHotkeyStringFromAction("Modifier 2"),
                                                       getHotkeyStringFromAction("Action")
                                                       ));
                                                }
                                            }
                                        }
                                    }

                                    // Runs for every regular hit, upgrade or not, with the hit
                                    // object, point, normal and replacement id.
                                    UpdatePlacementHelper(hitGO, raycastHit.point, raycastHit.normal, replacement_itemTemplateId);
                                }
                            }
                            else
                            {
                                // Custom snaps pass the stored object and hit instead.
                                // customSnap_hitInfoRef stays at its default when the snap did not
                                // store a hit.
                                UpdatePlacementHelper(customSnap_buildableObjectGO, customSnap_hitInfoRef.point, customSnap_hitInfoRef.normal, replacement_itemTemplateId);
                            }
                        }
                        else if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE)
                        {
                            // Free mode places at the ghost look target, with 3 plus the item size
                            // passed to that query.
                            var temp = clientRenderCharacter.getGhostLookTarget(3 + dim_maxComponentValue);
                            ycsData_replacePl_pos[0] = temp[0];
                            ycsData_replacePl_pos[1] = temp[1];
                            ycsData_replacePl_pos[2] = temp[2];

                            hitForTransformOverride = true;
                        }
                        else
                        {
                            Debug.LogError("MISSING IMPLEMENTATION!");
                        }

                    }

                    // check for replacement overrides
                    if (replacement_itemTemplateId != 0)
                    {
                        // A replacement copies the target's orientation, so the preview and the
                        // build match the existing building.
                        if (!boTemplate.canBeRotatedAroundXAxis)
                        {
                            buildRotation_cached = hitBuildOrientationY;
                        }
                        else
                        {
                            rotateAroundOrigin_orientationUnlocked = replacement_rotation;
                        }
                    }

                    // drag mode
                    if (dragModeWaitingForTimer)
                    {
                        // The drag starts only after DRAG_TIMER_THRESHOLD seconds of waiting. An
                        // Action release before that places a single object and resets the drag.
                        dragModeActiveTimer += Time.deltaTime;

                        if (dragModeActiveTimer > DRAG_TIMER_THRESHOLD)
                        {
                            dragMode_start(boTemplate, dmCached_0);
                        }
                    }

                    // All warnings collected above are shown together as one info text.
                    if (fixPoOrderString.Length > 0)
                    {
                        setInfoText(fixPoOrderString);
                    }

                    // show required hit helper
                    if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE && ycsData_replacePl_placeholderActive == false && dragModeActive == false)
                    {
                        // Shown only in snap mode, outside a drag, when no target was found. Pipe
                        // intakes get a longer hint.
                        if (boTemplate.type == BuildableObjectTemplate.BuildableObjectType.PipeIntake)
                        {
                            setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_TARGETING_POINT_TOO_FAR_PIPE_INTAKE", "Aim at a closer point to place {0}. Liquid Intakes don't snap to water, consider dragging a pipe into water first, or switch to free build mode.", cachedItemTemplate.name));
                        }
                        else
                        {
                            setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_TARGETING_POINT_TOO_FAR", "Aim at a closer point to place {0}.", cachedItemTemplate.name));
                        }
                    }

                    // Slope conveyors in snap mode, outside a drag and without a replacement, look
                    // at the voxel behind the hit face for an existing conveyor.
                    if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE && ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT) && dragModeActive == false &&
                        boTemplate.type == BuildableObjectTemplate.BuildableObjectType.Conveyor && boTemplate.conveyor_isSlope && replacement_itemTemplateId == 0)
                    {
                        // check for a conveyor in the opposite hit direction
                        Vector3Int resultTarget_slopeConveyorBeltUpgrade = new Vector3Int(ycsData_replacePl_pos[0], ycsData_replacePl_pos[1], ycsData_replacePl_pos[2]);

                        // Undoes the earlier hitDirectionIdx step, so the query points back at the
                        // voxel that was hit.
                        if (hitDirectionIdx == 0)
                            resultTarget_slopeConveyorBeltUpgrade.x--;
                        if (hitDirectionIdx == 1)
                            resultTarget_slopeConveyorBeltUpgrade.x++;
                        if (hitDirectionIdx == 2)
                            resultTarget_slopeConveyorBeltUpgrade.y--;
                        if (hitDirectionIdx == 3)
                            resultTarget_slopeConveyorBeltUpgrade.y++;
                        if (hitDirectionIdx == 4)
                            resultTarget_slopeConveyorBeltUpgrade.z--;
                        if (hitDirectionIdx == 5)
                            resultTarget_slopeConveyorBeltUpgrade.z++;

                        // try getting a match for the target voxel position and alter the position data accordingly
                        BuildableObjectGO upgradeMatchRef = StreamingSystem.getBuildableObjectGOQuadtreeArray().queryPointXYZ(resultTarget_slopeConveyorBeltUpgrade);
                        if (upgradeMatchRef != null)
                        {
                            // Only the entity-type checks against 6 and 12 trigger the adjustment
                            // below.
                            if (EntityManager.checkForEntityType(upgradeMatchRef.relatedEntityId, 6ul) || EntityManager.checkForEntityType(upgradeMatchRef.relatedEntityId, 12ul))
                            {
                                // Side hits skip the size-centring step. Top and bottom hits keep
                                // it.
                                if (hitDirectionIdx != 2 && hitDirectionIdx != 3)
                                {
                                    ycsData_replacePl_replacePlaceholder = false;
                                }

                                // x, y or z then shift by one depending on orientation and item
                                // mode. For example, hitDirectionIdx 0 with mode 0 and orientation
                                // xNeg lowers y by one.
                                if (hitDirectionIdx == 0)
                                {
                                    if (itemMode_ofHeldItemCached == 0)
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.xNeg)
                                            ycsData_replacePl_pos[1]--;
                                    }
                                    else
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.xPos)
                                            ycsData_replacePl_pos[1]--;
                                    }
                                }

                                if (hitDirectionIdx == 1)
                                {
                                    if (itemMode_ofHeldItemCached == 0)
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.xPos)
                                        {
                                            ycsData_replacePl_pos[0]--;
                                            ycsData_replacePl_pos[1]--;
                                        }
                                        else if (buildRotation_cached == BuildingManager.BuildOrientation.xNeg)
                                        {
                                            ycsData_replacePl_pos[0]--;
                                        }
                                    }
                                    else
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.xPos)
                                        {
                                            ycsData_replacePl_pos[0]--;
                                        }
                                        else if (buildRotation_cached == BuildingManager.BuildOrientation.xNeg)
                                        {
                                            ycsData_replacePl_pos[0]--;
                                            ycsData_replacePl_pos[1]--;
                                        }
                                    }
                                }

                                if (hitDirectionIdx == 4)
                                {
                                    if (itemMode_ofHeldItemCached == 0)
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.zNeg)
                                            ycsData_replacePl_pos[1]--;
                                    }
                                    else
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.zPos)
                                            ycsData_replacePl_pos[1]--;
                                    }
                                }

                                if (hitDirectionIdx == 5)
                                {
                                    if (itemMode_ofHeldItemCached == 0)
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.zNeg)
                                            ycsData_replacePl_pos[2]--;
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.zPos)
                                        {
                                            ycsData_replacePl_pos[1]--;
                                            ycsData_replacePl_pos[2]--;
                                        }
                                    }
                                    else
                                    {
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.zNeg)
                                        {
                                            ycsData_replacePl_pos[2]--;
                                            ycsData_replacePl_pos[1]--;
                                        }
                                        if (buildRotation_cached == BuildingManager.BuildOrientation.zPos)
                                        {
                                            ycsData_replacePl_pos[2]--;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Centres regular snaps by item size, unless a custom snap already produced a
                    // final position or a drag is active.
                    if (ycsData_replacePl_replacePlaceholder == true && dragModeActive == false)
                    {
                        // customSnapModes use the correct vectors from the start
                        if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE && ycsData_replacePl_placeholderActive == true)
                        {
                            // Each hitDirectionIdx keeps the item's face against the hit and
                            // centres the other axes with integer division. From +x (index 0),
                            // only z is centred. From -x (index 1), x also moves back by width
                            // minus 1. For example, with depth 4, z drops by 2, and with width 3,
                            // x drops by 2.
                            if (hitDirectionIdx == 0)
                            {
                                ycsData_replacePl_pos[2] = ycsData_replacePl_pos[2] - itemDim.z / 2;
                                if (boTemplate.canBeRotatedAroundXAxis)
                                {
                                    ycsData_replacePl_pos[1] = ycsData_replacePl_pos[1] - itemDim.y / 2;
                                }
                            }
                            else if (hitDirectionIdx == 1)
                            {
                                ycsData_replacePl_pos[0] = ycsData_replacePl_pos[0] - (itemDim.x - 1);
                                ycsData_replacePl_pos[2] = ycsData_replacePl_pos[2] - itemDim.z / 2;
                                if (boTemplate.canBeRotatedAroundXAxis)
                                {
                                    ycsData_replacePl_pos[1] = ycsData_replacePl_pos[1] - itemDim.y / 2;
                                }
                            }
                            else if (hitDirectionIdx == 2)
                            {
                                // On top (index 2), x and z are centred and the item stands on the
                                // hit. Underneath (index 3), y also drops by height minus 1, so
                                // the item hangs below.
                                ycsData_replacePl_pos[0] = ycsData_replacePl_pos[0] - itemDim.x / 2;
                                ycsData_replacePl_pos[2] = ycsData_replacePl_pos[2] - itemDim.z / 2;
                            }
                            else if (hitDirectionIdx == 3)
                            {
                                ycsData_replacePl_pos[0] = ycsData_replacePl_pos[0] - itemDim.x / 2;
                                ycsData_replacePl_pos[1] = ycsData_replacePl_pos[1] - (itemDim.y - 1);
                                ycsData_replacePl_pos[2] = ycsData_replacePl_pos[2] - itemDim.z / 2;
                            }
                            else if (hitDirectionIdx == 4)
                            {
                                ycsData_replacePl_pos[0] = ycsData_replacePl_pos[0] - itemDim.x / 2;
                                if (boTemplate.canBeRotatedAroundXAxis)
                                {
                                    ycsData_replacePl_pos[1] = ycsData_replacePl_pos[1] - itemDim.y / 2;
                                }
                            }
                            else if (hitDirectionIdx == 5)
                            {
                                ycsData_replacePl_pos[0] = ycsData_replacePl_pos[0] - itemDim.x / 2;
                                ycsData_replacePl_pos[2] = ycsData_replacePl_pos[2] - (itemDim.z - 1);
                                if (boTemplate.canBeRotatedAroundXAxis)
                                {
                                    ycsData_replacePl_pos[1] = ycsData_replacePl_pos[1] - itemDim.y / 2;
                                }
                            }
                        }
                        else if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE)
                        {
                            // rotation modes don't affect free mode
                            ycsData_replacePl_pos[0] = ycsData_replacePl_pos[0] - itemDim.x / 2;
                            // Free mode always centres x and z. It centres y only for templates
                            // that rotate around X.
                            if (boTemplate.canBeRotatedAroundXAxis)
                            {
                                ycsData_replacePl_pos[1] = ycsData_replacePl_pos[1] - itemDim.y / 2;
                            }
                            ycsData_replacePl_pos[2] = ycsData_replacePl_pos[2] - itemDim.z / 2;
                        }
                    }

                    float c180_calculatedHalfHeightOffset = 0f;
                    if (boTemplate.canBeRotatedAroundXAxis)
                    {
                        // Templates that rotate around X are anchored at half height. For example,
                        // height 3 gives an offset of 1.5.
                        c180_calculatedHalfHeightOffset = (float)itemDim.y / 2f;
                    }

                    // show helper box
                    Vector3 helperGeometryPos = new Vector3(0f, -1000f, 0f);
                    Quaternion helperGeometryRot = Quaternion.identity;
                    bool helperGeometryVisible = true;

                    if (!dragModeActive)
                    {
                        // Snap mode without a target moves the placeholder away to y -1000.
                        if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE && !ycsData_replacePl_placeholderActive)
                        {
                            helperGeometryPos = new Vector3(0f, -1000f, 0f);
                        }
                        else
                        {
                            // The helper centre is the corner plus half the width and depth. For
                            // example, corner (10, 5, 20) with dimensions 3x2x4 gives (11.5, 5,
                            // 22).
                            helperGeometryPos = new Vector3((float)ycsData_replacePl_pos[0] + ((float)itemDim.x / 2.0f), (float)ycsData_replacePl_pos[1] + c180_calculatedHalfHeightOffset, (float)ycsData_replacePl_pos[2] + ((float)itemDim.z / 2.0f));
                        }

                        if (!boTemplate.canBeRotatedAroundXAxis)
                        {
                            // Fixed orientations become quarter turns about Y. Free rotations use
                            // the unlocked quaternion.
                            helperGeometryRot = Quaternion.Euler(0f, (float)buildRotation_cached * 90f, 0f);
                        }
                        else
                        {
                            helperGeometryRot = rotateAroundOrigin_orientationUnlocked;
                        }
                    }

                    // For a replacement, the placeholder takes the target's pose and is invisible.
                    // Belt and escalator upgrades also move it to y -1000.
                    if (replacement_itemTemplateId != 0)
                    {
                        helperGeometryPos = replacement_pos;
                        helperGeometryRot = replacement_rotation;
                        helperGeometryVisible = false;

                        if (replacementObjectReplacesWithoutDemolition)
                        {
                            helperGeometryPos = new Vector3(0f, -1000f, 0f);
                        }
                    }

                    // The placeholder pose is updated every frame, including during drags.
                    placeholder_buildableObject.updatePositonAndRotation(helperGeometryPos, helperGeometryRot, helperGeometryVisible, dragModeActive);

                    // rendering tint stuff
                    Vector3Int staticAdvanceBuild_data3 = new Vector3Int(ycsData_replacePl_pos[0], ycsData_replacePl_pos[1], ycsData_replacePl_pos[2]);
                    bool canPlaceBuildable = false;
                    bool normalDragMultiTargetTintValidationResult = true;
                    int renderRawVoxelPlaceholderAmount = 0;
                    bool renderPlaceholders = false;

                    if (dragModeActive)
                    {
                        // In drag mode, _handleDragMode fills the drag positions, the validation
                        // array and the counts that are used on release.
                        BuildingModeHelpers._handleDragMode(dragModeWorkingData,
                            clientCharacter,
                            cachedItemTemplate,
                            boTemplate,
                            itemMode_ofHeldItemCached,
                            ref ycsData_replacePl_pos,
                            ref renderRawVoxelPlaceholderAmount,
                            ref renderPlaceholders,
                            dmCached_0,
                            ref normalDragMultiTargetTintValidationResult,
                            false);
                    }
                    else
                    {
                        if (replacement_itemTemplateId == 0)
                        {
                            byte dryTarget_errorCode = 0;
                            // The native check runs in free mode or when snap mode found a target.
                            // A snap miss stays unplaceable without querying native code.
                            if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE || (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.SNAPMODE && ycsData_replacePl_placeholderActive != false))
                            {
                                canPlaceBuildable = BuildingManager.buildingManager_validateConstruction_buildableEntityWrapper(new v3i(staticAdvanceBuild_data3), (byte)buildRotation_cached, rotateAroundOrigin_orientationUnlocked, boTemplate.id, ref dryTarget_errorCode, IOBool.iofalse) == IOBool.iotrue;
                            }

                            // report errors
                            if (canPlaceBuildable == false)
                            {
                                // Error codes map to localized text, and an empty string shows
                                // nothing.
                                string rfb77_poRef = BuildingManager.getErrorCodeString((BuildingManager.CheckBuildableErrorCode)dryTarget_errorCode);
                                if (rfb77_poRef.Length > 0)
                                {
                                    setInfoText(rfb77_poRef);
                                }
                            }
                        }
                        else
                        {
                            // Replacement previews count as placeable here, before the veto flags
                            // below are applied.
                            canPlaceBuildable = true;
                        }

                        // Custom snap blocks and module requirements veto placement.
                        if (csmPlacementBlocked || modularRequiresMorePlaceholders || modularMissingResearch_preventSnapping)
                        {
                            // blocked target or missing module requirements, don't allow any placement
                            canPlaceBuildable = false;
                        }
                    }

                    placeholder_buildableObject.setBuildableTint(canPlaceBuildable, false);


                    // init drag mode
                    if (GlobalStateManager.checkForKeyboardModifier(0, 2) && rewiredPlayer0.GetButtonDown("Action") && !GlobalStateManager.checkIfCursorIsRequired(false) && // no modifier keys pressed
                        boTemplate.dragBuildType != BuildableObjectTemplate.DragBuildType.None && replacement_itemTemplateId == 0)
                    {
                        // A drag starts only on an Action press with a valid target, no
                        // replacement, and a template whose drag type is not None.
                        if (hitForTransformOverride == true)
                        {
                            dragMode_mouseDown(staticAdvanceBuild_data3, buildRotation_cached, itemDim, rotateAroundOrigin_orientationUnlocked);
                        }
                    }

                    if (GlobalStateManager.checkForKeyboardModifier(2, 2) && rewiredPlayer0.GetButtonUp("Action") && !GlobalStateManager.checkIfCursorIsRequired(false)) // ctrl
                    {
                        // Consumes one Action release after a drag was cancelled while Action was
                        // held.
                        if (blockBuildUntilMouse0Up)
                        {
                            // mouse button is up, allow placement again
                            blockBuildUntilMouse0Up = false;
                        }
                        else if (dragModeActive)
                        {
                            // process registered drag mode actions
                            if (normalDragMultiTargetTintValidationResult)
                            {
                                // Builds every validated position. Only the first one carries the
                                // orientation-job flag. If the overall validation failed, nothing
                                // is built, but the drag is still reset.
                                bool markFirstEntryForOrientationJobUpdates = true;
                                for (int i = 0; i < renderRawVoxelPlaceholderAmount; i++)
                                {
                                    if (dragModeWorkingData.dragValidationArray[i] == false)
                                        continue;

                                    BuildingManager.client_tryBuild(dragModeWorkingData.dragPositions[i],
                                    dragModeWorkingData.syncData.dragStartOrientationY,
                                    dragModeWorkingData.syncData.dragStartOrientationUnlocked,
                                    cachedItemTemplate,
                                    markFirstEntryForOrientationJobUpdates,
                                    hitRelatedEntityId, 0ul);

                                    markFirstEntryForOrientationJobUpdates = false;
                                }
                            }
                        }
                        else if (replacement_itemTemplateId == 0)
                        {
                            // single placeholder placement
                            if (canPlaceBuildable == true)
                            {
                                // Single placement happens only when the placement is valid.
                                // Otherwise nothing is built and the drag is reset.
                                BuildingManager.client_tryBuild(staticAdvanceBuild_data3,
                                    buildRotation_cached,
                                    rotateAroundOrigin_orientationUnlocked,
                                    cachedItemTemplate, true, hitRelatedEntityId, 0ul);
                            }
                        }
                        else
                        {
                            // Holding Modifier 3 sets option 1, which matches the single belt or
                            // single escalator preview.
                            long optionGlobal = GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 3") ? 1 : 0;

                            addLockstepEvent(new UpgradeEntityEvent(clientCharacter.usernameHash, cachedItemTemplate.id, itemMode_ofHeldItemCached, replacement_itemTemplateId, optionGlobal));
                        }

                        // reset drag mode
                        dragMode_reset();
                    }

                    if (dragModeActive == false || renderPlaceholders)
                    {
                        // render geometry helpers
                        placeholder_buildableObject.boGO.drawPlaceholderHelperGeometry(boTemplate, staticAdvanceBuild_data3, itemDim, buildRotation_cached, rotateAroundOrigin_orientationUnlocked, itemMode_ofHeldItemCached);
                    }

                    // render build helpers around self to figure out where we're actually standing
                    AABB3D characterVoxelSearchArea = getClientCharacterAreaAABB(7);
                    // Buildable objects inside the character area box from
                    // getClientCharacterAreaAABB(7) draw their helper geometry for the held
                    // template.
                    List<BuildableObjectGO> characterAABBSearchList = new List<BuildableObjectGO>();
                    StreamingSystem.getBuildableObjectGOQuadtreeArray().queryAABB3D(characterVoxelSearchArea, characterAABBSearchList, true);
                    foreach (var go in characterAABBSearchList)
                    {
                        go.renderHelperGeometry(boTemplate);
                    }

                    // multiplayer - build preview is synced every 0.25 sec, and reset as soon as the mode is disabled
                    if (IsMultiplayerEnabled)
                    {
                        requiredAsfFeatureNoMpSync = true;
                        // The build preview is synced at most every 0.25 seconds. The drag data is
                        // filled only while dragging.
                        if(Time.time - mpBuildModeLastSynced > 0.25f)
                        {
                            var data = new BuildingModeHelpers.BuildModePreviewSyncData(clientCharacter, cachedItemTemplate, boTemplate, itemMode_ofHeldItemCached, dragModeActive, placeholder_buildableObject.boGO != null);

                            if (data.regularPlaceholderVisible)
                                data.setRegularModeData(placeholder_buildableObject.boGO.transform.position, buildRotation_cached, rotateAroundOrigin_orientationUnlocked, canPlaceBuildable, replacement_itemTemplateId != 0);
                            if (data.dragModeActive)
                                data.setDragModeData(dragModeWorkingData.syncData, ycsData_replacePl_pos, normalDragMultiTargetTintValidationResult);

                            initBuildModePreviewUpdate(data);
                            mpBuildModeLastSynced = Time.time;
                        }
                    }
                }

                // critter placement interactions
                if (ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.CRITTER) && !clientCharacter.clientData.isAnyDemolitionModeActive() && !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() && !isLookingAtInteractable)
                {
                    // Critter placement uses a construction raycast passed 10f and steps the hit
                    // one voxel out of the hit face.
                    Vector3Int hitPos = Vector3Int.zero;
                    int bp_bytecode = 0;
                    if (clientRenderCharacter.getConstructionRaycastInteractionTarget(10f,
                        out hitPos, out bp_bytecode,
                        out RaycastHit raycastHit,
                        Vector3Int.one, 0, 0) != -1)
                    {
                        if (bp_bytecode == 0)
                            hitPos.x += 1;
                        if (bp_bytecode == 1)
                            hitPos.x -= 1;

                        if (bp_bytecode == 2)
                            hitPos.y += 1;
                        if (bp_bytecode == 3)
                            hitPos.y -= 1;

                        if (bp_bytecode == 4)
                            hitPos.z += 1;
                        if (bp_bytecode == 5)
                            hitPos.z -= 1;

                        // render critter placeholder
                        critterPlaceholderSystem.critterPlaceholderTemplate_desired = cachedItemTemplate.relatedCritterTemplate;
                        // The desired template and voxel tell the sync at the end of the method
                        // what to show. The spawn or move happens there.
                        critterPlaceholderSystem.desiredPosition = new Vector3Int(hitPos[0], hitPos[1], hitPos[2]);

                        var placeStatus = CritterPlaceEvent.critterManager_validateTryPlaceCritter(new v3i(hitPos[0], hitPos[1], hitPos[2]), cachedItemTemplate.relatedCritterTemplate.id);

                        // Status 1 means valid. Statuses 2, 3 and 4 get the red messages below.
                        bool isValid = placeStatus == 1;
                        critterPlaceholderSystem.validationStatus_desired = (byte)(isValid ? 1 : 0);

                        // The critter is placed on Action release, as a lockstep event, without a
                        // modifier check.
                        if (rewiredPlayer0.GetButtonUp("Action"))
                        {
                            if (!GlobalStateManager.checkIfCursorIsRequired(false))
                            {
                                addLockstepEvent(new CritterPlaceEvent(clientCharacter.usernameHash,
                                    cachedItemTemplate.relatedCritterTemplate.id,
                                    cachedItemTemplate.id,
                                    new v3i(hitPos[0], hitPos[1], hitPos[2])));
                            }
                        }

                        // ground projector - synced with building placement!
                        var mainTargetGo = raycastHit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();
                        if (mainTargetGo != null && mainTargetGo is WalkwayGO && ((WalkwayGO)mainTargetGo).intraWalkwayParent != null)
                        {
                            // walkway is not directly targetable, its always the parent object
                            mainTargetGo = ((WalkwayGO)mainTargetGo).intraWalkwayParent;
                        }
                        // The helper grid is created on first use and is fed the targeted
                        // buildable, point and normal every frame.
                        if(critterPlaceholderSystem.helperGrid == null)
                        {
                            critterPlaceholderSystem.helperGrid = PlacementHelperGrid.InstantiatePlacementGridForTablet();
                        }
                        critterPlaceholderSystem.helperGrid.OnBuildableObjectCollision(mainTargetGo, raycastHit.point, raycastHit.normal);

                        // critter placeholder info text
                        switch (placeStatus)
                        {
                            case 2:
                                setInfoText($"<color=red>{PoMgr._po("CRITTER_PLACE_EC_VOXEL_NOT_EMPTY", "This position is blocked by another object.")}</color>");
                                break;
                            case 3:
                                setInfoText($"<color=red>{PoMgr._po("CRITTER_PLACE_EC_NO_FOUNDATION", "Critter needs to be placed on solid ground (terrain blocks).")}</color>");
                                break;
                            case 4:
                                setInfoText($"<color=red>{PoMgr._po("CRITTER_PLACE_EC_LIQUID_BLOCKING", "Critter cannot be placed in a liquid.")}</color>");
                                break;
                        }
                    }
                    else
                    {
                        setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_TARGETING_POINT_TOO_FAR_CRITTER", "Aim at a closer point to place {0}.", cachedItemTemplate.relatedCritterTemplate.name));
                    }
                }

                // train interactions
                if (ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.TRAIN_TRACKS) && !clientCharacter.clientData.isAnyDemolitionModeActive() && !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() && !isLookingAtInteractable)
                {
                    // Track placement runs only while the rail drag flag is off. The raycast is
                    // passed 20f.
                    if (railTrackBuildData.dragModeIsActive == false && clientRenderCharacter.getConstructionRaycastInteractionTarget(20f,
                        out Vector3Int hitPos, out int bp_bytecode,
                        out RaycastHit raycastHit,
                        Vector3Int.one, 0, 0) != -1)
                    {
                        uint finalOrientationIdx = 0;
                        v3i worldTile = new v3i(0, 0, 0);

                        if (bp_bytecode == 0)
                            hitPos.x += 1;
                        if (bp_bytecode == 1)
                            hitPos.x -= 1;

                        if (bp_bytecode == 2)
                            hitPos.y += 1;
                        if (bp_bytecode == 3)
                            hitPos.y -= 1;

                        if (bp_bytecode == 4)
                            hitPos.z += 1;
                        if (bp_bytecode == 5)
                            hitPos.z -= 1;

                        Quaternion worldRot = Quaternion.identity;
                        var railTemplate = cachedItemTemplate.getTrackTemplate(itemMode_ofHeldItemCached);
                        int trackSetSnapGridSize = railTemplate.trackSet.snapGridSize;

                        if (hitPos[0] >= 0)
                        {
                            // Snaps x and z down to the track grid. With grid size 4: 10 becomes
                            // 8, -3 becomes -4, and -8 stays -8. C# % keeps the sign, so negative
                            // values need the extra branch.
                            hitPos[0] -= (hitPos[0] % trackSetSnapGridSize);
                        }
                        else
                        {
                            hitPos[0] -= ((hitPos[0] % trackSetSnapGridSize) == 0 ? 0 : trackSetSnapGridSize) - ((hitPos[0] % trackSetSnapGridSize) * -1);
                        }

                        if (hitPos[2] >= 0)
                        {
                            hitPos[2] -= (hitPos[2] % trackSetSnapGridSize);
                        }
                        else
                        {
                            hitPos[2] -= ((hitPos[2] % trackSetSnapGridSize) == 0 ? 0 : trackSetSnapGridSize) - ((hitPos[2] % trackSetSnapGridSize) * -1);
                        }

                        worldTile = new v3i(hitPos[0], hitPos[1], hitPos[2]);
                        // The orientation index wraps by the number of variants. For example, 5
                        // with 4 variants uses variant 1.
                        int orientationIdxAsItTriesToBeTheRightInt = (railTrackBuildData.orientationY % railTemplate.orientationVariants.Length);
                        finalOrientationIdx = (uint)orientationIdxAsItTriesToBeTheRightInt;
                        worldRot = Quaternion.Euler(0f, railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].eulerY, 0f);
                        var connectionPointPos_00 = railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].connectionPoint01.anchorPoint;
                        var connectionPointSearchPos_00 = railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].connectionPoint01.connectorSearchPoint;
                        // Draws both connection points: anchors in orange, search points in blue,
                        // shifted to voxel centres.
                        UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                            Matrix4x4.TRS((Vector3)connectionPointPos_00 + (Vector3Int)worldTile + new Vector3(0.5f, 0f, 0.5f), Quaternion.identity, Vector3.one), ResourceDB.material_glow_orange,
                            layer: 0);
                        UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                            Matrix4x4.TRS((Vector3)connectionPointSearchPos_00 + (Vector3Int)worldTile + new Vector3(0.5f, 0f, 0.5f), Quaternion.identity, Vector3.one), ResourceDB.material_glow_blue,
                            layer: 0);
                        var connectionPointPos_01 = railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].connectionPoint02.anchorPoint;
                        var connectionPointSearchPos_01 = railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].connectionPoint02.connectorSearchPoint;
                        UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                            Matrix4x4.TRS((Vector3)connectionPointPos_01 + (Vector3Int)worldTile + new Vector3(0.5f, 0f, 0.5f), Quaternion.identity, Vector3.one), ResourceDB.material_glow_orange,
                            layer: 0);
                        UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                            Matrix4x4.TRS((Vector3)connectionPointSearchPos_01 + (Vector3Int)worldTile + new Vector3(0.5f, 0f, 0.5f), Quaternion.identity, Vector3.one), ResourceDB.material_glow_blue,
                            layer: 0);

                        // Draws each occupied AABB of the variant as a yellow box.
                        foreach (var ar in railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].list_aabbs)
                            UnityEngine.Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot,
                                Matrix4x4.TRS((Vector3)(ar.pos + worldTile) + new Vector3(ar.size.x / 2f, 0f, ar.size.z / 2f), Quaternion.identity, (Vector3)ar.size), ResourceDB.material_placeholder_yellow,
                                layer: 0);

                        // Tracks are constructed on Action release.
                        if (GlobalStateManager.getRewiredPlayer0().GetButtonUp("Action") && !GlobalStateManager.checkIfCursorIsRequired(false))
                        {
                            worldTile = new v3i(hitPos[0], hitPos[1], hitPos[2]);
                            TrainSystem.trainSystemManager_constructTracks(railTemplate.id, worldTile, finalOrientationIdx);
                        }

                        Vector3 rotatedOffset = ((Vector3)hitPos) + railTemplate.orientationVariants[orientationIdxAsItTriesToBeTheRightInt].highlighterMeshOffset;
                        // Draws the green highlighter mesh at the variant's offset, rotated to the
                        // variant's angle.
                        UnityEngine.Graphics.DrawMesh(railTemplate.mesh_buildHighlighter, Matrix4x4.TRS(rotatedOffset, worldRot, Vector3.one), ResourceDB.material_placeholder_green, layer: 0);
                    }
                }
                else if (railTrackBuildData.dragModeIsActive)
                {
                    // Clears the rail drag flag when the held item has no track flag.
                    railTrackBuildData.dragModeIsActive = false;
                }

                // train vehicle placing interactions
                if (ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.TRAIN_VEHICLE) && !clientCharacter.clientData.isAnyDemolitionModeActive() && !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() && !isLookingAtInteractable)
                {
                    // Vehicles are placed on a targeted track, or appended to a train through its
                    // front or back colliders.
                    if (clientRenderCharacter.getDemolitionInteractionTarget(16f,
                        out BuildableObjectGO out_demolitionTargetGO,
                        out ulong out_demolitionTargetEntityId,
                        out byte out_bpByteIdx,
                        out bool out_hitWorldDecor,
                        out bool out_hitTerrain,
                        out BuildableObjectTemplate out_demolitionTargetBOT,
                        out bool out_isPlaceholder,
                        out int out_placeholderId,
                        out PowerLineGO out_powerlineGO))
                    {
                        // place the vehicle on the targeted track
                        if (EntityManager.checkForEntityType(out_demolitionTargetEntityId, 69ul) && GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action") && !GlobalStateManager.checkIfCursorIsRequired(false))
                        {
                            // Placed on an Action press. invertVehicleRotation picks the facing.
                            TrainSystem.trainSystemManager_placeTrackVehicle(cachedItemTemplate.trainVehicleTemplate.id, out_demolitionTargetEntityId, railTrackBuildData.invertVehicleRotation ? IOBool.iotrue : IOBool.iofalse);
                        }
                    }
                    else
                    {
                        // Fallback raycast into a new 100-entry buffer, with findNearestHit
                        // selecting the closest hit.
                        var hits = new RaycastHit[100];
                        int result = Physics.RaycastNonAlloc(clientCharacter.renderCharacter.getLookRay(),
                        hits,
                        16f,
                        GlobalStaticCache.s_LayerMask_NoCharacterCollision,
                        QueryTriggerInteraction.Ignore
                        );
                        if (result > 0)
                        {
                            var idx = ExtensionMethods.findNearestHit(hits, result);
                            if (hits[idx].collider.gameObject.CompareTag("TRAIN_ATTACHMENT_COLLIDER_FRONT") ||
                               hits[idx].collider.gameObject.CompareTag("TRAIN_ATTACHMENT_COLLIDER_BACK"))
                            {
                                var botGO = hits[idx].collider.gameObject.GetComponentInParent<TrainTopGO>();
                                if (botGO != null) // train vehicle
                                {
                                    if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action") && !GlobalStateManager.checkIfCursorIsRequired(false))
                                    {
                                        // The collider tag decides whether the vehicle is added at
                                        // the front or the back.
                                        bool front = hits[idx].collider.gameObject.CompareTag("TRAIN_ATTACHMENT_COLLIDER_FRONT");
                                        bool inv = railTrackBuildData.invertVehicleRotation;
                                        TrainSystem.trainSystemManager_appendTrackVehicleToTrain(cachedItemTemplate.trainVehicleTemplate.id, botGO.parentTrainVehicle.id, front ? IOBool.iotrue : IOBool.iofalse, inv ? IOBool.iotrue : IOBool.iofalse);
                                    }
                                }
                            }
                        }
                    }
                }

                // mining interactions
                try
                {
                    if (ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.MINING_TOOL) && !clientCharacter.clientData.isAnyDemolitionModeActive() && !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() && !isLookingAtInteractable)
                    {
                        // The voxel search is passed 2 + 1.5 × miningRange. For example, range 4
                        // gives 8. The range checks below are tighter.
                        int raycastVoxelHitLayer = clientRenderCharacter.getVoxelInteractionTarget(2f + cachedItemTemplate.miningRange * 1.5f,
                                                                                        out Vector3Int raycastVoxelLookPos,
                                                                                        out int raycastVoxelLookNormal,
                                                                                        out RaycastHit raycastVoxelHitInfos,
                                                                                        GlobalStaticCache.s_LayerMask_Critter,
                                                                                        GlobalStaticCache.s_LayerMask_TerrainTileCollider);
                        // When nothing qualifies, the default hit point lies miningRange ahead of
                        // the camera.
                        miningHitPoint = clientRenderCharacter.cameraTransform.position + (clientRenderCharacter.cameraTransform.forward * cachedItemTemplate.miningRange);

                        if (raycastVoxelHitLayer != -1)
                        {
                            bool rp_result_didHit = true;

                            // Distances are measured from the character's mid-height.
                            Vector3 globalPos = clientCharacter.renderCharacter.transform.position + new Vector3(0f, clientCharacter.renderCharacter.controller.height / 2f, 0f);

                            if (raycastVoxelHitLayer == GlobalStaticCache.s_Layer_Terrain)
                            {
                                if (!raycastVoxelHitInfos.collider.gameObject.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE"))
                                {
                                    // hit terrain
                                    var hitVoxelWorld = new Vector3(raycastVoxelLookPos[0] + 0.5f, raycastVoxelLookPos[1] + 0.5f, raycastVoxelLookPos[2] + 0.5f);
                                    var hitVoxelDist = Vector3.Distance(globalPos, hitVoxelWorld);
                                    // The centre of the voxel must lie within miningRange.
                                    if (hitVoxelDist <= cachedItemTemplate.miningRange)
                                    {
                                        miningHitState = true;
                                        miningHitPoint = raycastVoxelHitInfos.point;
                                        miningHitNormal = raycastVoxelHitInfos.normal;
                                        miningTargetType = 0;
                                        miningTargetId = 0;
                                        rp_result_didHit = false;
                                        var bytecode = ChunkManager.getTerrainDataForWorldCoord(new Vector3Int(raycastVoxelLookPos[0], raycastVoxelLookPos[1], raycastVoxelLookPos[2]), out Chunk chunk, out uint vIdx);
                                        // A byte of zero, or a byte at or above
                                        // BUILDING_PART_ARRAY_IDX_START, is skipped.
                                        if (bytecode != 0 && bytecode < BUILDING_PART_ARRAY_IDX_START) // damageable minable terrain
                                        {
                                            var ttbt = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(bytecode);
                                            miningTargetId = ttbt.id;
                                            // Removal advances only for destructible blocks or
                                            // ore.
                                            if (ttbt.destructible || ExtensionMethods.HasFlagNonAlloc(ttbt.flags, TerrainBlockType.TerrainTypeFlags.Ore))
                                            {
                                                if (GlobalStateManager.checkForKeyboardModifier(0, 0) &&
                                                    rewiredPlayer0.GetButton("Action") &&
                                                    !GlobalStateManager.checkIfCursorIsRequired(false))
                                                {
                                                    // Speed is max(0.1, time − reduction) × multiplier.
                                                    // For example, 2.0 and 0.5 give 1.5 before the
                                                    // multiplier.
                                                    var miningSpeed = Mathf.Max(0.1f, ttbt.miningTimeInSec - cachedItemTemplate.miningTimeReductionInSec) * ResearchSystem.getMiningDrillSpeedMultiplier();
                                                    using (Markers.advanceRemoveTerrainAction.Auto())
                                                    {
                                                        ClientActionSystem.advanceRemoveTerrainAction(ttbt, new Vector3Int(raycastVoxelLookPos[0], raycastVoxelLookPos[1], raycastVoxelLookPos[2]), 0, miningSpeed, Time.deltaTime);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (GlobalStateManager.checkForKeyboardModifier(0, 0) &&
                                                    rewiredPlayer0.GetButton("Action") &&
                                                    !GlobalStateManager.checkIfCursorIsRequired(false))
                                                {
                                                    // At most one error is shown every 3 seconds. The
                                                    // ore-vein flags choose which code is shown.
                                                    if (dateTime_lastCannotBeMinedErrorMessage < DateTime.UtcNow.AddSeconds(-3))
                                                    {
                                                        dateTime_lastCannotBeMinedErrorMessage = DateTime.UtcNow;
                                                        if (ExtensionMethods.HasFlagNonAlloc(ttbt.flags, TerrainBlockType.TerrainTypeFlags.OreVeinMineable) || ExtensionMethods.HasFlagNonAlloc(ttbt.flags, TerrainBlockType.TerrainTypeFlags.OreVeinCore))
                                                        {
                                                            ErrorMessageSystem.showCharacterErrorMessage(1033, clientCharacter, "", "");
                                                        }
                                                        else if (ExtensionMethods.HasFlagNonAlloc(ttbt.flags, TerrainBlockType.TerrainTypeFlags.OreVeinExterior))
                                                        {
                                                            ErrorMessageSystem.showCharacterErrorMessage(1034, clientCharacter, "", "");
                                                        }
                                                        else
                                                        {
                                                            ErrorMessageSystem.showCharacterErrorMessage(1015, clientCharacter, "", "");
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // out of range
                                        miningHitState = false;
                                        // Out of range: no hit state, but the normal is kept.
                                        miningHitNormal = raycastVoxelHitInfos.normal;
                                        miningTargetType = 0;
                                        miningTargetId = 0;
                                        rp_result_didHit = false;
                                    }
                                }
                                else
                                {
                                    var phgo = raycastVoxelHitInfos.collider.gameObject.GetComponentInParent<TerrainPlaceholderGO>();
                                    // Terrain placeholders are mined with their own placeholder
                                    // id.
                                    if (phgo != null && GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButton("Action") && !GlobalStateManager.checkIfCursorIsRequired(false))
                                    {
                                        var ttbt = phgo.tbt;
                                        var miningSpeed = Mathf.Max(0.1f, ttbt.miningTimeInSec - cachedItemTemplate.miningTimeReductionInSec) * ResearchSystem.getMiningDrillSpeedMultiplier();
                                        using (Markers.advanceRemoveTerrainAction.Auto())
                                        {
                                            ClientActionSystem.advanceRemoveTerrainAction(ttbt, phgo.aabb.anchorToV3I(), phgo.placeholderId, miningSpeed, Time.deltaTime);
                                            rp_result_didHit = false;
                                        }
                                    }
                                }
                            }
                            else if (raycastVoxelHitLayer == GlobalStaticCache.s_Layer_WorldDecor)
                            {
                                // hit world decor
                                if (Vector3.Distance(raycastVoxelHitInfos.point, globalPos) <= cachedItemTemplate.miningRange * 1.25f)
                                {
                                    // World decor counts when it is within 1.25 × range.
                                    miningHitState = true;
                                    miningHitPoint = raycastVoxelHitInfos.point;
                                    miningHitNormal = raycastVoxelHitInfos.normal;
                                    miningTargetType = 1;
                                    rp_result_didHit = false;

                                    var worldDecorGO = raycastVoxelHitInfos.collider.gameObject.GetComponentInParent<WorldDecorMineAbleGO>();
                                    // Mining needs the entity-type check against 23. The target id
                                    // is the id of the parent item template.
                                    if (worldDecorGO != null && EntityManager.checkForEntityType(worldDecorGO.relatedEntityId, 23ul))
                                    {
                                        var miningSpeed = Mathf.Max(0.1f, worldDecorGO.template.worldDecor_miningTimeSec) * ResearchSystem.getMiningDrillSpeedMultiplier();
                                        miningTargetId = worldDecorGO.template.parentItemTemplate.id;
                                        if (GlobalStateManager.checkForKeyboardModifier(0, 0) && rewiredPlayer0.GetButton("Action") && !GlobalStateManager.checkIfCursorIsRequired(false))
                                        {
                                            ClientActionSystem.advanceRemoveWorldDecorAction(worldDecorGO.relatedEntityId, raycastVoxelHitInfos.point, clientRenderCharacter.cameraTransform.forward, miningSpeed, Time.deltaTime);
                                        }
                                    }
                                }
                            }
                            else if (raycastVoxelHitLayer == GlobalStaticCache.s_Layer_Critter && Vector3.Distance(raycastVoxelHitInfos.point, globalPos) <= cachedItemTemplate.miningRange * 1.25f)
                            {
                                // hit critter
                                miningHitState = true;
                                miningHitPoint = raycastVoxelHitInfos.point;
                                miningHitNormal = raycastVoxelHitInfos.normal;
                                miningTargetType = 2;
                                rp_result_didHit = false;

                                var critterController = raycastVoxelHitInfos.collider.gameObject.GetComponentInParent<NativelyManagedCritterController>();
                                // A critter is hurt on every frame Action is held.
                                if (critterController && rewiredPlayer0.GetButton("Action") && !GlobalStateManager.checkIfCursorIsRequired(false))
                                {
                                    miningTargetId = critterController.parentNativelyManagedGO.getParentEntityId();
                                    critterController.onHurt();
                                }
                            }

                            // Fallback: any other hit within 1.25 × range sets hit state type 0.
                            if (rp_result_didHit == true)
                            {
                                if (Vector3.Distance(raycastVoxelHitInfos.point, globalPos) <= cachedItemTemplate.miningRange * 1.25f)
                                {
                                    miningHitState = true;
                                    miningHitPoint = raycastVoxelHitInfos.point;
                                    miningHitNormal = raycastVoxelHitInfos.normal;
                                    miningTargetType = 0;
                                    miningTargetId = 0;
                                }
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError("crash in mining tool: " + e.ToString());
                }


                // handle general handheld logic
                if (ExtensionMethods.HasFlagNonAlloc(cachedItemTemplate.flags, ItemTemplate.ItemTemplateFlags.HANDHELD))
                {
                    // mouseDown is true only when Action is held with the (0, 0) modifier check
                    // passing. It is cleared whenever a cursor, a demolition mode, a screen panel
                    // or an interactable takes over.
                    bool prevent = GlobalStateManager.checkForKeyboardModifier(0, 0) &&
                    rewiredPlayer0.GetButton("Action");
                    if (
                       GlobalStateManager.checkIfCursorIsRequired(false) ||
                       clientCharacter.clientData.isAnyDemolitionModeActive() ||
                       ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() ||
                       isLookingAtInteractable
                    )
                    {
                        prevent = false;
                    }

                    // Synced through a lockstep event only when the value changes.
                    if (clientCharacter.clientData.handheld_mouseDown != prevent)
                    {
                        clientCharacter.clientData.handheld_mouseDown = prevent;
                        addLockstepEvent(new Character.SaveSync_HandheldMouseDown(clientCharacter.usernameHash, prevent));
                    }

                    if (currentHandheld_gameObject.animator != null)
                    {
                        // The value is mirrored to the animator only when the handheld asks for
                        // it.
                        if (currentHandheld_gameObject.autoSetMouseDownAtAnimator)
                            currentHandheld_gameObject.animator.SetBool("mouseDown", clientCharacter.clientData.handheld_mouseDown);
                    }
                }
            }

            // queue pick up handling
            byte pickupTarget_conveyorPickUpId = 0;
            if (_allowPickUpInteraction(cachedItemTemplate))
            {
                // The belt timer restarts when the target changes and accumulates while the target
                // stays the same.
                if (_getPickUpFromBeltTarget(out pickupTarget_conveyorPickUpId, out BuildableObjectGO pickupTarget_conveyorPickUpGO))
                {
                    if (pickupTarget_conveyorPickUpGO != conveyorPickUpTarget)
                    {
                        conveyorPickUpTargetTimer = 0f;
                    }
                    else
                    {
                        conveyorPickUpTargetTimer += Time.deltaTime;
                    }

                    conveyorPickUpTarget = pickupTarget_conveyorPickUpGO;
                }
                else
                {
                    conveyorPickUpTarget = null;
                }

                // The assembly line timer works the same way, keyed by item id.
                if (_getPickUpFromAssemblyLineTarget(out ulong pickupTarget_alItemId))
                {
                    if (pickupTarget_alItemId != assemblyLineObjectPickUpTargetId)
                    {
                        assemblyLineObjectPickUpTargetTimer = 0f;
                    }
                    else
                    {
                        assemblyLineObjectPickUpTargetTimer += Time.deltaTime;
                    }

                    assemblyLineObjectPickUpTargetId = pickupTarget_alItemId;
                }
                else
                {
                    assemblyLineObjectPickUpTargetId = 0;
                }

                if (_getCritterForInteraction(out ulong out_critterEntityId, out CritterTemplate out_critterTemplate))
                {
                    setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_INTERACT_CRITTER", "[{0}] Interact", getHotkeyStringFromAction("Conveyor Belt Item Pick Up")));
                }
            }
            else
            {
                conveyorPickUpTarget = null;
                assemblyLineObjectPickUpTargetId = 0;
            }

            // The belt pick-up hint appears after 0.5 seconds on the same target, once native
            // validation passes.
            if (conveyorPickUpTarget != null && conveyorPickUpTargetTimer > 0.5f &&
                Character.ConveyorItemPickupEvent.ConveyorItemPickUp_validatePickUpTarget(conveyorPickUpTarget.Id, pickupTarget_conveyorPickUpId) == IOBool.iotrue)
            {
                setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_PICK_ITEMS_FROM_BELT", "[{0}] Pick up items from belt", getHotkeyStringFromAction("Conveyor Belt Item Pick Up")));
            }

            if (assemblyLineObjectPickUpTargetId != 0 && assemblyLineObjectPickUpTargetTimer > 0.5f)
            {
                string targetItem = "";

                // get item actions completed
                AssemblyLineSystem.AlItemDetailsPollingData alItemDetailsPollingData = new AssemblyLineSystem.AlItemDetailsPollingData();
                if (AssemblyLineSystem.AssemblyLineSystem_getAlItemDetails(assemblyLineObjectPickUpTargetId, ref alItemDetailsPollingData) == IOBool.iotrue)
                {
                    // The array is sized from the native finished-action count.
                    ulong[] actionsCompleted = new ulong[alItemDetailsPollingData.amountFinishedActions];

                    if (AssemblyLineSystem.AssemblyLineSystem_populateFinishedAlItemActions(assemblyLineObjectPickUpTargetId, actionsCompleted, (uint)actionsCompleted.Length) == IOBool.iotrue)
                    {
                        targetItem += "\n\n";

                        AssemblyLineObjectTemplate alotRef = ItemTemplateManager.getAssemblyLineObjectTemplate(alItemDetailsPollingData.alotId);
                        // A stage index equal to the number of stages means the item is finished.
                        // Flag bit 1 then chooses between "completed" and "painting".
                        if (alotRef.stages.Length == alItemDetailsPollingData.currentStageIdx)
                        {
                            // done, pickup possible
                            if ((alItemDetailsPollingData.flags & 1) == 1)
                            {
                                targetItem += PoMgr._po("GAME_ROOT_ASSEMBLY_LINE_COMPLETED", "Completed. Ready for shipping.");
                            }
                            else
                            {
                                targetItem += PoMgr._po("GAME_ROOT_ASSEMBLY_LINE_READY", "Next step: Painting");
                            }
                        }
                        else
                        {
                            targetItem += PoMgr._po("GAME_ROOT_ASSEMBLY_LINE_NEXT_STEPS", "Possible next steps:\n");

                            // add all possible next steps
                            foreach (var stg in alotRef.stages[alItemDetailsPollingData.currentStageIdx].stageSubActions)
                            {
                                // Adds text for each sub action of the current stage.
                                _alItemStateInfoHelper_proccessSubAction(alotRef, ref targetItem, ref actionsCompleted, stg);
                            }
                        }
                    }

                    // last stage error message
                    if (alItemDetailsPollingData.currentErrorCode != 0)
                    {
                        targetItem += "\n\n<color=red>" + AssemblyLineSystem.getAlItemErrorMessage(alItemDetailsPollingData.currentErrorCode) + "</color>";
                    }
                }

                setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_ASSEMBLY_LINE_PICK_UP_ITEMS", "[{0}] Pick up object from assembly line", getHotkeyStringFromAction("Conveyor Belt Item Pick Up")) + targetItem);
            }

            // sync mining hit state
            if (clientCharacter.clientData.miningHitState != miningHitState ||
                clientCharacter.clientData.miningHitPoint != miningHitPoint ||
                clientCharacter.clientData.miningHitNormal != miningHitNormal ||
                clientCharacter.clientData.miningTargetId != miningTargetId ||
                clientCharacter.clientData.miningTargetType != miningTargetType)
            {
                // Writes the mining state to clientData and sends a lockstep event only when a
                // value changed.
                clientCharacter.clientData.miningHitState = miningHitState;
                clientCharacter.clientData.miningHitPoint = miningHitPoint;
                clientCharacter.clientData.miningHitNormal = miningHitNormal;
                clientCharacter.clientData.miningTargetId = miningTargetId;
                clientCharacter.clientData.miningTargetType = miningTargetType;
                addLockstepEvent(new Character.SaveSync_MiningHitPoint(clientCharacter, miningHitState, miningHitPoint, miningHitNormal, miningTargetId, miningTargetType));
            }

            // Equipment mode 0 hides the tablet. Other modes show it.
            if (clientCharacter.clientData.getEquipmentMode() == 0)
            {
                // handheld tablet
                if (gameObject_handheldTablet_visibilityTargetState == true)
                {
                    handheldTabletBaseGO.unequip();
                    gameObject_handheldTablet_visibilityTargetState = false;
                }
            }
            else
            {
                if (gameObject_handheldTablet_visibilityTargetState == false)
                {
                    handheldTabletGO.setTabletMode(clientCharacter.clientData.getEquipmentMode());
                    gameObject_handheldTablet_visibilityTargetState = true;
                    handheldTabletBaseGO.gameObject.SetActive(true);
                    handheldTabletGO._manualEquip();
                }
            }

            // disable info text after 1 frame
            if (uiInfoTextFrameCounter > 0)
            {
                // Counts down once per frame and clears the text on reaching 0.
                uiInfoTextFrameCounter--;

                if (uiInfoTextFrameCounter == 0)
                {
                    uiText_infoText.setText("");
                }
            }

            // Native rendering is polled every frame.
            BuildingManager.managedRenderingSystem_poll();

            // Clears the multiplayer preview within 5 seconds of the last sync. Resetting the sync
            // time to 0 stops the clear from repeating.
            if(!requiredAsfFeatureNoMpSync && Time.time - mpBuildModeLastSynced < 5f)
            {
                initBuildModePreviewUpdate(new BuildingModeHelpers.BuildModePreviewSyncData(clientCharacter, null, null, 0, false, false));
                mpBuildModeLastSynced = 0;
            }
        }

        // render, spawn, update, remove critter placeholder
        if (critterPlaceholderSystem.critterPlaceholderTemplate_desired != critterPlaceholderSystem.critterPlaceholderTemplate_current)
        {
            // The placeholder is replaced whenever the desired template changes.
            if (critterPlaceholderSystem.placeholderPrefab != null)
            {
                Destroy(critterPlaceholderSystem.placeholderPrefab);
            }

            critterPlaceholderSystem.critterPlaceholderTemplate_current = null;

            if (critterPlaceholderSystem.critterPlaceholderTemplate_desired != null)
            {
                critterPlaceholderSystem.placeholderPrefab = Instantiate(critterPlaceholderSystem.critterPlaceholderTemplate_desired.prefab_placeholder);
                critterPlaceholderSystem.placeholderPrefab.transform.position = (Vector3)critterPlaceholderSystem.desiredPosition + new Vector3(0.5f, 0f, 0.5f);
                critterPlaceholderSystem.critterPlaceholderTemplate_current = critterPlaceholderSystem.critterPlaceholderTemplate_desired;
                critterPlaceholderSystem.currentPosition = critterPlaceholderSystem.desiredPosition;
                // Setting 255 forces a validation update on the next check.
                critterPlaceholderSystem.validationStatus_current = 255;
            }


        }

        // Moves the placeholder when the position changes.
        if (critterPlaceholderSystem.desiredPosition != critterPlaceholderSystem.currentPosition)
        {
            // update position
            if (critterPlaceholderSystem.placeholderPrefab != null)
            {
                critterPlaceholderSystem.placeholderPrefab.transform.position = (Vector3)critterPlaceholderSystem.desiredPosition + new Vector3(0.5f, 0f, 0.5f);
            }

            critterPlaceholderSystem.currentPosition = critterPlaceholderSystem.desiredPosition;
        }

        // Applies the validation status.
        if (critterPlaceholderSystem.validationStatus_current != critterPlaceholderSystem.validationStatus_desired)
        {
            // update validation status
            if (critterPlaceholderSystem.placeholderPrefab != null)
            {
                critterPlaceholderSystem.placeholderPrefab.GetComponent<CritterPlaceholder>().setValidationStatus(critterPlaceholderSystem.validationStatus_desired == 1);
            }

            critterPlaceholderSystem.validationStatus_current = critterPlaceholderSystem.validationStatus_desired;
        }

        // render buildable placement override info text (aka: building with copied settings enabled)
        var copiedBuildableSettingItemTemplate = clientCharacter.clientData.getCopyWithSettingsMode();
        // Shows a hint while building with copied settings.
        if (copiedBuildableSettingItemTemplate != null)
        {
            setHighVisibilityInfoText(PoMgr._po("GAME_ROOT_BUILDING_WITH_COPIED_SETTINGS", "Building with copied settings, press deselect ({0}) or select any other item to disable.", getHotkeyStringFromAction("Deselect")));
        }
        // Draws all high-visibility text queued this frame, last.
        renderHighVisibilityInfoText();
    }
}
