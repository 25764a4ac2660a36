using System;
using System.IO;

namespace Beryl
{
    /// <summary>
    /// One connected client as BerylServer sees it: its connection and its own send and receive
    /// buffers. Opcode handlers read the packet from receiveBufferReader, which stands just past
    /// the 4-byte header.
    /// </summary>
    public class ServerClient
    {
        public uint id;
        public PlatformConnection socket;

        public byte[] sendBuffer = new byte[8388608];
        public int sendBufferWriteIndex = 0;

        public byte[] receiveBuffer = new byte[8388608];
        public int receiveBufferWriteIndex = 0;
        public BinaryReader receiveBufferReader;

        public DateTime dateTime_lastPingSent = DateTime.Now;
        public DateTime dateTime_lastPingAnswerReceived = DateTime.Now;
        public DateTime dateTime_lastDataReceived = DateTime.Now;

        public ServerClient(uint id, PlatformConnection socket) {
            this.id = id;
            this.socket = socket;
            receiveBufferReader = new BinaryReader(new MemoryStream(receiveBuffer));
        }
    }
}
