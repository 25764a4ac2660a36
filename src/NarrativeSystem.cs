/*
 * Tracks narrative triggers, keyed by the 64-bit hash of each trigger name, and keeps crafting
 * recipes hidden until their trigger fires. Init builds the one static instance: it loads the
 * activated triggers from the savegame, hides each narrative-hidden recipe whose trigger is still
 * inactive, then initialises the quest system. Triggers arrive from a lockstep event once its
 * character is found, or from native code through a callback. Both paths go through
 * activateNarrativeTrigger, which records a trigger once and reveals the matching recipes.
 * populateSavegame writes the triggers and the quest state back.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using AOT;

using MessagePack;

using UnityEngine;

using RENMETIX;

using Unity.Burst;
using Unity.Collections.LowLevel.Unsafe;

public class NarrativeSystem
{
    private NarrativeQuestSystem narrativeQuestSystem = new NarrativeQuestSystem();

    // activated narrative triggers, these persist over game/client restarts
    private Dictionary<ulong, string> dict_activatedTriggers = new Dictionary<ulong, string>();

    // hidden elements, (re)activated by narrative triggers on "scoreboard"
    private Dictionary<ulong, CraftingRecipe> dict_hiddenCraftingRecipes = new Dictionary<ulong, CraftingRecipe>();


    // constants
    public static string TRIGGER_UI_FRAME_OPENED_MAP_FRAME = "_NT_UI_OPENED_MAP";
    public static string TRIGGER_UI_FRAME_OPENED_CRAFTING_FRAME = "_NT_UI_OPENED_CRAFTING";
    public static string TRIGGER_USED_ORE_SCANNER = "_NT_USED_ORE_SCANNER";
    public static string TRIGGER_CALLED_BEACON = "_NT_CALLED_EMERGENCY_BEACON";
    public static string TRIGGER_BEACON_LANDING = "_NT_BEACON_LANDED";
    public static string TRIGGER_RADIO_TOWER_ENABLED = "_NT_ENABLED_RADIO_TOWER";
    public static string TRIGGER_EMERGENCY_REPAIRS = "_NT_EMERGENCY_REPAIRS_COMPLETE";
    public static string TRIGGER_FIRST_ROBOT_SOLD = "_NT_FIRST_ROBOT_SOLD";
    public static string TRIGGER_UI_OPEN_ADVANCED_TASK_INFO = "_NT_OPEN_ADVANCED_TASK_INFO";

    /// <summary>
    /// Hashed once when the type initialises, so the native callback compares plain ulongs. Only
    /// these three triggers are handled by that callback.
    /// </summary>
    public static ulong triggerNameHash_radioTower = GameRoot.generateStringHash64(TRIGGER_RADIO_TOWER_ENABLED);
    public static ulong triggerNameHash_emergencyRepairs = GameRoot.generateStringHash64(TRIGGER_EMERGENCY_REPAIRS);
    public static ulong triggerNameHash_firstRobotSoldd = GameRoot.generateStringHash64(TRIGGER_FIRST_ROBOT_SOLD);



    public delegate void _nativeUnlockNarrativeTriggerCallback(ulong narrativeTriggerHash);

    [DllImport("FoundryNative", EntryPoint = "registerUnlockNarrativeTriggerCallback")]
    public static extern void registerNativeCB_registerUnlockNarrativeTriggerCallback(_nativeUnlockNarrativeTriggerCallback cb_unlockNarrativeTrigger);

    /// <summary>
    /// Receives a trigger hash from native code. A hash matching one of the three known triggers
    /// activates that trigger with the duplicate warning suppressed and queues its voice line. If
    /// the trigger is already active, the method returns before queueing, so the line plays only on
    /// first activation. Any other hash logs an error and changes nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(_nativeUnlockNarrativeTriggerCallback))]
    public static void nativeUnlockNarrativeTriggerCallback(ulong narrativeTriggerHash)
    {
        if (narrativeTriggerHash == triggerNameHash_radioTower)
        {
            if (checkNarrativeTrigger(TRIGGER_RADIO_TOWER_ENABLED))
            {
                return;
            }
            activateNarrativeTrigger(TRIGGER_RADIO_TOWER_ENABLED, true);
            NarrativeManager.queueNarrativeVoiceLine("_non_quest_radio_tower_activation");
            return;
        }
        if (narrativeTriggerHash == triggerNameHash_emergencyRepairs)
        {
            if (checkNarrativeTrigger(TRIGGER_EMERGENCY_REPAIRS))
            {
                return;
            }
            activateNarrativeTrigger(TRIGGER_EMERGENCY_REPAIRS, true);
            NarrativeManager.queueNarrativeVoiceLine("_non_quest_station_emergency_repairs_complete");
            return;
        }
        if (narrativeTriggerHash == triggerNameHash_firstRobotSoldd)
        {
            if (checkNarrativeTrigger(TRIGGER_FIRST_ROBOT_SOLD))
            {
                return;
            }
            activateNarrativeTrigger(TRIGGER_FIRST_ROBOT_SOLD, true);
            NarrativeManager.queueNarrativeVoiceLine("_non_quest_first_robot_sale");
            return;
        }
        Debug.LogError("UNHANDLED NATIVE NARRATIVE TRIGGER!");
    }

    public NarrativeSystem()
    {
    }

    /// <summary>
    /// Replaces any earlier instance. The savegame triggers must be loaded before the recipes are
    /// scanned, because an already-active trigger keeps its recipe visible.
    /// </summary>
    public static void Init(CubeSavegame.NarrativeData data)
    {
        // create object
        singleton = new NarrativeSystem();
        singleton.initFromSavegame(data);

        // register items hidden by narrative task triggers
        {
            Dictionary<ulong, CraftingRecipe>.ValueCollection templateCol = ItemTemplateManager.getAllCraftingRecipes().Values;
            foreach (CraftingRecipe cr in templateCol)
            {
                if (!cr.isHiddenByNarrativeTrigger)
                {
                    continue;
                }
                if (singleton.dict_activatedTriggers.ContainsKey(GameRoot.generateStringHash64(cr.narrativeTrigger)))
                {
                    continue;
                }
                // item wasn't activated yet
                singleton.dict_hiddenCraftingRecipes.Add(cr.id, cr);
            }
        }

        // quests
        singleton.narrativeQuestSystem.Init(data.questSystemData);
    }

    public static void Destroy()
    {
        NarrativeSystem.singleton = null;
    }

    /// <summary>
    /// Like activateNarrativeTrigger, this reads singleton without a null check, so Init must have
    /// run first.
    /// </summary>
    public static bool isCraftingRecipeHidden(CraftingRecipe cr)
    {
        return singleton.dict_hiddenCraftingRecipes.ContainsKey(cr.id);
    }

    /// <summary>
    /// If the trigger is already present the method returns early, so a second call only logs an
    /// optional warning.
    /// </summary>
    public static void activateNarrativeTrigger(string triggerName, bool hideWarning = false)
    {
        ulong triggerNameHash = GameRoot.generateStringHash64(triggerName);
        if (singleton.dict_activatedTriggers.ContainsKey(triggerNameHash))
        {
            if (!hideWarning)
            {
                Debug.LogWarning("NarrativeSystem.activateNarrativeTrigger: trigger (" + triggerName + ") activated twice!");
            }
            return;
        }
        singleton.dict_activatedTriggers.Add(triggerNameHash, triggerName);

        // check for "dependent" stuff...
        List<CraftingRecipe> revealedCraftingRecipes = new List<CraftingRecipe>();

        // check for revealed crafting recipes
        foreach (CraftingRecipe cr in singleton.dict_hiddenCraftingRecipes.Values)
        {
            // Matching recipes are collected first and removed afterwards, because removing from a
            // Dictionary while enumerating its Values throws.
            if (cr.narrativeTriggerHash != triggerNameHash)
            {
                continue;
            }
            revealedCraftingRecipes.Add(cr);
        }

        // remove revealed items from "hidden" dicts...
        foreach (CraftingRecipe cr in revealedCraftingRecipes)
        {
            singleton.dict_hiddenCraftingRecipes.Remove(cr.id);
        }

        // update UI if necessary
        if (revealedCraftingRecipes.Count > 0)
        {
            // The crafting UI is refreshed only when at least one recipe became visible.
            CraftingFrame.refreshVisibleRecipesCallback();
        }
    }

    public static bool checkNarrativeTrigger(string triggerName)
    {
        // Unlike the other accessors, this one tolerates a missing instance and reports every
        // trigger as inactive.
        if (singleton == null)
        {
            return false;
        }
        ulong triggerNameHash = GameRoot.generateStringHash64(triggerName);
        return singleton.dict_activatedTriggers.ContainsKey(triggerNameHash);
    }

    /// <summary>
    /// A task requirement is a trigger name, so the requirement is met once that trigger is active.
    /// </summary>
    public static bool validateTaskRequirements(string narrativeTaskString)
    {
        return checkNarrativeTrigger(narrativeTaskString);
    }

    /// <summary>
    /// Returns null before Init and after Destroy.
    /// </summary>
    public static NarrativeQuestSystem getQuestSystem()
    {
        if (singleton == null)
        {
            // ???
            return null;
        }

        return singleton.narrativeQuestSystem;
    }

    private void initFromSavegame(CubeSavegame.NarrativeData narrativeData)
    {
        foreach (KeyValuePair<ulong, string> kvp in narrativeData.dict_activatedTriggers)
        {
            // Dictionary.Add throws on a repeated key. This runs once, from Init, on a fresh
            // instance.
            dict_activatedTriggers.Add(kvp.Key, kvp.Value);
        }
    }

    /// <summary>
    /// Uses Add to fill the given dictionary, so that dictionary must not already hold any of the
    /// active trigger hashes.
    /// </summary>
    public static void populateSavegame(CubeSavegame.NarrativeData narrativeData)
    {
        // trigger dict
        foreach (KeyValuePair<ulong, string> kvp in singleton.dict_activatedTriggers)
        {
            narrativeData.dict_activatedTriggers.Add(kvp.Key, kvp.Value);
        }

        // quests
        singleton.narrativeQuestSystem.toSavegame(narrativeData.questSystemData);
    }

    public static NarrativeSystem singleton = null;
}

/// <summary>
/// The Key indices set the field order in the MessagePack payload, so changing them breaks reading
/// events serialized with the old indices.
/// </summary>
[MessagePackObject(false)]
public class NarrativeSystemUnlockTriggerEvent : GameRoot.LockstepEvent
{
    [Key(0)]
    public ulong characterHash;

    [Key(1)]
    public string triggerName;

    [Key(2)]
    public bool hideDuplicateWarning;

    public NarrativeSystemUnlockTriggerEvent(ulong characterHash, string triggerName, bool hideDuplicateWarning = false)
    {
        this.characterHash = characterHash;
        this.triggerName = triggerName;
        this.hideDuplicateWarning = hideDuplicateWarning;
    }

    public override void processEvent()
    {
        // An unknown character hash drops the event with a warning and leaves the trigger
        // inactive.
        if (CharacterManager.getByUsernameHash(this.characterHash) == null)
        {
            // ???
            Debug.LogWarning("NarrativeSystemUnlockTriggerEvent: missing character hash \"" + this.characterHash.ToString() + "\"");
            return;
        }
        NarrativeSystem.activateNarrativeTrigger(this.triggerName, this.hideDuplicateWarning);
    }
}
