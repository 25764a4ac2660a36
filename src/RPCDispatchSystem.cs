/*
 * Turns incoming bytes into calls on RPC methods. When added to the world, it subscribes to the
 * RPCMethodCache's rpcAdded event and builds one dispatcher per known id, choosing the dispatcher
 * by parameter count. Instance methods get their target bound later, when a system carrying them
 * joins the world. Bytes arrive through queueRPCs into a queued stream. On each late update they
 * move to the dispatching stream, and dispatchRPCS reads one id followed by that method's
 * parameters, over and over, until the stream is used up, then empties it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one parser per parameter type and a delegate that is bound in the constructor for static
/// methods, or later through createMethodCallback for instance methods.
/// </summary>
class RPCDispatcher_Params3<T0, T1, T2> : RPCDispatcher
{
	delegate void Callback(T0 p0, T1 p1, T2 p2);
	ParameterParser<T0> parser0;
	ParameterParser<T1> parser1;
	ParameterParser<T2> parser2;
	Callback cb;

	[UnityEngine.Scripting.Preserve]
	public RPCDispatcher_Params3(MethodInfo method)
	{
		// A static method needs no target, so it is bound at once. An instance method leaves cb
		// null until a system instance supplies the target, and invoking a null delegate throws.
		if(method.IsStatic)
			cb = (Callback)method.CreateDelegate(typeof(Callback));
		parser0 = ParameterParser<T0>.createParser();
		parser1 = ParameterParser<T1>.createParser();
		parser2 = ParameterParser<T2>.createParser();
	}

	public override void createMethodCallback(object target, MethodInfo method)
	{
		cb = (Callback)method.CreateDelegate(typeof(Callback), target);
	}

	public override void clearCallback()
	{
		cb = null;
	}

	public override void dispatch(BinaryReader reader)
	{
		// C# evaluates arguments left to right, so parameters are read from the stream in
		// declaration order, the same order the serializers write them.
		cb(parser0.parse(reader), parser1.parse(reader), parser2.parse(reader));
	}
}

/// <summary>
/// Same scheme as the three-parameter dispatcher, widened to four parameters, which is the largest
/// count registerRPC accepts.
/// </summary>
class RPCDispatcher_Params4<T0, T1, T2, T3> : RPCDispatcher
{
	delegate void Callback(T0 p0, T1 p1, T2 p2, T3 p3);
	ParameterParser<T0> parser0;
	ParameterParser<T1> parser1;
	ParameterParser<T2> parser2;
	ParameterParser<T3> parser3;
	Callback cb;

	[UnityEngine.Scripting.Preserve]
	public RPCDispatcher_Params4(MethodInfo method)
	{
		if(method.IsStatic)
			cb = (Callback)method.CreateDelegate(typeof(Callback));
		parser0 = ParameterParser<T0>.createParser();
		parser1 = ParameterParser<T1>.createParser();
		parser2 = ParameterParser<T2>.createParser();
		parser3 = ParameterParser<T3>.createParser();
	}

	public override void createMethodCallback(object target, MethodInfo method)
	{
		cb = (Callback)method.CreateDelegate(typeof(Callback), target);
	}

	public override void clearCallback()
	{
		cb = null;
	}

	public override void dispatch(BinaryReader reader)
	{
		cb(parser0.parse(reader), parser1.parse(reader), parser2.parse(reader), parser3.parse(reader));
	}
}

public class RPCDispatchSystem : RENMETIX.SystemManager.System
{
	public override void OnAddedToWorld()
	{
		// Subscribing before the loop below means methods the cache processes later also get
		// dispatchers.
		var rpcCache = RENMETIX.AssemblyProcessorManager.GetProcessor<RPCMethodCache>();
		rpcCache.rpcAdded += registerRPC;

		// The dictionary maps method to id, so Value is passed as the id and Key as the method.
		foreach(var kvp in rpcCache.GetRPCMethodToIdDict())
			registerRPC(kvp.Value, kvp.Key);

		// Both streams start with 1 MiB capacity and grow as needed.
		queuedRPCStream = new MemoryStream(1024 * 1024);
		dispatchingRPCStream = new MemoryStream(1024 * 1024);
		dispatchingRPCReader = new BinaryReader(dispatchingRPCStream);
	}

	public override void OnRemovedFromWorld()
	{
		var rpcCache = RENMETIX.AssemblyProcessorManager.GetProcessor<RPCMethodCache>();
		// Only instance-method bindings are cleared; dispatchers for static RPCs keep their
		// delegates and stay in rpcDispatchers.
		rpcCache.rpcAdded -= registerRPC;

		foreach (var rpcId in registeredSystemRpcs)
			rpcDispatchers[rpcId].clearCallback();
		registeredSystemRpcs.Clear();
	}

	[EventHandler]
	void handle(RENMETIX.OnSystemAddedToWorld evt)
	{
		// Scans every instance method of the new system. Dispatchers are keyed by id, so if a
		// second instance of the same system type is added, it replaces the earlier binding.
		var methods = evt.system.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		foreach(var method in methods)
		{
			// If this is an rpc, create its callback
			ushort rpcId;
			bool foundRPC = RENMETIX.AssemblyProcessorManager.GetProcessor<RPCMethodCache>().
				GetRPCMethodToIdDict().TryGetValue(method, out rpcId);
			if(foundRPC)
			{
				registeredSystemRpcs.Add(rpcId);

				RPCDispatcher dispatcher;
				if(rpcDispatchers.TryGetValue(rpcId, out dispatcher))
					dispatcher.createMethodCallback(evt.system, method);
			}
		}
	}

	public void queueRPCs(Stream stream, int bufferSize)
	{
		// Copies exactly bufferSize bytes from the source stream's current position onto the
		// queued stream.
		for(int i = 0; i < bufferSize; ++i)
		{
			queuedRPCStream.WriteByte((byte)stream.ReadByte());
		}
	}

	/// <summary>
	/// Closes the open generic type over the method's parameter types. For example, parameters
	/// (int, string) with RPCDispatcher_Params2&lt;,&gt; give
	/// RPCDispatcher_Params2&lt;int,string&gt;, and the method is passed to its constructor.
	/// </summary>
	static RPCDispatcher createDispatcher(ushort id, MethodInfo method, Type dispatcherBaseType)
	{
		var parameters = method.GetParameters();
		var paramTypes = new Type[parameters.Length];
		for(int i = 0; i < parameters.Length; ++i)
			paramTypes[i] = parameters[i].ParameterType;
		return (RPCDispatcher)Activator.CreateInstance(dispatcherBaseType.MakeGenericType(paramTypes), new object[]{method});
	}

	private void registerRPC(ushort id, MethodInfo method)
	{
		var parameters = method.GetParameters();
		RPCDispatcher dispatcher = null;
		// With more than four parameters, an error is logged and no dispatcher is stored, so calls
		// to that id later hit the "Could not find rpc" path. A repeated id overwrites the earlier
		// dispatcher.
		switch(parameters.Length)
		{
			case 0:
				dispatcher = new RPCDispatcher_Params0(method);
				break;
			case 1:
				dispatcher = createDispatcher(id, method, typeof(RPCDispatcher_Params1<>));
				break;
			case 2:
				dispatcher = createDispatcher(id, method, typeof(RPCDispatcher_Params2<,>));
				break;
			case 3:
				dispatcher = createDispatcher(id, method, typeof(RPCDispatcher_Params3<,,>));
				break;
			case 4:
				dispatcher = createDispatcher(id, method, typeof(RPCDispatcher_Params4<,,,>));
				break;
			default:
				UnityEngine.Debug.LogError(String.Format("Unhandled number of rpc parameters: {0}", parameters.Length));
				return;
		}
		rpcDispatchers[id] = dispatcher;
	}

	public void dispatchRPCS()
	{
		try
		{
		while(dispatchingRPCReader.BaseStream.Position < dispatchingRPCReader.BaseStream.Length)
		{
			// Each record is a two-byte id followed by the method's parameters.
			ushort rpcId = dispatchingRPCReader.ReadUInt16();

			RPCDispatcher dispatcher;
			// For an unknown id, only its two id bytes have been consumed when the loop moves on.
			if(!rpcDispatchers.TryGetValue(rpcId, out dispatcher))
			{
				UnityEngine.Debug.LogError(String.Format("Could not find rpc with id: {0}", rpcId));
				continue;
			}

			dispatcher.dispatch(dispatchingRPCReader);
		}
		}
		finally
		{
		// Runs even when a callback throws, so that batch is dropped rather than run again next
		// time, while the exception still propagates.
		dispatchingRPCStream.Position = 0;
		dispatchingRPCStream.SetLength(0);
		}
	}

	void copyQueuedToDispatchingRPCStream()
	{
		// GetBuffer returns the backing array, which may be longer than the data, so Length bounds
		// the copy. The queued stream is then reset for reuse without reallocating.
		copyBufferToDispatchStream(queuedRPCStream.GetBuffer(), 0, (int)queuedRPCStream.Length);
		queuedRPCStream.Position = 0;
		queuedRPCStream.SetLength(0);
	}

	public void copyBufferToDispatchStream(byte[] buffer, int startIdx, int length)
	{
        // Writes at the current position, which is 0 after each dispatchRPCS reset, then restores
        // it so the reader starts at the first written byte.
        var cachedPos = dispatchingRPCStream.Position;
		dispatchingRPCStream.Write(buffer, startIdx, length);
        dispatchingRPCStream.Position = cachedPos;
	}
	
	[EventHandler]
	void handle(OnLateUpdate _)
	{
		// Copying first means RPCs queued during the frame run in this same late update.
		copyQueuedToDispatchingRPCStream();
		dispatchRPCS();
	}

	readonly Dictionary<ushort, RPCDispatcher> rpcDispatchers = new Dictionary<ushort, RPCDispatcher>();
	readonly HashSet<ushort> registeredSystemRpcs = new HashSet<ushort>();

	BinaryReader dispatchingRPCReader;
	MemoryStream queuedRPCStream;
	MemoryStream dispatchingRPCStream;
}
