/*
 * Checks that lockstep events survive a MessagePack round trip with the resolvers and LZ4
 * compression built in options. A tick container must keep its tick id, hash and events, a null
 * entry included. Every concrete LockstepEvent type in the assembly is filled by reflection with
 * distinct values and must come back as the same type with the same keyed fields. Failures are
 * gathered per type and reported together, so one broken type does not hide the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;
using MessagePack.Resolvers;
using MessagePack.Unity;
using MessagePack.Unity.Extension;
using UnityEngine;
using Xunit;

public class LockstepTests
{
	// The resolvers in the order GlobalStateManager registers them, compressed as its msgp_options_fast.
	static readonly MessagePackSerializerOptions options = MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(GeneratedResolver.Instance, UnityResolver.Instance, UnityBlitWithPrimitiveArrayResolver.Instance, StandardResolver.Instance)).WithCompression(MessagePackCompression.Lz4BlockArray);

	[Fact]
	public void TickContainerRoundTripsItsEvents()
	{
		var events = new LinkedList<GameRoot.LockstepEvent>();
		events.AddLast(new ToggleBuildableEntity(0x1234UL, 987654321UL));
		events.AddLast(new Character.RemoveTerrainEvent(7UL, new Vector3Int(-3, 40, -70000), 99UL));
		// The null entry must keep its slot, so three events come back.
		events.AddLast((GameRoot.LockstepEvent)null);
		var sent = new GameRoot.LockstepEventContainer(512UL, 0xDEADBEEFUL, events);

		var back = MessagePackSerializer.Deserialize<GameRoot.LockstepEventContainer>(MessagePackSerializer.Serialize(sent, options), options);

		Assert.Equal(512UL, back.tickId);
		Assert.Equal(0xDEADBEEFUL, back.desyncHash);
		var list = back.list_events.ToList();
		Assert.Equal(3, list.Count);
		Assert.IsType<ToggleBuildableEntity>(list[0]);
		Assert.IsType<Character.RemoveTerrainEvent>(list[1]);
		Assert.Null(list[2]);
	}

	/// <summary>
	/// Shared by all filled calls and never reset, so successive numbers and strings differ from
	/// one another.
	/// </summary>
	static int next;

	// An instance whose numbers, flags and strings are set apart from their defaults and from each other, and whose arrays (three
	// long, as the events' positions are) and objects are set.
	static object filled(Type type, int depth)
	{
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 3);
		if (type == typeof(string))
			return "s" + ++next;
		if (type == typeof(bool))
			return true;
		if (type.IsEnum)
			return Enum.ToObject(type, ++next % 2 + 1);
		if (type.IsPrimitive)
			return Convert.ChangeType(++next % 100 + 1, type);
		// Types without a parameterless constructor are made without running any constructor, so
		// their fields start at their defaults.
		object value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
		foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			bool plain = field.FieldType.IsPrimitive || field.FieldType.IsEnum || field.FieldType == typeof(string);
			// Plain fields are always set. Other fields are set only while depth remains and the
			// constructor left them null, so depth 2 fills the event, its objects and their plain
			// fields.
			if ((plain || depth > 0 && field.GetValue(value) == null) && !field.FieldType.IsAbstract && !field.FieldType.IsInterface)
				field.SetValue(value, filled(field.FieldType, depth - 1));
		}
		return value;
	}

	// The fields that the messages carry ([Key]) alike, lists by their elements; a list may come back padded, as an event's
	// constructor may pad it.
	static bool sameFields(object a, object b)
	{
		if (a == null || b == null)
			return a == b;
		if (a.GetType() != b.GetType())
			return false;
		if (a is System.Collections.IEnumerable x && !(a is string))
		{
			var left = x.Cast<object>().ToList();
			var right = ((System.Collections.IEnumerable)b).Cast<object>().ToList();
			// Zip stops at the shorter list, so extra trailing elements on the returned side pass.
			// A sent length of 3 against a returned 4 matches, but not 4 against 3.
			return left.Count <= right.Count && left.Zip(right, sameFields).All(same => same);
		}
		var keyed = a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(KeyAttribute))).ToList();
		// A type with no keyed fields and no MessagePackObject attribute, such as a primitive or
		// string, is compared with Equals. A MessagePackObject type with no keys always counts as
		// alike.
		return keyed.Count == 0 && !a.GetType().IsDefined(typeof(MessagePackObjectAttribute)) ? a.Equals(b) : keyed.All(f => sameFields(f.GetValue(a), f.GetValue(b)));
	}

	[Fact]
	public void EveryLockstepEventKindComesBackWithItsFields()
	{
		var kinds = typeof(GameRoot.LockstepEvent).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(GameRoot.LockstepEvent).IsAssignableFrom(t)).ToList();
		var failed = new List<string>();
		foreach (var kind in kinds)
		{
			try
			{
				var sent = (GameRoot.LockstepEvent)filled(kind, 2);
				// Deserializing as the base type makes the union lookup choose the concrete kind.
				var back = MessagePackSerializer.Deserialize<GameRoot.LockstepEvent>(MessagePackSerializer.Serialize(sent, options), options);
				if (back.GetType() != kind || !sameFields(sent, back))
					failed.Add(kind + " came back unlike itself, as " + back.GetType());
			}
			catch (Exception e)
			{
				failed.Add(kind + ": " + e.GetBaseException());
			}
		}
		// Guards against the type search finding few or no events, which would let the check pass
		// trivially.
		Assert.True(kinds.Count > 100);
		Assert.True(failed.Count == 0, string.Join("\n", failed));
	}
}
