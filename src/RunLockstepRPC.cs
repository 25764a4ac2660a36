/*
 * Carries serialized RPC bytes as a MessagePack lockstep event. Processing it hands the bytes to
 * RPCDispatchSystem and dispatches them at once, instead of queueing them for the late update.
 */
using System.IO;
using MessagePack;
using static GameRoot;

[MessagePackObject(false)]
public class RunLockstepRPC : GameRoot.LockstepEvent
{
	[Key(0)]
	public byte[] rpcBuffer;

	public RunLockstepRPC(byte[] rpcBuffer) { this.rpcBuffer = rpcBuffer; }
	public RunLockstepRPC(Stream stream, int length)
	{
		rpcBuffer = new byte[length];
		stream.Read(rpcBuffer, 0, length);
	}

    public override void processEvent()
    {
        var dispatchSystem = GameRoot.World.Systems.Get<RPCDispatchSystem>();
        dispatchSystem.copyBufferToDispatchStream(rpcBuffer, 0, rpcBuffer.Length);
        dispatchSystem.dispatchRPCS();
    }
}
