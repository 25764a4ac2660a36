using System.Collections.Generic;
using RENMETIX;
using MessagePack;
using UnityEngine;

/// <summary>
/// Each normal quest lives in exactly one of available, unavailable, accepted or completed; each
/// milestone in open or completed. Every method moves ids between these maps and keeps that rule.
/// </summary>
public class NarrativeQuestSystem
{
    /// <summary>
    /// Savegame state must load first so the fresh-quest pass below can skip ids it already placed.
    /// </summary>
    public void Init(CubeSavegame.NarrativeData.QuestSystemData questSystemData)
    {
        // setup from savegame
        initFromSavegame(questSystemData);

        // add all fresh quests to "not started" dict
        {
            Dictionary<ulong, QuestTemplate>.ValueCollection qtCol = ItemTemplateManager.getAllQuestTemplates().Values;
            foreach (QuestTemplate qt in qtCol)
            {
                // skip quests already added in savegame
                if (_checkIfQtIdInAnyDict(qt.id))
                {
                    continue;
                }

                // add missing quest to list
                if (areDependenciesComplete(qt))
                {
                    dict_availableQuests.Add(qt.id, qt);
                }
                else
                {
                    dict_unavailableQuests.Add(qt.id, qt);
                }
            }
        }

        // add all fresh milestone quests
        {
            Dictionary<ulong, QuestTemplate>.ValueCollection mstQtCol = ItemTemplateManager.getAllMilestoneQuestTemplates().Values;
            foreach (QuestTemplate mstQt in mstQtCol)
            {
                // skip milestones already added in savegame
                if (_checkIfQtIdInAnyMilestoneDict(mstQt.id))
                {
                    continue;
                }

                // add new milestone to "open milestone" dict
                dict_openMilestoneQuests.Add(mstQt.id, mstQt);
            }
        }
    }

    private bool _checkIfQtIdInAnyDict(ulong qtId)
    {
        if (dict_acceptedQuests.ContainsKey(qtId))
        {
            return true;
        }
        if (dict_availableQuests.ContainsKey(qtId))
        {
            return true;
        }
        if (dict_unavailableQuests.ContainsKey(qtId))
        {
            return true;
        }
        if (dict_completedQuests.ContainsKey(qtId))
        {
            return true;
        }
        return false;
    }

    private bool _checkIfQtIdInAnyMilestoneDict(ulong qtId)
    {
        if (dict_openMilestoneQuests.ContainsKey(qtId))
        {
            return true;
        }
        if (dict_completedMilestoneQuests.ContainsKey(qtId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs in lockstep, so every client reaches the same result for the same tick.
    /// </summary>
    public void lockstep_tickUpdate(ulong tickId)
    {
        // only check once per second
        if ((tickId % 60uL) != 0uL)
        {
            return;
        }

        // if all are complete, we can skip...
        if (
            hs_acceptedQuestsComplete.Count
            ==
            dict_acceptedQuests.Count
            )
        {
            return;
        }

        // check "accepted" quests if they are complete
        foreach (QuestTemplate aQt in dict_acceptedQuests.Values)
        {
            // Each quest notifies once; the set is cleared for an id only when that quest is
            // turned in.
            if (hs_acceptedQuestsComplete.Contains(aQt.id))
            {
                // already processed
                continue;
            }
            if (areConditionsMet(aQt))
            {
                // all conditions are met, quest is complete
                {
                    NotificationManager_ResearchComplete.queueGenericNotification(
                        0f, // timer start delay [s]
                        5f, // timer length [s]
                        PoMgr._po("NOTIFICATION_QUEST_COMPLETE_HEADER", "Task complete!"), // headline
                        PoMgr._po("NOTIFICATION_QUEST_COMPLETE_TXT", "Visit RENMETIX-BB to turn in: \"{0}\"", aQt.title), // body
                        ResourceDB.resourceLinker.sprite_quest_question_yellow // icon/image
                        );
                }
                hs_acceptedQuestsComplete.Add(aQt.id);
            }
        }
    }

    /// <summary>
    /// A quest with no conditions counts as met; the first failed condition ends the check.
    /// </summary>
    public bool areConditionsMet(QuestTemplate qt)
    {
        // check all conditions
        bool somethingMissing = false;
        foreach (QuestTemplate.QuestCondition qc in qt.conditions)
        {
            if (!validateCondition(qc))
            {
                somethingMissing = true;
                break;
            }
        }

        // return result
        return !somethingMissing;
    }

    /// <summary>
    /// Static so it can be used without a quest system instance; unknown condition types never
    /// pass.
    /// </summary>
    public static bool validateCondition(QuestTemplate.QuestCondition condition)
    {
        // validate condition
        switch (condition.type)
        {
            case QuestTemplate.QuestConditionType.ResearchComplete:
                {
                    // requires to validate the research template AND the count
                    if (!ResearchSystem.isFinished(condition.researchTemplate, (int)condition.additionalData01))
                    {
                        // condition not fulfilled
                        return false;
                    }
                    break;
                }
            case QuestTemplate.QuestConditionType.BuildingsBuilt:
                {
                    // requires to validate how many buildings of the given type was built
                    int buildingCount = 0;
                    // Passes the target count as well as the counter; the condition passes once
                    // the counter reaches additionalData01.
                    BuildingManager.buildingManager_validateBuildingRequirementTask(condition.buildableObjectTemplate.id, (int)condition.additionalData01, ref buildingCount);
                    if (buildingCount < condition.additionalData01)
                    {
                        // condition not fulfilled
                        return false;
                    }
                    break;
                }
            case QuestTemplate.QuestConditionType.ItemsMade:
                {
                    // requires to validate the statmanager times counter...
                    long currentStatCounter = TaskElement_StatsRequirement.statManager_getProducerCreatedItemCounter((uint)condition.itemTemplate._runningTypeIdx_all);
                    // Met when the produced-item counter is at least additionalData01, e.g. 50
                    // needed and 50 made passes.
                    if (condition.additionalData01 > currentStatCounter)
                    {
                        // condition not fulfilled
                        return false;
                    }
                    break;
                }
            default:
                {
                    // invalid condition...?!
                    Debug.LogError("MISSING IMPLEMENTATION!");
                    return false;
                }
        }

        // condition fulfilled!
        return true;
    }

    public Dictionary<ulong, QuestTemplate> getAvailableQuests()
    {
        // all quests that have their dependencies met are "available"
        return dict_availableQuests;
    }

    public Dictionary<ulong, QuestTemplate> getActiveQuests()
    {
        // all quests that the player has accepted are "active", the conditions might be met
        return dict_acceptedQuests;
    }

    /// <summary>
    /// Counts available quests only, not ones already accepted.
    /// </summary>
    public bool isAnyQuestAvailable()
    {
        return dict_availableQuests.Count > 0;
    }

    /// <summary>
    /// Re-evaluates conditions on every call instead of reading hs_acceptedQuestsComplete.
    /// </summary>
    public bool isAnyAcceptedQuestComplete()
    {
        // check all accepted quests
        foreach (QuestTemplate aQt in dict_acceptedQuests.Values)
        {
            if (areConditionsMet(aQt))
            {
                // at least one quest is complete
                return true;
            }
        }

        // no finished quest found
        return false;
    }

    /// <summary>
    /// Milestones and normal quests use separate completed maps, so the flag must select the right
    /// one.
    /// </summary>
    public bool isQuestComplete(QuestTemplate qt)
    {
        if (qt.isMilestoneQuest)
        {
            // validate milestone dict
            return dict_completedMilestoneQuests.ContainsKey(qt.id);
        }
        else
        {
            // validate normal quest dict
            return dict_completedQuests.ContainsKey(qt.id);
        }
    }

    /// <summary>
    /// A quest with no quest or research dependencies is always available.
    /// </summary>
    public bool areDependenciesComplete(QuestTemplate qt)
    {
        // validate all quest dependencies
        foreach (QuestTemplate qtDep in qt.dependencies_quests)
        {
            if (!isQuestComplete(qtDep))
            {
                // one quest is not complete
                return false;
            }
        }

        // validate all research dependencies
        foreach (ResearchTemplate rtDep in qt.dependencies_researchTemplates)
        {
            if (!rtDep.isResearched())
            {
                // research not finished
                return false;
            }
        }

        // all dependencies seem complete
        return true;
    }

    /// <summary>
    /// Availability is refreshed after milestones are moved to completed, so quests that depend on
    /// them become available; both steps share _list_tempHelperList, which each clears when done.
    /// </summary>
    public void onResearchCompleteCallback()
    {
        // validate milestones quests
        foreach (QuestTemplate mstQt in dict_openMilestoneQuests.Values)
        {
            // check conditions for milestone...
            if (areConditionsMet(mstQt))
            {
                // mark for transfer from "active" to "complete"
                _list_tempHelperList.Add(mstQt);
            }
        }

        // apply complete milestone quests
        foreach (QuestTemplate mstQt in _list_tempHelperList)
        {
            {
                dict_openMilestoneQuests.Remove(mstQt.id);
                dict_completedMilestoneQuests.Add(mstQt.id, mstQt);
            }
            NarrativeManager.queueNarrativeVoiceLine(mstQt.vlt_complete.identifier);
        }
        _list_tempHelperList.Clear();

        // refresh available quests...
        refreshAvailableQuests();
    }

    private void refreshAvailableQuests()
    {
        // mark all unavailable quests with completed dependencies as available
        foreach (QuestTemplate aQt in dict_unavailableQuests.Values)
        {
            if (areDependenciesComplete(aQt))
            {
                // Moves are staged because dict_unavailableQuests cannot change during its own
                // enumeration.
                _list_tempHelperList.Add(aQt);
            }
        }

        // refresh appropriately
        foreach (QuestTemplate aQt in _list_tempHelperList)
        {
            dict_unavailableQuests.Remove(aQt.id);
            dict_availableQuests.Add(aQt.id, aQt);
        }

        // notifications...
        if (_list_tempHelperList.Count > 0)
        {
            // Bumped so UI polling getUiUpdateCounter sees that the quest lists changed.
            uiUpdateCounter += 1;

            // create notification?
            if (!CritterInteractionFrame.isActiveForC3BB())
            {
                // NOTE: don't show notification if chatting with RENMETIX-BB
                NotificationManager_ResearchComplete.queueGenericNotification(
                    5f, // timer start delay [s]
                    5f, // timer length [s]
                    PoMgr._po("NOTIFICATION_NEW_QUEST_HEADER", "New Task"), // headline
                    PoMgr._po("NOTIFICATION_NEW_QUEST_TXT", "RENMETIX-BB has a new task for you."), // body
                    ResourceDB.resourceLinker.sprite_quest_exclamation_yellow // icon/image
                    );
            }
        }

        // done
        _list_tempHelperList.Clear();
    }

    /// <summary>
    /// Ignores quests not currently available, so a duplicate or late event does nothing.
    /// </summary>
    public void acceptQuestFromLockstepEvent(ulong questId)
    {
        // find quest template...
        QuestTemplate qt = ItemTemplateManager.getQuestTemplate(questId);
        if (qt == null)
        {
            // invalid...?!
            Debug.LogError("acceptQuestFromLockstepEvent: invalid template id!");
            return;
        }

        // check if quest is availbale...
        if (!dict_availableQuests.ContainsKey(qt.id))
        {
            // not available...?
            return;
        }

        // accept quest...
        dict_availableQuests.Remove(qt.id);
        dict_acceptedQuests.Add(qt.id, qt);
        uiUpdateCounter += 1;

        // triggers
        NarrativeManager.queueNarrativeVoiceLine(qt.vlt_accept.identifier);
    }

    /// <summary>
    /// Conditions are checked again here, so a quest whose conditions fail on this tick is not
    /// turned in.
    /// </summary>
    public void completeQuestFromLockstepEvent(ulong questId)
    {
        // find quest template...
        QuestTemplate qt = ItemTemplateManager.getQuestTemplate(questId);
        if (qt == null)
        {
            // invalid...?!
            Debug.LogError("acceptQuestFromLockstepEvent: invalid template id!");
            return;
        }

        // check if quest is active...
        if (!dict_acceptedQuests.ContainsKey(qt.id))
        {
            // not active...?
            return;
        }

        // check quest conditions again...?
        if (!areConditionsMet(qt))
        {
            // conditions not met, should fow...?!
            return;
        }

        // complete quest...
        dict_acceptedQuests.Remove(qt.id);
        // Completion can unlock dependants, so availability is refreshed right after the move.
        dict_completedQuests.Add(qt.id, qt);
        uiUpdateCounter += 1;

        // remove from asap-data...
        hs_acceptedQuestsComplete.Remove(qt.id);

        // refresh available quests...
        refreshAvailableQuests();

        // triggers
        NarrativeManager.queueNarrativeVoiceLine(qt.vlt_complete.identifier);
    }

    public int getUiUpdateCounter()
    {
        return uiUpdateCounter;
    }

    /// <summary>
    /// Appends to the lists passed in; they should be empty first or ids will be duplicated.
    /// </summary>
    public void toSavegame(CubeSavegame.NarrativeData.QuestSystemData questSystemData)
    {
        // accepted quests
        foreach (ulong qtId in this.dict_acceptedQuests.Keys)
        {
            questSystemData.list_acceptedQuests.Add(qtId);
        }

        // available quests
        foreach (ulong qtId in this.dict_availableQuests.Keys)
        {
            questSystemData.list_availableQuests.Add(qtId);
        }

        // unavailable quests
        foreach (ulong qtId in this.dict_unavailableQuests.Keys)
        {
            questSystemData.list_unavailableQuests.Add(qtId);
        }

        // completed quests
        foreach (ulong qtId in this.dict_completedQuests.Keys)
        {
            questSystemData.list_completedQuests.Add(qtId);
        }

        // open milestone quests
        foreach (ulong qtId in this.dict_openMilestoneQuests.Keys)
        {
            // add
            questSystemData.list_openMilestoneQuests.Add(qtId);
        }

        // completed milestone quests
        foreach (ulong qtId in this.dict_completedMilestoneQuests.Keys)
        {
            // add
            questSystemData.list_completedMilestoneQuests.Add(qtId);
        }

        // ASAP quests are most certainly completed...
        foreach (ulong qtId in this.hs_acceptedQuestsComplete)
        {
            questSystemData.hs_acceptedQuestsComplete.Add(qtId);
        }
    }

    /// <summary>
    /// Ids without a matching template are dropped; an id in two lists would make a later Add
    /// throw.
    /// </summary>
    public void initFromSavegame(CubeSavegame.NarrativeData.QuestSystemData questSystemData)
    {
        // accepted quests
        foreach (ulong qtId in questSystemData.list_acceptedQuests)
        {
            // find item template
            QuestTemplate qt = ItemTemplateManager.getQuestTemplate(qtId);
            if (qt == null)
            {
                // invalid...?
                continue;
            }

            // add to dict
            dict_acceptedQuests.Add(qtId, qt);
        }

        // available quests
        foreach (ulong qtId in questSystemData.list_availableQuests)
        {
            // find item template
            QuestTemplate qt = ItemTemplateManager.getQuestTemplate(qtId);
            if (qt == null)
            {
                // invalid...?
                continue;
            }

            // add to dict
            dict_availableQuests.Add(qtId, qt);
        }

        // unavailable quests
        foreach (ulong qtId in questSystemData.list_unavailableQuests)
        {
            // find item template
            QuestTemplate qt = ItemTemplateManager.getQuestTemplate(qtId);
            if (qt == null)
            {
                // invalid...?
                continue;
            }

            // add to dict
            dict_unavailableQuests.Add(qtId, qt);
        }

        // completed quests
        foreach (ulong qtId in questSystemData.list_completedQuests)
        {
            // find item template
            QuestTemplate qt = ItemTemplateManager.getQuestTemplate(qtId);
            if (qt == null)
            {
                // invalid...?
                continue;
            }

            // add to dict
            dict_completedQuests.Add(qtId, qt);
        }

        // open milestone quests
        foreach (ulong qtId in questSystemData.list_openMilestoneQuests)
        {
            // find item template
            QuestTemplate qt = ItemTemplateManager.getQuestTemplate(qtId);
            if (qt == null)
            {
                // invalid...?
                continue;
            }

            // add to dict
            dict_openMilestoneQuests.Add(qtId, qt);
        }

        // completed milestones
        foreach (ulong qtId in questSystemData.list_completedMilestoneQuests)
        {
            // find item template
            QuestTemplate qt = ItemTemplateManager.getQuestTemplate(qtId);
            if (qt == null)
            {
                // invalid...?
                continue;
            }

            // add to dict
            dict_completedMilestoneQuests.Add(qtId, qt);
        }

        // ASAP quests are most certainly completed...
        foreach (ulong qtId in questSystemData.hs_acceptedQuestsComplete)
        {
            hs_acceptedQuestsComplete.Add(qtId);
        }
    }

    private Dictionary<ulong, QuestTemplate> dict_availableQuests = new Dictionary<ulong, QuestTemplate>();
    private Dictionary<ulong, QuestTemplate> dict_unavailableQuests = new Dictionary<ulong, QuestTemplate>();
    private Dictionary<ulong, QuestTemplate> dict_acceptedQuests = new Dictionary<ulong, QuestTemplate>();
    private Dictionary<ulong, QuestTemplate> dict_completedQuests = new Dictionary<ulong, QuestTemplate>();
    private Dictionary<ulong, QuestTemplate> dict_openMilestoneQuests = new Dictionary<ulong, QuestTemplate>();
    private Dictionary<ulong, QuestTemplate> dict_completedMilestoneQuests = new Dictionary<ulong, QuestTemplate>();
    /// <summary>
    /// Accepted quests already notified as complete; saved so a reload does not notify them again.
    /// </summary>
    private HashSet<ulong> hs_acceptedQuestsComplete = new HashSet<ulong>();
    /// <summary>
    /// Scratch list shared by several methods; each must leave it empty.
    /// </summary>
    private List<QuestTemplate> _list_tempHelperList = new List<QuestTemplate>();
    /// <summary>
    /// Only ever rises; readers compare it with a remembered value to spot changes.
    /// </summary>
    private int uiUpdateCounter = 0;
}

[MessagePackObject(false)]
public class AcceptQuestEvent : GameRoot.LockstepEvent
{
    [Key(0)]
    public ulong clientCharacterHash;

    [Key(1)]
    public ulong questId;

    public AcceptQuestEvent(ulong clientCharacterHash, ulong questId)
    {
        this.clientCharacterHash = clientCharacterHash;
        this.questId = questId;
    }

    /// <summary>
    /// Events from unknown characters are dropped with a warning rather than applied.
    /// </summary>
    public override void processEvent()
    {
        // get client...
        if (CharacterManager.getByUsernameHash(this.clientCharacterHash) == null)
        {
            // ???
            Debug.LogWarning("AcceptQuestEvent: missing character, hash: " + clientCharacterHash.ToString());
            return;
        }

        // handle event...
        NarrativeSystem.getQuestSystem().acceptQuestFromLockstepEvent(this.questId);
    }
}

[MessagePackObject(false)]
public class CompleteQuestEvent : GameRoot.LockstepEvent
{
    [Key(0)]
    public ulong clientCharacterHash;

    [Key(1)]
    public ulong questId;

    public CompleteQuestEvent(ulong clientCharacterHash, ulong questId)
    {
        this.clientCharacterHash = clientCharacterHash;
        this.questId = questId;
    }

    public override void processEvent()
    {
        // get client...
        if (CharacterManager.getByUsernameHash(this.clientCharacterHash) == null)
        {
            // ???
            Debug.LogWarning("CompleteQuestEvent: missing character, hash: " + clientCharacterHash.ToString());
            return;
        }

        // handle event...
        NarrativeSystem.getQuestSystem().completeQuestFromLockstepEvent(this.questId);
    }
}
