/*
 * Runs the listening side of a framed packet protocol on the game's networking platform, driven
 * entirely by renderUpdate once per frame. Connections accepted outside the frame wait in a locked
 * list and become numbered ServerClient entries at the next update. Each update then sends pings,
 * checks for clients silent past the timeout, and for every client flushes its send buffer, reads
 * what its socket holds and dispatches each complete packet. Clients are never removed mid-walk:
 * any failure only queues the id, and queued clients are closed and reported at the end of the
 * update. Outgoing packets are built in pooled buffers from startWritePacket and copied into send
 * buffers by sendPacket or sendPacketToEachClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Beryl {
    /// <summary>
    /// Server side of the Beryl protocol (see BerylClient for the packet framing): listens through
    /// a platform connection, takes the connections that it accepts as clients, and each frame
    /// flushes every client's send buffer, drains its socket and hands each complete packet to the
    /// handler registered for its opcode. It pings the clients at a fixed interval and drops those
    /// that stay silent past the timeout.
    /// </summary>
    public class BerylServer {
        /* public interface */
        public int bytesSentThisFrame { get; private set; }
        /// <summary>
        /// Both counters are reset at the start of every renderUpdate, even before initialization,
        /// so they hold one frame's totals.
        /// </summary>
        public int bytesReceivedThisFrame { get; private set; }

        /// <summary>
        /// Returns false, leaving the server uninitialized, when the platform connection cannot
        /// listen or throws; only a true result lets renderUpdate do work. The connect and remove
        /// callbacks are invoked without a null check, so both must be given; the debug callback
        /// may be null.
        /// </summary>
        public virtual bool initialize(
            int port,
            Action<uint> clientConnectCB,
            Action<uint> clientRemoveCB,
            Action<string> debugOutputCB,
            float ping_pingIntervalSec,
            uint ping_opcode,
            float timeout_disconnectCheckInterval,
            float timeout_disconnectTimeoutSec) {
            cb_clientConnect = clientConnectCB;
            cb_clientRemove = clientRemoveCB;
            cb_debugOutput = debugOutputCB;
            pingIntervalSec = ping_pingIntervalSec;
            pingOpcode = ping_opcode;
            disconnectCheckIntervalSec = timeout_disconnectCheckInterval;
            disconnectTimeoutSec = timeout_disconnectTimeoutSec;

            try {
                serverSocket = PlatformConnection.NewServerConnection();
                if (!serverSocket.StartListening(new SteamPlatformEndPoint((ushort)port))) {
                    berylDebug("Could not listen on port " + port);
                    return false;
                }
            } catch (Exception e) {
                berylDebug("Could not start server on port " + port + ", errorMsg: " + e.ToString());
                return false;
            }

            berylDebug("Server listening on port " + port);
            isInitialized = true;
            return true;
        }

        /// <summary>
        /// Takes a connection accepted by the platform; it joins the clients at the next
        /// renderUpdate, which also reports it to the connect callback.
        /// </summary>
        public void postProcessAcceptAsync(PlatformConnection socket) {
            lock (list_acceptedSockets) {
                list_acceptedSockets.Add(socket);
            }
        }

        /// <summary>
        /// Order matters: new clients are added first so they are pinged and updated in this same
        /// frame, and disconnects queued anywhere above, including by packet handlers, are applied
        /// last.
        /// </summary>
        public virtual void renderUpdate(float deltaTime) {
            bytesSentThisFrame = 0;
            bytesReceivedThisFrame = 0;

            if (!isInitialized)
                return;

            serverSocket.renderUpdate(deltaTime);

            /* take accepted connections */
            lock (list_acceptedSockets) {
                // Ids come from nextClientId, which starts at 1 and increases; the connect
                // callback runs while the lock is held.
                foreach (PlatformConnection socket in list_acceptedSockets) {
                    ServerClient client = new ServerClient(nextClientId++, socket);
                    list_clients.Add(client);
                    berylDebug("Client connected, id: " + client.id);
                    cb_clientConnect(client.id);
                }
                list_acceptedSockets.Clear();
            }

            /* ping */
            pingTimer += deltaTime;
            // The timer is reset to zero rather than reduced by the interval, so ping rounds are
            // at least pingIntervalSec apart. Each client gets a ping packet with no data.
            if (pingTimer >= pingIntervalSec) {
                pingTimer = 0;
                foreach (ServerClient client in list_clients) {
                    sendPacket(client, startWritePacket(pingOpcode));
                    client.dateTime_lastPingSent = DateTime.Now;
                }
            }

            /* timeout */
            disconnectCheckTimer += deltaTime;
            if (disconnectCheckTimer >= disconnectCheckIntervalSec) {
                disconnectCheckTimer = 0;
                foreach (ServerClient client in list_clients) {
                    // Silence is measured from the last bytes actually received; with a 10 s
                    // timeout, a client last heard from 11 s ago is queued here and removed at the
                    // end of this same update.
                    if ((DateTime.Now - client.dateTime_lastDataReceived).TotalSeconds > disconnectTimeoutSec) {
                        berylDebug("Client timed out, id: " + client.id);
                        queueClientForDisconnect(client.id);
                    }
                }
            }

            foreach (ServerClient client in list_clients) {
                // Clients already queued, by timeout or an earlier failure, get no more traffic.
                if (set_clientsToDisconnect.Contains(client.id))
                    continue;
                updateClient(client);
            }

            /* remove disconnected clients */
            if (set_clientsToDisconnect.Count > 0) {
                // Walks backwards so RemoveAt does not shift entries not yet visited.
                for (int i = list_clients.Count - 1; i >= 0; i--) {
                    ServerClient client = list_clients[i];
                    if (!set_clientsToDisconnect.Contains(client.id))
                        continue;
                    list_clients.RemoveAt(i);
                    // The client is already out of the list and its socket closed when the remove
                    // callback runs.
                    closeSocket(client.socket);
                    berylDebug("Client removed, id: " + client.id);
                    cb_clientRemove(client.id);
                }
                set_clientsToDisconnect.Clear();
            }
        }

        public int getClientCount() {
            return list_clients.Count;
        }

        /// <summary>
        /// The client is dropped at the end of the current or next renderUpdate, so handlers can
        /// call this while the clients are being walked.
        /// </summary>
        public void queueClientForDisconnect(uint clientId) {
            // Queuing the same id twice is harmless because the set keeps each id once.
            set_clientsToDisconnect.Add(clientId);
        }

        public void cleanUp() {
            // Clients closed here are not reported to the remove callback. Afterwards renderUpdate
            // returns early until initialize succeeds again.
            foreach (ServerClient client in list_clients)
                closeSocket(client.socket);
            list_clients.Clear();
            set_clientsToDisconnect.Clear();
            lock (list_acceptedSockets) {
                foreach (PlatformConnection socket in list_acceptedSockets)
                    closeSocket(socket);
                list_acceptedSockets.Clear();
            }
            closeSocket(serverSocket);
            serverSocket = null;
            isInitialized = false;
        }

        /* per client */
        void updateClient(ServerClient client) {
            try {
                /* write send buffer to socket */
                if (client.sendBufferWriteIndex > 0) {
                    // Send may take only part of the buffer; the rest moves to the front. With 100
                    // bytes queued and 60 sent, bytes 60-99 are copied to 0-39 and the write index
                    // becomes 40.
                    int sentBytes = client.socket.Send(client.sendBuffer, 0, client.sendBufferWriteIndex);
                    if (sentBytes > 0) {
                        if (sentBytes < client.sendBufferWriteIndex)
                            Buffer.BlockCopy(client.sendBuffer, sentBytes, client.sendBuffer, 0, client.sendBufferWriteIndex - sentBytes);
                        client.sendBufferWriteIndex -= sentBytes;
                        bytesSentThisFrame += sentBytes;
                    }
                }

                /* receive data */
                if (client.socket.Available > 0) {
                    // One read per update, capped by the free space left in the 8 MiB receive
                    // buffer.
                    int receivedBytes = client.socket.Receive(client.receiveBuffer, client.receiveBufferWriteIndex, client.receiveBuffer.Length - client.receiveBufferWriteIndex);
                    if (receivedBytes > 0) {
                        client.receiveBufferWriteIndex += receivedBytes;
                        client.dateTime_lastDataReceived = DateTime.Now;
                        bytesReceivedThisFrame += receivedBytes;
                    }

                    // Every complete packet now buffered is handled in this update; the loop stops
                    // early once a check or a handler has queued the client.
                    while (!set_clientsToDisconnect.Contains(client.id) && tryProcessReceivedData(client, out uint opcode, out uint packetCompleteSize)) {
                        tryProcessPacket(client, opcode, packetCompleteSize);
                    }
                }
            } catch (Exception e) {
                // This one socket error code ends the client's update for this frame but keeps it
                // connected; any other exception queues it for removal.
                if (e is SocketException && ((SocketException)e).ErrorCode == 10035)
                    return;
                berylDebug("Connection error on client " + client.id + ", errMsg: " + e.ToString());
                queueClientForDisconnect(client.id);
            }
        }

        /// <summary>
        /// Same framing as BerylClient: a 4-byte little-endian header with the opcode in the low 6
        /// bits and the data size in bits 12-31.
        /// </summary>
        bool tryProcessReceivedData(ServerClient client, out uint opcode, out uint packetCompleteSize) {
            opcode = 0;
            packetCompleteSize = 0;
            if (client.receiveBufferWriteIndex < 4)
                return false;

            byte[] buffer = client.receiveBuffer;
            // Example: bytes 05 A0 00 00 give header 0xA005, opcode 5 and data size 10, so the
            // packet needs 14 buffered bytes; with fewer, the bytes wait for the next read.
            uint header = buffer[0] | (uint)buffer[1] << 8 | (uint)buffer[2] << 16 | (uint)buffer[3] << 24;
            opcode = header & 63;
            packetCompleteSize = ((header >> 12) & 1048575) + 4;
            return client.receiveBufferWriteIndex >= packetCompleteSize;
        }

        void tryProcessPacket(ServerClient client, uint opcode, uint packetCompleteSize) {
            // receiveBufferReader wraps receiveBuffer itself, so placing it at offset 4 starts the
            // handler at the packet's first data byte.
            client.receiveBufferReader.BaseStream.Position = 4;

            OpcodeHandler handler;
            // For an unknown opcode or a wrong size the packet stays in the buffer, but the client
            // is queued, which ends the processing loop in updateClient.
            if (!dict_opcodeHandler.TryGetValue(opcode, out handler)) {
                berylDebug("Unknown opcode from client " + client.id + ": " + opcode + ", packetCompleteSize: " + packetCompleteSize);
                queueClientForDisconnect(client.id);
                return;
            }
            // A fixedDataSize of -1 accepts any size; otherwise the data must be exactly that many
            // bytes.
            if (handler.fixedDataSize != -1 && handler.fixedDataSize + 4 != packetCompleteSize) {
                berylDebug("Opcode (" + opcode + ") packet from client " + client.id + " has invalid data size: " + packetCompleteSize);
                queueClientForDisconnect(client.id);
                return;
            }

            try {
                // An exception in a handler drops only this client; the packet is still removed
                // below.
                handler.handler(client);
            } catch (Exception e) {
                berylDebug("Parsing error, client: " + client.id + ", opcode: " + opcode + " @ " + handler.handler.Method.ReflectedType.FullName + "." + handler.handler.Method.Name + ", Exception: " + e.ToString());
                queueClientForDisconnect(client.id);
            }

            /* remove packet from receive buffer */
            if (client.receiveBufferWriteIndex > packetCompleteSize)
                Buffer.BlockCopy(client.receiveBuffer, (int)packetCompleteSize, client.receiveBuffer, 0, (int)(client.receiveBufferWriteIndex - packetCompleteSize));
            // Bytes of later packets were shifted to the front, so the next packet's header sits
            // at offset 0.
            client.receiveBufferWriteIndex = Math.Max(client.receiveBufferWriteIndex - (int)packetCompleteSize, 0);
        }

        /// <summary>
        /// Close errors are swallowed so one failing socket does not stop cleanUp or the removal
        /// loop.
        /// </summary>
        void closeSocket(PlatformConnection socket) {
            try {
                if (socket != null)
                    socket.Close();
            } catch {
                /* no-op */
            }
        }

        /* protocol util */
        public void registerOpcodeHandler(uint opcode, int fixedDataSize, Action<ServerClient> processingMethod) {
            // Dictionary.Add throws if the opcode already has a handler. Only opcodes 0-63 can
            // arrive, since the header keeps 6 bits for them.
            dict_opcodeHandler.Add(opcode, new OpcodeHandler(fixedDataSize, processingMethod));
        }

        protected PacketBuffer startWritePacket(uint opcode) {
            // Pops a pooled buffer, or creates one when the pool is empty. The opcode written
            // first fills the header slot whose first byte finalizePacketHeader reads back once
            // the size is known.
            if (list_packetBuffers.Count == 0)
                list_packetBuffers.Add(new PacketBuffer());
            PacketBuffer res = list_packetBuffers[list_packetBuffers.Count - 1];
            list_packetBuffers.RemoveAt(list_packetBuffers.Count - 1);
            res.reset();
            res.writer.Write(opcode & 63u);
            return res;
        }

        /// <summary>
        /// Appends the framed packet to the client's send buffer, flushed on the next renderUpdate.
        /// A client whose buffer has no room left is dropped.
        /// </summary>
        protected void sendPacket(ServerClient client, PacketBuffer packet) {
            // The buffer returns to the pool right after its bytes are copied, so the caller must
            // not touch it after this call.
            finalizePacketHeader(packet);
            appendPacket(client, packet);
            list_packetBuffers.Add(packet);
        }

        /// <summary>
        /// The header is finalized once and the same bytes are copied to every client except the
        /// excluded id; a client without room is queued alone while the rest still get the packet.
        /// </summary>
        protected void sendPacketToEachClient(PacketBuffer packet, uint excludeClientId) {
            finalizePacketHeader(packet);
            foreach (ServerClient client in list_clients) {
                if (client.id != excludeClientId)
                    appendPacket(client, packet);
            }
            list_packetBuffers.Add(packet);
        }

        void appendPacket(ServerClient client, PacketBuffer packet) {
            int size = (int)packet.stream.Position;
            // The whole packet must fit; nothing is ever partly written.
            if (client.sendBufferWriteIndex + size > client.sendBuffer.Length) {
                berylDebug("Send buffer overflow on client " + client.id);
                queueClientForDisconnect(client.id);
                return;
            }
            Buffer.BlockCopy(packet.stream.GetBuffer(), 0, client.sendBuffer, client.sendBufferWriteIndex, size);
            client.sendBufferWriteIndex += size;
        }

        void finalizePacketHeader(PacketBuffer packet) {
            byte[] buffer = packet.stream.GetBuffer();
            uint opCode = buffer[0];
            // Example: opcode 5 with 10 data bytes makes header 5 | 10 << 12 = 0xA005, stored low
            // byte first as 05 A0 00 00.
            uint packetSize = (uint)packet.stream.Position - 4;
            // The size must fit in 20 bits; a larger one is logged and the header bytes are left
            // as startWritePacket wrote them.
            if ((packetSize & 4293918720u) != 0) {
                berylDebug("Packet size to big: " + packetSize + ", opCode: " + opCode);
                return;
            }
            uint header = opCode | packetSize << 12;
            buffer[0] = (byte)(header & 255);
            buffer[1] = (byte)((header >> 8) & 255);
            buffer[2] = (byte)((header >> 16) & 255);
            buffer[3] = (byte)((header >> 24) & 255);
        }

        protected void berylDebug(string str) {
            // Messages get a UTC timestamp prefix; with no debug callback they are dropped.
            if (cb_debugOutput != null)
                cb_debugOutput(DateTime.UtcNow.ToString() + ": " + str);
        }

        /* vars */
        protected PlatformConnection serverSocket;
        protected List<ServerClient> list_clients = new List<ServerClient>();
        List<PlatformConnection> list_acceptedSockets = new List<PlatformConnection>();
        /// <summary>
        /// Ids waiting for removal at the end of renderUpdate.
        /// </summary>
        HashSet<uint> set_clientsToDisconnect = new HashSet<uint>();
        uint nextClientId = 1;
        /// <summary>
        /// Set by a successful initialize and cleared by cleanUp.
        /// </summary>
        bool isInitialized = false;

        float pingIntervalSec;
        uint pingOpcode;
        float pingTimer = 0;
        float disconnectCheckIntervalSec;
        float disconnectTimeoutSec;
        float disconnectCheckTimer = 0;

        Action<uint> cb_clientConnect;
        Action<uint> cb_clientRemove;
        Action<string> cb_debugOutput;

        /// <summary>
        /// Pairs a handler with the data size it requires, -1 meaning any size.
        /// </summary>
        class OpcodeHandler {
            public int fixedDataSize;
            public Action<ServerClient> handler;

            public OpcodeHandler(int fixedDataSize, Action<ServerClient> handler) {
                this.fixedDataSize = fixedDataSize;
                this.handler = handler;
            }
        }

        Dictionary<uint, OpcodeHandler> dict_opcodeHandler = new Dictionary<uint, OpcodeHandler>();

        /* packet buffer object pool */
        List<PacketBuffer> list_packetBuffers = new List<PacketBuffer>();
    }
}
