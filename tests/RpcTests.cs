using System.IO;
using RENMETIX;
using Xunit;

public class RpcTests
{
	public struct Pair
	{
		public int a;
		public int b;
	}

	private sealed class TargetSystem : SystemManager.System
	{
		public string got;

		[FoundryRPC]
		void place(int count, string name, Pair pair)
		{
			got += $"place {count} {name} {pair.a} {pair.b};";
		}

		public static short[] spanSeen;

		[FoundryRPC]
		static void span(RPCSpan<short> values)
		{
			spanSeen = values.ToSpan().ToArray();
		}
	}

	static ushort id(string method)
	{
		var info = typeof(TargetSystem).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
		return AssemblyProcessorManager.GetProcessor<RPCMethodCache>().GetRPCMethodToIdDict()[info];
	}

	[Fact]
	public void QueuedRpcsReachSystemMethodsOnLateUpdate()
	{
		AssemblyProcessorManager.Init();
		var world = new World();
		world.Systems.Add(new RPCDispatchSystem());
		world.Systems.Add(new TargetSystem());

		var bytes = new MemoryStream();
		var writer = new BinaryWriter(bytes);
		writer.Write(id("place")); writer.Write(3); writer.Write("conveyor"); writer.Write(-7); writer.Write(1 << 30);
		writer.Write(id("span")); writer.Write(3); writer.Write((short)1); writer.Write((short)-2); writer.Write((short)300);
		writer.Write(id("place")); writer.Write(0); writer.Write(""); writer.Write(1); writer.Write(2);
		bytes.Position = 0;
		world.Systems.Get<RPCDispatchSystem>().queueRPCs(bytes, (int)bytes.Length);
		Assert.Null(world.Systems.Get<TargetSystem>().got);

		world.Events.Trigger(new OnLateUpdate());
		Assert.Equal("place 3 conveyor -7 1073741824;place 0  1 2;", world.Systems.Get<TargetSystem>().got);
		Assert.Equal(new short[] { 1, -2, 300 }, TargetSystem.spanSeen);

		var dispatcher = world.Systems.Get<RPCDispatchSystem>();
		var bad = new MemoryStream();
		var badWriter = new BinaryWriter(bad);
		badWriter.Write(id("span")); badWriter.Write(4); badWriter.Write((short)1);
		dispatcher.copyBufferToDispatchStream(bad.ToArray(), 0, (int)bad.Length);
		Assert.Throws<InvalidDataException>(() => dispatcher.dispatchRPCS());
	}
}
