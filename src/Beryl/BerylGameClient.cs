/*
 * Runs the client side of a multiplayer session on top of BerylClient's packet framing. initialize
 * maps each incoming opcode to a handler, and the send and init methods build outgoing packets. A
 * join goes through sendJoinRequest, then processServerJoinResponse (which sets clientId), then
 * the save-transfer start, chunk and complete handlers. Those handlers fill currentSaveTransfer,
 * then decompress the savegame and switch the game state. Lockstep containers from the server are
 * queued in list_lockstepTickCache for other code to drain through getTickContainerList.
 * renderUpdate, onReceivedData and the keep-alive response share lastTimeReceivedData and
 * hasSentKeepAlive to detect a dead connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static RENMETIX.ModKit.ModDataSerialization;
using MessagePack;
using UnityEngine;

namespace Beryl
{
	public class BerylGameClient : BerylCustom
	{
		/// <summary>
		/// Holds one savegame download: data is sized to the announced total, and writeIdx is both
		/// the count of bytes received and the next write offset.
		/// </summary>
		private class SaveTransfer
		{
			public byte[] data;

			public int writeIdx;
		}

		private const uint INVALID_CLIENT_ID = 0u;

		private const float KEEP_ALIVE_INTERVAL_IN_SECONDS = 1f;

		private const float KEEP_ALIVE_TIME_IN_SECONDS = 20f;

		private SaveTransfer currentSaveTransfer;

		private DateTime saveTransferStartTime;

		/// <summary>
		/// Unity Time.time of the last acknowledgement (outgoing opcode 3) sent during a transfer;
		/// it limits those packets to one per 5 seconds.
		/// </summary>
		private float saveTransferLastKeepAlive;

		/// <summary>
		/// Set by sendJoinRequest after truncation and passed to the scene load once the savegame
		/// is complete.
		/// </summary>
		private string usernameToControl = "";

		/// <summary>
		/// x, y, z read from the transfer-start packet and turned into a Vector3 when the transfer
		/// completes.
		/// </summary>
		private float[] nextLoginPos = new float[3];

		private uint _clientId;

		/// <summary>
		/// Filled in arrival order by processLockstepContainer and emptied by
		/// resetBeforeNewConnection; getTickContainerList hands out this same instance.
		/// </summary>
		private LinkedList<GameRoot.LockstepEventContainer> list_lockstepTickCache = new LinkedList<GameRoot.LockstepEventContainer>();

		private DateTime lastTimeReceivedData;

		/// <summary>
		/// True from sending a keep-alive (outgoing opcode 9) until the response (incoming opcode
		/// 13) arrives; while set, no further keep-alive is sent.
		/// </summary>
		private bool hasSentKeepAlive;

		public uint clientId
		{
			get
			{
				return _clientId;
			}
			private set
			{
				_clientId = value;
			}
		}

		/// <summary>
		/// The second argument equals the bytes each handler reads, e.g. 16 for opcode 3 (one uint
		/// plus three floats) and 9 for opcode 7 (ulong plus byte); -1 marks handlers whose payload
		/// carries its own length. Incoming numbers mean different things than outgoing ones, e.g.
		/// incoming 4 is a save chunk while outgoing 4 is a lockstep event.
		/// </summary>
		public override void initialize(Action connectionEstablishedCB, Action<string, int> connectionErrorCB, Action<string> debugOutputCB)
		{
			base.initialize(connectionEstablishedCB, connectionErrorCB, debugOutputCB);
			registerOpcodeHandler(0u, 0, processPingFromServer);
			registerOpcodeHandler(3u, 16, processSaveTransferStart);
			registerOpcodeHandler(4u, -1, processSaveTransferContinue);
			registerOpcodeHandler(5u, 3, processSaveTransferComplete);
			registerOpcodeHandler(6u, -1, processLockstepContainer);
			registerOpcodeHandler(7u, 9, processInputRelayServer);
			registerOpcodeHandler(8u, 16, processRotationRelayServer);
			registerOpcodeHandler(9u, 24, processPositionUpdateRelayServer);
			registerOpcodeHandler(1u, -1, processServerJoinResponse);
			registerOpcodeHandler(10u, 16, processRotationDeltaRelayServer);
			registerOpcodeHandler(11u, 1, processSimulationPausedNotification);
			registerOpcodeHandler(12u, -1, processPingTimerDistribution);
			registerOpcodeHandler(13u, 0, processKeepAliveResponseFromServer);
			registerOpcodeHandler(14u, -1, processBuildModePreviewUpdate);
			registerOpcodeHandler(15u, -1, processRunRPCSOnClient);
			registerOpcodeHandler(16u, -1, processModDataResponse);
		}

		/// <summary>
		/// Drops a partial download and queued lockstep containers; clientId and keep-alive state
		/// are not touched here, and onConnectionEstablished resets the latter.
		/// </summary>
		public void resetBeforeNewConnection()
		{
			currentSaveTransfer = null;
			list_lockstepTickCache.Clear();
		}

		public LinkedList<GameRoot.LockstepEventContainer> getTickContainerList()
		{
			return list_lockstepTickCache;
		}

		/// <summary>
		/// Answers with the local character's usernameHash, or 0 when no client character exists
		/// yet.
		/// </summary>
		public void processPingFromServer(BinaryReader reader)
		{
			Character clientCharacter = GameRoot.getClientCharacter();
			PacketBuffer packetBuffer = startWritePacket(0u);
			if (clientCharacter == null)
			{
				packetBuffer.writeU64(0uL);
			}
			else
			{
				packetBuffer.writeU64(clientCharacter.usernameHash);
			}
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Clearing the flag lets renderUpdate send another keep-alive after a further second of
		/// silence.
		/// </summary>
		protected void processKeepAliveResponseFromServer(BinaryReader reader)
		{
			hasSentKeepAlive = false;
		}

		protected void processRunRPCSOnClient(BinaryReader reader)
		{
			// The payload is this 32-bit length followed by raw RPC bytes; the reader's underlying
			// stream is passed positioned at those bytes.
			int length = reader.ReadInt32();
			GameRoot.World.Systems.Get<RPCDispatchSystem>().queueRPCs(reader.BaseStream, length);
		}

		/// <summary>
		/// Payload is a count, then (usernameHash, ping ms) pairs. Every pair is read even before
		/// game init so the reader stays aligned, but values are applied only after init and only
		/// to known characters.
		/// </summary>
		public void processPingTimerDistribution(BinaryReader reader)
		{
			int num = reader.ReadInt32();
			for (int i = 0; i < num; i++)
			{
				ulong user_hash = reader.ReadUInt64();
				int ping_ms = reader.ReadInt32();
				if (GameRoot.IsGameInitDone)
				{
					Character byUsernameHash = CharacterManager.getByUsernameHash(user_hash);
					if (byUsernameHash != null)
					{
						byUsernameHash.pingMS = ping_ms;
					}
				}
			}
		}

		public void sendModDataRequest()
		{
			PacketBuffer packetBuffer = startWritePacket(16u);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Layout: int count, then per mod a byte-length UTF-8 identifier, a u64 workshop file id
		/// and a byte-length display name; then an int count of (u64 key, byte-length string)
		/// entries. Each one-byte prefix limits a string to 255 bytes.
		/// </summary>
		public void processModDataResponse(BinaryReader reader)
		{
			int num = reader.ReadInt32();
			List<ModData> list = new List<ModData>(num);
			for (int i = 0; i < num; i++)
			{
				byte count = reader.ReadByte();
				string text = Encoding.UTF8.GetString(reader.ReadBytes(count));
				ulong workshopFileId = reader.ReadUInt64();
				byte count2 = reader.ReadByte();
				string displayName = Encoding.UTF8.GetString(reader.ReadBytes(count2));
				list.Add(new ModData
				{
					identifier = text,
					workshopFileId = workshopFileId,
					displayName = displayName
				});
			}
			int num2 = reader.ReadInt32();
			Dictionary<ulong, string> dictionary = new Dictionary<ulong, string>(num2);
			for (int j = 0; j < num2; j++)
			{
				ulong key = reader.ReadUInt64();
				byte count3 = reader.ReadByte();
				string value = Encoding.UTF8.GetString(reader.ReadBytes(count3));
				dictionary[key] = value;
			}
			GlobalStateManager.client_modDataReceived(list, dictionary);
		}

		/// <summary>
		/// Writes four s32 version numbers, then username and password as one-byte UTF-8 length
		/// plus bytes, then the u64 platformId, then pdxId the same way. The 64-character cap keeps
		/// the username at most 192 UTF-8 bytes, within the one-byte prefix.
		/// </summary>
		public void sendJoinRequest(string username, string password, ulong platformId, string pdxId)
		{
			if (username.Length > 64)
			{
				username = username.Substring(0, 64);
			}
			PacketBuffer packetBuffer = startWritePacket(1u);
			packetBuffer.writeS32(ResourceDB.resourceLinker.version_major);
			packetBuffer.writeS32(ResourceDB.resourceLinker.version_minor);
			packetBuffer.writeS32(ResourceDB.resourceLinker.version_revision);
			packetBuffer.writeS32(AppVersion.GetRevision());
			int byteCount = Encoding.UTF8.GetByteCount(username);
			packetBuffer.writeByte((byte)byteCount);
			byte[] bytes = Encoding.UTF8.GetBytes(username);
			packetBuffer.writeBytes(bytes, byteCount);
			int byteCount2 = Encoding.UTF8.GetByteCount(password);
			packetBuffer.writeByte((byte)byteCount2);
			byte[] bytes2 = Encoding.UTF8.GetBytes(password);
			packetBuffer.writeBytes(bytes2, byteCount2);
			packetBuffer.writeU64(platformId);
			int byteCount3 = Encoding.UTF8.GetByteCount(pdxId);
			packetBuffer.writeByte((byte)byteCount3);
			byte[] bytes3 = Encoding.UTF8.GetBytes(pdxId);
			packetBuffer.writeBytes(bytes3, byteCount3);
			sendPacket(packetBuffer);
			usernameToControl = username;
		}

		public void sendJoinComplete()
		{
			PacketBuffer packetBuffer = startWritePacket(15u);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Status byte: 1 is a version mismatch (a u32, then the server's four version ints), 2 is
		/// a username equal to the owner's, 3 is a wrong password, and 4 is accepted with the
		/// client id. The u32 in error cases is read and discarded, and any other value reports
		/// error 201.
		/// </summary>
		private void processServerJoinResponse(BinaryReader reader)
		{
			byte b = reader.ReadByte();
			if (b == 1)
			{
				reader.ReadUInt32();
				int major = reader.ReadInt32();
				int minor = reader.ReadInt32();
				int rev = reader.ReadInt32();
				int clientRevision = reader.ReadInt32();
				connectionError("Server uses version " + major + "." + minor + "." + rev + "." + clientRevision + ", while your client version is " + ResourceDB.resourceLinker.version_major + "." + ResourceDB.resourceLinker.version_minor + "." + ResourceDB.resourceLinker.version_revision + "." + AppVersion.GetRevision() + ".", 203);
			}
			else if (b == 2)
			{
				reader.ReadUInt32();
				connectionError("Your chosen username is not allowed, as it is the same as the server owner.", 204);
			}
			else if (b == 3)
			{
				reader.ReadUInt32();
				connectionError("Incorrect password.", 206);
			}
			else
			{
				if (b != 4)
				{
					connectionError("processServerJoinResponse: invalid error code (" + b + ")", 201);
					return;
				}
				// Only the accepted case assigns clientId; the savegame transfer is expected to
				// follow.
				clientId = reader.ReadUInt32();
				ConnectToServerFrame.connectionEstablishedCallback("OK. Waiting for savegame transfer...");
			}
		}

		private void processLockstepContainer(BinaryReader reader)
		{
			uint num = reader.ReadUInt32();
			// The u32 length prefix bounds the MessagePack bytes, and the same options are used by
			// sendLockstepEvent, so both sides agree on the format.
			GameRoot.LockstepEventContainer item = MessagePackSerializer.Deserialize<GameRoot.LockstepEventContainer>(reader.ReadBytes((int)num), GlobalStateManager.msgp_options_fast);
			// Appending at the tail keeps containers in the order the server sent them.
			list_lockstepTickCache.AddLast(item);
		}

		public void sendLockstepEvent(GameRoot.LockstepEvent e)
		{
			byte[] array = MessagePackSerializer.Serialize(e, GlobalStateManager.msgp_options_fast);
			PacketBuffer packetBuffer = startWritePacket(4u);
			packetBuffer.writeU32((uint)array.Length);
			packetBuffer.writeBytes(array, array.Length);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Only the first blob_size bytes of blob are sent, behind a u32 length.
		/// </summary>
		public void sendAuthenticationBlob(byte[] blob, int blob_size)
		{
			PacketBuffer packetBuffer = startWritePacket(14u);
			packetBuffer.writeU32((uint)blob_size);
			packetBuffer.writeBytes(blob, blob_size);
			sendPacket(packetBuffer);
		}

		public void initServerLeave()
		{
			PacketBuffer packetBuffer = startWritePacket(2u);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Packs the event into one byte: bit 0 is set for a key release and bits 2–7 hold the key
		/// type, hence the limit of 63. Example: type 5 released gives (5 &lt;&lt; 2) | 1 = 21.
		/// </summary>
		public void initInputRelay(bool isKeyDown, int inputKeyType)
		{
			if (inputKeyType > 63)
			{
				connectionError("input action id too big:" + inputKeyType, 202);
				return;
			}
			byte data = 0;
			if (!isKeyDown)
			{
				data |= 1;
			}
			data = (byte)(data | (byte)(inputKeyType << 2));
			PacketBuffer packetBuffer = startWritePacket(5u);
			packetBuffer.writeU8(data);
			sendPacket(packetBuffer);
		}

		public void initRotationRelay(float eulerX, float eulerY)
		{
			PacketBuffer packetBuffer = startWritePacket(6u);
			packetBuffer.writeSingle(eulerX);
			packetBuffer.writeSingle(eulerY);
			sendPacket(packetBuffer);
		}

		public void initRotationDeltaRelay(float xrot, float yrot)
		{
			PacketBuffer packetBuffer = startWritePacket(8u);
			packetBuffer.writeSingle(xrot);
			packetBuffer.writeSingle(yrot);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// 16 bytes: x, y, z, then yaw. This matches incoming opcode 9's layout after its 8-byte
		/// user hash.
		/// </summary>
		public void initPositionUpdate(Vector3 pos, float eulerY)
		{
			PacketBuffer packetBuffer = startWritePacket(7u);
			packetBuffer.writeSingle(pos[0]);
			packetBuffer.writeSingle(pos[1]);
			packetBuffer.writeSingle(pos[2]);
			packetBuffer.writeSingle(eulerY);
			sendPacket(packetBuffer);
		}

		public void initBuildModePreviewUpdate(BuildingModeHelpers.BuildModePreviewSyncData data)
		{
			PacketBuffer packetBuffer = startWritePacket(10u);
			byte[] array = MessagePackSerializer.Serialize(data, GlobalStateManager.msgp_options_fast);
			packetBuffer.writeU32((uint)array.Length);
			packetBuffer.writeBytes(array, array.Length);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Each relay handler reads the originating user's hash first, then the same fields the
		/// matching init method writes.
		/// </summary>
		private void processInputRelayServer(BinaryReader reader)
		{
			ulong user_hash = reader.ReadUInt64();
			byte data = reader.ReadByte();
			GameRoot.client_processInputRelay(user_hash, data);
		}

		private void processRotationRelayServer(BinaryReader reader)
		{
			ulong user_hash = reader.ReadUInt64();
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			GameRoot.client_processRotationRelay(user_hash, x, y);
		}

		private void processRotationDeltaRelayServer(BinaryReader reader)
		{
			ulong user_hash = reader.ReadUInt64();
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			GameRoot.client_processRotationDeltaRelay(user_hash, x, y);
		}

		private void processPositionUpdateRelayServer(BinaryReader reader)
		{
			ulong user_hash = reader.ReadUInt64();
			Vector3 pos = default(Vector3);
			pos.x = reader.ReadSingle();
			pos.y = reader.ReadSingle();
			pos.z = reader.ReadSingle();
			float euler_y = reader.ReadSingle();
			GameRoot.client_processPositionUpdateRelay(user_hash, pos, euler_y);
		}

		private void processSimulationPausedNotification(BinaryReader reader)
		{
			byte state_byte = reader.ReadByte();
			// Only a byte of 1 means paused; any other value resumes.
			GameRoot.client_processSimulationPausedNotification(state_byte == 1);
		}

		public void processBuildModePreviewUpdate(BinaryReader reader)
		{
			uint count = reader.ReadUInt32();
			GameRoot.client_processBuildModePreviewUpdate(MessagePackSerializer.Deserialize<BuildingModeHelpers.BuildModePreviewSyncData>(reader.ReadBytes((int)count), GlobalStateManager.msgp_options_fast));
		}

		/// <summary>
		/// Allocates the whole buffer from the announced u32 size up front, and replaces any
		/// ongoing transfer with only a warning. It records wall-clock start time for the
		/// throughput log and Time.time for acknowledgement pacing, then acknowledges with outgoing
		/// opcode 3.
		/// </summary>
		private void processSaveTransferStart(BinaryReader reader)
		{
			saveTransferStartTime = DateTime.Now;
			saveTransferLastKeepAlive = Time.time;
			uint num = reader.ReadUInt32();
			nextLoginPos[0] = reader.ReadSingle();
			nextLoginPos[1] = reader.ReadSingle();
			nextLoginPos[2] = reader.ReadSingle();
			if (currentSaveTransfer != null)
			{
				berylDebug("[WARNING] processSaveTransferStart: save transfer already ongoing.");
			}
			currentSaveTransfer = new SaveTransfer();
			currentSaveTransfer.data = new byte[num];
			ConnectToServerFrame.connectionEstablishedCallback(PoMgr._po("MP_SAVEGAME_TRANSFER_STARTED", "Map Download initialized..."));
			PacketBuffer packetBuffer = startWritePacket(3u);
			sendPacket(packetBuffer);
		}

		private void processSaveTransferContinue(BinaryReader reader)
		{
			uint count = reader.ReadUInt32();
			// A size above int.MaxValue would turn negative in the int cast below.
			if (count > int.MaxValue)
			{
				forceConnectionReset(1003, "processSaveTransferContinue: invalid chunk size.");
				return;
			}
			byte[] array = reader.ReadBytes((int)count);
			if (currentSaveTransfer == null)
			{
				forceConnectionReset(1002, "processSaveTransferContinue: no save transfer active.");
				return;
			}
			// ReadBytes returns fewer bytes at end of stream, so a short read or a chunk larger
			// than the remaining space resets the connection. Example: a 10000-byte buffer with
			// writeIdx 9000 rejects a 1500-byte chunk.
			if (array.Length != count || count > currentSaveTransfer.data.Length - currentSaveTransfer.writeIdx)
			{
				forceConnectionReset(1003, "processSaveTransferContinue: chunk exceeds announced savegame size.");
				return;
			}
			Array.Copy(array, 0L, currentSaveTransfer.data, currentSaveTransfer.writeIdx, count);
			currentSaveTransfer.writeIdx += (int)count;
			// Compares whole KB. For a 2,500,000-byte save (2441 KB), the finished text appears
			// once 2441 × 1024 = 2,499,584 bytes have arrived.
			if (currentSaveTransfer.writeIdx / 1024 < currentSaveTransfer.data.Length / 1024)
			{
				ConnectToServerFrame.connectionEstablishedCallback(PoMgr._po("MP_SAVEGAME_TRANSFER_RUNNING", "Downloading world: {0}KB/{1}KB", currentSaveTransfer.writeIdx / 1024, currentSaveTransfer.data.Length / 1024));
			}
			else
			{
				ConnectToServerFrame.connectionEstablishedCallback(PoMgr._po("MP_SAVEGAME_TRANSFER_DONE", "Map Download finished. Parsing Savegame..."));
			}
			// Re-sends the opcode-3 acknowledgement at most every 5 seconds of game time while
			// chunks arrive.
			if (Time.time - saveTransferLastKeepAlive > 5f)
			{
				PacketBuffer packetBuffer = startWritePacket(3u);
				sendPacket(packetBuffer);
				saveTransferLastKeepAlive = Time.time;
			}
		}

		private void processSaveTransferComplete(BinaryReader reader)
		{
			// Throughput is logged before validation, using 0 bytes when no transfer exists; e.g.
			// 12 MB in 4 s logs 3.00 MB/s.
			double num = (DateTime.Now - saveTransferStartTime).TotalSeconds;
			double num2 = (double)(currentSaveTransfer?.writeIdx ?? 0) / 1048576.0;
			double num3 = num2 / num;
			Debug.Log("Save transfer completed. TransferTime=" + string.Format("{0:0.00}", num) + "s. Size=" + string.Format("{0:0.00}", num2) + "MB, Throughput=" + string.Format("{0:0.00}", num3) + "MB/s");
			// The three flag bytes are consumed before the transfer check, and each becomes true
			// only when it equals 1.
			byte b = reader.ReadByte();
			byte b2 = reader.ReadByte();
			byte data = reader.ReadByte();
			if (currentSaveTransfer == null)
			{
				forceConnectionReset(1001, "processSaveTransferContinue: no save transfer active.");
				return;
			}
			berylDebug("[received savegame] " + currentSaveTransfer.writeIdx + "b/" + currentSaveTransfer.data.Length + "b");
			byte[] array = SaveManager.decompressByteArray(currentSaveTransfer.data, out var msecTimeStamp);
			CubeSavegame save = new CubeSavegame();
			SaveManager.deserializeSavegame(ref save, array);
			// Cleared after deserialization so a later start packet does not log the
			// ongoing-transfer warning.
			currentSaveTransfer = null;
			GlobalStateManager.setDataForNextGameSceneLoad(isHost: false, isMultiplayer: true, usernameToControl, new Vector3(nextLoginPos[0], nextLoginPos[1], nextLoginPos[2]), save, b == 1, b2 == 1, data == 1);
			// Must follow setDataForNextGameSceneLoad, which supplies username, spawn position,
			// save and flags to the new scene.
			GlobalStateManager.setState(GlobalStateManager.GameState.Game);
		}

		public void sendRunRPCSOnServer(Stream stream)
		{
			PacketBuffer packetBuffer = startWritePacket(11u);
			// The length written is stream.Length, while CopyTo copies from the current position
			// onward; the two agree when the position is 0.
			packetBuffer.writeS32((int)stream.Length);
			stream.CopyTo(packetBuffer.stream);
			sendPacket(packetBuffer);
		}

		public void sendRunRPCSOnAllClients(Stream stream, uint excludeClientId)
		{
			PacketBuffer packetBuffer = startWritePacket(12u);
			packetBuffer.writeS32((int)stream.Length);
			// Written between the length and the body, so the server sees which client to skip
			// before reading the RPC bytes.
			packetBuffer.writeU32(excludeClientId);
			stream.CopyTo(packetBuffer.stream);
			sendPacket(packetBuffer);
		}

		/// <summary>
		/// Keep-alive cycle: after more than 1 s without incoming data, it sends outgoing opcode 9
		/// once and sets hasSentKeepAlive. While that is set, more than 21 s since the last
		/// received data raises timeout 112. For example, data last at t=0 leads to a keep-alive at
		/// about 1 s and a timeout after 21 s.
		/// </summary>
		public override void renderUpdate()
		{
			base.renderUpdate();
			if (!isConnectedToServer())
			{
				return;
			}
			if (hasSentKeepAlive)
			{
				if ((DateTime.Now - lastTimeReceivedData).TotalSeconds > 21.0)
				{
					connectionError("Connection timed out.", 112);
				}
			}
			else if ((DateTime.Now - lastTimeReceivedData).TotalSeconds > 1.0)
			{
				PacketBuffer packetBuffer = startWritePacket(9u);
				sendPacket(packetBuffer);
				hasSentKeepAlive = true;
			}
		}

		protected override void onConnectionEstablished()
		{
			hasSentKeepAlive = false;
			// Starts the silence timer at connect time, so the default DateTime value does not
			// trigger an immediate keep-alive.
			lastTimeReceivedData = DateTime.Now;
		}

		protected override void onReceivedData(int numberOfBytes)
		{
			// Any received data counts as proof of life, not only keep-alive responses.
			lastTimeReceivedData = DateTime.Now;
		}
	}
}
