/*
 * Sends calls to methods marked as RPCs by writing the method and its arguments into one reused
 * memory stream, then routing those bytes by target. Callers use Rpc.Server, AllClients, Lockstep
 * or Client(id), which build an RpcFunctions value and call RPCSystem.singleton.run. run looks up
 * the serializer built for the delegate's MethodInfo and writes into the shared writer.
 * pstSerialize then hands the bytes to the local dispatcher, the game server or a lockstep event
 * on the host, or to berylClient on a client, and empties the stream. Serializers are built in
 * OnAddedToWorld from the RPCMethodCache and from its later rpcAdded events.
 */
using RENMETIX;
using Unity.Mathematics;
using Sirenix.OdinInspector;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// Server, AllClients, Lockstep and SingleClient each have a shortcut in Rpc. AllClientsExcept has
/// none there and is reached only by calling RPCSystem.run directly.
/// </summary>
public enum RPCTarget
{
	Server,
	AllClients,
	AllClientsExcept,
	SingleClient,

	Lockstep,
}

public static class Rpc
{
	public struct RpcFunctions
	{
		private RPCTarget target;
		private uint targetClientId;

		public RpcFunctions(RPCTarget target, uint targetClientId)
		{
			this.target = target;
			this.targetClientId = targetClientId;
		}

		public void Run(Action cb)
		{
			// Goes through the static singleton, which is set only between OnAddedToWorld and
			// OnRemovedFromWorld. Outside that window this call throws a NullReferenceException.
			RPCSystem.singleton.run(cb, target, targetClientId);
		}

		public void Run<T0>(Action<T0> cb, T0 p0)
		{
			RPCSystem.singleton.run(cb, p0, target, targetClientId);
		}

		public void Run<T0, T1>(Action<T0, T1> cb, T0 p0, T1 p1)
		{
			RPCSystem.singleton.run(cb, p0, p1, target, targetClientId);
		}

		public void Run<T0, T1, T2>(Action<T0, T1, T2> cb, T0 p0, T1 p1, T2 p2)
		{
			RPCSystem.singleton.run(cb, p0, p1, p2, target, targetClientId);
		}
	}

	/// <summary>
	/// Targets other than SingleClient get a client id of 0. pstSerialize ignores it for Server and
	/// Lockstep and passes its own 0 for AllClients.
	/// </summary>
	public static RpcFunctions Server { get { return new RpcFunctions(RPCTarget.Server, 0); } }
	public static RpcFunctions AllClients { get { return new RpcFunctions(RPCTarget.AllClients, 0); } }
	public static RpcFunctions Lockstep { get { return new RpcFunctions(RPCTarget.Lockstep, 0); } }

	public static RpcFunctions Client(uint clientId)
	{
		return new RpcFunctions(RPCTarget.SingleClient, clientId);
	}
}

public class RPCSystem : RENMETIX.SystemManager.System
{
	/// <summary>
	/// unchecked((uint)-1) is uint.MaxValue. The host uses it as its own client id, and
	/// pstSerialize compares target ids against it to deliver to the host locally.
	/// </summary>
	public static uint HOST_RPC_ID = unchecked((uint)-1);
	public static uint INVALID_RPC_ID = 0;

	/// <summary>
	/// Sum of serialized stream lengths since the last OnLateUpdate reset; shown in DrawEditor.
	/// </summary>
	private int rpcBytesSentPerFrame = 0;

	private Dictionary<MethodInfo, RPCSerializer> serializers = new Dictionary<MethodInfo, RPCSerializer>();

	private bool enableServerPing = false;
	private float serverPingTime = 0;
	private uint rpcClientId;
	private bool isHost;
	/// <summary>
	/// One writer over one MemoryStream is shared by every send. pstSerialize empties it after
	/// routing, so each send starts from an empty stream.
	/// </summary>
	private BinaryWriter writer;

	internal static RPCSystem singleton;

	private RPCDispatchSystem dispatcher;

	public RPCSystem(bool isHost)
	{
		this.isHost = isHost;
	}

	public override void OnAddedToWorld()
	{
		singleton = this;
		writer = new BinaryWriter(new MemoryStream());
		dispatcher = World.Systems.Get<RPCDispatchSystem>();

		var cache = AssemblyProcessorManager.GetProcessor<RPCMethodCache>();
		// Subscribing before looping over the existing methods means methods the cache adds later
		// also get a serializer.
		cache.rpcAdded += registerRPC;
		foreach (var kvp in cache.GetRPCMethodToIdDict())
		{
			registerRPC(kvp.Value, kvp.Key);
		}

		if (isHost)
		{
			rpcClientId = HOST_RPC_ID;
		}
		else
		{
			// On a client the id comes from berylClient, which must already be set up when this
			// system is added.
			rpcClientId = GlobalStateManager.singleton.berylClient.clientId;
		}
	}

	public override void OnRemovedFromWorld()
	{
		var cache = AssemblyProcessorManager.GetProcessor<RPCMethodCache>();
		// Stops later registrations; serializers already built stay in the dictionary.
		cache.rpcAdded -= registerRPC;
		singleton = null;
	}

	private static RPCSerializer createSerializer(ushort id, MethodInfo method, Type serializerBaseType)
	{
		var parameters = method.GetParameters();
		var typeList = new Type[parameters.Length];
		for (int i = 0; i < typeList.Length; i++)
			typeList[i] = parameters[i].ParameterType;

		// For testRPC2(int, int) this builds RPCSerializer_Params2<int, int> and calls its
		// constructor with (id, method) through Activator.
		var nParamsType = serializerBaseType.MakeGenericType(typeList);
		return (RPCSerializer)Activator.CreateInstance(nParamsType, new object[] { id, method });
	}

	private void registerRPC(ushort id, MethodInfo method)
	{
		ParameterInfo[] parameters = method.GetParameters();
		RPCSerializer serializer = null;
		// A method with more than four parameters gets only an error log and no entry. A later run
		// on it then fails in the dictionary lookup with KeyNotFoundException.
		switch (parameters.Length)
		{
			case 0:
				serializer = new RPCSerializer_Params0(id, method); break;
			case 1:
				serializer = createSerializer(id, method, typeof(RPCSerializer_Params1<>)); break;
			case 2:
				serializer = createSerializer(id, method, typeof(RPCSerializer_Params2<,>)); break;
			case 3:
				serializer = createSerializer(id, method, typeof(RPCSerializer_Params3<,,>)); break;
			case 4:
				serializer = createSerializer(id, method, typeof(RPCSerializer_Params4<,,,>)); break;
			default:
				Debug.LogError(string.Format("Unhandled number of rpc parameters: {0}", parameters.Length));
				return;
		}

		// Registering the same MethodInfo again replaces its serializer.
		serializers[method] = serializer;
	}

	private void preSerialize(MethodInfo method)
	{
	}

	private void pstSerialize(RPCTarget target, uint targetClientId)
	{
		writer.BaseStream.Position = 0; // no reason to seek to the end since we're only appending data in write.
		// Counted for every target, including calls delivered only locally.
		rpcBytesSentPerFrame += (int)writer.BaseStream.Length;
		if (isHost)
		{
			switch (target)
			{
				case RPCTarget.Server:
				{
					dispatcher.queueRPCs(writer.BaseStream, (int)writer.BaseStream.Length);
					break;
				}
				case RPCTarget.AllClients:
				{
					// The host also runs AllClients calls itself. The position is rewound
					// afterwards so the server send starts from the beginning of the stream.
					dispatcher.queueRPCs(writer.BaseStream, (int)writer.BaseStream.Length);
					writer.BaseStream.Position = 0; // no reason to seek to the end since we're only appending data in write.
					// Passes 0 as the excluded id. GameServer is null-checked, so with no server
					// only the local copy runs.
					GameRoot.getSingleton().GameServer?.sendRunRPCSOnAllClients(writer.BaseStream, (int)writer.BaseStream.Length, 0);
					break;
				}
				case RPCTarget.AllClientsExcept:
				{
					// When the excluded client is the host itself, the local queue is skipped;
					// otherwise the host runs the call and the server sends it to the rest.
					if (targetClientId != HOST_RPC_ID)
					{
						dispatcher.queueRPCs(writer.BaseStream, (int)writer.BaseStream.Length);
						writer.BaseStream.Position = 0; // no reason to seek to the end since we're only appending data in write.
					}
					GameRoot.getSingleton().GameServer?.sendRunRPCSOnAllClients(writer.BaseStream, (int)writer.BaseStream.Length, targetClientId);
					break;
				}
				case RPCTarget.SingleClient:
				{
					// A target of HOST_RPC_ID runs locally. Any other id goes through GameServer,
					// which is not null-checked here.
					if (targetClientId == HOST_RPC_ID)
					{
						dispatcher.queueRPCs(writer.BaseStream, (int)writer.BaseStream.Length);
					}
					else
					{
						GameRoot.getSingleton().GameServer.sendRunRPCSSingleClient(writer.BaseStream, (int)writer.BaseStream.Length, targetClientId);
					}
					break;
				}
				case RPCTarget.Lockstep:
				{
					// Lockstep calls become a RunLockstepRPC event, on both host and client,
					// instead of being queued or sent directly.
					GameRoot.addLockstepEvent(new RunLockstepRPC(writer.BaseStream, (int)writer.BaseStream.Length));
					break;
				}
				default:
					throw new Exception(string.Format("Unhandled rpc target: {0}", target));
			}
		}
		else // This code path runs on the client.
		{
			switch (target)
			{
				case RPCTarget.Server:
				{
					GlobalStateManager.singleton.berylClient.sendRunRPCSOnServer(writer.BaseStream);
					break;
				}
				case RPCTarget.AllClients:
				{
					GlobalStateManager.singleton.berylClient.sendRunRPCSOnAllClients(writer.BaseStream, 0);
					break;
				}
				case RPCTarget.AllClientsExcept:
				{
					GlobalStateManager.singleton.berylClient.sendRunRPCSOnAllClients(writer.BaseStream, targetClientId);
					break;
				}
				case RPCTarget.SingleClient:
				{
					throw new Exception("Cannot send an rpc from one client to another.");
				}
				case RPCTarget.Lockstep:
				{
					GameRoot.addLockstepEvent(new RunLockstepRPC(writer.BaseStream, (int)writer.BaseStream.Length));
					break;
				}
				default:
					throw new Exception(string.Format("Unhandled rpc target: {0}", target));
			}
		}

		// Reset to an empty stream for the next preSerialize().
		writer.BaseStream.SetLength(0);
		writer.BaseStream.Position = 0;
	}

	internal void run(Action cb, RPCTarget target, uint targetClientId)
	{
		preSerialize(cb.Method);
		((RPCSerializer_Params0)serializers[cb.Method]).serialize(writer);
		pstSerialize(target, targetClientId);
	}

	/// <summary>
	/// The cast must match the serializer type registerRPC built, so T0 must equal the method's
	/// parameter type exactly or an InvalidCastException is thrown. The delegate's Method is the
	/// dictionary key, so cb must point at a method registered from the cache.
	/// </summary>
	internal void run<T0>(Action<T0> cb, T0 p0, RPCTarget target, uint targetClientId)
	{
		preSerialize(cb.Method);
		((RPCSerializer_Params1<T0>)serializers[cb.Method]).serialize(writer, p0);
		pstSerialize(target, targetClientId);
	}

	internal void run<T0, T1>(Action<T0, T1> cb, T0 p0, T1 p1, RPCTarget target, uint targetClientId)
	{
		preSerialize(cb.Method);
		((RPCSerializer_Params2<T0, T1>)serializers[cb.Method]).serialize(writer, p0, p1);
		pstSerialize(target, targetClientId);
	}

	internal void run<T0, T1, T2>(Action<T0, T1, T2> cb, T0 p0, T1 p1, T2 p2, RPCTarget target, uint targetClientId)
	{
		preSerialize(cb.Method);
		((RPCSerializer_Params3<T0, T1, T2>)serializers[cb.Method]).serialize(writer, p0, p1, p2);
		pstSerialize(target, targetClientId);
	}

	public uint GetRPCClientId()
	{
		return rpcClientId;
	}

	[EventHandler]
	private void handle(OnLateUpdate a)
	{
		if (enableServerPing)
		{
			// While enabled, sends this peer's id and current time to the server every late
			// update. serverProcessPingRPC echoes the time back to that id.
			Rpc.Server.Run(serverProcessPingRPC, rpcClientId, Time.realtimeSinceStartup);
		}
		// Resetting here makes the figure cover one frame of sends up to this late update.
		this.rpcBytesSentPerFrame = 0;
	}

	[FoundryRPC]
	private void serverProcessPingRPC(uint clientId, float pingTime)
	{
		// If the host pinged itself, clientId is HOST_RPC_ID and the SingleClient branch queues
		// the reply locally.
		Rpc.Client(clientId).Run(clientProcessPing, pingTime);
	}

	[FoundryRPC]
	private void clientProcessPing(float pingTime)
	{
		// Both times come from the same peer's clock, so no clock sync is needed. Sent at 10.00s
		// and handled at 10.05s gives 0.05, shown as 50ms.
		serverPingTime = Time.realtimeSinceStartup - pingTime;
	}

	public override void DrawEditor(EditorGUI gui)
	{
		gui.Checkbox("Enable Server Ping:", ref enableServerPing);
		gui.Text(string.Format("RPC bytes sent per frame: {0}", rpcBytesSentPerFrame));
		if (enableServerPing)
		{
			gui.Text(string.Format("Server ping time: {0}ms", serverPingTime * 1000));
		}
	}
}
