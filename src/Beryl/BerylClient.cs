/*
 * Runs a client connection driven by renderUpdate, which is called once per frame. While
 * disconnected it starts asynchronous connection tries or times them out, trying a lobby endpoint
 * first and then an explicit or configured endpoint. While connected it flushes the send buffer
 * and drains the receive buffer. Outgoing packets are built in pooled PacketBuffers from
 * startWritePacket, get their 4-byte header in sendPacket and are queued in a shared send buffer.
 * Incoming bytes collect in a shared receive buffer until a whole packet is present, which then
 * goes to the handler registered for its opcode. Every failure goes through connectionError, which
 * closes the socket, empties both buffers and calls the error callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Beryl {
    public class BerylClient {
        /* public interface */
        public int bytesSentThisFrame { get; private set; }
        /// <summary>
        /// Both counters are zeroed at the start of every renderUpdate and then hold the bytes
        /// actually sent and received during that call.
        /// </summary>
        public int bytesReceivedThisFrame { get; private set; }
        /// <summary>
        /// Stores the three callbacks and empties the packet pool. Until this has run, renderUpdate
        /// returns at once, and connectionError and berylDebug depend on the callbacks set here.
        /// </summary>
        public virtual void initialize(Action connectionEstablishedCB, Action<string, int> connectionErrorCB, Action<string> debugOutputCB) {
            list_packetBuffers.Clear();
            cb_connectionEstablished = new onConnectionEstablishedDelegate(connectionEstablishedCB);
            cb_connectionError = new onConnectionErrorDelegate(connectionErrorCB);
            cb_debugOutput = new debugOutputDelegate(debugOutputCB);
            isInitialized = true;
        }

        /// <summary>
        /// Hook for subclasses, called after each successful Receive with its byte count, before
        /// any packet from that data is dispatched.
        /// </summary>
        protected virtual void onReceivedData(int numberOfBytesReceived) { }

        /// <summary>
        /// Hook for subclasses, run from the connect callback after EndConnect succeeds and before
        /// the user callback.
        /// </summary>
        protected virtual void onConnectionEstablished() { }

        /* connection stuff */
        public bool isConnectedToServer() {
            // Reflects the last renderUpdate, which sets this false first and true only when the
            // socket exists and reports Connected.
            return isConnected;
        }

        /// <summary>
        /// These values are used only when no explicit endpoint is pending, in which case
        /// tryToConnectToServer builds an endpoint from the IP and port. With autoReconnect set,
        /// every renderUpdate that finds no connection and no pending try starts a new one.
        /// </summary>
        public void setConnectionTarget(string ip, uint port, string description, bool autoReconnect) {
            connectionTargetIP = ip;
            connectionTargetPort = port;
            connectionTargetDescription = description;
            autoReconnectEnabled = autoReconnect;
        }

        /// <summary>
        /// Requests a single try on the next renderUpdate and turns auto-reconnect off. With a null
        /// endpoint the try falls back to the configured IP and port.
        /// </summary>
        public void tryConnectOnce(PlatformEndPoint server_ep) {
            if (server_ep != null)
                connectionEndPoint = server_ep;
            autoReconnectEnabled = false;
            connectOnceTrigger = true;
        }

        /// <summary>
        /// Unlike tryConnectOnce, a null endpoint triggers nothing. A non-null one is used ahead of
        /// any other endpoint on the next try.
        /// </summary>
        public void tryConnectLobbyOnce(PlatformEndPoint lobby_ep) {
            connectionLobbyEndPoint = lobby_ep;
            if (connectionLobbyEndPoint != null) {
                autoReconnectEnabled = false;
                connectOnceTrigger = true;
            }
        }

        /// <summary>
        /// Routes an external reset through the normal error path, so the socket is closed, the
        /// buffers are emptied and the error callback receives the prefixed message.
        /// </summary>
        public void forceConnectionReset(int errorCode, string message) {
            connectionError("FCR: " + message + " (errorCode: " + errorCode + ")", errorCode);
        }


        /// <summary>
        /// Each call does at most one connection step, or one send pass plus one receive pass. It
        /// does not wait for connects, since they are started asynchronously.
        /// </summary>
        public virtual void renderUpdate() {
            bytesSentThisFrame = 0;
            bytesReceivedThisFrame = 0;

            if (!isInitialized)
                return;

            isConnected = false;
            if (!isConnectionEstablished()) {
                loginState = false;

                /* timeout possibly pending connection try */
                if (asyncConnectionTryStarted) {
                    // A pending try gets 10 seconds. After that it is dropped and a new one may
                    // start in the same call; before that, this frame does nothing more.
                    TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks - lastConnectionTry.Ticks);
                    if (ts.TotalSeconds > 10) {
                        resetConnection();
                        berylDebug("Async connection try timed out (" + 10 + " sec)");
                    } else {
                        return;
                    }
                }

                // Without auto-reconnect and without a one-shot request, the client stays idle
                // while disconnected.
                if (!autoReconnectEnabled && !connectOnceTrigger)
                    return;

                tryToConnectToServer();
                return;
            }
            isConnected = true;

            /* write send buffer to socket */
            if (sendBufferWriteIndex > 0) {
                // Send may accept only part of the buffer. Example: with 100 bytes queued and 60
                // sent, bytes 60..99 move to the front and the write index becomes 40, so the rest
                // goes out next frame.
                try {
                    int sentBytes = clientSocket.Send(sendBuffer, 0, sendBufferWriteIndex);
                    if (sentBytes > 0) {
                        /* remove sent bytes from send buffer */
                        if(sentBytes < sendBufferWriteIndex)
                            Buffer.BlockCopy(sendBuffer, sentBytes, sendBuffer, 0, sendBufferWriteIndex - (sentBytes));

                        sendBufferWriteIndex -= sentBytes;
                        bytesSentThisFrame += sentBytes;
                    }

                    if (isDebugTypeEnabled(BerylConstants.DebugType.ClientSend))
                        berylDebug("[DATA SENT] Size: " + sentBytes + "bytes, sendBufferWriteIndexAfterSend: " + sendBufferWriteIndex, BerylConstants.DebugType.ClientSend);

                } catch (Exception e) {
                    // Any send failure resets the connection and ends this frame's update. Codes
                    // 101 and 102 tell socket errors apart from other errors.
                    if (e is SocketException) {
                        SocketException e2 = (SocketException)e;
                        connectionError("Socket exception while sending, errCode: " + e2.ErrorCode + ", errMsg: " + e.ToString(), 101);
                    } else {
                        connectionError("Unknown (non-socket-)exception while sending, errMsg: " + e.ToString(), 102);
                    }
                    return;
                }
            }

            /* receive data */
            if(clientSocket.Available > 0) {
                // Reads only when data is waiting. New bytes are appended after any packet that is
                // still incomplete, and never past the 8388608-byte buffer end.
                try {
                    int receivedBytes = clientSocket.Receive(receiveBuffer, receiveBufferWriteIndex, 8388608 - receiveBufferWriteIndex);
                    receiveBufferWriteIndex += receivedBytes;

                    if (isDebugTypeEnabled(BerylConstants.DebugType.ClientReceive))
                        berylDebug("[RECV DATA] Size: " + receivedBytes + "bytes, receiveBufferWriteIndexAfterRecv: " + receiveBufferWriteIndex + ", calling tryProcessReceivedData", BerylConstants.DebugType.ClientReceive);

                    onReceivedData(receivedBytes);

                    /* try to process packets on receiveBuffer */
                    while (tryProcessReceivedData(out uint opcode, out uint packetCompleteSize)) {
                        // Dispatches every complete packet now at the front of the buffer. Each
                        // tryProcessPacket removes the packet it handled, so the loop ends once
                        // the next header or body is incomplete.
                        tryProcessPacket(opcode, packetCompleteSize);
                    }

                    bytesReceivedThisFrame += receivedBytes;
                } catch (Exception e) {
                    if (e is SocketException) {
                        SocketException e2 = (SocketException)e;
                        // Socket error code 10035 is ignored and leaves the connection open; every
                        // other receive failure resets it.
                        if (e2.ErrorCode == 10035) {
                            /* ignore */
                        } else {
                            connectionError("Socket exception while receiving, errCode: " + e2.ErrorCode + ", errMsg: " + e.ToString(), 103);
                        }

                    } else {
                        connectionError("Unknown (non-socket-)exception while receiving, errMsg: " + e.ToString(), 104);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the little-endian 4-byte header at the start of the receive buffer. Bits 0-5 are
        /// the opcode, bits 12-31 are the data size, and bits 6-11 are not read. Example: bytes 05
        /// A0 00 00 give header 0xA005, opcode 5 and data size 10, so the packet is complete once
        /// 14 bytes are buffered. Until then it returns false and leaves the buffer untouched.
        /// </summary>
        bool tryProcessReceivedData(out uint opcode, out uint packetCompleteSize) {
            opcode = 0;
            packetCompleteSize = 0;

            if (receiveBufferWriteIndex < 4) {
                if (isDebugTypeEnabled(BerylConstants.DebugType.DataProcessing))
                    berylDebug("[PROCESS_DATA] Not enough data for header, current receiveBufferWriteIndex:" + receiveBufferWriteIndex, BerylConstants.DebugType.DataProcessing);
                return false;
            }
            uint header = 0;
            header |= receiveBuffer[0];
            header |= (uint)receiveBuffer[1] << 8;
            header |= (uint)receiveBuffer[2] << 16;
            header |= (uint)receiveBuffer[3] << 24;
            opcode = (uint)(header & 63);
            uint packetDataSize = (uint)((header >> 12) & 1048575);
            packetCompleteSize = (uint)(packetDataSize + 4);

            if (receiveBufferWriteIndex < packetCompleteSize) {
                if (isDebugTypeEnabled(BerylConstants.DebugType.DataProcessing))
                    berylDebug("[PROCESS_DATA] Packet not fully transmitted, expected size: " + packetCompleteSize + ", current receiveBufferWriteIndex: " + receiveBufferWriteIndex, BerylConstants.DebugType.DataProcessing);
                return false;
            }


            berylDebug("[PROCESS_DATA] Packet fully transmitted, pass to packet_process. (Size: " + packetCompleteSize + " bytes)", BerylConstants.DebugType.DataProcessing);
            return true;
        }

        /// <summary>
        /// Assumes the packet starts at offset 0 of the receive buffer. The shared reader is moved
        /// past the header so the handler starts at the data bytes. An unknown opcode, or a size
        /// that differs from a registered fixed size, resets the connection without calling a
        /// handler.
        /// </summary>
        void tryProcessPacket(uint opcode, uint packetCompleteSize) {
            receiveBufferReader.BaseStream.Position = 4;

            OpcodeHandler handler = null;
            if (dict_opcodeHandler.TryGetValue(opcode, out handler) == false) {
                /* unknown opcode */
                connectionError("Unknown opcode detected: " + opcode + ", packetCompleteSize: " + packetCompleteSize, 105);
                return;
            }

            // Example: a handler registered with fixedDataSize 8 accepts only packets whose
            // complete size is 12. A value of -1 turns the check off.
            if (handler.fixedDataSize != -1 && handler.fixedDataSize + 4 != packetCompleteSize) {
                connectionError("Opcode (" + opcode + ") packet has invalid data size: " + packetCompleteSize, 106);
                return;
            }

            try {
                handler.handler(receiveBufferReader);
            } catch (Exception e) {
                connectionError("Parsing error, opcode: " + opcode + " @ " + handler.handler.Method.ReflectedType.FullName + "." + handler.handler.Method.Name + ", Exception: " + e.ToString(), 107);
            }

            /* remove packet from temp receive buffer */
            if (receiveBufferWriteIndex > packetCompleteSize) {
                Buffer.BlockCopy(receiveBuffer, (int)packetCompleteSize, receiveBuffer, 0, (int)(receiveBufferWriteIndex - packetCompleteSize));
            }
            receiveBufferWriteIndex -= (int)packetCompleteSize;
            // If the handler failed, connectionError has already set the index to 0, so the
            // subtraction goes negative. Clamping brings it back to 0.
            receiveBufferWriteIndex = Math.Max(receiveBufferWriteIndex, 0);
        }

        bool isConnectionEstablished() {
            if (clientSocket == null)
                return false;
            if (!clientSocket.Connected)
                return false;
            return true;
        }

        /// <summary>
        /// Prefers a lobby endpoint, then an endpoint from tryConnectOnce, then one built from the
        /// configured IP and port. Each chosen endpoint is cleared so it serves only one try. When
        /// a try starts, its time is recorded for the 10-second timeout in renderUpdate.
        /// </summary>
        void tryToConnectToServer() {
            berylDebug("Init async server connection try (connectToServer). Description: " + connectionTargetDescription + ", ADDR: " + connectionTargetIP + ":" + connectionTargetPort);
            if (connectOnceTrigger) {
                connectOnceTrigger = false;
            }
            bool asyncConnectionTryStarted = false;

            if (connectionLobbyEndPoint != null) {
                clientSocket = PlatformConnection.NewClientConnection();
                clientSocket.TryConnectThroughLobby(connectionLobbyEndPoint, connectionEstablishedCallback, this);
                asyncConnectionTryStarted = true;
                connectionLobbyEndPoint = null;
            }

            if (!asyncConnectionTryStarted) {
                if (connectionEndPoint == null)
                    connectionEndPoint = new SteamPlatformEndPoint(connectionTargetIP, (ushort)connectionTargetPort);

                asyncConnectionTryStarted = connectToServer(connectionEndPoint);
                connectionEndPoint = null;
            }

            if (asyncConnectionTryStarted)
                lastConnectionTry = DateTime.UtcNow;
        }

        /// <summary>
        /// Creates a fresh connection object and starts an asynchronous connect, returning true
        /// once the connect has started, not once it has finished. A failure in BeginConnect
        /// reports code 109 and a failure creating the connection reports 108. In both cases it
        /// returns false after the connection has been reset.
        /// </summary>
        public bool connectToServer(PlatformEndPoint endpoint) {
            try {
                clientSocket = PlatformConnection.NewClientConnection();
                try {
                    clientSocket.BeginConnect(endpoint, connectionEstablishedCallback, this);
                    asyncConnectionTryStarted = true;
                    lastConnectionTry = DateTime.UtcNow;
                    asyncConnectionTryStarted = true;
                    return true;
                } catch (Exception e1) {
                    connectionError("Socket tryConnect failed.", 109);
                    berylDebug("Could not connect to server, errorMsg: " + e1.ToString());
                }

            } catch (Exception e2) {
                connectionError("Socket creation failed.", 108);
                berylDebug("Could not create socket, errorMsg: " + e2.ToString());
            }

            return false;
        }

        /// <summary>
        /// Completion callback for both connect paths; the client arrives through AsyncState. On
        /// success the subclass hook runs before the user callback. Any exception, including one
        /// from either callback, resets the connection with code 110. The pending flag is cleared
        /// in every case, so renderUpdate stops waiting on the timeout.
        /// </summary>
        static void connectionEstablishedCallback(IAsyncResult ar) {
            BerylClient client = (BerylClient)ar.AsyncState;
            try {
                client.clientSocket.EndConnect(ar);
                client.berylDebug("Connected to server! (See last connection init log entry, to find out which server type.)");
                client.onConnectionEstablished();
                client.cb_connectionEstablished();
            } catch (Exception e) {
                client.connectionError("connectionEstablishedCallback failed: " + e.ToString(), 110);
            }

            client.asyncConnectionTryStarted = false;
        }

        /// <summary>
        /// Code 0 skips the debug log but still resets and reports. The reset happens before the
        /// callback, so the callback already sees a disconnected client.
        /// </summary>
        protected void connectionError(string str, int errorCode) {
            if (errorCode != 0)
                berylDebug("[CONNECTION_ERROR:" + errorCode + "] " + str);
            resetConnection();
            cb_connectionError(str, errorCode);
        }

        /// <summary>
        /// Close is wrapped so that a null socket or a failing close cannot stop the reset. Both
        /// buffer indices return to 0, dropping any queued output and any partial incoming packet.
        /// </summary>
        void resetConnection() {
            try {
                clientSocket.Close();
            } catch {
                /* no-op */
            }

            clientSocket = null;

            /* reset buffers */
            sendBufferWriteIndex = 0;
            receiveBufferWriteIndex = 0;
            isConnected = false;
            asyncConnectionTryStarted = false;

            /* reset some flags */
            loginState = false;
        }

        /* Launch-support */
        public bool tryAppendConnectionCommandLineArguments(List<string> commandLineArguments) {
            // Returns false without a connected socket; otherwise the connection object decides.
            if (clientSocket == null || !clientSocket.Connected)
                return false;
            return clientSocket.TryAppendConnectionCommandLineArguments(commandLineArguments);
        }

        /* protocol util */
        public void registerOpcodeHandler(uint opcode, int fixedDataSize, Action<BinaryReader> processingMethod) {
            // Dictionary.Add throws if a second handler is registered for the same opcode. Only
            // opcodes 0-63 can ever match, because received headers keep just the low 6 bits.
            dict_opcodeHandler.Add(opcode, new OpcodeHandler(opcode, fixedDataSize, processingMethod));
        }

        /// <summary>
        /// Takes a buffer from the pool, or creates one if the pool is empty, rewinds it and writes
        /// a 4-byte header holding only the opcode; sendPacket fills in the size later. Opcodes
        /// above 63 do not fit the 6-bit field and yield null.
        /// </summary>
        protected PacketBuffer startWritePacket(uint opcode) {
            if (list_packetBuffers.Count == 0)
                list_packetBuffers.Add(new PacketBuffer());
            PacketBuffer res = list_packetBuffers[0];
            list_packetBuffers.RemoveAt(0);
            res.reset();
            if (opcode > 63u) {
                berylDebug("Opcode too big: " + opcode);
                return null;
            }
            uint header = opcode;
            res.writer.Write(header);
            return res;
        }

        /// <summary>
        /// Copies the packet from offset 0 up to its writer position into the send buffer, so
        /// leftover bytes from an earlier, longer use of the pooled stream are not sent. The buffer
        /// then goes back to the pool, and the caller must not use it afterwards. Nothing is
        /// transmitted until the next renderUpdate.
        /// </summary>
        protected void sendPacket(PacketBuffer packet) {
            finalizePacketHeader(packet);
            Buffer.BlockCopy(packet.stream.GetBuffer(), 0, sendBuffer, sendBufferWriteIndex, (int)packet.stream.Position);
            sendBufferWriteIndex += (int)packet.stream.Position;
            list_packetBuffers.Add(packet);
        }

        /// <summary>
        /// The data size must fit in 20 bits, at most 1048575, and the mask tests the top 12 bits.
        /// The opcode comes from byte 0, where startWritePacket left it. Example: opcode 5 with 10
        /// data bytes gives header 0xA005, written as 05 A0 00 00. An oversized packet keeps its
        /// opcode-only header and is announced with data size 0.
        /// </summary>
        void finalizePacketHeader(PacketBuffer packet) {
            byte[] buffer = packet.stream.GetBuffer();
            uint opCode = buffer[0];
            uint packetSize = (uint)packet.writer.BaseStream.Position - 4;
            if ((packetSize & 4293918720u) != 0) {
                berylDebug("Packet size to big: " + packetSize + ", opCode: " + opCode);
                return;
            }
            uint header = opCode | packetSize << 12;
            buffer[0] = (byte)((header >> 0) & 255);
            buffer[1] = (byte)((header >> 8) & 255);
            buffer[2] = (byte)((header >> 16) & 255);
            buffer[3] = (byte)((header >> 24) & 255);
        }


        /* Debug (util) */
        bool isDebugTypeEnabled(BerylConstants.DebugType dbgType) {
            // Only the three per-packet trace types are switched off; every other type, including
            // Default, is logged.
            switch (dbgType) {
                case BerylConstants.DebugType.DataProcessing:
                    return false;
                case BerylConstants.DebugType.ClientReceive:
                    return false;
                case BerylConstants.DebugType.ClientSend:
                    return false;
                default:
                    return true;
            }
        }

        protected void berylDebug(string str, BerylConstants.DebugType dbgType = BerylConstants.DebugType.Default) {
            if (isDebugTypeEnabled(dbgType) == false)
                return;
            // Prefixes each message with the current UTC time before passing it to the debug
            // callback.
            cb_debugOutput(DateTime.UtcNow.ToString() + ": " + str);
        }

        /* vars */
        PlatformConnection clientSocket;
        /// <summary>
        /// Set while an asynchronous connect is pending; renderUpdate waits on it for up to 10
        /// seconds.
        /// </summary>
        private bool asyncConnectionTryStarted = false;
        private bool isConnected = false;

        private bool autoReconnectEnabled = false;
        /// <summary>
        /// One-shot connect request, cleared when tryToConnectToServer starts the try.
        /// </summary>
        private bool connectOnceTrigger = false;

        /* connection target */
        PlatformEndPoint connectionEndPoint = null;
        PlatformEndPoint connectionLobbyEndPoint = null;
        /// <summary>
        /// Time of the last started connect, measured against in renderUpdate's 10-second timeout.
        /// </summary>
        DateTime lastConnectionTry = new DateTime(0);
        string connectionTargetDescription = "DefaultConnection"; //for debugging
        string connectionTargetIP = "127.0.0.1";
        uint connectionTargetPort = 3724u;

        /* loginstate */
        protected bool loginState = false;

        /* buffers */
        static byte[] sendBuffer = new byte[8388608];
        /// <summary>
        /// Both buffers and their write indices are static, so all BerylClient instances share
        /// them. A write index equals the number of queued bytes, which always begin at offset 0.
        /// </summary>
        static int sendBufferWriteIndex = 0;

        static byte[] receiveBuffer = new byte[8388608];
        static int receiveBufferWriteIndex = 0;
        /// <summary>
        /// Reads over the shared receive buffer; tryProcessPacket moves it to offset 4 before each
        /// handler call.
        /// </summary>
        BinaryReader receiveBufferReader = new BinaryReader(new MemoryStream(receiveBuffer));

        /* opcode-handler map */
        class OpcodeHandler {
            public uint opcode;
            /* 
             * fixedDataSize is the expected packet data size, or -1 for dynamically sized packets.
             */
            public int fixedDataSize;
            public delegate void opcodeHandlerDelegate(BinaryReader reader);
            /// <summary>
            /// Called with the reader positioned at the first data byte of the packet.
            /// </summary>
            public opcodeHandlerDelegate handler;

            public OpcodeHandler(uint opcode, int fixedDataSize, Action<BinaryReader> processingMethod) {
                this.opcode = opcode;
                this.fixedDataSize = fixedDataSize;
                this.handler = new opcodeHandlerDelegate(processingMethod);
            }
        };

        /// <summary>
        /// Keyed by the 6-bit opcode taken from each received header.
        /// </summary>
        Dictionary<uint, OpcodeHandler> dict_opcodeHandler = new Dictionary<uint, OpcodeHandler>();

        /* packet buffer object pool */
        List<PacketBuffer> list_packetBuffers = new List<PacketBuffer>();

        /* Systems and managers */
        delegate void debugOutputDelegate(string message);
        debugOutputDelegate cb_debugOutput;

        delegate void onConnectionErrorDelegate(string message, int errorCode);
        onConnectionErrorDelegate cb_connectionError;

        delegate void onConnectionEstablishedDelegate();
        onConnectionEstablishedDelegate cb_connectionEstablished;

        /* state */
        bool isInitialized = false;
    }
}
