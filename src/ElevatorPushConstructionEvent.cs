/*
 * Lockstep event that carries an edited station list for an elevator segment and starts its
 * construction mode in native code. The sender adds entries with pushStationData. On processing,
 * the character is looked up by hash and the count is checked. Each name is then encoded as UTF-8
 * into a 64-byte native buffer. The native result code decides whether the local player sees an
 * error box or has the edit frame closed.
 */
using System;
using System.Text;
using MessagePack;
using UnityEngine;

[MessagePackObject(false)]
public class ElevatorPushConstructionEvent : GameRoot.LockstepEvent
{
	public ElevatorPushConstructionEvent(ulong clientCharacterHash, ulong elevatorSegmentId)
	{
		this.clientCharacterHash = clientCharacterHash;
		this.elevatorSegmentId = elevatorSegmentId;
		this.array_stationData_count = 0U;
	}

	public void pushStationData(ElevatorStationEntry uiEntry)
	{
		// Entries fill from index 0 in call order, and the count is serialized along with the
		// array.
		this.array_stationData[(int)this.array_stationData_count] = new ElevatorPushConstructionEvent.SerializeAbleStationData(uiEntry.relatedEntityId, uiEntry.stationName, uiEntry.stationHeight);
		this.array_stationData_count += 1U;
	}

	public override unsafe void processEvent()
	{
		// A missing character stops processing with a warning before any native call.
		Character characterByUs = CharacterManager.getByUsernameHash(this.clientCharacterHash);
		if (characterByUs == null)
		{
			Debug.LogWarning("ElevatorPushConstructionEvent: missing character, hash: " + this.clientCharacterHash.ToString());
			return;
		}
		// The flag is set only when the event came from this client's own character, so only that
		// player gets the UI feedback below.
		bool flag = false;
		Character clientCharacter = GameRoot.getClientCharacter();
		if (clientCharacter != null && clientCharacter.usernameHash == characterByUs.usernameHash)
		{
			flag = true;
		}
		NativeElevatorStationData[] array = new NativeElevatorStationData[24];
		// The count must fit both the native limit of 24 and the received array, which after
		// deserialization may not be the 24-slot array the constructor made.
		if (this.array_stationData == null || this.array_stationData_count > (uint)array.Length || this.array_stationData_count > (uint)this.array_stationData.Length)
		{
			Debug.LogWarning("ElevatorPushConstructionEvent: invalid station count: " + this.array_stationData_count.ToString());
			return;
		}
		for (int i = 0; i < (int)this.array_stationData_count; i++)
		{
			ElevatorPushConstructionEvent.SerializeAbleStationData serializeAbleStationData = this.array_stationData[i];
			NativeElevatorStationData nativeElevatorStationData = new NativeElevatorStationData
			{
				entityId = serializeAbleStationData.entityId,
				stationHeight = serializeAbleStationData.stationHeight
			};
			// Names longer than 64 UTF-8 bytes are cut to 64. For example, a 70-byte name stores
			// 64 bytes with stationNameLength 64. Unused buffer bytes stay zero from the new
			// struct.
			int num = Encoding.UTF8.GetByteCount(serializeAbleStationData.stationName);
			byte[] bytes = Encoding.UTF8.GetBytes(serializeAbleStationData.stationName);
			num = Mathf.Min(num, 64);
			byte* pointer = nativeElevatorStationData.stationName;
			Span<byte> destination = new Span<byte>(pointer, 64);
			bytes.AsSpan(0, num).CopyTo(destination);
			nativeElevatorStationData.stationNameLength = num;
			array[i] = nativeElevatorStationData;
		}
		// Only 1 counts as success. The codes -1 and -2 show message boxes to the sender, and any
		// other failure code is silent.
		int num2 = ElevatorEditFrame.elevatorSegment_tryStartConstructionMode(this.elevatorSegmentId, array, this.array_stationData_count);
		if (num2 != 1)
		{
			if (flag)
			{
				if (num2 == -1)
				{
					MessageBox.showBox(PoMgr._po("ELEVATOR_CABIN_INVALID_STATE", "Invalid State"), PoMgr._po("ELEVATOR_CABIN_CANNOT_EDIT", "Cannot edit elevator while moving or under construction."), null);
				}
				if (num2 == -2)
				{
					MessageBox.showBox(PoMgr._po("ELEVATOR_CABIN_CONSTRUCTION_MODE_ERROR", "Construction Mode Error"), PoMgr._po("ELEVATOR_CABIN_CONSTRUCTION_CANNOT_BE_STARTED", "Elevator construction mode could not be started. This is an extremely rare case, either this is an error or another player did something to invalidate the construction of the elevator within the very last second."), null);
					return;
				}
			}
		}
		else if (flag)
		{
			ElevatorEditFrame.hideFrame();
		}
	}

	[Key(0)]
	public ulong clientCharacterHash;

	[Key(1)]
	public ulong elevatorSegmentId;

	[Key(2)]
	public ElevatorPushConstructionEvent.SerializeAbleStationData[] array_stationData = new ElevatorPushConstructionEvent.SerializeAbleStationData[24];

	[Key(3)]
	public uint array_stationData_count;

	[MessagePackObject(false)]
	public struct SerializeAbleStationData
	{
		public SerializeAbleStationData(ulong entityId, string stationName, int stationHeight)
		{
			this.entityId = entityId;
			this.stationName = stationName;
			this.stationHeight = stationHeight;
		}

		[Key(0)]
		public ulong entityId;

		[Key(1)]
		public string stationName;

		[Key(2)]
		public int stationHeight;
	}
}
