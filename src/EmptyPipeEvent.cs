/*
 * A lockstep event that empties a single fluid entity through the native library once the sender's
 * character is found. On clients, it then gives feedback: an info message for the player who sent
 * it and a plumbing sound at the sender's rendered position. A missing character or an iofalse
 * result from native code ends processing before any feedback.
 */
using UnityEngine;

[MessagePack.MessagePackObject(false)]
public class EmptyPipeEvent : GameRoot.LockstepEvent
{
    [MessagePack.Key(0)] public ulong characterHash;
    [MessagePack.Key(1)] public ulong entityId;

    [System.Runtime.InteropServices.DllImport("FoundryNative")]
    public static extern IOBool EmptyFluidBoxEntityEvent_processEvent(ulong entityId, ulong elementTemplateFilterId);

    public EmptyPipeEvent(ulong characterHash, ulong entityId)
    {   
        this.characterHash = characterHash;
        this.entityId = entityId;
    }

    public override void processEvent()
    {
        var ch = CharacterManager.getByUsernameHash(characterHash); 
        if (ch == null)
        {
            Debug.LogWarning("EmptyPipeEvent: missing character hash \"" + characterHash + "\"");
            return;
        }

        if (EmptyFluidBoxEntityEvent_processEvent(entityId, 0ul) == IOBool.iofalse)
        {
            return;
        }

        if (!GlobalStateManager.isDedicatedServer)
        {
            // Every peer processes the same event, so the comparison limits the message to the
            // machine whose own character sent it.
            if (GameRoot.getClientCharacter().usernameHash == characterHash)
            {
                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("PIPE_OBJECT_FLUSHED", "Object flushed."));
            }
            // The sound needs a world position, so it is skipped while the sender has no render
            // character.
            if (ch.renderCharacter != null)
            {
                AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_plumbingFinished, ch.renderCharacter.transform.position, 1.0f, 15.0f);
            }
        }
    }
}
