/*
 * Nested enum that labels debug output by stage, from client send and receive to packet
 * processing.
 */
namespace Beryl
{
    public static class BerylConstants
    {
        public enum DebugType
        {
            Default,
            ClientSend,
            ClientReceive,
            DataProcessing,
            InitPacket,
            ProcessPacket,
        }
    }
}
