/*
 * Extends the critter object with quest markers. init hides both markers for critters that are not
 * narrative handlers. Each renderUpdate on a handler then shows the available or the complete
 * marker, based on the quest system's current state.
 */
using UnityEngine;

public class NativelyManagedNarrativeCritterGO : NativelyManagedCritterGO {

    public GameObject questMarker_available;
    public GameObject questMarker_complete;

    static string PREF_KEY_LAST_NARRATIVE_CRITTER_ACTIVATED = "LAST_NARRATIVE_CRITTER_ACTIVATED";
    public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId) {
        base.init(data, parentInstanceIdx, idx, runningId);

        if(critterTemplate.critterType != CritterTemplate.CritterType.NarrativeHandler) {
            if(this.questMarker_available != null)
                this.questMarker_available.SetActive(false);
            if(this.questMarker_complete != null)
                this.questMarker_complete.SetActive(false);
        }

        // Runs for every critter type, so the stored value is the name of the most recently
        // initialised critter, not only of narrative handlers.
        PlayerPrefs.SetString(PREF_KEY_LAST_NARRATIVE_CRITTER_ACTIVATED, critterTemplate.name_nonLocalized);
    }

    public override void renderUpdate(BuildingManager.ManagedGameObjectData data) {
        base.renderUpdate(data);

        // Narrative Critter Specific
        if(critterTemplate.critterType == CritterTemplate.CritterType.NarrativeHandler) {
            bool isAvail = NarrativeSystem.getQuestSystem().isAnyQuestAvailable();
            bool isComp = NarrativeSystem.getQuestSystem().isAnyAcceptedQuestComplete();
            // A completed accepted quest wins: when both checks are true, only the complete marker
            // shows.
            if(isComp)
                isAvail = false;
            this.questMarker_available.gameObject.SetActive(isAvail);
            this.questMarker_complete.gameObject.SetActive(isComp);
        }
    }
}
