/*
 * Provides the pooled packet buffers that BerylClient uses, each a growable MemoryStream with an
 * initial capacity of 1024 bytes and a BinaryWriter over it. It also adds extension methods that
 * write primitive values through that writer in its little-endian binary format.
 */
using System;
using System.IO;

namespace Beryl {
    public class PacketBuffer { 
        public MemoryStream stream;
        public BinaryWriter writer;

        public PacketBuffer() {
            stream = new MemoryStream(1024);
            writer = new BinaryWriter(stream);
        }

        /// <summary>
        /// Only rewinds the writer. Old bytes stay in the stream, but the sender copies only up to
        /// the current position, so they are either overwritten or ignored.
        /// </summary>
        public void reset() {
            writer.Seek(0, SeekOrigin.Begin);
        }
    }

    public static class PacketBufferExtensions {
        public static void writeU64(this PacketBuffer packet, UInt64 uint64) {
            packet.writer.Write(uint64);
        }

        public static void writeU32(this PacketBuffer packet, UInt32 uint32) {
            packet.writer.Write(uint32);
        }

        public static void writeU8(this PacketBuffer packet, byte uint8) {
            packet.writer.Write(uint8);
        }

        public static void writeS32(this PacketBuffer packet, Int32 sint32) {
            packet.writer.Write(sint32);
        }

        public static void writeByte(this PacketBuffer packet, byte b) {
            packet.writer.Write(b);
        }

        /// <summary>
        /// Writes bytesToWrite single bytes starting at buffer[offset], with one writer call per
        /// byte.
        /// </summary>
        public static void writeBytes(this PacketBuffer packet, byte[] buffer, int bytesToWrite, int offset = 0) {
            for (int i = 0; i < bytesToWrite; ++i) {
                packet.writer.Write(buffer[offset + i]);
            }
        }

        public static void writeSingle(this PacketBuffer packet, Single f) {
            packet.writer.Write(f);
        }
    }
}
