/*
 * Exposes a set of [FoundryRPC] methods that only log their arguments with Debug.Log. There is one
 * method per argument shape: a byte span, a two-int struct, a string, each integer width from byte
 * to ulong, float, bool, and zero to four int parameters.
 */
using Unity.Mathematics;
using Sirenix.OdinInspector;
using UnityEngine;

public class RPCTestSystem : RENMETIX.SystemManager.System
{
	public struct TestStruct
	{
		public int a;
		public int b;
	}

	[FoundryRPC]
	public void testSpan(RPCSpan<byte> span)
	{
		// Reads indexes 0 and 1, so the span sent must hold at least two bytes.
		Debug.Log(string.Format("testSpan: 0={0}, 1={1}", span[0], span[1]));
	}

	[FoundryRPC]
	public void testStruct(TestStruct value0)
	{
		Debug.Log(string.Format("testStruct: a={0}, b={1}", value0.a, value0.b));
	}

	[FoundryRPC]
	public void testString(string value0)
	{
		Debug.Log("testString: " + value0);
	}

	[FoundryRPC]
	public void testLong(long value0)
	{
		Debug.Log(string.Format("testLong: {0}", value0));
	}

	[FoundryRPC]
	public void testULong(ulong value0)
	{
		Debug.Log(string.Format("testULong: {0}", value0));
	}

	[FoundryRPC]
	public void testShort(short value0)
	{
		Debug.Log(string.Format("testShort: {0}", value0));
	}

	[FoundryRPC]
	public void testUShort(ushort value0)
	{
		Debug.Log(string.Format("testUShort: {0}", value0));
	}

	[FoundryRPC]
	public void testByte(byte value0)
	{
		Debug.Log(string.Format("testByte: {0}", value0));
	}

	[FoundryRPC]
	public void testFloat(float value0)
	{
		Debug.Log(string.Format("testFloat: {0}", value0));
	}

	[FoundryRPC]
	public void testBool(bool value0)
	{
		Debug.Log(string.Format("testBool: {0}", value0));
	}

	[FoundryRPC]
	public void testRPC0()
	{
		Debug.Log("testRPC0:");
	}

	[FoundryRPC]
	public void testRPC1(int value0)
	{
		Debug.Log(string.Format("testRPC1: {0}", value0));
	}

	[FoundryRPC]
	public void testRPC2(int value0, int value1)
	{
		Debug.Log(string.Format("testRPC2: {0}, {1}", value0, value1));
	}

	[FoundryRPC]
	public void testRPC3(int value0, int value1, int value2)
	{
		Debug.Log(string.Format("testRPC3: {0}, {1}, {2}", value0, value1, value2));
	}

	/// <summary>
	/// RPCSystem.registerRPC builds serializers for up to four parameters, but Rpc.RpcFunctions.Run
	/// takes at most three arguments, so this method cannot be sent through Rpc.
	/// </summary>
	[FoundryRPC]
	public void testRPC4(int value0, int value1, int value2, int value3)
	{
		Debug.Log(string.Format("testRPC4: {0}, {1}, {2}, {3}", value0, value1, value2, value3));
	}
}
