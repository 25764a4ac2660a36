/*
 * Checks that calls sent through Rpc.Server and Rpc.Client wait until an OnLateUpdate event and
 * then run on TargetSystem in the order sent. It also checks that a span longer than the bytes
 * behind it throws InvalidDataException, taking the rest of its network frame with it.
 */
using System.IO;
using RENMETIX;
using Xunit;

public class RpcTests
{
	public struct Pair
	{
		public int a;
		public long b;
	}

	private sealed class TargetSystem : SystemManager.System
	{
		public string got;

		[FoundryRPC]
		public void place(int count, string name, Pair pair)
		{
			got += $"place {count} {name} {pair.a} {pair.b};";
		}

		public static short[] spanSeen;

		[FoundryRPC]
		public static void span(RPCSpan<short> values)
		{
			spanSeen = values.ToSpan().ToArray();
		}
	}

	[Fact]
	public void RpcsRunOnTheirSystemsAtLateUpdate()
	{
		// Init comes first: the RPCMethodCache processor's method-to-id table is read below to
		// hand-write a call.
		AssemblyProcessorManager.Init();
		var world = new World();
		world.Systems.Add(new RPCDispatchSystem());
		world.Systems.Add(new RPCSystem(true));
		world.Systems.Add(new TargetSystem());
		var target = world.Systems.Get<TargetSystem>();

		Rpc.Server.Run<int, string, Pair>(target.place, 3, "conveyor", new Pair { a = -7, b = 1L << 40 });
		// Offset 1, count 3 of the four shorts: spanSeen should be 1, -2, 300.
		Rpc.Client(RPCSystem.HOST_RPC_ID).Run(TargetSystem.span, new RPCSpan<short>(new short[] { 9, 1, -2, 300 }, 1, 3));
		Rpc.Server.Run<int, string, Pair>(target.place, 0, "", new Pair { a = 1, b = 2 });
		Assert.Null(target.got);

		world.Events.Trigger(new OnLateUpdate());
		// 1L << 40 prints as 1099511627776; the empty name leaves two spaces.
		Assert.Equal("place 3 conveyor -7 1099511627776;place 0  1 2;", target.got);
		Assert.Equal(new short[] { 1, -2, 300 }, TargetSystem.spanSeen);

		// A span longer than the bytes that came is refused.
		var bad = new MemoryStream();
		var writer = new BinaryWriter(bad);
		writer.Write(AssemblyProcessorManager.GetProcessor<RPCMethodCache>().GetRPCMethodToIdDict()[typeof(TargetSystem).GetMethod("span")]);
		// The span's length, 4, followed by only one short of its data.
		writer.Write(4);
		writer.Write((short)1);
		var dispatcher = world.Systems.Get<RPCDispatchSystem>();
		dispatcher.copyBufferToDispatchStream(bad.ToArray(), 0, (int)bad.Length);
		Assert.Throws<InvalidDataException>(() => dispatcher.dispatchRPCS());

		// Arriving from the network in a frame of its own, it is refused with the RPCs behind it; the next frame's run once.
		bad.SetLength(0);
		writer.Write(AssemblyProcessorManager.GetProcessor<RPCMethodCache>().GetRPCMethodToIdDict()[typeof(TargetSystem).GetMethod("span")]);
		writer.Write(1000);
		bad.Position = 0;
		// A length of 1000 with no data after it, queued as one arriving frame.
		dispatcher.queueRPCs(bad, (int)bad.Length);
		Rpc.Server.Run<int, string, Pair>(target.place, 1, "a", new Pair());
		Rpc.Server.Run<int, string, Pair>(target.place, 2, "a", new Pair());
		Assert.Throws<InvalidDataException>(() => world.Events.Trigger(new OnLateUpdate()));
		Rpc.Server.Run<int, string, Pair>(target.place, 3, "a", new Pair());
		world.Events.Trigger(new OnLateUpdate());
		// The calls with counts 1 and 2, sent in the failing frame, never run; only count 3, sent
		// after it, is added.
		Assert.Equal("place 3 conveyor -7 1099511627776;place 0  1 2;place 3 a 0 0;", target.got);
		world.Shutdown();
	}
}
