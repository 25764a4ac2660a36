/*
 * A lockstep event, serialized with MessagePack under keys 0 to 2, that asks the native library to
 * fill one fluid entity with the given element template. It first resolves the sender's username
 * hash to a character; if none is found it logs a warning and changes nothing.
 */
using UnityEngine;
using MessagePack;

[MessagePackObject(false)]
public class DebugFillPipeEvent : GameRoot.LockstepEvent
{
    [MessagePack.Key(0)] public ulong characterHash;
    [MessagePack.Key(1)] public ulong entityId;
    [MessagePack.Key(2)] public ulong elementTemplateId;

    [System.Runtime.InteropServices.DllImport("FoundryNative")]
    public static extern IOBool DebugFillPipeEvent_processEvent(ulong entityId, ulong elementTemplateId);

    public DebugFillPipeEvent(ulong characterHash, ulong entityId, ulong elementTemplateId)
    {   
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.elementTemplateId = elementTemplateId;
    }

    public override void processEvent()
    {
        var ch = CharacterManager.getByUsernameHash(characterHash); 
        if (ch == null)
        {
            Debug.LogWarning("DebugFillPipe: missing character hash \"" + characterHash + "\"");
            return;
        }

        // The IOBool returned by the native call is not checked, so no client feedback follows.
        DebugFillPipeEvent_processEvent(entityId, elementTemplateId);
    }
}
