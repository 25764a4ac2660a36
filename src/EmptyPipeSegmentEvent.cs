/*
 * A lockstep event that flushes a fluid segment starting from one entity. The native call reports
 * how many entities it flushed through a ref int. Clients then show that count to the sending
 * player and play the plumbing sound at the sender's position. A missing character or an iofalse
 * native result stops processing early.
 */
using UnityEngine;

[MessagePack.MessagePackObject(false)]
public class EmptyPipeSegmentEvent : GameRoot.LockstepEvent
{
    [MessagePack.Key(0)] public ulong characterHash;
    [MessagePack.Key(1)] public ulong entityId;

    [System.Runtime.InteropServices.DllImport("FoundryNative")]
    public static extern IOBool EmptyFluidBoxSegmentEvent_processEvent(ulong entityId, ulong elementTemplateFilterId, ref int entitiesFlushedOut);

    public EmptyPipeSegmentEvent(ulong characterHash, ulong entityId)
    {   
        this.characterHash = characterHash;
        this.entityId = entityId;
    }

    public override void processEvent()
    {
        var ch = CharacterManager.getByUsernameHash(characterHash); 
        if (ch == null)
        {
            Debug.LogWarning("EmptyPipeSegmentEvent: missing character hash \"" + characterHash + "\"");
            return;
        }

        // The count stays 0 unless the native call writes into it through the ref parameter.
        int entitiesFlushed = 0;
        if (EmptyFluidBoxSegmentEvent_processEvent(entityId, 0ul, ref entitiesFlushed) == IOBool.iofalse)
        {
            return;
        }

        if (!GlobalStateManager.isDedicatedServer)
        {
            if (GameRoot.getClientCharacter().usernameHash == characterHash)
            {
                // Both arguments are the flushed count, so a result of 3 yields "3 objects
                // flushed." with the fallback text.
                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._pop("PIPE_OBJECTS_FLUSHED", "{0} objects flushed.", "{0} objects flushed.", entitiesFlushed, entitiesFlushed));
            }
            // This null guard is needed because the sound position comes from the render
            // character's transform.
            if (ch.renderCharacter != null)
            {
                AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_plumbingFinished, ch.renderCharacter.transform.position, 1.0f, 15.0f);
            }
        }
    }
}
