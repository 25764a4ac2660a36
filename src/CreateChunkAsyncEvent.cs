using System.Runtime.InteropServices;
using System.Security.Cryptography;


using UnityEngine;

using MessagePack;



#if UNITY_EDITOR
#endif


[MessagePackObject()]
public class CreateChunkAsyncEvent : GameRoot.LockstepEvent
{
    [Key(0)]
    public ulong chunkId;

    [DllImport("FoundryNative", EntryPoint = "createChunkAsyncEvent_processEvent")]
    public static extern void createChunkAsyncEvent_processEvent(ulong chunkIdx);

    public CreateChunkAsyncEvent(ulong chunkId)
    {
        this.chunkId = chunkId;
    }

    public override void processEvent()
    {
        if (ChunkManager.getChunkByIdx(chunkId) == null)
        {
            new Chunk(chunkId);
        }
        else
        {
            Debug.Log("CreateChunkAsyncEvent: C# chunk (" + chunkId.ToString() + ") already exists, is generally okay but may also indicate errors.");
        }
        
        createChunkAsyncEvent_processEvent(chunkId);
    }
}
