/*
 * Defines the profiler labels used by GameRoot and a set of game events that are serialized with
 * MessagePack and then applied by calling processEvent. The abstract LockstepEvent carries a union
 * table that maps integer tags to concrete event classes. Each subclass keeps its payload in keyed
 * fields and applies its effect in processEvent, which takes no arguments and works on shared
 * state such as the GameRoot singleton, CharacterManager and the save folders. Characters are
 * found through the 64-bit hash that generateStringHash64 produces from a user identifier, so
 * join, leave, emote and chat events all look characters up the same way.
 */
#undef measure_BC2
using System;
using System.Collections.Generic;
using UnityEngine;
using MessagePack;
using System.Linq;
using RENMETIX;
using System.Diagnostics;
using RENMETIX.Profiling;
using Debug = UnityEngine.Debug;
using System.IO;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine.SceneManagement;

public partial class GameRoot : MonoBehaviour {
	/// <summary>
	/// Each marker is a static readonly field, so it is built once when the class is first used and
	/// then shared by every caller that profiles that label. The profiler shows the string
	/// argument, not the field name; for example, handleClientInput appears as
	/// "handleClientCharacter".
	/// </summary>
	private static class Markers {
		public static readonly ProfilerMarker debugFrameRenderUpdate = new("DebugFrame.renderUpdate()");
		public static readonly ProfilerMarker berylServerRenderUpdate = new("berylServer.renderUpdate()");
		public static readonly ProfilerMarker chunkManagerHostOnlyCheckNewCreations = new("ChunkManager.hostOnly_checkNewChunkCreations()");
		public static readonly ProfilerMarker nativeRenderUpdate = new("nativeRenderUpdate");
		public static readonly ProfilerMarker chunkManagerRenderUpdate = new("chunkManagerRenderUpdate");
		public static readonly ProfilerMarker buildingManagerRenderUpdate = new("buildingManagerRenderUpdate");
		public static readonly ProfilerMarker characterManagerRenderUpdate = new("characterManagerRenderUpdate");
		public static readonly ProfilerMarker clientActionSystemRenderUpdate = new("clientActionSystemRenderUpdate");
		public static readonly ProfilerMarker taskSystemRenderUpdate = new("taskSystemRenderUpdate");
		public static readonly ProfilerMarker lockStepFrameUpdate = new("lockstep_frameUpdate");
		public static readonly ProfilerMarker spawnDelayedVisualObjects = new("spawnDelayedVisualObjects");
		public static readonly ProfilerMarker chunkManagerRefreshDirtyChunks = new("chunkManagerRefreshDirtyChunks");
		public static readonly ProfilerMarker buildingManagerRenderConveyorItems = new("buildingManagerRenderConveyorItems");
		public static readonly ProfilerMarker buildingManagerRenderAssemblyLineItems = new("buildingManagerRenderAssemblyLineItems");
		public static readonly ProfilerMarker buildingManagerRenderMineCarts = new("buildingManagerRenderMineCarts");
		public static readonly ProfilerMarker buildingManagerRenderFreightContainers = new("buildingManagerRenderFreightContainers");
		public static readonly ProfilerMarker buildingManagerRenderManagedGameObjects = new("buildingManagerRenderManagedGameObjects");
		public static readonly ProfilerMarker nativeCraftingQueue = new("nativeCraftingQueue");
		public static readonly ProfilerMarker handleClientInput = new("handleClientCharacter");
		public static readonly ProfilerMarker handleClientUI = new("handleClientUI");
		public static readonly ProfilerMarker lockstepTickUpdate = new("lockstep_tickUpdate");
		public static readonly ProfilerMarker processLockstepEvents = new("processLockstepEvents");
		public static readonly ProfilerMarker eventLevelActions = new("eventLevelActions");
		public static readonly ProfilerMarker characterManagerLockstepTickUpdate = new("CharacterManager.lockstepTickUpdate");
		public static readonly ProfilerMarker advanceRemoveTerrainAction = new("advanceRemoveTerrainAction");
		public static readonly ProfilerMarker addSystemsToSystemManager = new("addSystemsToSystemManager");
		public static readonly ProfilerMarker createSaveGame = new("createSaveGame");
		public static readonly ProfilerMarker unloadUnusedAssets = new("unloadUnusedAssets");
		public static readonly ProfilerMarker validateInventories = new("validateInventories");
		public static readonly ProfilerMarker editorOnlyRefreshChunkPropertyBlock = new("editorOnlyRefreshChunkPropertyBlock");
		public static readonly ProfilerMarker gameRootUpdate = new("GameRoot.Update");
		public static readonly ProfilerMarker gameRootLateUpdate = new("GameRoot.LateUpdate");
		
		public static readonly ProfilerMarker
			refreshAllLightInterfaces = new("refreshAllLightInterfaces");
	}
	
	/// <summary>
	/// The Union attributes give every concrete event a numeric tag. MessagePack writes that tag
	/// next to the payload and uses it to choose the subclass when it reads a LockstepEvent back.
	/// Tags must be unique, and the order of the attributes does not matter. Changing or reusing a
	/// tag makes data that was already serialized decode as a different event type. A new event
	/// class needs its own unused tag here before it can be sent as a LockstepEvent.
	/// </summary>
	[Union(0, typeof(BuildableObjectInteraction))]
	[Union(1, typeof(ToggleBuildableEntity))]
	[Union(30, typeof(ItemQuickMoveEvent))]
	[Union(111, typeof(SetAutoResearchEvent))]
	[Union(2, typeof(BuildEntityEvent))]
	[Union(3, typeof(SetFilterEvent))]
	[Union(29, typeof(ItemStackSplitEvent))]
	[Union(31, typeof(DebugItemSpawnEvent))]
	[Union(32, typeof(CreateChunkAsyncEvent))]
	[Union(4, typeof(ProducerSetTaskEvent))]
	[Union(33, typeof(CharacterWorldJoinEvent))]
	[Union(34, typeof(CharacterWorldLeaveEvent))]
	[Union(5, typeof(SuperBuildingStartOrFinishConstructionEvent))]
	[Union(110, typeof(Character.SetCharacterSkinDataEvent))]
	[Union(35, typeof(AutosaveEvent))]
	[Union(6, typeof(Character.SaveSync_SeenRecipe))]
	[Union(36, typeof(ChatMessageEvent))]
	[Union(37, typeof(DebugAdvanceTimeEvent))]
	[Union(109, typeof(ItemBufferQuickMoveEvent))]
	[Union(7, typeof(SuperBuildingAddResourcesEvent))]
	[Union(38, typeof(PoleConnectionEvent))]
	[Union(117, typeof(SalesWarehouseConfigEvent))]
	[Union(118, typeof(ConstructionWarehouseDestroyContentEvent))]
	[Union(119, typeof(ConstructionWarehouseToggleEmptyEvent))]
	[Union(8, typeof(SuperBuildingRemoveResourcesEvent))]
	[Union(39, typeof(PoleDisconnectionEvent))]
	[Union(108, typeof(DroneTransportSetNameEvent))]
	[Union(107, typeof(SetModularEntityConstructionStateDataEvent))]
	[Union(106, typeof(SetMapLayerLockstepEvent))]
	[Union(9, typeof(Character.ConveyorItemPickupEvent))]
	[Union(105, typeof(ScanLockstepEvent))]
	[Union(112, typeof(DroneTransportLoadConditionEvent))]
	[Union(10, typeof(NarrativeSystemUnlockTriggerEvent))]
	[Union(102, typeof(EmoteEvent))]
	[Union(101, typeof(Character.DemolishBuildingByAnchorPositionEvent))]
	[Union(99, typeof(Character.SaveSync_JetpackState))]
	[Union(11, typeof(Character.RemoveTerrainEvent))]
	[Union(40, typeof(StartResearchEvent))]
	[Union(113, typeof(ConstructionWarehouseInventoryInteractionEvent))]
	[Union(12, typeof(Character.RemoveWorldDecorEvent))]
	[Union(98, typeof(Character.SaveSync_JetpackPreconsumedFuel))]
	[Union(116, typeof(Character.SaveSync_ColorToolEvent))]
	[Union(13, typeof(Character.DemolishBuildingEvent))]
	[Union(14, typeof(Character.CharacterCraftingEvent))]
	[Union(15, typeof(Character.CharacterCraftingCancelEvent))]
	[Union(16, typeof(EmptyPipeEvent))]
	[Union(17, typeof(StrutManagerCommandEvent))]
	[Union(18, typeof(Character.SaveSync_ItemMode))]
	[Union(19, typeof(Character.SaveSync_CameraToolPerCameraData))]
	[Union(20, typeof(Character.SaveSync_SavedCameraPos))]
	[Union(21, typeof(ItemQuickInsertEntityEvent))]
	[Union(41, typeof(PauseResearchEvent))]
	[Union(100, typeof(ElevatorCancelConstructionEvent))]
	[Union(22, typeof(ItemQuickTakeEntityEvent))]
	[Union(42, typeof(ItemBufferDestroyEvent))]
	[Union(23, typeof(Character.SaveSync_HandheldMouseDown))]
	[Union(24, typeof(Character.SaveSync_MiningHitPoint))]
	[Union(25, typeof(ItemDropEvent))]
	[Union(43, typeof(HotkeyBar.SaveSync_HotkeyBarSlotContent))]
	[Union(26, typeof(DroppedItemInteractionEvent))]
	[Union(27, typeof(ItemMoveEvent))]
	[Union(28, typeof(ItemDestroyEvent))]
	[Union(44, typeof(SetSoftLockForInventory))]
	[Union(45, typeof(Character.SaveSync_EquippedItem))]
	[Union(46, typeof(Character.SaveSync_GlobalCameraToolData))]
	[Union(47, typeof(ItemMoveItemBuffer2BufferEvent))]
	[Union(103, typeof(ItemMoveItemBufferEvent))]
	[Union(48, typeof(Character.AddWaypointEvent))]
	[Union(104, typeof(BaseStationFurnaceInteractionEvent))]
	[Union(49, typeof(Character.RemoveWaypointEvent))]
	[Union(50, typeof(Character.EditWaypointEvent))]
	[Union(51, typeof(Character.ToggleWaypointVisibility))]
	[Union(52, typeof(Character.ToggleGlobalWaypointVisibility))]
	[Union(53, typeof(UnlockGlobalInfoDatabasePageEvent))]
	[Union(54, typeof(UpgradeEntityEvent))]
	[Union(55, typeof(HotkeyBar.SaveSync_HotkeyBarActiveBar))]
	[Union(56, typeof(Character.SaveSync_ToggleSprint))]
	[Union(57, typeof(InventorySortEvent))]
	[Union(58, typeof(DayNightCycleToogleEvent))]
	[Union(59, typeof(Character.CharacterRelocateEvent))]
	[Union(60, typeof(EmptyPipeSegmentEvent))]
	[Union(61, typeof(SuperBuildingQuickInsertEvent))]
	[Union(62, typeof(DebugFillPipeEvent))]
	[Union(63, typeof(Character.BulkDemolishBuildingEvent))]
	[Union(64, typeof(DynamiteThrowEvent))]
	[Union(65, typeof(DynamiteTriggerExplosionEvent))]
	[Union(66, typeof(DynamiteLandingEvent))]
	[Union(67, typeof(DynamitePickupEvent))]
	[Union(68, typeof(MinecartDepotTransitionEvent))]
	[Union(69, typeof(ElevatorPushConstructionEvent))]
	[Union(70, typeof(ElevatorTriggerMoveEvent))]
	[Union(71, typeof(ItemDestroyAllEvent))]
	[Union(72, typeof(GeologicalScannerInitializeScanEvent))]
	[Union(73, typeof(Dynamite3rdPersonThrowAnimationEvent))]
	[Union(74, typeof(Character.SaveSync_ToggleAutoClimb))]
	[Union(75, typeof(TransformerDismissShortCircuitEvent))]
	[Union(76, typeof(EnergySystemManager.RestartShortCircuitedTransformersEvent))]
	[Union(77, typeof(BlastFurnaceSetModeEvent))]
	[Union(78, typeof(ModularBuildingSetStateEvent))]
	[Union(79, typeof(SignSetTextEvent))]
	[Union(80, typeof(Character.SaveSync_DragMode))]
	[Union(81, typeof(TrainSystem.SetTrainDesiredSpeed))]
	[Union(83, typeof(Character.SaveSync_EquipmentMode))]
	[Union(82, typeof(Character.SaveSync_FlashlightEnabled))]
	[Union(84, typeof(SetLoaderConfig))]
	[Union(85, typeof(SetPipeLoaderConfig))]
	[Union(86, typeof(SetConveyorBalancerConfig))]
	[Union(87, typeof(Character.SaveSync_ReadInfoDbPage))]
	[Union(88, typeof(Character.SaveSync_UnlockedPerCharacterInfoDbPage))]
	[Union(89, typeof(AL_ProducerSetActionEvent))]
	[Union(90, typeof(AL_StartSetAlotEvent))]
	[Union(91, typeof(SetLiquidCellEvent))]
	[Union(93, typeof(Character.AssemblyLineItemPickupEvent))]
	[Union(92, typeof(LiquidFloodFillEvent))]
	[Union(115, typeof(ColorizeObjectEvent))]
	[Union(114, typeof(RunLockstepRPC))]
	[Union(95, typeof(AL_MergerTogglePriorityEvent))]
	[Union(94, typeof(AL_SplitterTogglePriorityEvent))]
	[Union(96, typeof(AL_ProducerSetPaintingActionEvent))]
	[Union(127, typeof(Character.SaveSync_DeleteSavedCameraPos))]
	[Union(97, typeof(Character.ConsumeFuelForJetpackEvent))]
	[Union(126, typeof(SetCheapModularBuildingsEvent))]
	[Union(125, typeof(SkyPlatformStartUpgradeEvent))]
	[Union(124, typeof(CritterChatEvent))]
	[Union(123, typeof(CompleteQuestEvent))]
	[Union(122, typeof(AcceptQuestEvent))]
	[Union(121, typeof(CritterInteractionEvent))]
	[Union(120, typeof(Character.EnableCritterSimEvent))]
	[Union(128, typeof(CritterPickUpEvent))]
	[Union(129, typeof(CritterPlaceEvent))]
	[Union(130, typeof(SetDataSystemControlsEvent))]
	[Union(131, typeof(ConfigureDataSourceEvent))]
	[Union(132, typeof(ToggleDataSourceEvent))]
	[MessagePackObject]
	public abstract class LockstepEvent
	{
		// Applies the event's effect using only its keyed fields and global game state. No context
		// is passed in, so an event must carry everything it needs.
		public abstract void processEvent();
		
		// By default this returns only the runtime class name, for example "AutosaveEvent".
		// Subclasses may override it to add payload details.
		public virtual string getDbgInfo() {
			return GetType().Name;
		}
	}

	[MessagePackObject]
	public class CharacterWorldJoinEvent : LockstepEvent
	{
		/// <summary>
		/// The Key numbers are the serialized field positions. They must stay stable for existing
		/// data to keep reading correctly.
		/// </summary>
		[Key(0)]
		public string userIdentifier;
		[Key(1)]
		public uint serverOnly_clientId;
		[Key(2)]
		public ulong platformId;

		/// <summary>
		/// The parameter names match the keyed fields, which lets MessagePack rebuild the event
		/// through this constructor.
		/// </summary>
		public CharacterWorldJoinEvent(string userIdentifier, uint serverOnly_clientId, ulong platformId)
		{
			this.userIdentifier = userIdentifier;
			this.serverOnly_clientId = serverOnly_clientId;
			this.platformId = platformId;
		}
		/// <summary>
		/// Finds the character by the hash of userIdentifier and creates one only when none exists.
		/// A returning user therefore reuses their stored character, and a new identifier gets a
		/// fresh one. Either way the character is then passed to joinWorld.
		/// </summary>
		public override void processEvent()
		{
			var usernameHash = generateStringHash64(userIdentifier);
			Character character = CharacterManager.getByUsernameHash(usernameHash);
			if (character == null)
			{
				character = CharacterManager.createNewCharacter(userIdentifier);
			}

			// The client id is passed only when IsHostMode is true. Every other peer passes 0,
			// whatever value the event carries.
			CharacterManager.joinWorld(character, IsHostMode ? serverOnly_clientId : 0, platformId);
		}
	}

	[MessagePackObject]
	public class CharacterWorldLeaveEvent : LockstepEvent
	{
		[Key(0)]
		public ulong usernameHash;

		public CharacterWorldLeaveEvent(ulong usernameHash)
		{
			this.usernameHash = usernameHash;
		}
		
		/// <summary>
		/// Unlike the join event, this one carries the hash directly and never creates a character.
		/// An unknown hash is logged and ignored, so leaveWorld is not called.
		/// </summary>
		public override void processEvent()
		{
			Character character = CharacterManager.getByUsernameHash(usernameHash);

			if (character == null)
			{
				Debug.LogError("CharacterWorldLeaveEvent: character not found, hash: " + usernameHash);
				return;
			}

			CharacterManager.leaveWorld(character);
		}
	}

	/// <summary>
	/// Has no keyed fields, so the event carries no payload. All paths and file names are worked
	/// out from local state when it is processed.
	/// </summary>
	[MessagePackObject]
	public class AutosaveEvent : LockstepEvent
	{
		/// <summary>
		/// Works out two folders: the cloud folder for the world and the local world savegame
		/// folder, which uses a different name on a dedicated server. It then moves one earlier
		/// autosave out of the cloud folder and requests a new autosave with the next number.
		/// </summary>
		public override void processEvent()
		{
			string folderPathSavegamesCloud = SaveManager.getFolderPathSavegamesCloud();
			string pathWorldSavegameCloudFolder = 
				folderPathSavegamesCloud + Path.DirectorySeparatorChar + SaveManager.getSaveWorldFolderName(getWorldName(), getWorldIdentifier());
			string worldSavegameFolder;

			// A dedicated server names its world folder with getDedicatedServerWorldFolderName.
			// Other instances use the same world name and identifier as the cloud folder.
			if (GlobalStateManager.isDedicatedServer)
			{
				string dedicatedServerWorldFolderName = getDedicatedServerWorldFolderName();
				string folderPathSavegames = SaveManager.getFolderPathSavegames();
				worldSavegameFolder = folderPathSavegames + Path.DirectorySeparatorChar + dedicatedServerWorldFolderName;
			}
			else
			{
				string folderPathSavegames = SaveManager.getFolderPathSavegames();
				worldSavegameFolder = folderPathSavegames + Path.DirectorySeparatorChar +
				                      SaveManager.getSaveWorldFolderName(getWorldName(), getWorldIdentifier());
			}

			// The cloud folder is created here because Directory.GetFiles below throws when the
			// folder does not exist. Dedicated servers skip this step because they never read that
			// folder.
			if (!GlobalStateManager.isDedicatedServer && !Directory.Exists(pathWorldSavegameCloudFolder))
			{
				Directory.CreateDirectory(pathWorldSavegameCloudFolder);
			}

			// Both branches need the local world folder, so it is created here for every instance
			// type.
			if (!Directory.Exists(worldSavegameFolder))
			{
				Directory.CreateDirectory(worldSavegameFolder);
			}

			if (!GlobalStateManager.isDedicatedServer)
			{
				string[] paths = Directory.GetFiles(pathWorldSavegameCloudFolder);

				foreach (string path in paths)
				{
					// A file counts as an autosave only if "_autosave_" appears anywhere in its
					// full path.
					if (path.Contains("_autosave_"))
					{
						// The copied file goes to the savegames root folder under the name from
						// getSaveFileName, not into worldSavegameFolder.
						string signedFileName = SaveManager.getSaveFileName(getWorldName(), getWorldIdentifier(), Path.GetFileName(path));
						string folderPathSavegames = SaveManager.getFolderPathSavegames();
						string worldSavegamePath = folderPathSavegames + Path.DirectorySeparatorChar + signedFileName;
						// Copy with overwrite set to true, followed by Delete, acts as a move that
						// replaces any file with the same target name.
						File.Copy(path, worldSavegamePath, true);
						File.Delete(path);
						// Only the first matching file is moved per autosave. Directory.GetFiles
						// does not guarantee an order, so which file that is cannot be predicted.
						break;
					}
				}
			}

			
			

			// The suffix is built from getNextAutoSaveNumber; for example, number 3 gives
			// "_autosave_3". Dedicated servers wrap it with the dedicated folder name, and other
			// instances use the world name and identifier.
			string fileName = "";
			
			if(GlobalStateManager.isDedicatedServer)
				fileName = SaveManager.getDedicatedSaveFileName(getDedicatedServerWorldFolderName(), string.Format("_autosave_{0}", singleton.getNextAutoSaveNumber()));
			else
				fileName = SaveManager.getSaveFileName(getWorldName(), getWorldIdentifier(), string.Format("_autosave_{0}", singleton.getNextAutoSaveNumber()));
			
			// The file is not written here. The name goes to queryCreateSavegame with the Default
			// savegame type, and that method does the saving.
			queryCreateSavegame(fileName, QueuedSavegameCreation.SavegameType.Default, 0u, false, true, true);
		}
	}

	[MessagePackObject]
	public class DayNightCycleToogleEvent : LockstepEvent
	{
		[Key(0)]
		public bool newState;

		public DayNightCycleToogleEvent(bool newState)
		{
			this.newState = newState;
		}
		
		/// <summary>
		/// Enabling only sets the flag. Disabling also stores the current dayPercentage_fpm in
		/// dayPercentageWhenDayNightCycleDisabled. A later enable leaves the stored value as it
		/// was.
		/// </summary>
		public override void processEvent()
		{
			singleton.isDayNightCycleVisualsEnabled = newState;
			if(newState == false) {
				singleton.dayPercentageWhenDayNightCycleDisabled = singleton.dayPercentage_fpm;
			}
			// Lets CameraTool react to the changed global setting after both fields have been
			// updated.
			CameraTool.cb_globalSettingChanged();
		}
	}

	[MessagePackObject]
	public class EmoteEvent : LockstepEvent
	{
		[Key(0)]
		public ulong characterHash;
		[Key(1)]
		public int emoteHash;

		public EmoteEvent(ulong characterHash, int emoteHash)
		{
			this.characterHash = characterHash;
			this.emoteHash = emoteHash;
		}
		
		/// <summary>
		/// Requires both the character and its renderCharacter. A character that exists but has no
		/// render object is logged the same way as a missing one.
		/// </summary>
		public override void processEvent()
		{
			var character = CharacterManager.getByUsernameHash(characterHash);
			if (character != null && character.renderCharacter != null) {
				character.renderCharacter.renderCharacterAnimator.PlayEmoteAnimation(emoteHash);
				// Only the local client's own character, and only when it has a camera, switches
				// to the orbit camera. Remote characters just play the animation.
				if (character.sessionOnly_isClientCharacter && character.renderCharacter.LocalGameCamera) {
					character.renderCharacter.LocalGameCamera.setOrbitCameraMode(true);
				}
			} else {
				Debug.LogError("Invalid character to emote");
			}
		}
	}

	[MessagePackObject]
	public class ChatMessageEvent : LockstepEvent
	{
		[Key(0)]
		public ulong characterHash;
		[Key(1)]
		public string message;
		/// <summary>
		/// A value of 0 means the message is for everyone. Any other value limits display to the
		/// character with that username hash.
		/// </summary>
		[Key(2)]
		public ulong displayOnlyForCharacterHash;
		[Key(3)]
		public bool originCharacterHasChatDisabled;
		

		public ChatMessageEvent(ulong characterHash, string message, ulong displayOnlyForCharacterHash, bool originCharacterHasChatDisabled)
		{
			this.characterHash = characterHash;
			this.message = message;
			this.displayOnlyForCharacterHash = displayOnlyForCharacterHash;
			this.originCharacterHasChatDisabled = originCharacterHasChatDisabled;
		}
		/// <summary>
		/// Applies a chain of filters and returns early at the first one that rejects the message,
		/// so the order of the steps decides who sees what. skipBoldUsername marks text that is a
		/// command reply or a notice rather than a normal message. Several later checks treat that
		/// text differently.
		/// </summary>
		public override void processEvent()
		{
			Character clientCharacter = getClientCharacter();
			
			// A targeted message is dropped on every client except the target's. That includes a
			// client with no local character.
			if (displayOnlyForCharacterHash > 0 && (clientCharacter == null || clientCharacter.usernameHash != displayOnlyForCharacterHash))
			{
				// don't display this message, was sent only to a specific character.
				return;
			}
			
			var processedMessage = message;
			bool skipBoldUsername = false;
			
			Character character = CharacterManager.getByUsernameHash(characterHash);
			if (character == null)
				return;

			// Only "/played", "/mute " and "/unmute " are handled. Any other text that starts with
			// a slash, such as "/help", falls through and is shown as a normal chat message.
			if (message.Length > 0 && message[0] == '/')
			{
				//console
				if (message == "/played")
				{
					// The played-time reply is shown only on the sender's own client. Every other
					// client drops the message.
					if(clientCharacter == null || clientCharacter.usernameHash != characterHash)
						return;
					
					processedMessage = PoMgr._po("GAME_ROOT_TOTAL_TIME_PASSED", "Total time passed for this savegame: {0}", getPlayedTimeInSeconds().secondsToDurationHHMMSS());
					skipBoldUsername = true;
				}
				else if (message.StartsWith("/mute "))
				{
					// Everything after "/mute " is the character name. For example, "/mute Bob"
					// hashes "Bob" and adds that hash to the sender's mute set.
					string characterToMute = message.Substring("/mute ".Length);
					var characterToMuteHash = generateStringHash64(characterToMute);

					// The mute set changes on every instance that processes the event, before the
					// check below. Only the sender's client goes on to show the confirmation.
					if (!character.set_mutedCharacters.Contains(characterToMuteHash))
					{
						character.set_mutedCharacters.Add(characterToMuteHash);
						processedMessage = PoMgr._po("CHAT_CMD_MUTE", "Character \"{0}\" is now muted.", characterToMute);
					}
					else
					{
						processedMessage = PoMgr._po("CHAT_CMD_ALREADY_MUTED", "Character \"{0}\" is already muted.",characterToMute);
					}

					if (clientCharacter == null || clientCharacter.usernameHash != characterHash)
						return;
					
					skipBoldUsername = true;
				}
				else if (message.StartsWith("/unmute "))
				{
					// This mirrors /mute: the hash of the name after "/unmute " is removed from
					// the sender's mute set, and the reply is shown only to the sender.
					string characterToUnmute = message.Substring("/unmute ".Length);
					var characterToUnmuteHash = generateStringHash64(characterToUnmute);
					
					if (character.set_mutedCharacters.Contains(characterToUnmuteHash))
					{
						character.set_mutedCharacters.Remove(characterToUnmuteHash);
						processedMessage = PoMgr._po("CHAT_CMD_UNMUTE", "Character \"{0}\" is no longer muted.", characterToUnmute);
					}
					else
					{
						processedMessage = PoMgr._po("CHAT_CMD_NOT_MUTED", "Character \"{0}\" is not muted.", characterToUnmute);
					}
					
					if (clientCharacter == null || clientCharacter.usernameHash != characterHash)
						return;
					
					skipBoldUsername = true;
				}
			}
			

			// Runs after command handling, so a client that has muted the sender also drops that
			// sender's command replies.
			if (clientCharacter != null && clientCharacter.set_mutedCharacters.Contains(characterHash))
				return;


			// With chat switched off in the local settings, normal messages are dropped. The
			// exception is the sender's own client, which instead shows a notice that chat is
			// disabled. Command replies are not affected.
			if (GlobalStateManager.getSettingsData().enableChat == 0 && !skipBoldUsername)
			{
				if (clientCharacter != null && clientCharacter.usernameHash == characterHash)
				{
					processedMessage = PoMgr._po("CHAT_CMD_DISABLED", "You cannot send regular chat message as long as chat is disabled (can be changed in the settings menu).");
					skipBoldUsername = true;
				}
				else
				{
					return;
				}
			}

			// If the sender had chat disabled, only command replies and the notice above reach the
			// display.
			if (originCharacterHasChatDisabled)
			{
				if(!skipBoldUsername)
					return;
			}

			string messageText = "";

			// Normal messages get a bold name prefix. For username X and message "hi", the text
			// becomes "<b>X:</b> hi". Replies and notices are shown without a prefix.
			if (!skipBoldUsername)
			{
				messageText = "<b>" + character.username + ":</b> ";
			}

			messageText += processedMessage;
			
			// The sender's hash is passed along with the formatted text.
			ChatFrame.addMessage(messageText, characterHash);
		}
	}

	[MessagePackObject]
	public class DebugAdvanceTimeEvent : LockstepEvent
	{
		[Key(0)]
		public ulong tickCount;

		public DebugAdvanceTimeEvent(ulong tickCount)
		{
			this.tickCount = tickCount;
		}
		/// <summary>
		/// Moves time forward by tickCount ticks. It then records the AdvancedDayNightCycle
		/// debug-tools flag, so the session keeps a record that this debug tool was used.
		/// </summary>
		public override void processEvent()
		{
			advanceTickTime(tickCount);
			setUsedDebugToolsFlag(eUsedDebugToolsFlags.AdvancedDayNightCycle);
		}
	}
}
