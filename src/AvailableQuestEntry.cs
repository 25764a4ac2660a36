/*
 * Shows one quest in a list as a row with a title and a quest mark, and turns a click into a
 * lockstep accept or complete event. init picks the mode. In complete mode, Update recolours the
 * mark every frame from the quest system's condition check, and pointer enter, pointer exit and
 * OnDisable switch the quest tracker on and off for that quest.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AvailableQuestEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The modes of init: a quest that can be accepted, or one that is accepted and waits to be
    /// completed.
    /// </summary>
    public static class Type
    {
        public const int New = 0;
        public const int Active = 1;
    }

    public UIText uiText_title;
    public Button uiButton;
    public Image uiImage_questMark;
    /// <summary>
    /// Set only by init and compared against the Type values; with any value other than 0 or 1,
    /// clicks send nothing.
    /// </summary>
    int mode; // 0 - accept, 1 - complete

    QuestTemplate relatedQuestTemplate;

    bool isMouseOver;

    public void init(QuestTemplate qt, int mode)
    {
        this.relatedQuestTemplate = qt;
        this.mode = mode;

        uiText_title.setText(relatedQuestTemplate.title);

        if (mode == 0) {
            uiImage_questMark.sprite = ResourceDB.resourceLinker.sprite_quest_exclamation;
            uiImage_questMark.color = ResourceDB.resourceLinker.color_yellow;

        } else {
            uiImage_questMark.sprite = ResourceDB.resourceLinker.sprite_quest_question;
            // Complete mode sets the mark colour at once instead of waiting for the first Update.
            refreshCompleteState();
        }
    }

    void Update()
    {
        if (mode == 1) {
            refreshCompleteState();
        }
    }

    void refreshCompleteState()
    {
        // Yellow when the quest's conditions are met and light grey otherwise, so the mark shows
        // whether the quest can be handed in.
        if (NarrativeSystem.getQuestSystem().areConditionsMet(relatedQuestTemplate)) {
            uiImage_questMark.color = ResourceDB.resourceLinker.color_yellow;
        } else {
            uiImage_questMark.color = new Color(0.8f, 0.8f, 0.8f);
        }
    }

    public void onClick_button()
    {
        if (mode == 0) {
            GameRoot.addLockstepEvent(new AcceptQuestEvent(GameRoot.getClientUsernameHash(), relatedQuestTemplate.id));

        } else if (mode == 1) {
            // While the conditions are unmet, no event is sent; only the quest's voice line is
            // queued.
            if(NarrativeSystem.getQuestSystem().areConditionsMet(relatedQuestTemplate) == false) {
                NarrativeManager.queueNarrativeVoiceLine(relatedQuestTemplate.vlt_accept_identifier);
                return;
            }

            GameRoot.addLockstepEvent(new CompleteQuestEvent(GameRoot.getClientUsernameHash(), relatedQuestTemplate.id));
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mode == 0) {
            return;
        }
        isMouseOver = true;
        CritterInteractionFrame.setQuestTrackerState(isMouseOver, relatedQuestTemplate);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (mode == 0) {
            return;
        }
        isMouseOver = false;
        CritterInteractionFrame.setQuestTrackerState(isMouseOver, relatedQuestTemplate);
    }

    void OnDisable()
    {
        if (mode == 0) {
            return;
        }
        // Clears the tracker state that pointer enter set, so hiding the entry while it is hovered
        // does not leave the tracker on.
        if (isMouseOver == true) {
            isMouseOver = false;
            CritterInteractionFrame.setQuestTrackerState(isMouseOver, relatedQuestTemplate);
        }
    }
}
