/*
 * Controls a strut manager panel. Each frame, Update polls the entity's native state: in state 3
 * only the resume button is enabled, otherwise only remove-and-pause. The click handlers queue a
 * StrutManagerCommandEvent carrying the local character's hash, the entity and a command byte.
 * When processed on the lockstep, the event passes the command to the native library. initialize
 * must run first, because until then the entity id is 0 and Update does nothing.
 */
using UnityEngine;
using RENMETIX;
using MessagePack;
using System.Runtime.InteropServices;
using UnityEngine.UI;

public class SP_StrutManager : MonoBehaviour {
    public Button uiButton_removeAndPause;
    public Button uiButton_resume;

    private ScreenPanelProfile_Native parentScreenPanelProfile;
    private ulong lastSetEntityId;

    public void initialize(ulong entityId, ScreenPanelProfile_Native screenPanelProfile) {
        parentScreenPanelProfile = screenPanelProfile;
        lastSetEntityId = entityId;
    }

    private void Update() {
        if (lastSetEntityId == 0) {
            return;
        }

        byte curState = strutManager_getState(lastSetEntityId);
        if (curState == 3) {
            uiButton_removeAndPause.enabled = false;
            uiButton_resume.enabled = true;
        } else {
            uiButton_removeAndPause.enabled = true;
            uiButton_resume.enabled = false;
        }
    }

    public void onClick_removeAndPause() {
        // Command 0 removes and pauses; the resume handler below sends 1.
        GameRoot.addLockstepEvent(new StrutManagerCommandEvent(GameRoot.getClientCharacter().usernameHash, lastSetEntityId, 0));
    }

    public void onClick_resumeAutoBuild() {
        GameRoot.addLockstepEvent(new StrutManagerCommandEvent(GameRoot.getClientCharacter().usernameHash, lastSetEntityId, 1));
    }

    public void onClick_close() {
        // Closing is delegated to the parent profile that was passed to initialize.
        parentScreenPanelProfile.triggerCloseStrutManagerPanel();
    }

    [DllImport("FoundryNative")]
    public static extern byte strutManager_getState(ulong entityId);
}




/// <summary>
/// Serialized with MessagePack using integer keys 0 to 2 for the character hash, entity id and
/// command.
/// </summary>
[MessagePackObject(false)]
public class StrutManagerCommandEvent : GameRoot.LockstepEvent {
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong entityId;
    [Key(2)]
    public byte command; //0: Remove & Pause, 1: Restart Auto Build

    public StrutManagerCommandEvent(ulong characterHash, ulong entityId, byte command) {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.command = command;
    }

    public override void processEvent() {
        //0: Remove & Pause, 1: Resume
        strutManager_setExternalState(entityId, command);
    }

    [DllImport("FoundryNative")]
    public static extern void strutManager_setExternalState(ulong entityId, byte command);
}
