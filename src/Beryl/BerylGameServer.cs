/*
 * Runs the game's multiplayer server on top of BerylServer. initialize caches the mods and setting
 * values that clients must share, wraps the connect and remove callbacks, and maps each incoming
 * opcode to a handler. A join request is checked and then queued for a savegame. When
 * cb_savegameCreated delivers the compressed save, the file is streamed to the client in chunks
 * from renderUpdate, at a pace set by the client's send buffer fill. Other handlers pass position,
 * rotation, input, build preview and RPC packets on to GameRoot or to the other clients. A client
 * counts as joining from acceptance until a join-complete packet or its removal.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Text;
using MessagePack;
using static GameRoot;
using RENMETIX.ModKit;

namespace Beryl
{
    public class BerylGameServer : BerylServer
    {
        /// <summary>
        /// Snapshot of the mods taken in initialize, keeping only those marked neither server-only
        /// nor client-only; processModDataRequest sends this list unchanged.
        /// </summary>
        private List<RENMETIX.ModKit.ModDataSerialization.ModData> cached_modIdentifiers;
        /// <summary>
        /// Setting values keyed by a 64-bit id, filled once in initialize and sent after the mod
        /// list in each mod data reply.
        /// </summary>
        private Dictionary<ulong, string> cached_modSettingValues;

        #region HOOKS
        /// <summary>
        /// The caches are filled before any handler that reads them is registered, and
        /// base.initialize receives the wrapped callbacks instead of the caller's.
        /// </summary>
        public override bool initialize(
            int port,
            Action<uint> clientConnectCB,
            Action<uint> clientRemoveCB,
            Action<string> debugOutputCB,
            float ping_pingIntervalSec,
            uint ping_opcode,
            float timeout_disconnectCheckInterval,
            float timeout_disconnectTimeoutSec)
        {
            // The caller's callback runs first and the server's own bookkeeping runs second; the
            // removal wrapper below uses the same order.
            Action<uint> e_onClientConnected = (uint clientId) =>
            {
                clientConnectCB(clientId);
                onClientConnected(clientId);
            };

            Action<uint> e_onClientRemoved = (uint clientId) =>
            {
                clientRemoveCB(clientId);
                onClientRemoved(clientId);
            };

            cached_modIdentifiers = ModManager.getAllMods()
                .Where(mod => !mod.modInfo.isServerOnly && !mod.modInfo.isClientOnly)
                .Select(mod => new RENMETIX.ModKit.ModDataSerialization.ModData()
                {
                    identifier = mod.modInfo.identifier,
                    workshopFileId = mod.workshopFileId,
                    displayName = mod.modInfo.displayName
                }).ToList();

            cached_modSettingValues = new Dictionary<ulong, string>();
            // gatherServerSyncValues writes into the dictionary passed in, so the dictionary must
            // be created first.
            ModSettingsManager.gatherServerSyncValues(ModManager.getAllMods(), cached_modSettingValues);

            var result = base.initialize(
                port,
                e_onClientConnected,
                e_onClientRemoved,
                debugOutputCB,
                ping_pingIntervalSec,
                ping_opcode,
                timeout_disconnectCheckInterval,
                timeout_disconnectTimeoutSec);

            // For the handlers that read a fixed payload, the second argument equals the bytes
            // they read: 8 for the ping's username hash, 1 for an input byte, 8 for two rotation
            // floats, 16 for a position plus yaw, and 0 for an empty packet. Every other handler
            // is registered with -1.
            registerOpcodeHandler(0, 8, processPingFromClient);
            registerOpcodeHandler(1, -1, processJoinRequest);
            registerOpcodeHandler(2, 0, processLeaveRequest);
            registerOpcodeHandler(3, 0, processSaveTransferAck);

            registerOpcodeHandler(4, -1, processLockstepEvent);
            registerOpcodeHandler(5, 1, processInputRelay);
            registerOpcodeHandler(6, 8, processRotationRelay);
            registerOpcodeHandler(8, 8, processRotationDeltaRelay);
            registerOpcodeHandler(7, 16, processPositionUpdate);
            registerOpcodeHandler(9, 0, processKeepAliveFromClient);
            registerOpcodeHandler(10, -1, processBuildModePreviewUpdateFromClient);

            registerOpcodeHandler(11, -1, processRunRPCSOnServer);
            registerOpcodeHandler(12, -1, processRunRPCSOnAllClients);


            registerOpcodeHandler(14, -1, processAuthenticationBlob);

            registerOpcodeHandler(15, -1, processJoinComplete);

            registerOpcodeHandler(16, 0, processModDataRequest);

            return result;
        }

        private void onClientConnected(uint clientId)
        {
        }

        /// <summary>
        /// Clears the joining flag and any pending savegame creation, so a save that finishes later
        /// makes cb_savegameCreated return early. A running transfer is dropped by
        /// handleSavegameDistributions once the client is gone from list_clients.
        /// </summary>
        private void onClientRemoved(uint clientId)
        {
            clientsCurrentlyJoining.Remove(clientId);
            dict_savegameCreations.Remove(clientId);
        }
        #endregion

        #region SAVEGAME SURROGACY
        /// <summary>
        /// Keyed by client id, so each client has at most one transfer and a new one replaces the
        /// old.
        /// </summary>
        private Dictionary<uint, SaveTransfer> dict_currentSaveTransfers = new Dictionary<uint, SaveTransfer>();
        /// <summary>
        /// Join details kept from an accepted join request until cb_savegameCreated picks them up
        /// by client id.
        /// </summary>
        private Dictionary<uint, SavegameCreation> dict_savegameCreations = new Dictionary<uint, SavegameCreation>();

        private HashSet<uint> clientsCurrentlyJoining = new HashSet<uint>();

        /// <summary>
        /// writeIdx is the offset of the next byte of data to send; it starts at 0 and rises until
        /// it equals dataSize.
        /// </summary>
        private class SaveTransfer
        {
            public uint clientId;
            public byte[] data;
            public ulong dataSize;
            public int writeIdx;
        }

        /// <summary>
        /// loginPos holds x, y, z in that order, copied from the joining name's existing character
        /// or left at the origin.
        /// </summary>
        private class SavegameCreation
        {
            public uint clientId;

            public string username;
            public ulong platformId;
            public string pdxId;

            public float[] loginPos = new float[3];
        }

        /// <summary>
        /// Returns without effect if no creation is pending for this id or the client has left
        /// list_clients. Otherwise it starts the transfer and then passes the join to GameRoot, so
        /// the save is already queued for sending when the join is processed.
        /// </summary>
        public void cb_savegameCreated(uint clientId, byte[] compressedData, ulong compressedDataSize)
        {
            if (!dict_savegameCreations.ContainsKey(clientId))
            {
                return;
            }
            SavegameCreation sgc = dict_savegameCreations[clientId];
            ServerClient sc = null;
            foreach (ServerClient sc_ in list_clients)
            {
                if (sc_.id == clientId)
                {
                    sc = sc_;
                    break;
                }
            }
            if (sc == null)
            {
                return;
            }
            initializeSaveTransfer(compressedData, compressedDataSize, sc, sgc.loginPos);

            GameRoot.server_processClientJoin(sgc.username, sgc.platformId, sc, sgc.pdxId);
        }

        /// <summary>
        /// Only the header goes out here, as opcode 3: the data size cast to 32 bits, then the
        /// three login coordinates as floats (16 payload bytes). The save bytes follow later, frame
        /// by frame, from savegameTransferRenderUpdate.
        /// </summary>
        private void initializeSaveTransfer(byte[] data, ulong dataSize, ServerClient client, float[] loginPos)
        {
            SaveTransfer st = new SaveTransfer();
            st.clientId = client.id;
            st.data = data;
            st.dataSize = dataSize;

            dict_currentSaveTransfers[st.clientId] = st;

            PacketBuffer pb_saveTransferInfo = startWritePacket(3);
            pb_saveTransferInfo.writeU32((uint)dataSize);
            pb_saveTransferInfo.writeSingle(loginPos[0]);
            pb_saveTransferInfo.writeSingle(loginPos[1]);
            pb_saveTransferInfo.writeSingle(loginPos[2]);

            sendPacket(client, pb_saveTransferInfo);
        }

        private void processSaveTransferAck(ServerClient client)
        {

        }
        #endregion

        #region RENDER UPDATE
        /// <summary>
        /// Runs the base frame update first, then moves pending save transfers forward once per
        /// frame.
        /// </summary>
        public override void renderUpdate(float deltaTime)
        {
            base.renderUpdate(deltaTime);

            handleSavegameDistributions();
        }

        /// <summary>
        /// Finished transfers, and transfers whose client is no longer in list_clients, are
        /// gathered first and removed after the loop, because a Dictionary cannot be changed while
        /// it is being enumerated. A client whose send buffer already holds 4194304 bytes or more
        /// is skipped this frame and picks up again at the same writeIdx later.
        /// </summary>
        public void handleSavegameDistributions()
        {
            // Cleared on entry as well as on exit because the list is static.
            list_savegameDistributions_entriesToRemove.Clear();

            foreach (var kvp in dict_currentSaveTransfers)
            {
                SaveTransfer st = kvp.Value;

                ServerClient sc = null;
                foreach (ServerClient sc_ in list_clients)
                {
                    if (sc_.id == st.clientId)
                    {
                        sc = sc_;
                        break;
                    }
                }

                if (sc == null)
                {
                    list_savegameDistributions_entriesToRemove.Add(kvp.Key);
                    Debug.LogWarning("BerylGameServer.renderUpdate: client for savegame transfer does not exist anymore, canceling!");
                    continue;
                }

                if (sc.sendBufferWriteIndex >= 4194304)
                {
                    continue;
                }

                bool isDone = savegameTransferRenderUpdate(st, sc);
                if (isDone)
                {
                    list_savegameDistributions_entriesToRemove.Add(kvp.Key);
                }
            }

            foreach (uint i in list_savegameDistributions_entriesToRemove)
            {
                dict_currentSaveTransfers.Remove(i);
            }
            list_savegameDistributions_entriesToRemove.Clear();
        }

        /// <summary>
        /// Static, so every server instance shares this one list.
        /// </summary>
        private static List<uint> list_savegameDistributions_entriesToRemove = new List<uint>(8);
        /// <summary>
        /// Sends chunks of up to 1000 bytes until the client's send buffer reaches 4194304 bytes or
        /// the data runs out. For dataSize 2500 it sends 1000, 1000 and 500, then finds 0 bytes
        /// left, sends the opcode 5 completion and returns true. If the buffer fills first it
        /// returns false, and writeIdx keeps the position for the next frame. A dataSize of 0 sends
        /// the completion at once.
        /// </summary>
        private bool savegameTransferRenderUpdate(SaveTransfer st, ServerClient client)
        {
            while (client.sendBufferWriteIndex < 4194304)
            {
                // The chunk is capped by the bytes left, so writeIdx never passes dataSize and the
                // unsigned subtraction cannot wrap.
                ulong dataSize = Math.Min(1000, st.dataSize - (ulong)st.writeIdx);
                if (dataSize > 0)
                {
                    PacketBuffer pb_savegameFolder = startWritePacket(4);
                    pb_savegameFolder.writeU32((uint)dataSize);
                    pb_savegameFolder.writeBytes(st.data, (int)dataSize, st.writeIdx);
                    sendPacket(client, pb_savegameFolder);

                    st.writeIdx += (int)dataSize;
                }
                else
                {
                    PacketBuffer pb_savegameTransferComplete = startWritePacket(5);
                    // Three desync-debug flags, one byte each (1 or 0), in this fixed order.
                    pb_savegameTransferComplete.writeByte((byte)(GameRoot.UseDesyncDebugging ? 1 : 0));
                    pb_savegameTransferComplete.writeByte((byte)(GameRoot.UseVerboseDesyncChecks ? 1 : 0));
                    pb_savegameTransferComplete.writeByte((byte)(GameRoot.UseLowPerformanceDesyncDebugChecks ? 1 : 0));
                    sendPacket(client, pb_savegameTransferComplete);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With no clients it returns before serializing. Otherwise the container is
        /// MessagePack-serialized and sent with a 32-bit length prefix, with 0 as the excluded id.
        /// </summary>
        public void distributeLockstepEventContainer(GameRoot.LockstepEventContainer eventContainer)
        {
            if (list_clients.Count == 0)
            {
                return;
            }

            PacketBuffer pb = startWritePacket(6);
            byte[] serialized_data = MessagePackSerializer.Serialize(eventContainer, GlobalStateManager.msgp_options_fast);
            pb.writeU32((uint)serialized_data.Length);
            pb.writeBytes(serialized_data, serialized_data.Length, 0);
            sendPacketToEachClient(pb, 0);
        }

        /// <summary>
        /// Opcode 7: the character's username hash followed by one input byte, sent to every client
        /// except excludeClientId. The outgoing ids differ from the incoming ones registered in
        /// initialize; for example, a rotation arrives as opcode 6 and leaves as opcode 8.
        /// </summary>
        public void distributeInputRelay(byte dataByte, Character relatedCharacter, uint excludeClientId)
        {
            PacketBuffer pb = startWritePacket(7);
            pb.writeU64(relatedCharacter.usernameHash);
            pb.writeU8(dataByte);

            sendPacketToEachClient(pb, excludeClientId);
        }

        public void distributeRotationRelay(float eulerX, float eulerY, Character relatedCharacter, uint excludeClientId)
        {
            PacketBuffer pb = startWritePacket(8);
            pb.writeU64(relatedCharacter.usernameHash);
            pb.writeSingle(eulerX);
            pb.writeSingle(eulerY);

            sendPacketToEachClient(pb, excludeClientId);
        }

        /// <summary>
        /// Opcode 10 has the same layout as the absolute rotation relay (hash plus two floats) but
        /// carries delta values.
        /// </summary>
        public void distributeRotationDeltaRelay(float xrot, float yrot, Character relatedCharacter, uint excludeClientId)
        {
            PacketBuffer pb = startWritePacket(10);
            pb.writeU64(relatedCharacter.usernameHash);
            pb.writeSingle(xrot);
            pb.writeSingle(yrot);

            sendPacketToEachClient(pb, excludeClientId);
        }

        /// <summary>
        /// Opcode 9: hash, then x, y, z and yaw as floats, 28 payload bytes in all.
        /// </summary>
        public void distributePositionUpdate(Vector3 pos, float eulerY, Character relatedCharacter, uint excludeClientId)
        {
            PacketBuffer pb = startWritePacket(9);
            pb.writeU64(relatedCharacter.usernameHash);
            pb.writeSingle(pos.x);
            pb.writeSingle(pos.y);
            pb.writeSingle(pos.z);
            pb.writeSingle(eulerY);

            sendPacketToEachClient(pb, excludeClientId);
        }

        public void distributeSimulationPausedNotification(bool isPaused)
        {
            PacketBuffer pb = startWritePacket(11);
            pb.writeByte((byte)(isPaused ? 1 : 0));
            sendPacketToEachClient(pb, 0);
        }

        /// <summary>
        /// The payload is a 32-bit count, then a 64-bit hash and a 32-bit ping for each character,
        /// 12 bytes per entry. For 3 characters that comes to 4 + 36 = 40 bytes.
        /// </summary>
        public void distributePingTimes()
        {
            LinkedList<Character> allCharactersInWorld = CharacterManager.getCharactersInWorld();
            PacketBuffer pb = startWritePacket(12);
            pb.writeS32(allCharactersInWorld.Count);
            foreach (Character c in allCharactersInWorld)
            {
                pb.writeU64(c.usernameHash);
                pb.writeS32(c.pingMS);
            }
            sendPacketToEachClient(pb, 0);
        }

        public void distributeBuildModePreviewUpdate(BuildingModeHelpers.BuildModePreviewSyncData syncData, uint excludeClientId)
        {
            PacketBuffer pb = startWritePacket(14);
            byte[] serialized_data = MessagePackSerializer.Serialize(syncData, GlobalStateManager.msgp_options_fast);
            pb.writeU32((uint)serialized_data.Length);
            pb.writeBytes(serialized_data, serialized_data.Length, 0);
            sendPacketToEachClient(pb, excludeClientId);
        }

        #endregion

        #region HANDLE PACKETS
        /// <summary>
        /// The round trip is measured from the last ping sent to this reply. A username hash of 0
        /// updates no character; otherwise the time is stored in whole milliseconds (45.7 becomes
        /// 45), and distributePingTimes broadcasts it.
        /// </summary>
        private void processPingFromClient(ServerClient client)
        {
            client.dateTime_lastPingAnswerReceived = DateTime.Now;
            TimeSpan ts = client.dateTime_lastPingAnswerReceived - client.dateTime_lastPingSent;

            ulong usernameHash = client.receiveBufferReader.ReadUInt64();
            if (usernameHash != 0)
            {
                Character cr = CharacterManager.getByUsernameHash(usernameHash);
                if (cr != null)
                {
                    cr.pingMS = (int)ts.TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// Each keep-alive is answered at once with an empty opcode 13 packet.
        /// </summary>
        private void processKeepAliveFromClient(ServerClient client)
        {
            PacketBuffer pb = startWritePacket(13);
            sendPacket(client, pb);
        }

        /// <summary>
        /// Layout: 32-bit mod count; for each mod, the identifier as a one-byte length plus UTF-8
        /// bytes, then the 64-bit workshop id, then the display name in the same form as the
        /// identifier. After that come a 32-bit setting count and, for each setting, a 64-bit key
        /// and the value in the same length-prefixed form.
        /// </summary>
        private void processModDataRequest(ServerClient client)
        {
            PacketBuffer pb = startWritePacket(16);

            pb.writeS32(cached_modIdentifiers.Count);
            foreach (RENMETIX.ModKit.ModDataSerialization.ModData modData in cached_modIdentifiers)
            {
                string identifier = modData.identifier;
                ulong workshopFileId = modData.workshopFileId;
                string displayName = modData.displayName;

                // The prefix counts UTF-8 bytes, not characters; "é" is 1 character but 2 bytes.
                int identifierBytes = Encoding.UTF8.GetByteCount(identifier);
                pb.writeByte((byte)identifierBytes);
                byte[] identifierData = Encoding.UTF8.GetBytes(identifier);
                pb.writeBytes(identifierData, identifierBytes, 0);

                pb.writeU64(workshopFileId);

                int displayNameBytes = Encoding.UTF8.GetByteCount(displayName);
                pb.writeByte((byte)displayNameBytes);
                byte[] displayNameData = Encoding.UTF8.GetBytes(displayName);
                pb.writeBytes(displayNameData, displayNameBytes, 0);
            }

            pb.writeS32(cached_modSettingValues.Count);
            foreach (KeyValuePair<ulong, string> kvp in cached_modSettingValues)
            {
                pb.writeU64(kvp.Key);

                int valueBytes = Encoding.UTF8.GetByteCount(kvp.Value);
                pb.writeByte((byte)valueBytes);
                byte[] valueData = Encoding.UTF8.GetBytes(kvp.Value);
                pb.writeBytes(valueData, valueBytes, 0);
            }

            sendPacket(client, pb);
        }

        /// <summary>
        /// Fields are read in wire order: four 32-bit version numbers, then username and password
        /// (each a one-byte length plus UTF-8), a 64-bit platform id and pdxId. The reply is opcode
        /// 1 with a result byte. Code 1 means a version mismatch and is followed by the client id
        /// and the server's four version numbers. Code 2 means the username hash equals
        /// getClientUsernameHash(). Code 3 means a wrong password and carries no client id. Code 4
        /// means accepted.
        /// </summary>
        private void processJoinRequest(ServerClient client)
        {
            int version_major = client.receiveBufferReader.ReadInt32();
            int version_minor = client.receiveBufferReader.ReadInt32();
            int version_revision = client.receiveBufferReader.ReadInt32();
            int version_revision_platform = client.receiveBufferReader.ReadInt32();

            byte usernameBytes = client.receiveBufferReader.ReadByte();
            string username = Encoding.UTF8.GetString(client.receiveBufferReader.ReadBytes(usernameBytes));

            byte passwordBytes = client.receiveBufferReader.ReadByte();
            string password = Encoding.UTF8.GetString(client.receiveBufferReader.ReadBytes(passwordBytes));

            ulong platformId = client.receiveBufferReader.ReadUInt64();

            byte pdxIdBytes = client.receiveBufferReader.ReadByte();
            string pdxId = Encoding.UTF8.GetString(client.receiveBufferReader.ReadBytes(pdxIdBytes));

            // A platform revision of -1 on either side turns this check off. For example, a client
            // sending -1 against a server revision of 120 counts as no mismatch.
            bool versionMismatch = version_revision_platform != AppVersion.GetRevision();
            if (version_revision_platform == -1 || AppVersion.GetRevision() == -1)
            {
                versionMismatch = false;
            }

            if (version_major != ResourceDB.resourceLinker.version_major || version_minor != ResourceDB.resourceLinker.version_minor || version_revision != ResourceDB.resourceLinker.version_revision || versionMismatch)
            {
                PacketBuffer pb_rejection = startWritePacket(1);
                pb_rejection.writeByte(1);
                pb_rejection.writeU32(client.id);
                pb_rejection.writeS32(ResourceDB.resourceLinker.version_major);
                pb_rejection.writeS32(ResourceDB.resourceLinker.version_minor);
                pb_rejection.writeS32(ResourceDB.resourceLinker.version_revision);
                pb_rejection.writeS32(AppVersion.GetRevision());
                sendPacket(client, pb_rejection);
                return;
            }

            ulong username_hash = generateStringHash64(username);
            if (getClientUsernameHash() == username_hash)
            {
                PacketBuffer pb_rejection = startWritePacket(1);
                pb_rejection.writeByte(2);
                pb_rejection.writeU32(client.id);
                sendPacket(client, pb_rejection);
                return;
            }

            // The password is checked only when the server has one configured; with an empty
            // setting any password is accepted.
            if (!string.IsNullOrEmpty(AppCFG.server_password) && password != AppCFG.server_password)
            {
                PacketBuffer pb_rejection = startWritePacket(1);
                pb_rejection.writeByte(3);
                sendPacket(client, pb_rejection);
                return;
            }

            // A returning name keeps its character's position; a new name starts at (0, 0, 0).
            float[] loginPos = new float[3] { 0, 0, 0 };
            Character existingCharacter = CharacterManager.getByUsernameHash(username_hash);
            if (existingCharacter != null)
            {
                loginPos[0] = existingCharacter.position.x;
                loginPos[1] = existingCharacter.position.y;
                loginPos[2] = existingCharacter.position.z;
            }
            queryCreateSavegame(
                username,
                QueuedSavegameCreation.SavegameType.ServerJoin,
                client.id,
                shouldRunAsCoroutine: true,
                isAutoSave: false,
                isCloudSave: false);

            // cb_savegameCreated finds this entry by client id and returns early if it is missing.
            SavegameCreation sgc = new SavegameCreation();
            sgc.clientId = client.id;
            sgc.username = username;
            sgc.platformId = platformId;
            sgc.loginPos[0] = loginPos[0];
            sgc.loginPos[1] = loginPos[1];
            sgc.loginPos[2] = loginPos[2];
            sgc.pdxId = pdxId;
            dict_savegameCreations[sgc.clientId] = sgc;

            PacketBuffer pb_accepted = startWritePacket(1);
            pb_accepted.writeByte(4);
            pb_accepted.writeU32(client.id);
            sendPacket(client, pb_accepted);

            clientsCurrentlyJoining.Add(client.id);
        }

        private void processLeaveRequest(ServerClient client)
        {
            server_processClientLeave(client.id, false);
        }

        /// <summary>
        /// True when length is not negative and fits in the bytes left in the stream. With Length
        /// 100 and Position 10, lengths 0 to 90 pass. A uint above int.MaxValue fails here before
        /// any (int) cast is reached.
        /// </summary>
        private static bool isReadableLength(Stream stream, long length)
        {
            return length >= 0 && length <= stream.Length - stream.Position;
        }

        /// <summary>
        /// A length prefix that does not fit the received bytes queues the client for disconnect;
        /// otherwise the bytes are MessagePack-deserialized into one LockstepEvent and queued.
        /// </summary>
        private void processLockstepEvent(ServerClient client)
        {
            uint length = client.receiveBufferReader.ReadUInt32();
            if (!isReadableLength(client.receiveBufferReader.BaseStream, length))
            {
                queueClientForDisconnect(client.id);
                return;
            }
            byte[] data = client.receiveBufferReader.ReadBytes((int)length);
            LockstepEvent le = MessagePackSerializer.Deserialize<LockstepEvent>(data, GlobalStateManager.msgp_options_fast);
            addLockstepEvent(le);
        }

        private void processAuthenticationBlob(ServerClient client)
        {
            uint length = client.receiveBufferReader.ReadUInt32();
            if (!isReadableLength(client.receiveBufferReader.BaseStream, length))
            {
                queueClientForDisconnect(client.id);
                return;
            }
            byte[] data = client.receiveBufferReader.ReadBytes((int)length);
            serverSocket.OnReceiveAuthenticationBlob(client, data, length);
        }


        /// <summary>
        /// Each relay handler below reads its fixed payload and hands it, together with the
        /// sender's id, to the matching GameRoot server method.
        /// </summary>
        private void processInputRelay(ServerClient client)
        {
            byte inputByte = client.receiveBufferReader.ReadByte();

            server_processInputRelay(client.id, inputByte);
        }

        private void processRotationRelay(ServerClient client)
        {
            float eulerX = client.receiveBufferReader.ReadSingle();
            float eulerY = client.receiveBufferReader.ReadSingle();

            server_processRotationRelay(client.id, eulerX, eulerY);
        }

        private void processRotationDeltaRelay(ServerClient client)
        {
            float xrot = client.receiveBufferReader.ReadSingle();
            float yrot = client.receiveBufferReader.ReadSingle();

            server_processRotationDeltaRelay(client.id, xrot, yrot);
        }

        private void processPositionUpdate(ServerClient client)
        {
            Vector3 pos = new Vector3();
            pos.x = client.receiveBufferReader.ReadSingle();
            pos.y = client.receiveBufferReader.ReadSingle();
            pos.z = client.receiveBufferReader.ReadSingle();

            float eulerY = client.receiveBufferReader.ReadSingle();

            server_processPositionRelay(client.id, pos, eulerY);
        }

        private void processBuildModePreviewUpdateFromClient(ServerClient client)
        {
            uint length = client.receiveBufferReader.ReadUInt32();
            if (!isReadableLength(client.receiveBufferReader.BaseStream, length))
            {
                queueClientForDisconnect(client.id);
                return;
            }
            byte[] data = client.receiveBufferReader.ReadBytes((int)length);
            var syncData = MessagePackSerializer.Deserialize<BuildingModeHelpers.BuildModePreviewSyncData>(data, GlobalStateManager.msgp_options_fast);

            server_processBuildModePreviewUpdate(client.id, syncData);
        }

        /// <summary>
        /// queueRPCs reads directly from the receive stream, positioned just after the 32-bit size.
        /// A negative size fails isReadableLength.
        /// </summary>
        private void processRunRPCSOnServer(ServerClient client)
        {
            int dataSize = client.receiveBufferReader.ReadInt32();
            if (!isReadableLength(client.receiveBufferReader.BaseStream, dataSize))
            {
                queueClientForDisconnect(client.id);
                return;
            }
            GameRoot.World.Systems.Get<RPCDispatchSystem>().queueRPCs(client.receiveBufferReader.BaseStream, dataSize);
        }

        /// <summary>
        /// The length check runs after both header fields are read, so dataSize is measured against
        /// the bytes that follow the caller id. The clients are skipped by rpcClientCallerId from
        /// the payload, not by the sending connection's id.
        /// </summary>
        private void processRunRPCSOnAllClients(ServerClient client)
        {
            int dataSize = client.receiveBufferReader.ReadInt32();
            uint rpcClientCallerId = client.receiveBufferReader.ReadUInt32();
            if (!isReadableLength(client.receiveBufferReader.BaseStream, dataSize))
            {
                queueClientForDisconnect(client.id);
                return;
            }

            // sendRunRPCSOnAllClients consumes the bytes, so the position is restored before the
            // same bytes are queued for local dispatch.
            long preReadPosition = client.receiveBufferReader.BaseStream.Position;
            sendRunRPCSOnAllClients(client.receiveBufferReader.BaseStream, dataSize, rpcClientCallerId);
            client.receiveBufferReader.BaseStream.Position = preReadPosition;
            GameRoot.World.Systems.Get<RPCDispatchSystem>().queueRPCs(client.receiveBufferReader.BaseStream, dataSize);
        }

        /// <summary>
        /// Copies dataSize bytes one at a time from the stream's current position, which moves the
        /// stream forward, and wraps them as opcode 15 with a 32-bit size.
        /// </summary>
        public void sendRunRPCSOnAllClients(Stream stream, int dataSize, uint excludeClientId)
        {
            PacketBuffer pb = startWritePacket(15);
            pb.writeS32(dataSize);
            for (int i = 0; i < dataSize; i++)
            {
                pb.writeByte((byte)stream.ReadByte());
            }
            sendPacketToEachClient(pb, excludeClientId);
        }
        
        /// <summary>
        /// Builds the same opcode 15 packet for one client only; if the id is not in list_clients,
        /// nothing is read from the stream and a warning is logged.
        /// </summary>
        public void sendRunRPCSSingleClient(Stream stream, int dataSize, uint clientId)
        {
            bool clientExists = false;
            foreach (ServerClient client in list_clients)
            {
                if (client.id == clientId)
                {
                    PacketBuffer pb = startWritePacket(15);
                    pb.writeS32(dataSize);
                    for (int i = 0; i < dataSize; i++)
                    {
                        pb.writeByte((byte)stream.ReadByte());
                    }
                    sendPacket(client, pb);
                    clientExists = true;
                    break;
                }
            }
            if (!clientExists)
            {
                Debug.LogWarning($"Client not found: {clientId}");
            }
        }

        private void processJoinComplete(ServerClient client)
        {
            clientsCurrentlyJoining.Remove(client.id);
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// True while any accepted client has neither sent join-complete nor been removed.
        /// </summary>
        public bool areAnyClientsCurrentlyJoining()
        {
            return clientsCurrentlyJoining.Count > 0;
        }

        /// <summary>
        /// Kicks go through the same disconnect queue that the packet handlers use for malformed
        /// lengths.
        /// </summary>
        public void kickClientById(uint clientId)
        {
            queueClientForDisconnect(clientId);
        }
        #endregion
    }
}
