/*
 * Runs the ordered tutorial. Init creates every task, each inserting itself into a priority-sorted
 * linked list, attaches per-priority callbacks and restores progress from the savegame. Tasks
 * sharing one priority form a block, and only the lowest block above lastCompletedPriorityBlock is
 * active, held in currentPriorityBlock. renderUpdate validates the active tasks; once all are
 * complete, onPriorityBlockComplete runs that priority's callbacks, unlocks InfoDB pages, records
 * the priority and selects the next block, until none remain. InitPostProcess must follow Init,
 * since it forces every block complete when the tutorial is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
public static class TaskSystem {
	/// <summary>
	/// Receives the finished block's priority and whether the skip completed it rather than play.
	/// </summary>
	public delegate void OnBlockCompleteDelegate(int priority, bool isTutorialSkip);

	public class OnBlockCompleteContainer {
		public OnBlockCompleteDelegate callbacks;
	}

	/// <summary>
	/// Constructing it only registers the callback; Init discards the instance.
	/// </summary>
	public class OnBlockCompleteAction {
		public OnBlockCompleteAction(int priority, OnBlockCompleteDelegate cb) {
			registerOnBlockCompleteDelegate(priority, cb);
		}
	}

	/// <summary>
	/// Ascending priority, equal priorities in creation order; refreshCurrentPriorityBlock relies
	/// on this to find consecutive blocks.
	/// </summary>
	private static LinkedList<TaskElement> list_tasks = new LinkedList<TaskElement>();

	/// <summary>
	/// Below every priority Init creates (the lowest is 0), so -10000 means no block is done and
	/// the priority-0 block becomes active.
	/// </summary>
	private static int lastCompletedPriorityBlock = -10000;

	private static Dictionary<int, OnBlockCompleteContainer> dict_onBlockCompleteActions = new Dictionary<int, OnBlockCompleteContainer>();

	/// <summary>
	/// Tasks of the active block, all sharing one priority; null once every block is complete.
	/// </summary>
	private static TaskElement[] currentPriorityBlock = null;

	public static void registerOnBlockCompleteDelegate(int priority, OnBlockCompleteDelegate cb) {
		OnBlockCompleteContainer value = null;
		// The first registration for a priority creates its container; later ones join the same
		// multicast delegate and run in registration order.
		if (!dict_onBlockCompleteActions.TryGetValue(priority, out value)) {
			value = new OnBlockCompleteContainer();
			dict_onBlockCompleteActions.Add(priority, value);
		}
		value.callbacks += cb;
	}

	public static void Init(CubeSavegame savegame) {
		// Resets all static state; without it a repeated Init would add every task and callback a
		// second time.
		list_tasks.Clear();
		lastCompletedPriorityBlock = -10000;
		dict_onBlockCompleteActions.Clear();

		// Each constructor inserts itself through _initTask; creating tasks in non-decreasing
		// priority keeps the list sorted by plain appends.
		new TaskElement_NarrativeRequirement(10, 0, PoMgr._po("TASK_VIEW_MAP", "View map"), "_base_task_info_open_ui_windows", "_base_task_info_use_scanner", NarrativeSystem.TRIGGER_UI_FRAME_OPENED_MAP_FRAME);
		// The voice line is skipped on a tutorial skip, but telemetry is sent either way; most
		// blocks below follow this pattern.
		new OnBlockCompleteAction(0, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_1");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_ItemEquipped(14, 5, PoMgr._po("TASK_EQUIP_SCANNER", "Equip Ore Scanner"), "_base_task_info_use_scanner", "_base_task_info_acquire_ore", "_base_ore_vein_scanner");
		new TaskElement_NarrativeRequirement(15, 5, PoMgr._po("TASK_USE_SCANNER", "Use Ore Scanner"), "", "", NarrativeSystem.TRIGGER_USED_ORE_SCANNER);
		new OnBlockCompleteAction(5, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_2");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(115, 10, PoMgr._po("TASK_MINE_XO_FROM_VEINS", "Mine 100 \"Xenoferrite\" (Brown Ore) from ore veins"), "_base_task_info_acquire_ore", "_base_task_info_smelt_ore", TaskElement_StatsRequirement.StatType.WorldDecorDrops, 0uL, 100L, "_base_rubble_xenoferrite");
		new TaskElement_StatsRequirement(116, 10, PoMgr._po("TASK_MINE_TO_FROM_VEINS", "Mine 100 \"Technum\" (Blue Ore) from ore veins"), "", "", TaskElement_StatsRequirement.StatType.WorldDecorDrops, 0uL, 100L, "_base_rubble_technum");
		new OnBlockCompleteAction(10, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_3");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(125, 25, PoMgr._po("TASK_SMELT_XO_DROP_POD", "Smelt \"10 Xenoferrite Ore\" at the drop pod's smelter"), "_base_task_info_smelt_ore", "", TaskElement_StatsRequirement.StatType.Custom, GameRoot.generateStringHash64("base_station_xf"), 10L, "");
		new TaskElement_StatsRequirement(126, 25, PoMgr._po("TASK_SMELT_TO_DROP_POD", "Smelt \"10 Technum Ore\" at the drop pod's smelter"), "", "", TaskElement_StatsRequirement.StatType.Custom, GameRoot.generateStringHash64("base_station_te"), 10L, "");
		new TaskElement_ItemRequirement(127, 25, PoMgr._po("TASK_TAKE_XP_DROP_POD", "Take 10 \"Xenoferrite Plates\" from the drop pod's smelter"), "", "", "_base_xenoferrite_plates", 10);
		new TaskElement_ItemRequirement(128, 25, PoMgr._po("TASK_TAKE_TR_DROP_POD", "Take 10 \"Technum Rods\" from the drop pod's smelter"), "", "", "_base_technum_rods", 10);
		new OnBlockCompleteAction(25, delegate(int priority, bool isTutorialSkip) {
			// Runs before and regardless of the skip check, so a skipped tutorial still activates
			// this trigger; only the voice line depends on the flag.
			NarrativeSystem.activateNarrativeTrigger("NARRATIVE_ALLOW_CRAFTING", false);
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_4");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_NarrativeRequirement(130, 28, PoMgr._po("TASK_OPEN_CRAFTING_MENU", "Open crafting menu"), "_base_task_info_open_ui_windows", "_base_task_info_building_blocks", NarrativeSystem.TRIGGER_UI_FRAME_OPENED_CRAFTING_FRAME);
		// This block sends telemetry only and queues no voice line.
		new OnBlockCompleteAction(28, delegate(int priority, bool isTutorialSkip) {
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(135, 29, PoMgr._po("TASK_CRAFT_BUILDING_BLOCKS", "Craft 30 \"Building Blocks\""), "_base_task_info_building_blocks", "_base_task_info_drone_miner", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 30L, "_base_building_part");
		new TaskElement_BuildingRequirement(136, 29, PoMgr._po("TASK_PLACE_BUILDING_BLOCKS", "Place 30 \"Building Blocks\" as a foundation <color=red>next to an ore deposit</color>"), "", "", "_base_building_part", 30);
		new OnBlockCompleteAction(29, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_5");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(160, 40, PoMgr._po("TASK_CRAFT_DRONE_MINER", "Craft a \"Drone Miner\""), "_base_task_info_drone_miner", "_base_task_info_biomass_burner", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 1L, "_base_drone_miner_i");
		new TaskElement_BuildingRequirement(161, 40, PoMgr._po("TASK_PLACE_DRONE_MINER", "Place a \"Drone Miner\" <u>on the foundation</u>"), "", "", "_base_drone_miner_i", 1);
		new OnBlockCompleteAction(40, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_6");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(170, 45, PoMgr._po("TASK_CRAFT_BIOMASS_BURNER", "Craft a \"Biomass Burner\""), "_base_task_info_biomass_burner", "_base_task_info_small_smelter", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 1L, "_base_biomass_burner");
		new TaskElement_BuildingRequirement(171, 45, PoMgr._po("TASK_PLACE_BIOMASS_BURNER", "Place a \"Biomass Burner\" <u>on the foundation</u>"), "", "", "_base_biomass_burner", 1);
		new TaskElement_StatsRequirement(172, 45, PoMgr._po("TASK_MINE_BIOMASS", "Mine 20 \"Biomass\" from vegetation"), "", "", TaskElement_StatsRequirement.StatType.WorldDecorDrops, 0uL, 20L, "_base_biomass");
		new TaskElement_StatsRequirement(173, 45, PoMgr._po("TASK_INSERT_BIOMASS_BURNER", "Insert 20 \"Biomass\" into a \"Biomass Burner\""), "", "", TaskElement_StatsRequirement.StatType.Custom, GameRoot.generateStringHash64("biomass_burner_insert"), 20L, "");
		new OnBlockCompleteAction(45, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_7");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(177, 50, PoMgr._po("TASK_CRAFT_SMELTER", "Craft a \"Smelter (Small)\""), "_base_task_info_small_smelter", "_base_task_info_first_production_line", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 1L, "_base_smelter_small_i");
		new TaskElement_BuildingRequirement(178, 50, PoMgr._po("TASK_PLACE_SMELTER", "Place 1 \"Smelter (Small)\" <u>on the foundation</u>"), "", "", "_base_smelter_small_i", 1);
		new OnBlockCompleteAction(50, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_8");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(190, 52, PoMgr._po("TASK_CRAFT_LOADER", "Craft 2 \"Loaders\""), "_base_task_info_first_production_line", "", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 2L, "_base_loader_1st_i");
		new TaskElement_StatsRequirement(191, 52, PoMgr._po("TASK_CRAFT_CONVEYOR", "Craft 20 \"Conveyors\""), "", "", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 20L, "_base_conveyor_i");
		new OnBlockCompleteAction(52, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_9");
			}
			sendTaskCompleteTelemetry(priority);
		});
		// The hotkey text is formatted into the description once, when Init runs.
		new TaskElement_NarrativeRequirement(192, 53, PoMgr._po("TASK_VIEW_INFO_DB", "View InfoDB: Tutorial Tasks > First Production Line (Press {0})", GameRoot.getHotkeyStringFromAction("Toggle Advanced Task Info Frame")), "_base_task_info_first_production_line", "", NarrativeSystem.TRIGGER_UI_OPEN_ADVANCED_TASK_INFO);
		new TaskElement_StatsRequirement(196, 53, PoMgr._po("TASK_CONNECT_MACHINES", "Connect the \"Drone Miner\" to the \"Smelter\" by placing Loaders and Belts"), "", "", TaskElement_StatsRequirement.StatType.ExternalMethod, 0uL, 0L, "");
		new OnBlockCompleteAction(53, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_9_05");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_BuildingRequirement(200, 54, PoMgr._po("TASK_PLACE_SMELTER_2", "Place 4 \"Smelter (Small)\""), "_base_task_info_first_production_line", "_base_task_info_research_server", "_base_smelter_small_i", 4);
		new OnBlockCompleteAction(54, delegate(int priority, bool isTutorialSkip) {
			NarrativeSystem.activateNarrativeTrigger("NARRATIVE_ALLOW_RESEARCH", false);
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_9_1");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(210, 55, PoMgr._po("TASK_CRAFT_RESEARCH_STATION", "Craft a \"Research Server\""), "_base_task_info_research_server", "_base_task_info_first_research", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 1L, "_base_research_entity");
		new TaskElement_BuildingRequirement(211, 55, PoMgr._po("TASK_PLACE_RESEARCH_STATION", "Place a \"Research Server\" <u>on the foundation</u>"), "", "", "_base_research_entity", 1);
		new OnBlockCompleteAction(55, delegate(int priority, bool isTutorialSkip) {
			// Also unconditional, so the research system is enabled whether block 55 was played or
			// skipped.
			ResearchSystem.enableResearchSystem();
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_10");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(220, 60, PoMgr._po("TASK_CRAFT_SCIENCE_PACKS", "Craft 3 \"Science Pack\""), "_base_task_info_first_research", "_base_task_info_call_for_help", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 3L, "_base_science_pack_i");
		new TaskElement_StatsRequirement(222, 60, PoMgr._po("TASK_INSERT_SCIENCE_PACK", "Insert \"Science Pack\" into \"Research Server\""), "", "", TaskElement_StatsRequirement.StatType.Custom, GameRoot.generateStringHash64("research_server_sp1_insert"), 3L, "");
		// Created after id 222, so block 60 is ordered 220, 222, 221, as creation order is kept
		// among equal priorities.
		new TaskElement_ResearchRequirement(221, 60, PoMgr._po("TASK_RESEARCH_BEACON", "Research \"Emergency Beacon\""), "", "", "_base_emergency_beacon");
		new OnBlockCompleteAction(60, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_10_1");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_StatsRequirement(230, 65, PoMgr._po("TASK_CRAFT_BEACON", "Craft an \"Emergency Beacon\""), "_base_task_info_call_for_help", "", TaskElement_StatsRequirement.StatType.PlayerCreatedItems, 0uL, 1L, "_base_emergency_beacon");
		new TaskElement_BuildingRequirement(231, 65, PoMgr._po("TASK_PLACE_BEACON", "Place an \"Emergency Beacon\""), "", "", "_base_emergency_beacon", 1);
		new TaskElement_NarrativeRequirement(232, 65, PoMgr._po("TASK_CALL_BEACON", "Call for help (press button)"), "", "", NarrativeSystem.TRIGGER_CALLED_BEACON);
		new OnBlockCompleteAction(65, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_10_2");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_NarrativeRequirement(240, 70, PoMgr._po("TASK_BEACON_LANDING", "Wait for help to arrive"), "", "_base_task_info_dismantle_pod", NarrativeSystem.TRIGGER_BEACON_LANDING);
		new OnBlockCompleteAction(70, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_10_2_1");
			}
			sendTaskCompleteTelemetry(priority);
		});
		new TaskElement_ItemRequirement(250, 75, PoMgr._po("TASK_DEMOLISH_BEACON", "Dismantle the drop pod"), "_base_task_info_dismantle_pod", "", "_base_c3bb_hub", 1);
		new TaskElement_BuildingRequirement(251, 75, PoMgr._po("TASK_PLACE_KENNEL", "Place \"C3-BB Hub\""), "", "", "_base_c3bb_hub", 1);
		new OnBlockCompleteAction(75, delegate(int priority, bool isTutorialSkip) {
			if (!isTutorialSkip) {
				NarrativeManager.queueNarrativeVoiceLine("_intro_10_3");
			}
			sendTaskCompleteTelemetry(priority);
		});
		// Must follow task creation, because saved records are matched to existing tasks by
		// uniqueId; it also overwrites lastCompletedPriorityBlock.
		initFromSavegame(savegame);
		refreshCurrentPriorityBlock();
	}

	public static void InitPostProcess(CubeSavegame savegame) {
		// Only a first start with the skip option forces completion; otherwise restored progress
		// stands.
		if (savegame.isFirstGameStart && savegame.skipTutorial) {
			// Each pass completes the active block, and onPriorityBlockComplete advances to the
			// next higher priority, so the loop ends once refresh finds none and sets the block to
			// null.
			while (currentPriorityBlock != null) {
				for (int i = 0; i < currentPriorityBlock.Length; i++) {
					// Tasks are marked complete without validate and without the UI notice or
					// message that renderUpdate sends, but onTaskComplete still runs, so triggers
					// such as the one on id 136 fire.
					currentPriorityBlock[i].overrideAsComplete();
					currentPriorityBlock[i].isCompleted = true;
					currentPriorityBlock[i].onTaskComplete();
				}
				onPriorityBlockComplete(isTutorialSkip: true);
			}
			// One UI refresh at the end stands in for the per-block callbacks the skip flag
			// suppresses.
			TaskFrame.priorityGroupCompleted_callback();
		}
	}

	public static void renderUpdate() {
		if (currentPriorityBlock == null) {
			return;
		}
		for (int i = 0; i < currentPriorityBlock.Length; i++) {
			// Completed tasks are not validated again, so a task stays complete even if its
			// condition later stops holding.
			if (!currentPriorityBlock[i].isCompleted && currentPriorityBlock[i].validate()) {
				currentPriorityBlock[i].isCompleted = true;
				TaskFrame.taskCompleted_callback(currentPriorityBlock[i].uniqueId);
				InfoMessageSystem.addTaskFinishedMessage(PoMgr._po("TASK_FINISHED", "Finished task: {0}", currentPriorityBlock[i].description), ResourceDB.resourceLinker.taskCompleteIcon);
				currentPriorityBlock[i].onTaskComplete();
			}
		}
		// A block whose tasks were all restored as complete advances on the first call without any
		// validate.
		bool flag = true;
		for (int j = 0; j < currentPriorityBlock.Length; j++) {
			if (!currentPriorityBlock[j].isCompleted) {
				flag = false;
				break;
			}
		}
		if (flag) {
			// At most one block advances per call; the next block's tasks are first checked on the
			// following call.
			onPriorityBlockComplete(isTutorialSkip: false);
		}
	}

	private static void onPriorityBlockComplete(bool isTutorialSkip) {
		// All tasks in a block share one priority, so element 0 stands for the block; callbacks
		// run while this block is still current.
		if (dict_onBlockCompleteActions.TryGetValue(currentPriorityBlock[0].priority, out var value)) {
			value.callbacks(currentPriorityBlock[0].priority, isTutorialSkip);
		}
		// In multiplayer only the host queues the unlock events; single player always does.
		if (!GameRoot.IsMultiplayerEnabled || GameRoot.IsHostMode) {
			for (int i = 0; i < currentPriorityBlock.Length; i++) {
				// An empty unlock name unlocks nothing; e.g. block 10 queues one event, for task
				// 115's page, since task 116's name is empty.
				if (!(currentPriorityBlock[i].infoDbMessageToUnlock == "")) {
					GameRoot.addLockstepEvent(new GameRoot.UnlockGlobalInfoDatabasePageEvent(InfoDatabaseTemplate.generateStringHash(currentPriorityBlock[i].infoDbMessageToUnlock)));
				}
			}
		}
		// Recorded before the refresh, which selects the first block with a priority above this
		// value.
		lastCompletedPriorityBlock = currentPriorityBlock[0].priority;
		refreshCurrentPriorityBlock();
		// The UI callback and sound are left out during a skip.
		if (!isTutorialSkip) {
			TaskFrame.priorityGroupCompleted_callback();
		}
		if (!isTutorialSkip) {
			AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_taskCompleted);
		}
	}

	public static void toggleRelatedInfoDatabaseMessage() {
		if (currentPriorityBlock == null) {
			return;
		}
		// Toggles the page of the first task whose infoDbMessage is set and resolves to a
		// template, then stops; e.g. in block 25 only task 125 names a page.
		for (int i = 0; i < currentPriorityBlock.Length; i++) {
			if (!(currentPriorityBlock[i].infoDbMessage == "")) {
				InfoDatabaseTemplate infoDbTemplate = ItemTemplateManager.getInfoDbTemplate(currentPriorityBlock[i].infoDbMessage);
				if (infoDbTemplate != null) {
					InfoDatabaseFrame.toggleFrameForTaskMessage(infoDbTemplate);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Two walks: the first skips tasks at or below lastCompletedPriorityBlock and counts the run
	/// sharing the next priority; the second finds that run's first task by uniqueId and copies it.
	/// E.g. with last completed 25, the walk stops at id 130 (priority 28), counts 1, and the block
	/// is [130].
	/// </summary>
	public static void refreshCurrentPriorityBlock() {
		// Reset first, so each early return leaves no active block.
		currentPriorityBlock = null;
		if (list_tasks.Count == 0) {
			return;
		}
		LinkedListNode<TaskElement> linkedListNode = list_tasks.First;
		while (linkedListNode.Value.priority <= lastCompletedPriorityBlock && linkedListNode.Next != null) {
			linkedListNode = linkedListNode.Next;
		}
		// A tail at or below the last completed priority means every block is done; e.g. after 75,
		// the highest, the block stays null.
		if (linkedListNode.Value.priority <= lastCompletedPriorityBlock) {
			return;
		}
		int priority = linkedListNode.Value.priority;
		int num = 1;
		// Kept because the counting walk moves the node past the block's first task.
		int uniqueId = linkedListNode.Value.uniqueId;
		while (linkedListNode.Next != null && linkedListNode.Next.Value.priority == priority) {
			num++;
			linkedListNode = linkedListNode.Next;
		}
		currentPriorityBlock = new TaskElement[num];
		linkedListNode = list_tasks.First;
		// Relies on distinct uniqueIds; the first node with this id is taken as the block start.
		while (linkedListNode.Value.uniqueId != uniqueId) {
			linkedListNode = linkedListNode.Next;
		}
		for (int i = 0; i < num; i++) {
			currentPriorityBlock[i] = linkedListNode.Value;
			linkedListNode = linkedListNode.Next;
		}
	}

	/// <summary>
	/// Returns the live array, not a copy, or null when no block is active; each refresh replaces
	/// it.
	/// </summary>
	public static TaskElement[] getCurrentTasks() {
		return currentPriorityBlock;
	}

	public static void _initTask(TaskElement taskElement) {
		// The first task goes in directly, since the walk needs a node to start from.
		if (list_tasks.Count == 0) {
			list_tasks.AddFirst(taskElement);
			return;
		}
		// Walks while priorities are at or below the new task's and a next node exists, then
		// inserts after that node; with non-decreasing input, as in Init, it reaches the tail,
		// e.g. priorities 0, 5, 5 plus a new 5 gives a fourth node at the end.
		LinkedListNode<TaskElement> linkedListNode = list_tasks.First;
		while (linkedListNode.Value.priority <= taskElement.priority && linkedListNode.Next != null) {
			linkedListNode = linkedListNode.Next;
		}
		list_tasks.AddAfter(linkedListNode, taskElement);
	}

	private static void sendTaskCompleteTelemetry(int priority) {
		// The milestone name comes from the block priority, e.g. priority 25 sends "tutorial_25".
		FoundryParadoxWrapper.sendMilestoneAchieved($"tutorial_{priority}");
	}

	public static void initFromSavegame(CubeSavegame savegame) {
		// Sets the last-completed priority but not the active block; Init calls
		// refreshCurrentPriorityBlock afterwards.
		lastCompletedPriorityBlock = savegame.taskSystemData.lastCompletedPriority;
		foreach (CubeSavegame.TaskSystemData.TaskData list_taskDatum in savegame.taskSystemData.list_taskData) {
			// Linear search per saved record; a record matching no task is ignored, and a task
			// without a record keeps its constructor defaults.
			foreach (TaskElement list_task in list_tasks) {
				if (list_task.uniqueId == list_taskDatum.uniqueId) {
					list_task.initFromSavegame(list_taskDatum);
					break;
				}
			}
		}
	}

	public static void populateSavegame(ref CubeSavegame savegame) {
		// Records are appended to whatever list_taskData already holds, one per task in list
		// order.
		savegame.taskSystemData.lastCompletedPriority = lastCompletedPriorityBlock;
		foreach (TaskElement list_task in list_tasks) {
			savegame.taskSystemData.list_taskData.Add(list_task.toSavegame());
		}
	}
}
