/*
 * Handles the local player's key actions for GameRoot. Most keyHandler_ methods first check that a
 * client or render character exists. They then toggle a UI frame, change build or equipment state
 * held in clientCharacter.clientData, or queue a lockstep event so the change is synchronized. The
 * rotation handlers share the build orientation state with the placeholder and bump its change
 * timestamp so it is posed again. The pickup key raycasts from the render character and tries
 * belts, then assembly lines, then critters, in that order. The static hotkey helpers turn Rewired
 * bindings into localized labels, and refreshUIKeybindingTexts pushes those labels into every
 * hotkey text on the singleton.
 */
using UnityEngine;
using Rewired;
using System;
using Unity.Burst;
using Unity.Collections;
using System.Runtime.CompilerServices;
using UnityEngine.Profiling;
using UnityEngine.Rendering;
using Unity.Mathematics;
using static GlobalStateManager;
using static MapFrame;
using Game;

public partial class GameRoot : MonoBehaviour
{
    /// <summary>
    /// Decides whether pick-up interaction is allowed with the given equipped item template. The
    /// result is false when any demolition mode is active, or when the item is a buildable object,
    /// train tracks or a train vehicle. A null template only blocks pick-up while demolition is
    /// active.
    /// </summary>
    bool _allowPickUpInteraction(ItemTemplate selectedItem_template)
    {
        // Starts as allowed, and each check below can only turn it off, so the order of the checks
        // does not change the result.
        bool retV = true;

        if (clientCharacter.clientData.isAnyDemolitionModeActive())
        {
            retV = false;
        }

        if (selectedItem_template != null)
        {
            if (selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT) ||
                selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.TRAIN_TRACKS) ||
                selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.TRAIN_VEHICLE))
            {
                retV = false;
            }
        }

        return retV;
    }

    /// <summary>
    /// Walks an assembly stage action tree depth first and appends the description of each
    /// unfinished action to str, one per line. It only descends below actions whose producer action
    /// id is in finishedActionArray. Example: A is finished and has children B, unfinished, and C,
    /// finished with no children; str gains only B's description followed by a newline.
    /// </summary>
    private void _alItemStateInfoHelper_proccessSubAction(AssemblyLineObjectTemplate alot, ref string str, ref ulong[] finishedActionArray, AssemblyLineObjectTemplate.AssemblyStage.AssemblyStageAction subAction)
    {
        // An action with no related producer template is treated as unfinished, so its description
        // is listed.
        if (subAction.relatedProducerActionTemplate != null && finishedActionArray._Contains(subAction.relatedProducerActionTemplate.id))
        {
            // the parent action has been finished, so we continue iterating into the sub actions
            if (subAction.subActions != null && subAction.subActions.Length > 0)
            {
                foreach (var _subAction2 in subAction.subActions)
                {
                    // Every level shares the same str and finished array, so descriptions
                    // accumulate in tree order across the whole recursion.
                    _alItemStateInfoHelper_proccessSubAction(alot, ref str, ref finishedActionArray, _subAction2);
                }
            }
        }
        else
        {
            // The sub action is not finished so we set it to the info str
            str += $"{subAction.description}\n";
        }
    }

    public void QueueAutosave() {
        // The save is not performed here; it is queued as a lockstep event and happens when that
        // event is processed.
        addLockstepEvent(new AutosaveEvent());
    }

    /// <summary>
    /// Maps an angle in degrees to a factor. Angles strictly between 0 and 90 give 1 + angle/90,
    /// which lies between 1 and 2; every other normalized angle gives 1. Examples: 45 becomes 1.5,
    /// -30 becomes 330 and returns 1, and 450 becomes 90 and returns 1.
    /// </summary>
    public static float getAngleMultiplier(float angle)
    {
        // MAke angle always in 0-360 space
        if (angle < 0f)
        {
            // A single +360 is added, which lifts angles from -360 up to 0 into the positive
            // range.
            angle += 360f;
        }

        if (angle > 360f)
        {
            // An angle of exactly 360 is left as is and later returns 1, the same as 0 does.
            angle %= 360f;
        }

        if (angle > 0f && angle < 90f)
        {
            return 1f + Mathf.Abs(angle) / 90f;
        }

        return 1f;
    }

    /// <summary>
    /// Allocates a new box on every call. With no client character, the default-constructed box is
    /// returned without being initialized.
    /// </summary>
    public static AABB3D getClientCharacterAreaAABB(int radius)
    {
        if (singleton.clientCharacter == null)
        {
            return new AABB3D();
        }

        AABB3D retV = new AABB3D();
        setClientCharacterAreaAABB(radius, retV);
        return retV;
    }

    /// <summary>
    /// Reinitializes the given box in place as a cube of side 2*radius+1 centred on the character's
    /// cell. Example: radius 2 at position (10.7, 5.2, -3.4) gives cell (10, 5, -3), origin (8, 3,
    /// -5) and size 5 on each axis.
    /// </summary>
    public static void setClientCharacterAreaAABB(int radius, AABB3D aabb)
    {
        if (singleton.clientCharacter == null)
        {
            return;
        }

        // The int casts truncate toward zero, so -3.4 becomes -3 rather than -4.
        Vector3Int charPos = new Vector3Int((int)singleton.clientCharacter.position.x, (int)singleton.clientCharacter.position.y, (int)singleton.clientCharacter.position.z);

        aabb.reinitialize(charPos.x - radius, charPos.y - radius, charPos.z - radius, (radius * 2) + 1, (radius * 2) + 1, (radius * 2) + 1);
    }

    void keyHandler_openChat()
    {
        // This key only opens the message box; it does nothing when the box is already visible.
        if (!ChatFrame.isMessageBoxVisible())
        {
            ChatFrame.showMessageBox();
        }
    }

    void keyHandler_inventory()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        // The toggle runs only once a render character exists.
        InventoryFrame.toggleFrame();
    }

    void keyHandler_skyPlatform()
    {
        SkyPlatformFrame.toggleFrame();
    }

    /// <summary>
    /// Snaps a rotation to the nearest axis-aligned orientation. Its forward and up vectors are
    /// snapped separately, and the rotation is rebuilt from them with LookRotation. Example: a 93°
    /// yaw has forward ≈ (0.999, 0, -0.052), which snaps to (1, 0, 0); up stays (0, 1, 0), so the
    /// result is an exact 90° yaw.
    /// </summary>
    public static Quaternion snapToNearestRightAngle(Quaternion currentRotation)
    {
        // Get the current forward and up directions.
        Vector3 forward = currentRotation * Vector3.forward;
        Vector3 up = currentRotation * Vector3.up;

        // Snap each direction to the nearest principal axis.
        forward = SnappedToNearestAxis(forward);
        up = SnappedToNearestAxis(up);

        // Calculate the new rotation using LookRotation with the snapped vectors.
        Quaternion newRotation = Quaternion.LookRotation(forward, up);
        return newRotation;
    }

	/// <summary>
	/// Returns the unit axis vector for the component with the largest magnitude, keeping that
	/// component's sign. Example: (-0.8, 0.5, 0.3) gives (-1, 0, 0). When the largest components
	/// are tied, the comparisons are not strict and control falls through to the Z branch.
	/// </summary>
	private static Vector3 SnappedToNearestAxis(Vector3 direction)
	{
		// Find which component of the vector (x, y, z) is the largest in absolute value.
		float absX = Mathf.Abs(direction.x);
		float absY = Mathf.Abs(direction.y);
		float absZ = Mathf.Abs(direction.z);

		// According to which component is largest, snap the vector to that axis (with correct sign).
		if (absX > absY && absX > absZ)
		{
			// X is the largest
			return new Vector3(Mathf.Sign(direction.x), 0, 0);
		}
		else if (absY > absX && absY > absZ)
		{
			// Y is the largest
			return new Vector3(0, Mathf.Sign(direction.y), 0);
		}
		else
		{
			// Z is the largest
			return new Vector3(0, 0, Mathf.Sign(direction.z));
		}
	}

	/// <summary>
	/// Rotates the pending build orientation for the equipped item by one step, and invert turns it
	/// the other way. Train tracks cycle railTrackBuildData.orientationY and train vehicles flip a
	/// flag. Other buildables change the character's build orientation, while items that are not
	/// buildable return without any change.
	/// </summary>
	void keyHandler_rotateY(bool invert = false)
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

		// If the character is carrying a powerline item, we want to rotate the bundling power pole instead of the powerlines

		ItemTemplate selectedItem_template = clientCharacter.clientData.getEquippedItemTemplate();

        if (selectedItem_template == null)
        {
            return;
        }

        // For the cable tool, the template being rotated is swapped for a power pole template, so
        // the buildable checks below apply to the pole. That is the default pole when none has
        // been clicked, or the clicked pole's own item template otherwise.
        if (selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD) && selectedItem_template.handheldSubType.HasFlagNonAlloc(ItemTemplate.HandheldSubType.CABLE_TOOL))
        {
            // It is a handheld powerline, so we need to grab the pole inside the hand first
			try
			{
				PowerLineHH hh = currentHandheld_gameObject as PowerLineHH;
                if (hh == null)
                {
                    if (currentHandheld_gameObject != null)
                    {
						Debug.LogError("currentHandheld_gameObject is something else: name=" + currentHandheld_gameObject.name + ", type=" + currentHandheld_gameObject.GetType().Name);
					}
                    else
                    {
						Debug.LogError("itemTemplate points to PowerLineHH but currentHandheld_gameObject is null");
					}
                }

				// A clickedPole1EntityId of 0 means that no pole has been picked yet.
				if (hh.clickedPole1EntityId == 0)
				{
					// no pole selected, so we need the default pole and can rotate that
					selectedItem_template = hh.relatedItemTemplate.handheld_defaultPowerPoleItemTemplate;
				}
				else
				{
					// a pole is selected, so we take this pole
					BuildableObjectGO hitBod = StreamingSystem.getBuildableObjectGOByEntityId(hh.clickedPole1EntityId);

					// The clicked pole's object cannot be found by entity id, so the key press is
					// ignored.
					if (hitBod == null)
					{
                        return;
					}

					if (hitBod.template.type == BuildableObjectTemplate.BuildableObjectType.PowerPole)
					{
                        selectedItem_template = hitBod.template.parentItemTemplate;
					}
					else
					{
                        // this can happen sometimes when the pole is destroyed on the fly or whatever the case may be
						// in any case, we can simply take the default pole and can rotate that
						selectedItem_template = hh.relatedItemTemplate.handheld_defaultPowerPoleItemTemplate;
					}
				}
			}
			catch (Exception e)
			{
				// Any failure in this block is rethrown with a prefix naming the powerline
				// section, and the inner exception text is kept in the message.
				throw new Exception($"Exception in powerline section:{e}");
			}
		}

		// Rail tracks keep their own quarter-turn index on railTrackBuildData, separate from the
		// character's build orientation.
		if (selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.TRAIN_TRACKS))
        {
            if (!invert)
            {
				railTrackBuildData.orientationY++;
				// Cycles through 0..3, so 3 goes to 4 and then wraps to 0.
				railTrackBuildData.orientationY %= 4;
			}
            else
            {
				railTrackBuildData.orientationY--;
				// Stepping back wraps 0 to -1 and then to 3; this explicit check is needed because
				// % on a negative int stays negative.
				if (railTrackBuildData.orientationY < 0)
				{
					railTrackBuildData.orientationY = 3;
				}
			}
			return;
        }

        if (selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.TRAIN_VEHICLE))
        {
            // Either rotation direction just flips this flag, so vehicles only have two states.
            railTrackBuildData.invertVehicleRotation = !railTrackBuildData.invertVehicleRotation;
            return;
        }

        if (!selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
        {
            return;
        }

        int itemModeToUse;
		// The item mode selects which buildable template variant of the item is rotated.
		clientCharacter.getItemMode(selectedItem_template.id, out itemModeToUse);

        BuildableObjectTemplate bot = selectedItem_template.getBuildableObjectTemplate(itemModeToUse);

        if (bot == null)
        {
			// Every item mode of a buildable item is expected to have a template. A missing one is
			// raised as an error that names the mode and the item.
			throw new Exception($"Bot is null: selectedItem_itemMode={itemModeToUse}, itemTemplate={selectedItem_template.name}");
		}

        // Buildables whose template disallows rotation keep their current orientation.
        if (!bot.rotationAllowed)
        {
            return;
        }

        // Plain old rotation of 90 degree data

        if (!bot.canBeRotatedAroundXAxis)
        {
            // when !canBeRotatedAroundXAxis, then the buildable is just given via rotation data and uses the exisiting nice layout rotations
            if (invert == false)
            {
                // Quarter-turn index 0..3 used for the layout rotations; incrementing wraps 3 back
                // to 0.
                clientCharacter.clientData.buildOrientationY++;
                clientCharacter.clientData.buildOrientationY %= 4;
            }
            else{
                clientCharacter.clientData.buildOrientationY--;
                if (clientCharacter.clientData.buildOrientationY < 0)
                {
                    clientCharacter.clientData.buildOrientationY = 3;
                }
            }
        }
        else
        {
            // when canBeRotatedAroundXAxis, then the buildable is heavily aligned to the player building rotation because it most likely has some 3d physical layout in it like
            // a pipe elbow etc.
            // We simply rotate it around the local transforms y axis
            clientCharacter.clientData.buildOrientationUnlocked = snapToNearestRightAngle(Quaternion.Euler(0, (invert == false ? 1 : -1) * 90, 0) * clientCharacter.clientData.buildOrientationUnlocked);
        }

        singleton.placeholder_buildableObject.buildOrientationChanged = Time.time; // force the placeholder go to be positioned and rotated
    }

    /// <summary>
    /// Rotates only the unlocked build orientation by 90° about X. Unlike rotateY, it does not look
    /// at the equipped item, so it applies whatever is held.
    /// </summary>
    void keyHandler_rotateX(bool invert = false)
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        clientCharacter.clientData.buildOrientationUnlocked = snapToNearestRightAngle(Quaternion.Euler((invert == false ? 1 : -1) * 90, 0, 0) * clientCharacter.clientData.buildOrientationUnlocked);
        singleton.placeholder_buildableObject.buildOrientationChanged = Time.time; // force the placeholder go to be positioned and rotated

    }

    /// <summary>
    /// Works like rotateX, but turns by 90° about Z.
    /// </summary>
    void keyHandler_rotateZ(bool invert = false)
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        clientCharacter.clientData.buildOrientationUnlocked = snapToNearestRightAngle(Quaternion.Euler(0, 0, (invert == false ? 1 : -1) * 90) * clientCharacter.clientData.buildOrientationUnlocked);
        singleton.placeholder_buildableObject.buildOrientationChanged = Time.time; // force the placeholder go to be positioned and rotated
    }

    /// <summary>
    /// Opens the inventory frame's crafting module; it requires a render character, like the other
    /// frame keys in this group.
    /// </summary>
    void keyHandler_crafting()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        InventoryFrame.viewCraftingModule();
    }

	void keyHandler_creative()
	{
		if (clientRenderCharacter == null)
		{
			return;
		}

		InventoryFrame.viewCreativeModeModule();
	}

    /// <summary>
    /// Callers must make sure the singleton and its client character exist, because this entry
    /// point checks neither.
    /// </summary>
    public static void keyHandler_deselect()
    {
        singleton.clientCharacter.clientData.deselect();
    }

    /// <summary>
    /// Static entry point for callers without a GameRoot reference; it does nothing before the
    /// singleton exists.
    /// </summary>
    public static void externalKeyHandler_toggleDemolitionMode()
    {
        if (singleton != null)
        {
            singleton.keyHandler_toggleDemolitionMode();
        }
    }

    /// <summary>
    /// Equipment mode 2 toggles against mode 0. Pressing the key while in mode 2 returns to mode 0,
    /// and from any other mode, such as 1 or 3, it switches straight to mode 2.
    /// </summary>
    void keyHandler_toggleDemolitionMode()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        if (clientCharacter.clientData.getEquipmentMode() == 2)
        {
            clientCharacter.clientData.setEquipmentMode(0);
        }
        else
        {
            clientCharacter.clientData.setEquipmentMode(2);
        }
    }
    
    /// <summary>
    /// Same toggle pattern as demolition, but with equipment mode 3. From mode 2 it moves directly
    /// to mode 3.
    /// </summary>
    void keyHandler_toggleBulkDemolitionMode()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        if (clientCharacter.clientData.getEquipmentMode() == 3)
        {
            clientCharacter.clientData.setEquipmentMode(0);
        }
        else
        {
            clientCharacter.clientData.setEquipmentMode(3);
        }
    }

    /// <summary>
    /// Switches between free and snap build modes, but only for items that support it. Those are
    /// cable tools, non-modular buildables and modular buildables of the Base type; any other item
    /// returns without change.
    /// </summary>
    void keyHandler_toggleBuildMode()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        ItemTemplate selectedItem_template = clientCharacter.clientData.getEquippedItemTemplate();

        if (selectedItem_template == null)
        {
            return;
        }

        // Despite its name, this flag only records whether the equipped item supports toggling the
        // build mode.
        bool oneTimeUseIsSuccess = false;

        if (selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD) && selectedItem_template.handheldSubType == ItemTemplate.HandheldSubType.CABLE_TOOL)
        {
            oneTimeUseIsSuccess = true;
        }

        if (selectedItem_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
        {
            int itemModeToUse;
            clientCharacter.getItemMode(selectedItem_template.id, out itemModeToUse);

            BuildableObjectTemplate bot = selectedItem_template.getBuildableObjectTemplate(itemModeToUse);

            // Among modular buildings, only the Base type allows switching modes.
            if (bot.isModularBuilding)
            {
                if (bot.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base)
                {
                    oneTimeUseIsSuccess = true;
                }
            }
            else
            {
                oneTimeUseIsSuccess = true;
            }
        }

        if (!oneTimeUseIsSuccess)
        {
            return;
        }

        // Any mode other than FREEMODE switches to FREEMODE, and FREEMODE switches to SNAPMODE.
        if (clientCharacter.clientData.buildMode == Character.ClientData.eBuildMode.FREEMODE)
        {
            clientCharacter.clientData.buildMode = Character.ClientData.eBuildMode.SNAPMODE;
        }
        else
        {
            clientCharacter.clientData.buildMode = Character.ClientData.eBuildMode.FREEMODE;
        }
    }
    
    /// <summary>
    /// Advances the drag mode stored for the equipped buildable template, wrapping around its
    /// dragModes array. The new index is then sent as a lockstep sync event.
    /// </summary>
    void keyHandler_toggleDragMode()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        ItemTemplate selectedItem_template = clientCharacter.clientData.getEquippedItemTemplate();

        if (selectedItem_template == null)
        {
            return;
        }

        int selectedItem_itemMode;
        clientCharacter.getItemMode(selectedItem_template.id, out selectedItem_itemMode);

        var bot = selectedItem_template.getBuildableObjectTemplate(selectedItem_itemMode);

        if (bot == null || bot.dragModes.Length == 0)
        {
            return;
        }

        int dragMode;

        // The code continues only when getDragMode reports success for this template, and only
        // then indexes the dictionary entry below.
        if (!clientCharacter.getDragMode(bot, out dragMode))
        {
            return;
        }

        // Replace the drag mode
        clientCharacter.clientData.dict_dragModes[bot.id]++;
        // Example: with 3 drag modes and a current index of 2, the value becomes 3 and then wraps
        // to 0.
        clientCharacter.clientData.dict_dragModes[bot.id] %= bot.dragModes.Length;

        // The event carries the resulting index rather than the step, so all peers store the same
        // value.
        addLockstepEvent(new Character.SaveSync_DragMode(clientCharacter.usernameHash, bot.id, clientCharacter.clientData.dict_dragModes[bot.id])); // client sync
    }

    public static void externalKeyHandler_spotLightToggle()
    {
        if (singleton != null)
        {
            singleton.keyHandler_spotLightToggle();
        }
    }

    /// <summary>
    /// Flips the spotlight flag, applies it to the rendered light and plays the flashlight sound.
    /// It then refreshes the shortcut icons and syncs the new state through a lockstep event.
    /// </summary>
    void keyHandler_spotLightToggle()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        clientCharacter.clientData.spotlightEnabled = !clientCharacter.clientData.spotlightEnabled;
        // The render character receives the value after the flip, so the light and the stored flag
        // stay in agreement.
        clientRenderCharacter.spotLightToggle(clientCharacter.clientData.spotlightEnabled);

        // play flashlight sound
        clientCharacter.renderCharacter.audioSource_flashlight.PlayOneShot(ResourceDB.resourceLinker.audioClip_flashLight);

        IconShortcutHelper.Refresh();

        addLockstepEvent(new Character.SaveSync_FlashlightEnabled(clientCharacter.usernameHash, clientCharacter.clientData.spotlightEnabled)); // client sync

    }

    public static void externalKeyHandler_toggleTablet()
    {
        if (singleton != null)
        {
            singleton.keyHandler_toggleTablet();
        }
    }

    /// <summary>
    /// Equipment mode 1 uses the same toggle pattern: 1 goes back to 0, and any other mode goes to
    /// 1. Opening it from demolition mode therefore leaves demolition mode.
    /// </summary>
    void keyHandler_toggleTablet()
    {
        if (clientRenderCharacter == null)
        {
            return;
        }

        if (clientCharacter.clientData.getEquipmentMode() == 1)
        {
            clientCharacter.clientData.setEquipmentMode(0);
        }
        else
        {
            clientCharacter.clientData.setEquipmentMode(1);
        }
    }

    /// <summary>
    /// autoClimbMode alternates between 0 and 1 through ++ and %2. Each change shows a message,
    /// refreshes the bottom-right hint and sends a lockstep sync event.
    /// </summary>
    void keyHandler_toggleAutoClimb()
    {
        if (clientCharacter == null)
        {
            return;
        }

        clientCharacter.clientData.autoClimbMode++;
        clientCharacter.clientData.autoClimbMode %= 2;

		if (clientCharacter.clientData.autoClimbMode == 0)
		{
			InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("GAME_ROOT_AUTO_CLIMB_DISABLED", "Auto climb disabled"));
		}
		else if (clientCharacter.clientData.autoClimbMode == 1)
		{
			InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("GAME_ROOT_AUTO_CLIMB_ENABLED", "Auto climb enabled"));
		}
		else
		{
			Debug.LogWarning("keyHandler_toggleAutoClimb: missing implementation");
		}

		// Refreshed after the change, because the bottom-right text shows the current On/Off
		// state.
		refreshBottomRightText();

		// Mp the lockstep
		addLockstepEvent(new Character.SaveSync_ToggleAutoClimb(clientCharacter.usernameHash, clientCharacter.clientData.autoClimbMode)); // client sync
    }

    /// <summary>
    /// The map, research and leaderboard keys only require a client character, not a render
    /// character. The leaderboard calls showFrame rather than a toggle.
    /// </summary>
    void keyHandler_map()
    {
        if (clientCharacter == null)
        {
            return;
        }

        MapFrame.toggleFrame();
    }

    void keyHandler_researchFrame()
    {
        if (clientCharacter == null)
        {
            return;
        }

        ResearchFrameManager.toggleFrame();
    }

    void keyHandler_leaderboard()
    {
        if (clientCharacter == null)
        {
            return;
        }

        LeaderboardFrame.showFrame();
    }

    /// <summary>
    /// The debug, camera tool, info database and feedback keys have no character guard, so they
    /// work before a character exists.
    /// </summary>
    void keyHandler_debugFrame()
    {
        DebugFrame.toggleFrame();
    }

    void keyHandler_toggleCameraTool()
    {
        CameraTool.toggleFrame();
    }

    void keyHandler_toggleAdvancedTaskInfoFrame()
    {
        TaskSystem.toggleRelatedInfoDatabaseMessage();
    }

    void keyHandler_toggleFeedbackFrame()
    {
        FeedbackFrame.showFrame(GlobalStateManager.getDefaultUICanvasTransform(false));
    }

    /// <summary>
    /// Raycasts up to 4 units from the render character for a conveyor or conveyor balancer, and
    /// returns true for either. hitPos selects one of four cells for balancers and stays 0 for
    /// plain conveyors. Both outputs are reset first, so they are defined on every false return.
    /// </summary>
    bool _getPickUpFromBeltTarget(out byte hitPos, out BuildableObjectGO buildableObjectGo)
    {
        hitPos = 0;
        buildableObjectGo = null;

        RaycastHit hit;

        // A result of -1 means nothing was hit. A hit on an object tagged
        // BUILDING_PLACEHOLDER_DISSOLVE also counts as no target.
        if (this.clientRenderCharacter.getDefaultRaycastTarget(4f, out hit, 0, GlobalStaticCache.s_LayerMask_TerrainTileCollider) == -1 || hit.collider.gameObject.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE"))
        {
            return false;
        }

        // The collider can sit on a child object, so the BuildableObjectGO is searched for upward
        // through the parents.
        buildableObjectGo = hit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();

        if (buildableObjectGo == null)
        {
            return false;
        }

        // An entity id of 0 or a missing template is treated as no target.
        if (buildableObjectGo.relatedEntityId == 0 || buildableObjectGo.template == null)
        {
            return false;
        }

		if (buildableObjectGo.template.type == BuildableObjectTemplate.BuildableObjectType.Conveyor 
            || buildableObjectGo.template.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
        {
            if (buildableObjectGo.template.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
            {
                // x0 and z0 are the lowest corner of the footprint, and the hit point is converted
                // into one of the footprint cells relative to that corner.
                int indexOfXYLowest = buildableObjectGo.aabb.x0;
                int indexOfZYLowest = buildableObjectGo.aabb.z0;

                Vector3Int tempV3I = new Vector3Int((int)hit.point.x, buildableObjectGo.aabb.y0, (int)hit.point.z);

                //Problem is that negative positions causes our subs to round the position to be in the positive area since we're floor this.
                //I'm not sure how to deal with this atm, since it really should have been per tile anyway, and not be rounded to the building. 
                if (tempV3I.x < 0)
                    tempV3I.x -= 1;
                // The casts above truncate toward zero. Subtracting 1 for negative results matches
                // floor for non-integer points, for example -2.4 becomes -2 and then -3.
                if (tempV3I.z < 0)
                    tempV3I.z -= 1;

                // Clamping keeps edge hits inside the footprint; a hit just past the far edge at
                // x0+wx becomes x0+wx-1.
                tempV3I.x = Math.Clamp(tempV3I.x, indexOfXYLowest, indexOfXYLowest + buildableObjectGo.aabb.wx - 1);
                tempV3I.z = Math.Clamp(tempV3I.z, indexOfZYLowest, indexOfZYLowest + buildableObjectGo.aabb.wz - 1);


                // Each orientation branch maps the cells (x0,z0), (x0+1,z0), (x0,z0+1) and
                // (x0+1,z0+1) to hitPos values. The default orientation gives 1, 3, 0, 2; zNeg
                // gives 3, 2, 1, 0; xNeg gives 2, 0, 3, 1; and zPos gives 0, 1, 2, 3. Any other
                // cell or unlisted orientation leaves hitPos at 0.
                if ((int)buildableObjectGo.buildOrientation == 0)
                {
                    //Default orientation 0;

                    //UI text    : 01
                    //Hit index  : 10                         
                    if (indexOfXYLowest == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        hitPos = 1;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 23
                        //Hit index  : 32
                        hitPos = 3;
                    }
                    else if (indexOfXYLowest == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 45
                        //Hit index  : 01
                        hitPos = 0;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 67
                        //Hit index  : 23
                        hitPos = 2;
                    }
                }
                else if (buildableObjectGo.buildOrientation == BuildingManager.BuildOrientation.zNeg)
                {
                    //90 degree orientation; 

                    //UI text    : 0123
                    //Hit index  : 3210
                    if (indexOfXYLowest == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 01
                        //Hit index  : 32                            
                        hitPos = 3;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 23
                        //Hit index  : 10
                        hitPos = 2;
                    }
                    else if (indexOfXYLowest == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 4567
                        //Hit index  : 7654
                        //UI text    : 45
                        //Hit index  : 76                            
                        hitPos = 1;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 67
                        //Hit index  : 54
                        hitPos = 0;
                    }
                }
                else if (buildableObjectGo.buildOrientation == BuildingManager.BuildOrientation.xNeg)
                {
                    //180
                    //UI text    : 01
                    //Hit index  : 23
                    if (indexOfXYLowest == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 01
                        //Hit index  : 23
                        hitPos = 2;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 23
                        //Hit index  : 45
                        hitPos = 0;
                    }
                    else if (indexOfXYLowest == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 45
                        //Hit index  : 67
                        hitPos = 3;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 67
                        //Hit index  : 01
                        hitPos = 1;
                    }
                }
                else if (buildableObjectGo.buildOrientation == BuildingManager.BuildOrientation.zPos)
                {
                    //90 degree orientation; 

                    //UI text    : 0123
                    //Hit index  : 1032
                    if (indexOfXYLowest == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 01
                        //Hit index  : 10
                        hitPos = 0;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest == tempV3I.z)
                    {
                        //UI text    : 23
                        //Hit index  : 32
                        hitPos = 1;
                    }
                    else if (indexOfXYLowest == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 45
                        //Hit index  : 54
                        hitPos = 2;
                    }
                    else if (indexOfXYLowest + 1 == tempV3I.x && indexOfZYLowest + 1 == tempV3I.z)
                    {
                        //UI text    : 67
                        //Hit index  : 76
                        hitPos = 3;
                    }
                }
            }

            // Plain conveyors and balancers both succeed here; only a balancer has its hitPos
            // refined above.
            return true;
        }

        // Any other buildable type is not a belt target.
        return false;
    }

    /// <summary>
    /// Raycasts up to 2 units using the critter layer mask. It succeeds only when the hit is on the
    /// critter layer and the critter has a nonzero entity id and a template.
    /// </summary>
    bool _getCritterForInteraction(out ulong critterId, out CritterTemplate critterTemplate)
    {
        critterId = 0;
        critterTemplate = null;

        RaycastHit hit;

        // The call returns the layer of the hit; any other value, including -1 for no hit, counts
        // as a miss.
        if (this.clientRenderCharacter.getDefaultRaycastTarget(2f, out hit, GlobalStaticCache.s_LayerMask_Critter, GlobalStaticCache.s_LayerMask_TerrainTileCollider) != GlobalStaticCache.s_Layer_Critter)
        {
            // not hit critter
            return false;
        }

        // The critter component may be on a parent of the hit collider, so it is searched for
        // upward.
        NativelyManagedCritterGO nmc = hit.collider.transform.GetComponentInParent<NativelyManagedCritterGO>();

        if (nmc == null)
        {
            // special instance: no natively managed critter ...
            return false;
        }

        critterId = nmc.getParentEntityId();
        critterTemplate = nmc.critterTemplate;

        if (critterId == 0 || critterTemplate == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Raycasts up to 4 units, and only colliders tagged AL_COLLIDER_GO count. The
    /// AssemblyLineColliderGO is read from the collider's direct parent only, with no search
    /// further up.
    /// </summary>
    bool _getPickUpFromAssemblyLineTarget(out ulong hitItemId)
    {
        hitItemId = 0;

        RaycastHit hit;

        if (this.clientRenderCharacter.getDefaultRaycastTarget(4f, out hit, 0, GlobalStaticCache.s_LayerMask_TerrainTileCollider) == -1 || !hit.collider.gameObject.CompareTag("AL_COLLIDER_GO"))
        {
            return false;
        }

        AssemblyLineColliderGO alColliderGo = hit.collider.transform.parent.gameObject.GetComponent<AssemblyLineColliderGO>();

        if (alColliderGo == null)
        {
            return false;
        }

        // Returns the assembly line item id, not a buildable entity id.
        hitItemId = alColliderGo.relatedAlItemId;

        return true;
    }

    /// <summary>
    /// On a press while the critter frame is open, the key only closes that frame. Otherwise it
    /// tries a belt pickup, then an assembly line pickup, then the critter frame, and the first
    /// success returns. Belt and assembly line pickups run regardless of isButtonDown; the critter
    /// frame opens only on a press.
    /// </summary>
    void keyHandler_pickUpItemFromBelt(bool isButtonDown)
    {
        if (clientCharacter == null || clientRenderCharacter == null)
        {
            return;
        }

        if (CritterInteractionFrame.isActive() && isButtonDown)
        {
            CritterInteractionFrame.hideFrame();
            return;
        }

        byte hitPos;
        BuildableObjectGO buildableObjectGo;

        if (_getPickUpFromBeltTarget(out hitPos, out buildableObjectGo))
        {
            // The pickup is sent as a lockstep event with the entity id and cell index; nothing is
            // removed locally here.
            addLockstepEvent(new Character.ConveyorItemPickupEvent(clientCharacter.usernameHash, buildableObjectGo.relatedEntityId, hitPos));
            return;
        }

        ulong hitItemId;

        if (_getPickUpFromAssemblyLineTarget(out hitItemId))
        {
            addLockstepEvent(new Character.AssemblyLineItemPickupEvent(clientCharacter.usernameHash, hitItemId));
            return;
        }

        ulong critterId;
        CritterTemplate critterTemplate;

        if (isButtonDown && _getCritterForInteraction(out critterId, out critterTemplate))
        {
            CritterInteractionFrame.showFrame(critterId, critterTemplate);
        }
    }

    /// <summary>
    /// Flips the sprint lock, shows a message and refreshes the bottom-right text, then syncs the
    /// new value through a lockstep event.
    /// </summary>
    void keyHandler_toggleSprint()
    {
        if (clientCharacter == null)
        {
            return;
        }

        clientCharacter.clientData.toggleSprint = !clientCharacter.clientData.toggleSprint;

        if (clientCharacter.clientData.toggleSprint)
        {
			InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("GAME_ROOT_TOGGLE_SPRINT_ENABLED", "Toggle Sprint (always on) now on."));
		}
        else
        {
			InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("GAME_ROOT_TOGGLE_SPRINT_DISABLED", "Toggle Sprint (always on) now off."));
		}

        refreshBottomRightText();

		// Mp the lockstep
		addLockstepEvent(new Character.SaveSync_ToggleSprint(clientCharacter.usernameHash, clientCharacter.clientData.toggleSprint)); // client sync
	}

    /// <summary>
    /// forward picks the cycling direction of the hotkey bar.
    /// </summary>
    void keyHandler_cycleHotkeyBar(bool forward)
    {
        if (forward)
        {
			HotkeyBar.cycleBar();
		}
        else
        {
			HotkeyBar.cycleBarBackwards();
		}
    }

    void keyHandler_toggleGraphy()
    {
        Tayx.Graphy.GraphyManager.Instance.ToggleActive();
    }

    void keyHandler_toggleGraphyMode()
    {
        Tayx.Graphy.GraphyManager.Instance.ToggleModes();
    }

    /// <summary>
    /// Shows or hides the demolition mode banner; this requires an existing singleton.
    /// </summary>
    public static void setDemolitionModeUI(bool newState)
    {
        singleton.uiText_demolitionMode.gameObject.SetActive(newState);
    }

    public static void setFreeModeUI(bool newState)
    {
        singleton.uiText_freeMode.gameObject.SetActive(newState);
    }

    /// <summary>
    /// Builds a display label from an action's first binding, preferring keyboard over mouse. For
    /// keyboard, each modifier name is followed by "+" and then the localized key, so Shift with E
    /// gives "Shift+E". Mouse buttons 0, 1 and 2 give LMB, RMB and MMB; other buttons use the MB
    /// template with their index. Other mouse elements use Rewired's element name, and no binding
    /// gives the localized N/A.
    /// </summary>
    public static string getHotkeyStringFromAction(string action)
    {
        ActionElementMap actionElementMap = GlobalStateManager.getRewiredPlayer0().controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, action, true);

        
        ActionElementMap mouseMap = GlobalStateManager.getRewiredPlayer0().controllers.maps.GetFirstElementMapWithAction(ControllerType.Mouse, action, true);

        if (actionElementMap == null && mouseMap == null)
        {
            return PoMgr._po("GAME_ROOT_HOTKEY_NOT_AVAILABLE", "N/A");
        }

        if (actionElementMap != null)
        {
            string retV = "";

            if (actionElementMap.hasModifiers)
            {
                if (actionElementMap.modifierKey1 != ModifierKey.None)
                {
                    retV += $"{actionElementMap.modifierKey1}+";
                }

                if (actionElementMap.modifierKey2 != ModifierKey.None)
                {
                    retV += $"{actionElementMap.modifierKey2}+";
                }

                if (actionElementMap.modifierKey3 != ModifierKey.None)
                {
                    retV += $"{actionElementMap.modifierKey3}+";
                }
            }

            // Only left and right Shift, Alt and Control are localized as the main key; other keys
            // use their enum name.
            retV += getLocalizedKeyCode(actionElementMap.keyCode);

            return retV;
        }
        else if (mouseMap != null)
        {
            string retV = "";

            if (mouseMap.elementType == ControllerElementType.Button)
            {
                if (mouseMap.elementIndex == 0)
                {
                    retV = PoMgr._po("KEYCODE_LMB", "LMB");
                }
                else if (mouseMap.elementIndex == 1)
                {
                    retV = PoMgr._po("KEYCODE_RMB", "RMB");
                }
                else if (mouseMap.elementIndex == 2)
                {
                    retV = PoMgr._po("KEYCODE_MMB", "MMB");
                }
                else
                {
                    // Example: elementIndex 4 with the default template gives "MB4".
                    retV = PoMgr._po("KEYCODE_MBNR", "MB{0}", mouseMap.elementIndex);
                }
            }
            else
            {
				Debug.LogWarning($"We hit a non-translated rewired element and need to translate it!");
                // Non-button mouse elements, such as axes, fall back to the identifier name that
                // Rewired reports.
                retV += mouseMap.elementIdentifierName;
            }

			return retV;
        }


        return ""; // should not happen; should have been catched in the earlier if
    }

    /// <summary>
    /// Only Shift, Alt and Control are localized; any other value falls back to its enum name.
    /// </summary>
    public static string getLocalizedModifierKeyCode(ModifierKey keyCode)
    {
        if (keyCode == ModifierKey.Shift)
        {
            return PoMgr._po("MKEYCODE_SHIFT", "Shift");
        }

        if (keyCode == ModifierKey.Alt)
        {
            return PoMgr._po("MKEYCODE_ALT", "Alt");
        }

        if (keyCode == ModifierKey.Control)
        {
            return PoMgr._po("MKEYCODE_CTRL", "Ctrl");
        }

        return keyCode.ToString();
    }

    /// <summary>
    /// Left and right variants get separate translation keys, so only the right-hand keys show
    /// "Right". Any other key falls back to its enum name, so KeyCode.Space gives "Space".
    /// </summary>
    public static string getLocalizedKeyCode(KeyCode keyCode)
    {
        if (keyCode == KeyCode.LeftShift)
        {
            return PoMgr._po("KEYCODE_LSHIFT", "Shift");
        }

        if (keyCode == KeyCode.LeftAlt)
        {
            return PoMgr._po("KEYCODE_LALT", "Alt");
        }

        if (keyCode == KeyCode.LeftControl)
        {
            return PoMgr._po("KEYCODE_LCTRL", "Ctrl");
        }

        if (keyCode == KeyCode.RightShift)
        {
            return PoMgr._po("KEYCODE_RSHIFT", "Right Shift");
        }

        if (keyCode == KeyCode.RightAlt)
        {
            return PoMgr._po("KEYCODE_RALT", "Right Alt");
        }

        if (keyCode == KeyCode.RightControl)
        {
            return PoMgr._po("KEYCODE_RCTRL", "Right Ctrl");
        }

        return keyCode.ToString();
    }

    /// <summary>
    /// Only keyboard maps are checked, so an action bound only to a mouse button reports false. A
    /// keyboard map whose keyCode is None also counts as unbound.
    /// </summary>
    public static bool isActionBoundToHotkey(string action)
    {
        ActionElementMap actionElementMap = GlobalStateManager.getRewiredPlayer0().controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, action, true);

        if (actionElementMap == null)
        {
            return false;
        }
        else if (actionElementMap.keyCode == KeyCode.None)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Pushes the current binding labels into every hotkey text. It should be called after bindings
    /// change, and dedicated servers return early because they have no UI to update.
    /// </summary>
    public static void refreshUIKeybindingTexts()
    {
        if (GlobalStateManager.isDedicatedServer)
        {
            return;
        }

        TaskFrame.refreshHotkeyText();
        // The banners embed the hotkey in their text, so they are rebuilt here rather than only
        // when they are shown.
        singleton.uiText_demolitionMode.setText(PoMgr._po("GAME_ROOT_DEMOLITION_MODE_ACTIVE", "[{0}] DEMOLITION MODE ACTIVE", getHotkeyStringFromAction("Demolish")));
        singleton.uiText_freeMode.setText(PoMgr._po("GAME_ROOT_FREE_MODE_ACTIVE", "[{0}] FREE BUILDING MODE ACTIVE", getHotkeyStringFromAction("Toggle Build Mode")));

        singleton.uiText_hotkey_inventory.setText(getHotkeyStringFromAction("Inventory"));
        singleton.uiText_hotkey_crafting.setText(getHotkeyStringFromAction("Crafting"));
        singleton.uiText_hotkey_research.setText(getHotkeyStringFromAction("Research Frame"));
        singleton.uiText_hotkey_map.setText(getHotkeyStringFromAction("Map"));
        singleton.uiText_hotkey_light.setText(getHotkeyStringFromAction("Spotlight"));
        singleton.uiText_hotkey_tablet.setText(getHotkeyStringFromAction("Toggle Tablet"));
        singleton.uiText_hotkey_demolitionMode.setText(getHotkeyStringFromAction("Demolish"));
        singleton.uiText_hotkey_infoDB.setText(getHotkeyStringFromAction("Toggle Info Database"));
        Game.SpeechToTextFrame.refreshKeybind();

        // Recomputed here because which of its lines appear depends on which actions are bound.
        singleton.refreshBottomRightText();
        
        singleton.itemActionBar.refreshKeyBindings();
        HotkeyBar.refreshKeybindings(singleton.clientCharacter);
        NotificationManager.refreshInfoText();

        // The tablet is only initialized again when its base object exists.
        if (singleton.handheldTabletBaseGO != null)
        {
            singleton.handheldTabletGO.initMode();
        }

        InventoryFrame.refreshKeybindText();
    }

    /// <summary>
    /// Builds the bottom-right hint lines for the auto climb and sprint lock toggles, each with its
    /// current state. Lines for unbound actions are left out, so the text is empty when neither
    /// action is bound.
    /// </summary>
    public void refreshBottomRightText()
    {
		bool firstInLine = true;
		string text = "";
        
        if (isActionBoundToHotkey("Toggle Auto Climb"))
        {
            // autoClimbMode 1 shows On, and any other value shows Off.
            string autoClimbMode = clientCharacter.clientData.autoClimbMode == 1 ? PoMgr._po("GAME_ROOT_AUTO_CLIMB_ON", "On") : PoMgr._po("GAME_ROOT_AUTO_CLIMB_OFF", "Off"); 
            // firstInLine is passed by ref and shared by both appends, so the second line knows
            // whether the first one was written.
            text = text.appendLine(PoMgr._po("GAME_ROOT_TOGGLE_AUTO_CLIMB", "<b>({0})</b> Toggle Auto Climb [{1}]", getHotkeyStringFromAction("Toggle Auto Climb"), autoClimbMode), ref firstInLine);
        }
		
        if (isActionBoundToHotkey("Toggle Sprint"))
        {
            string toggleSprintStatus = clientCharacter.clientData.toggleSprint ? PoMgr._po("GAME_ROOT_TOGGLE_SPRINT_ON", "On") : PoMgr._po("GAME_ROOT_TOGGLE_SPRINT_OFF", "Off");
			text = text.appendLine(PoMgr._po("GAME_ROOT_LOCK_SPRINT", "<b>({0})</b> Lock Sprint [{1}]", getHotkeyStringFromAction("Toggle Sprint"), toggleSprintStatus), ref firstInLine);
        }
		
        // This is set through singleton, although the method is an instance method.
        singleton.uiText_hotkeysBottomRight.setText(text);
    }

    /// <summary>
    /// Shows or hides the entire world waypoint container object in one call, rather than
    /// individual waypoints.
    /// </summary>
    public static void toggleWaypointContainer(bool displayWaypoints)
    {
        singleton.worldWaypointsContainer.SetActive(displayWaypoints);
    }

    public static void togglePlayerWaypointContainer(bool displayPlayerWaypoints)
    {
        singleton.playerWaypointsContainer.SetActive(displayPlayerWaypoints);
    }
}
