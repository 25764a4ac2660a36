/*
 * A lockstep event carrying a pipe loader's new filter element and direction. Processing hands
 * every field straight to the native library, converting the bool into an IOBool. Unlike the pipe
 * flush events, it does no character lookup of its own; the hash goes to native code as it is.
 */
using UnityEngine;
using MessagePack;
using System.Runtime.InteropServices;

[MessagePack.MessagePackObject(false)]
public class SetPipeLoaderConfig : GameRoot.LockstepEvent
{
    [MessagePack.Key(0)] public ulong characterHash;
    [MessagePack.Key(1)] public ulong entityId;
    [MessagePack.Key(2)] public ulong filterItemTemplateId;
    [MessagePack.Key(3)] public bool isInput;

    [System.Runtime.InteropServices.DllImport("FoundryNative")]
    public static extern void pipeLoaderEntity_processSetConfigEvent(ulong characterHash, ulong entityId, ulong filterItemTemplateId, IOBool isInput);

    public SetPipeLoaderConfig(ulong characterHash, ulong entityId, ulong filterItemTemplateId, bool isInput)
    {   
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.filterItemTemplateId = filterItemTemplateId;
        this.isInput = isInput;
    }

    public override void processEvent()
    {
        pipeLoaderEntity_processSetConfigEvent(characterHash, entityId, filterItemTemplateId, isInput ? IOBool.iotrue : IOBool.iofalse);
    }
}
