/*
 * Holds the managed side of research progress in one static instance: which templates are
 * finished, available or still blocked by dependencies, how many levels of each endless research
 * are done, and what is being researched now. Init builds that state from a savegame and the
 * template dictionary, checks the graph and registers finished work with the native research
 * manager. Lockstep events call startResearch and pauseActiveResearch;
 * checkNativeForFinishedResearch polls native progress, and on completion finishCurrentResearch
 * moves the template between sets, applies its unlocks and notifies UI and other systems.
 * populateSavegame writes the same state back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RENMETIX;
using UnityEngine;

public class ResearchSystem
{
    /// <summary>
    /// Indexed by mining hardness level 0 to 24; filled at the end of Init.
    /// </summary>
    private HashId[] miningHardnessLevelUnlockIds;
    /// <summary>
    /// Holds every id from miningHardnessLevelUnlockIds, all 25, regardless of the unlocked level.
    /// </summary>
    private HashSet<HashId> miningHardnessLevelUnlocks;
    /// <summary>
    /// Replaced on each Init; isJetpackUnlocked and isFinished tolerate it being null, while the
    /// other accessors use it directly.
    /// </summary>
    private static ResearchSystem singleton;
    /// <summary>
    /// Null when nothing is being researched.
    /// </summary>
    private ResearchTemplate currentResearch;
    /// <summary>
    /// Id of a research that should complete without native progress; 0 means none.
    /// </summary>
    private ulong nextResearchIdToSkipForTutorial;
    /// <summary>
    /// Incremented once per completed research.
    /// </summary>
    private int completedResearchUpdateCounter;
    private bool jetpackIsUnlocked;
    private int unlockedMiningHardnessLevel;
    private bool researchSystemIsUnlocked;

    private Dictionary<ulong, ResearchTemplate> dict_availableResearch = new Dictionary<ulong, ResearchTemplate>();
    private Dictionary<ulong, ResearchTemplate> dict_unavailableResearch = new Dictionary<ulong, ResearchTemplate>();
    private Dictionary<ulong, ResearchTemplate> dict_finishedResearch = new Dictionary<ulong, ResearchTemplate>();
    private Dictionary<ulong, int> dict_amountOfCompletedEndlessLevels = new Dictionary<ulong, int>();
    /// <summary>
    /// Fixed-point value where 10000 means a factor of 1.0; 7500 would make
    /// getMiningDrillSpeedMultiplier return 0.75.
    /// </summary>
    private long miningTimeMultiplier_fpm = 10000L;
    /// <summary>
    /// Terrain block type ids the ore scanner may show.
    /// </summary>
    private HashSet<ulong> hs_tbtOreScannerUnlocks = new HashSet<ulong>();
    /// <summary>
    /// Same fixed-point scale as miningTimeMultiplier_fpm; 10000 leaves speed unchanged.
    /// </summary>
    private long jetpackSpeedMultiplier_fpm = 10000L;
    /// <summary>
    /// Scratch list for refreshAvailableResearch, cleared before and after each use.
    /// </summary>
    private List<ResearchTemplate> _list_templatesToRemove = new List<ResearchTemplate>();

    #region Native Functions


    /// <summary>
    /// Tells native which template is active, with 0 meaning none, and how many endless levels it
    /// already has.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "researchManager_registerActiveResearchFromManaged")]
    public static extern void researchManager_registerActiveResearchFromManaged(ulong researchTemplateId, int amountOfCompletedEndlessResearch);

    [DllImport("FoundryNative", EntryPoint = "researchManager_checkActiveResearchComplete")]
    public static extern IOBool researchManager_checkActiveResearchComplete();

    [DllImport("FoundryNative", EntryPoint = "researchManager_postProcessResearchComplete")]
    public static extern void researchManager_postProcessResearchComplete(ulong researchTemplateId);

    [DllImport("FoundryNative", EntryPoint ="researchManager_getProgressForUI")]
    public static extern float researchManager_getProgressForUI(ulong researchTemplateId);

    /// <summary>
    /// Registers a template id with a completed level count, so native knows about work finished in
    /// earlier sessions.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "researchManager_ensureResearchedRTExistsInNative")]
    public static extern void researchManager_ensureResearchedRTExistsInNative(ulong id, uint amountCompleted);

    #endregion

    #region Init

    /// <summary>
    /// Called when a new savegame should be loaded
    /// </summary>
    public static void Init(CubeSavegame savegame)
    {
        // Must be assigned before initFromSavegame, which writes into this instance's fields.
        singleton = new ResearchSystem();

        // 1. Initialize from savegame
        initFromSavegame(savegame.researchData);

        // 2. Check research templates for errors

        researchDataValidation();

        // 3. Prepare data

        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in ItemTemplateManager.getResearchTemplateDictionary())
        {

            // unfinished regular researches go to available research dictionary
            if (kvp.Value._isEndlessResearch() || !isFinished(kvp.Value))
            {
                // Endless templates always become candidates because finishing a level never
                // removes them from the available set; regular ones only while unfinished.
                // isFinished can be used here because the finished set was loaded above.
                singleton.dict_availableResearch.Add(kvp.Key, kvp.Value);
            }

            // check for unlocks and unlocked research
            if (kvp.Value.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.UNLOCKS_JETPACK) && kvp.Value.isResearched())
            {
                // Jetpack and ore scanner unlocks are rebuilt from researched templates rather
                // than read from the savegame.
                singleton.jetpackIsUnlocked = true;
            }

            if(kvp.Value.list_oreScannerTbtUnlocks.Count > 0 && kvp.Value.isResearched())
            {
                foreach (TerrainBlockType tbt in kvp.Value.list_oreScannerTbtUnlocks)
                {
                    singleton.hs_tbtOreScannerUnlocks.Add(tbt.id);
                }
            }
        }

        // sort research templates into available dictionary and unavailable dictionary

        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in singleton.dict_availableResearch)
        {
            // Candidates failing the dependency check are copied to the unavailable set and
            // removed from the available set in a later pass, because a dictionary cannot be
            // modified while it is being enumerated.
            if (!singleton.checkForResearchDependencies(kvp.Value))
            {
                singleton.dict_unavailableResearch.Add(kvp.Key, kvp.Value);
            }
        }

        // remove unavailable researches from available research

        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in singleton.dict_unavailableResearch)
        {
            if (singleton.dict_availableResearch.ContainsKey(kvp.Key))
            {
                singleton.dict_availableResearch.Remove(kvp.Key);
            }
        }

        // Both multipliers are derived from the finished set, so they must run after it is loaded.
        singleton.refreshMiningDrillTimeMultiplier();
        singleton.refreshJetpackSpeedMultiplier();

        // check for flagged ore as always unlocked

        foreach (TerrainBlockType tbt in ItemTemplateManager.getAllTerrainTemplates().Values)
        {
            if(tbt.unlockedForOreScannerByDefault)
            {
                singleton.hs_tbtOreScannerUnlocks.Add(tbt.id);
            }
        }

        // Native: Ensure that all researches with at least one completed level are registered

        foreach (ResearchTemplate researchTemplate in singleton.dict_finishedResearch.Values)
        {
            // Regular research is registered with a count of 1.
            researchManager_ensureResearchedRTExistsInNative(researchTemplate.id, 1);
        }

        // Native: Ensure that all endless researches with at least one completed level are registered

        foreach (KeyValuePair<ulong, int> kvp in singleton.dict_amountOfCompletedEndlessLevels)
        {
            researchManager_ensureResearchedRTExistsInNative(kvp.Key, (uint)kvp.Value);
        }

        // Builds ids MiningHardnessLevel_0 to MiningHardnessLevel_24, indexed by level.
        singleton.miningHardnessLevelUnlockIds = new HashId[25];
        singleton.miningHardnessLevelUnlocks = new HashSet<HashId>();
        for (int i = 0; i < 25; i++)
        {
            HashId hashId = new HashId($"MiningHardnessLevel_{i}");
            singleton.miningHardnessLevelUnlockIds[i] = hashId;
            singleton.miningHardnessLevelUnlocks.Add(hashId);
        }
    }

    /// <summary>
    /// Called after the first frame
    /// </summary>
    public static void InitPostProcess(CubeSavegame savegame)
    {
        // On a first start with the tutorial skipped, queues a lockstep start of the emergency
        // beacon research with skipForTutorial set, so the next checkNativeForFinishedResearch
        // finishes it without sound or notification.
        if (savegame.isFirstGameStart && savegame.skipTutorial)
        {
            ResearchTemplate researchEmergencyBeacon = ItemTemplateManager.getResearchTemplateById("_base_emergency_beacon");
            if (researchEmergencyBeacon != null)
            {
                GameRoot.addLockstepEvent(new StartResearchEvent(researchEmergencyBeacon.id, true));
            }
        }
    }
    #endregion

    #region Research
    /// <summary>
    /// Starts researching on a research template once
    /// </summary>
    /// <param name="rt">Template</param>
    /// <param name="skipForTutorial">Should this research be skipped for the tutorial</param>
    public static void startResearch(ResearchTemplate rt, bool skipForTutorial)
    {
        if (rt.isInternal)
        {
            Debug.LogWarning("Tried to start internal research - not allowed.");
            return;
        }
        // Only one research runs at a time; the active one must be paused first, as
        // StartResearchEvent does.
        if (singleton.currentResearch != null)
        {
            return;
        }
        // Blocked, already finished regular and unknown templates are not in the available set and
        // are ignored without a message.
        if (!singleton.dict_availableResearch.ContainsKey(rt.id))
        {
            return;
        }

        singleton.currentResearch = rt;

        if (skipForTutorial)
        {
            // Marks this id so checkNativeForFinishedResearch finishes it without waiting for
            // native progress.
            singleton.nextResearchIdToSkipForTutorial = rt.id;
        }
    }
    /// <summary>
    /// Switch to another research task
    /// </summary>
    public static void pauseActiveResearch()
    {

        if (singleton.currentResearch == null)
        {
            return;
        }

        // Only the managed reference is cleared; this method makes no native call.
        singleton.currentResearch = null;
    }

    /// <summary>
    /// Called when a research task finishes
    /// </summary>
    private void finishCurrentResearch(bool skipForTutorial)
    {

        if (currentResearch == null)
        {
            return;
        }

        if(skipForTutorial)
        {
            // Clears the tutorial marker once it has been used.
            nextResearchIdToSkipForTutorial = 0;
        }

        bool showInfoDbUpdates = true;
        // regular, finite research
        if (!currentResearch._isEndlessResearch())
        {
            // A regular research leaves the available set and joins the finished set; Add throws
            // if the id is already finished.
            dict_availableResearch.Remove(currentResearch.id);
            dict_finishedResearch.Add(currentResearch.id, currentResearch);

            // Native: Call native to trigger processing which needs to run, after the research is done on the managed side.

            researchManager_postProcessResearchComplete(currentResearch.id);

            // A regular template that is a manual step of an endless research also counts as one
            // level of that endless template; getRequiredSciencePackInputCount later subtracts
            // these manual levels when scaling the cost.
            if (currentResearch._isManualEndlessResearch() && currentResearch.manualEndlessResearchTemplate != null)
            {
                if (!dict_amountOfCompletedEndlessLevels.ContainsKey(currentResearch.manualEndlessResearchTemplate.id))
                {
                    dict_amountOfCompletedEndlessLevels.Add(currentResearch.manualEndlessResearchTemplate.id, 1);
                }
                else
                {
                    dict_amountOfCompletedEndlessLevels[currentResearch.manualEndlessResearchTemplate.id] += 1;
                }
            }
            FoundryParadoxWrapper.sendTechResearched(currentResearch.identifier, 1);
        }
        else
        // endless research
        {
            // Endless research stays available and only its level count grows, e.g. from 2 to 3.
            if (!dict_amountOfCompletedEndlessLevels.ContainsKey(currentResearch.id))
            {
                dict_amountOfCompletedEndlessLevels.Add(currentResearch.id, 1);
            }
            else
            {
                dict_amountOfCompletedEndlessLevels[currentResearch.id] += 1;
            }


            // Native: Call native to trigger processing for endless. Do this each time the research is progressed, not just once.
            researchManager_postProcessResearchComplete(currentResearch.id);

            // Info database unlocks are shown only for the first completed level of an endless
            // research.
            if(dict_amountOfCompletedEndlessLevels[currentResearch.id] != 1)
            {
                showInfoDbUpdates = false;
            }

            FoundryParadoxWrapper.sendTechResearched(currentResearch.identifier, dict_amountOfCompletedEndlessLevels[currentResearch.id]);
        }

        // unlock global infodbs
        if (showInfoDbUpdates)
        {
            foreach (InfoDatabaseTemplate idbt in currentResearch.list_infoDbUnlocks)
            {
                GameRoot._unlockGlobalInfoDbMessageFromSimulation(idbt);
            }
        }

        // Moves any unavailable templates whose dependencies now pass into the available set.
        refreshAvailableResearch();

        // Kept because currentResearch is cleared before the notifications and callbacks below,
        // which still need the completed template.
        ResearchTemplate completedResearchTemplate = currentResearch;

        currentResearch = null;

        // Tutorial skips complete silently: no sound and no notification.
        if (!skipForTutorial)
        {
            AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_researchComplete);
        }

        completedResearchUpdateCounter++;

        if (!skipForTutorial)
        {
            NotificationManager_ResearchComplete.queueResearchCompleteNotification(completedResearchTemplate);
        }
        // These refreshes run after currentResearch is null, so they see no active research.
        ResearchFrameManager.triggerCurrentResearchRefresh();
        ResearchFrameManager.triggerRefreshForFinishedResearch(completedResearchTemplate.id);
        CraftingFrame.refreshVisibleRecipesCallback();
        SkyPlatformFrame.onResearchComplete();
        SkyPlatformFrame.refreshGraphVisibilityBasedOnResearchUnlocks(false);
        NarrativeSystem.getQuestSystem().onResearchCompleteCallback();

        // Applies the template's gameplay effects last, after state and UI updates.
        onResearchFinished(completedResearchTemplate);
    }

    /// <summary>
    /// Refreshes currently available research for display on the Research Hub
    /// </summary>
    private static void refreshAvailableResearch()
    {

        // Templates to move are collected first and removed afterwards, because removing from
        // dict_unavailableResearch while enumerating it would throw; adding to the other
        // dictionary inside the loop is allowed.
        singleton._list_templatesToRemove.Clear();
        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in singleton.dict_unavailableResearch)
        {
            if (singleton.checkForResearchDependencies(kvp.Value))
            {
                singleton._list_templatesToRemove.Add(kvp.Value);

                singleton.dict_availableResearch.Add(kvp.Key, kvp.Value);
            }
        }
        foreach (ResearchTemplate rt in singleton._list_templatesToRemove)
        {
            singleton.dict_unavailableResearch.Remove(rt.id);
        }
        singleton._list_templatesToRemove.Clear();
    }

    /// <summary>
    /// Callback when research is finished.
    /// </summary>
    /// <param name="rt"> The research template of which research is finished.</param>
    private static void onResearchFinished(ResearchTemplate rt)
    {
        // Inventory and crafting speed increases are applied on each call, so every finished
        // template adds its amount once.
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.INVENTORY_SIZE))
        {
            CharacterManager.increasePlayerInventorySizeByResearch(rt.inventorySize_additionalInventorySlots);
        }

        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.CHARACTER_CRAFTING_SPEED))
        {
            CharacterManager.increasePlayerCharacterCraftingSpeedByResearch(rt.characterCraftingSpeed_additionalDecrementPercentage_fpm);
        }

        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_DRILL_SPEED))
        {
            singleton.refreshMiningDrillTimeMultiplier();
        }

        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.UNLOCKS_JETPACK))
        {
            singleton.jetpackIsUnlocked = true;
        }

        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_HARDNESS))
        {
            // Keeps the highest level seen: with level 5 unlocked, finishing a level 3 template
            // leaves 5.
            singleton.unlockedMiningHardnessLevel = Math.Max(singleton.unlockedMiningHardnessLevel, rt.miningHardness_unlockedLevel);
        }

        if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.JETPACK_SPEED))
        {
            singleton.refreshJetpackSpeedMultiplier();
        }

        // The HashSet ignores ids that are already present.
        if(rt.list_oreScannerTbtUnlocks.Count > 0)
        {
            foreach(TerrainBlockType tbt in rt.list_oreScannerTbtUnlocks)
            {
                singleton.hs_tbtOreScannerUnlocks.Add(tbt.id);
            }
        }

        if (rt.list_craftingUnlocks.Count > 0)
        {
            foreach (CraftingRecipe craftingRecipe in rt.list_craftingUnlocks)
            {
                NativeWrapper.templateManager_setCraftingRecipeUnlockedState(craftingRecipe.id, IOBool.iotrue);
            }
            // After the recipes are unlocked natively, the local character's craftable counts are
            // refreshed if a client character exists.
            Character characterToEdit = GameRoot.getClientCharacter();
            if (characterToEdit != null)
            {
                Character.character_triggerManualMaxCraftableRefresh(characterToEdit.usernameHash);
            }
        }

        // Raised after all effects are applied, so handlers see the updated state.
        GameRoot.World.Events.Trigger<OnResearchFinished>(new OnResearchFinished { research = rt }, false);
    }

    /// <summary>
    /// Checks if the player has already begun the research phase with any input given.
    /// </summary>
    public static bool checkIfResearchHasAnySciencePacksConsumed(ResearchTemplate researchTemplate)
    {
        // Skips the native call once exit to the main menu has been requested.
        if (GameRoot.ExitToMainMenuCalled)
        {
            return false;
        }
        // Any partial progress, however small, counts as started.
        return researchManager_getProgressForUI(researchTemplate.id) > 0.0f;
    }

    /// <summary>
    /// Returns the amount of current endless researches for the given research template
    /// </summary>
    public static int getEndlessResearchLevel(ulong researchTemplateId)
    {
        // Ids with no recorded level return 0.
        if (singleton.dict_amountOfCompletedEndlessLevels.TryGetValue(researchTemplateId, out int endlessResearchLevel))
        {
            return endlessResearchLevel;
        }

        return 0;
    }

    public static int getRequiredSciencePackInputCount(ResearchTemplate rt, int amountOfCompletedEndlessLevel, ulong itemTemplateId)
    {

        // Returns 0 for items the template does not consume.
        if (!rt.input.ContainsKey(itemTemplateId))
        {
            return 0;
        }

        if (!rt._isEndlessResearch())
        {
            return rt.input[itemTemplateId];
        }
        else
        {
            // Each endless level beyond the manual ones adds half the base input, at least 1. With
            // base 10, 2 manual levels and 5 completed levels, 3 extra levels give 10 + 3 × 5 =
            // 25; with base 1, integer 1 / 2 is 0, so each extra level adds 1.
            int amountOfNonManualResearchesCompleted = Mathf.Max(0, amountOfCompletedEndlessLevel - rt.endlessResearch_amountOfManualEndlessResearches);
            return rt.input[itemTemplateId] + amountOfNonManualResearchesCompleted * Math.Max(1, rt.input[itemTemplateId] / 2);
        }
    }

    /// <summary>
    /// Exposed to OreScanner features allowing ores to be scanned.
    /// </summary>
    public static HashSet<ulong> getUnlockedOres()
    {
        // Returns the set itself, not a copy.
        return singleton.hs_tbtOreScannerUnlocks;
    }

    /// <summary>
    /// Exposed to mining systems so drilling speed can be calculated.
    /// </summary>
    public static float getMiningDrillSpeedMultiplier()
    {
        // Converts the fixed-point value: 10000 gives 1.0, 6000 gives 0.6.
        return singleton.miningTimeMultiplier_fpm / 10000f;
    }
    #region Jetpack related
    public static bool isJetpackUnlocked()
    {
        // uninitialised
        if (singleton == null)
        {
            // Can be queried before Init and answers false then.
            return false;
        }
        return singleton.jetpackIsUnlocked;
    }

    public static float getJetpackSpeedMultiplier()
    {
        return singleton.jetpackSpeedMultiplier_fpm / 10000f;
    }
    #endregion

    /// <summary>
    /// Exposed to mining systems, this value determines what type of hardness a CTB can have
    /// </summary>
    public static int getUnlockedMiningHardnessLevel()
    {
        // does not rely on research system.
        if (GameRoot.IsDebugMode)
        {
            // 24 is the highest index of miningHardnessLevelUnlockIds.
            return 24;
        }

        return singleton.unlockedMiningHardnessLevel;
    }

    public static HashId getMiningHardnessLevelUnlockId(int unlockLevel)
    {
        // Only the upper end is clamped, so level 30 returns the id for level 24.
        unlockLevel = Math.Min(unlockLevel, 24);
        return singleton.miningHardnessLevelUnlockIds[unlockLevel];
    }

    public static HashSet<HashId> getMiningHardnessLevelUnlocks()
    {
        return singleton.miningHardnessLevelUnlocks;
    }

    #region Research System 
    /// <summary>
    /// Returns if the research system can be opened and used
    /// </summary>
    public static bool isResearchSystemUnlocked()
    {
        return singleton.researchSystemIsUnlocked;
    }

    /// <summary>
    /// Makes the Research System and Hub available to the player
    /// </summary>
    public static void enableResearchSystem()
    {
        singleton.researchSystemIsUnlocked = true;
        // The flag is written back by populateSavegame.
        GameRoot.enableResearchSystemPanel();
    }
    #endregion

    #endregion

    #region Converters
    private void refreshMiningDrillTimeMultiplier()
    {
        // Only the smallest multiplier among finished research applies; effects do not stack.
        long minFpm = 10000L; // 10000 fpm = 100% -> no changes.

        // Scans all finished research each time, so completion order does not matter: with 8000
        // and 6000 finished, the result is 6000, i.e. 0.6.
        foreach(ResearchTemplate rt in dict_finishedResearch.Values)
        {
            if(rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_DRILL_SPEED))
            {
                minFpm = Math.Min(minFpm, rt.miningDrillSpeed_miningTimeMultiplier_fpm);
            }            
        }

        singleton.miningTimeMultiplier_fpm = minFpm;
    }

    public static float getMiningDrillSpeedPercentage()
    {
        // Turns the time multiplier into a speed percentage: 0.6 gives (1 - 0.6) × 100 + 100 =
        // 140, and 1.0 gives 100.
        return (1.0f - getMiningDrillSpeedMultiplier()) * 100.0f + 100.0f;
    }

    #endregion

    #region Validators
    public static bool validateResearchRequirementTask(ResearchTemplate rt)
    {
        // Looks only at the finished set, which finishCurrentResearch fills with regular templates
        // only.
        return singleton.dict_finishedResearch.ContainsKey(rt.id);
    }
    #endregion

    #region Sernative Bridge
    /// <summary>
    /// Called right after setting up the ResearchSystem to pass current research status to native
    /// 
    /// Always mind to call SimUpdate at least once in each frame as soon as possible when using this!
    /// </summary>
    public static void passCurrentResearchToNative()
    {
        // Sends 0 and 0 when idle; otherwise the active id and its completed endless level.
        researchManager_registerActiveResearchFromManaged(singleton.currentResearch == null ? 0 : singleton.currentResearch.id,
            singleton.currentResearch == null ? 0 : getEndlessResearchLevel(singleton.currentResearch.id));
    }

    public static void checkNativeForFinishedResearch()
    {
        bool skipForTutorial = false;

        // A tutorial skip applies only while the marked research is the active one; otherwise
        // native completion alone decides.
        if (singleton.nextResearchIdToSkipForTutorial > 0)
        {
            if (singleton.currentResearch != null)
            {
                if (singleton.currentResearch.id == singleton.nextResearchIdToSkipForTutorial)
                {
                    skipForTutorial = true;
                }
            }
        }

        // The native check is on the left of the OR, so it runs on every call, even when skipping.
        if (researchManager_checkActiveResearchComplete() == IOBool.iotrue || skipForTutorial)
        {
            singleton.finishCurrentResearch(skipForTutorial);
        }
    }

    private void refreshJetpackSpeedMultiplier()
    {
        long increasedByPercentage_fpm = 0;
        // Unlike the drill multiplier, jetpack increases from all finished templates are summed,
        // then scaled by FixedPointMath.fpm_div with 1000000 and added to the 10000 base.
        foreach (ResearchTemplate rt in dict_finishedResearch.Values)
        {
            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.JETPACK_SPEED))
            {
                increasedByPercentage_fpm += rt.jetpackSpeed_speedIncreasmentPercent_fpm;
            }
        }
        singleton.jetpackSpeedMultiplier_fpm = 10000L + (FixedPointMath.fpm_div(increasedByPercentage_fpm, 1000000L));
    }

    /// <summary>
    /// Returns if a research is currently active/being researched
    /// </summary>
    public static bool isAnyResearchActive()
    {
        if (singleton.currentResearch == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks if the given template is already finished or not.
    /// For endless researches only checks if any level has been completed yet.
    /// </summary>
    /// <param name="endlessResearchLevel"> If endlessResearchLevel is larger than 0, and our template is endless research, check if the current endlessResearchLevel is larger than or equal to the incoming endlessResearchLevel.</param>
    public static bool isFinished(ResearchTemplate template, int endlessResearchLevel = -1)
    {
        if (singleton == null)
        {
            Debug.LogWarning("ResearchSystem.isFinished is called before initialization.");
            return false;
        }
        if (template._isEndlessResearch())
        {
            int currentEndlessResearchLevel = getEndlessResearchLevel(template.id);
            // For endless templates, a level of 0 or below asks whether any level is done;
            // otherwise the completed count must reach it, so with 3 done, asking for 3 gives true
            // and asking for 5 gives false.
            if (endlessResearchLevel <= 0)
            {
                return currentEndlessResearchLevel > 0;
            }
            else
            {
                return currentEndlessResearchLevel >= endlessResearchLevel;
            }
        }
        else
        {
            return singleton.dict_finishedResearch.ContainsKey(template.id);
        }
    }

    public bool checkForResearchDependencies(ResearchTemplate rt)
    {

        // Each consumed item needs at least one researched character crafting recipe; the flag
        // turns true when one is found, so an item with no recipes makes the template unavailable.
        foreach (ulong i in rt.input.Keys)
        {
            List<CraftingRecipe> crafts = ItemTemplateManager.getCharacterCraftingRecipeForItemTemplate(ItemTemplateManager.getItemTemplate(i));

            bool foundOnlyUnresearchedRequirements = false;

            foreach (CraftingRecipe c in crafts)
            {
                if (c.isResearched())
                {
                    foundOnlyUnresearchedRequirements = true;
                    break;
                }
            }

            if (!foundOnlyUnresearchedRequirements)
            {
                return false;
            }
        }
        // Every listed dependency must be researched; an endless dependency only logs a warning
        // and is still checked.
        foreach (ResearchTemplate r in rt.list_researchDependencies)
        {
            if (r._isEndlessResearch())
            {
                Debug.LogWarning("Endless research not supported as dependency.");
            }
            if (!r.isResearched())
            {
                return false;
            }
        }
        return true;
    }

    public static Dictionary<ulong, ResearchTemplate> getAvailableResearchTemplateDictionary()
    {
        return singleton.dict_availableResearch;
    }


    public static Dictionary<ulong, ResearchTemplate> getUnavailableResearchTemplateDictionary()
    {
        return singleton.dict_unavailableResearch;
    }

    public static Dictionary<ulong, ResearchTemplate> getFinishedResearchTemplateDictionary()
    {
        return singleton.dict_finishedResearch;
    }

    public static ResearchTemplate getActiveResearch()
    {
        return singleton.currentResearch;
    }

    public static float getProgressForUI(ResearchTemplate researchTemplate)
    {
        if (researchTemplate == null)
        {
            return 0.0f;
        }
        // Returns 0 during exit to the main menu without calling native.
        if (GameRoot.ExitToMainMenuCalled)
        {
            return 0.0f;
        }
        // Finished regular research reports full progress without asking native.
        if (singleton.dict_finishedResearch.ContainsKey(researchTemplate.id))
        {
            return 1.0f;
        }
        return researchManager_getProgressForUI(researchTemplate.id);
    }

    #endregion

    #region Savegames

    public static void initFromSavegame(CubeSavegame.ResearchData data)
    {
        // Saved ids unknown to the template manager are skipped.
        foreach (long id in data.list_researchedTechnology)
        {
            ResearchTemplate rt = ItemTemplateManager.getResearchTemplateById((ulong)id);

            if (rt != null)
            {
                singleton.dict_finishedResearch.Add(rt.id, rt);
            }
        }

        foreach(KeyValuePair<long, int> kvp in data.dict_endlessResearchLevels)
        {
            // The save stores ids as signed longs; casting back to ulong keeps the bit pattern, so
            // round trips through populateSavegame keep ids unchanged.
            singleton.dict_amountOfCompletedEndlessLevels.Add((ulong)kvp.Key, kvp.Value);
        }

        singleton.currentResearch = ItemTemplateManager.getResearchTemplateById((ulong)data.currentlyResearchingTemplateId);

        singleton.researchSystemIsUnlocked = data.researchSystemIsUnlocked;

        // The hardness level is restored from the save rather than recomputed from finished
        // research.
        singleton.unlockedMiningHardnessLevel = data.unlockedMiningHardnessLevel;

        singleton.nextResearchIdToSkipForTutorial = data.nextResearchIdToSkipForTutorial;
    }

    public static void populateSavegame(ref CubeSavegame savegame)
    {
        // Appends to the savegame's collections, so they are expected to start empty; a key
        // already present in dict_endlessResearchLevels would make Add throw.
        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in singleton.dict_finishedResearch)
        {
            savegame.researchData.list_researchedTechnology.Add((long)kvp.Value.id);
        }

        if (singleton.currentResearch != null)
        {
            savegame.researchData.currentlyResearchingTemplateId = (long)singleton.currentResearch.id;
        }
        else
        {
            // 0 marks no active research.
            savegame.researchData.currentlyResearchingTemplateId = 0;
        }

        foreach (KeyValuePair<ulong, int> kvp in singleton.dict_amountOfCompletedEndlessLevels)
        {
            savegame.researchData.dict_endlessResearchLevels.Add((long)kvp.Key, kvp.Value);
        }

        savegame.researchData.researchSystemIsUnlocked = singleton.researchSystemIsUnlocked;

        savegame.researchData.unlockedMiningHardnessLevel = singleton.unlockedMiningHardnessLevel;

        savegame.researchData.nextResearchIdToSkipForTutorial = singleton.nextResearchIdToSkipForTutorial;
    }
    /// <summary>
    /// used to checking the research graph from sernative side for errors on start
    /// </summary>
    public static bool researchDataValidation()
    {
        // Runs four checks in order: null templates and duplicate identifiers return false at
        // once, duplicated dependencies only log warnings, and cycles make the final result false.
        bool graphIsInvalid = false;

        // Check for NULL templates
        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in ItemTemplateManager.getResearchTemplateDictionary())
        {
            if (kvp.Value == null)
            {
                Debug.LogError("Null ResearchTemplate with ID: " + kvp.Key);
                graphIsInvalid = true;
            }
        }

        if (graphIsInvalid) return !graphIsInvalid;

        // check for duplicated IDs

        bool duplicatedIdentifierFound = false;

        List<string> addedIdentifiers = new List<string>();

        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in ItemTemplateManager.getResearchTemplateDictionary())
        {
            // Identifiers are compared as strings, independent of the numeric dictionary keys.
            if (addedIdentifiers.Contains(kvp.Value.identifier))
            {
                duplicatedIdentifierFound = true;
                Debug.LogError("Duplicate ResearchTemplate inserted into research template dictionary with id " + kvp.Key + " and named: " + kvp.Value.identifier);
            }
            else
            {
                addedIdentifiers.Add(kvp.Value.identifier);
            }
        }

        if (duplicatedIdentifierFound) return !duplicatedIdentifierFound;

        // check duplicated dependencies in research dependencies

        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in ItemTemplateManager.getResearchTemplateDictionary())
        {
            // Warns when a direct dependency is also a dependency of another direct dependency,
            // e.g. C requiring A and B while B requires A; this looks one layer deep and logs at
            // most one warning per root.
            ResearchTemplate rootTemplate = kvp.Value;
            List<ResearchTemplate> checkup = new List<ResearchTemplate>();

            List<ResearchTemplate> firstLayerDependencies = new List<ResearchTemplate>(rootTemplate.list_researchDependencies);

            foreach (ResearchTemplate dependency in firstLayerDependencies)
            {
                checkup.AddRange(dependency.list_researchDependencies);
            }

            while (checkup.Count > 0)
            {
                ResearchTemplate researchToCheck = checkup[0];

                checkup.RemoveAt(0);

                foreach (ResearchTemplate rt_toCheck in firstLayerDependencies)
                {
                    if (rt_toCheck.id == researchToCheck.id)
                    {
                        Debug.LogWarning("Duplicated dependency found in: " + rootTemplate.name + " with " + researchToCheck.name);
                        checkup.Clear();
                        break;
                    }
                }
            }
        }

        // check for cyclical dependencies
        bool graphHasCycles = false;

        List<ResearchTemplate> processedTemplates = new List<ResearchTemplate>();

        // Breadth-first walk from each template over its dependencies; reaching the start again
        // means a cycle. With A requiring B and B requiring A, the walk from A adds B, then finds
        // A among B's dependencies.
        foreach (KeyValuePair<ulong, ResearchTemplate> kvp in ItemTemplateManager.getResearchTemplateDictionary())
        {
            processedTemplates.Clear();
            processedTemplates.Add(kvp.Value);
            for (int i = 0; i < processedTemplates.Count; i++)
            {
                ResearchTemplate templateForDependencyLoad = processedTemplates[i];
                foreach (ResearchTemplate havingDependency in templateForDependencyLoad.list_researchDependencies)
                {
                    if (havingDependency == processedTemplates[0])
                    {
                        graphHasCycles = true;
                        Debug.LogWarning("Invalid graph cycle found between research dependencies " + processedTemplates[0].name + " -> " + templateForDependencyLoad.name);
                        // break leaves only the inner loop; the walk continues for the rest of
                        // this template.
                        break;
                    }

                    // Each template is visited once, so the walk ends even when a cycle does not
                    // pass through the start.
                    if (!processedTemplates.Contains(havingDependency))
                    {
                        processedTemplates.Add(havingDependency);
                    }
                }
            }
        }

        return !graphIsInvalid && !graphHasCycles;
    }
    #endregion
}
