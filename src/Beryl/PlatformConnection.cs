using System;
using System.Collections.Generic;

namespace Beryl
{
    /// <summary>
    /// A socket-like connection over the networking platform: BerylClient holds one to the server,
    /// BerylServer holds one listening connection plus one per accepted client. Send and Receive
    /// move whole byte ranges and may take fewer bytes than offered.
    /// </summary>
    public abstract class PlatformConnection
    {
        public abstract bool Connected { get; }

        public abstract int Available { get; }

        public virtual void renderUpdate(float deltaTime) {
        }

        public abstract bool TryAppendConnectionCommandLineArguments(List<string> commandLineArguments);

        public abstract IAsyncResult BeginConnect(PlatformEndPoint remoteEP, AsyncCallback callback, object state);

        public abstract bool TryConnectThroughLobby(PlatformEndPoint lobby_ep, AsyncCallback callback, object state);

        public abstract void EndConnect(IAsyncResult asyncResult);

        public abstract bool StartListening(PlatformEndPoint localEP);

        public abstract int Receive(byte[] buffer, int offset, int size);

        public abstract int Send(byte[] buffer, int offset, int size);

        public abstract void Close();

        public abstract void OnReceiveAuthenticationBlob(ServerClient from, byte[] blob, uint blob_size);

        protected abstract void InitializeClient();

        protected abstract void InitializeServer();

        /// <summary>
        /// Sets up the platform's networking once per process, before any connection is made.
        /// </summary>
        public static void NetworkingSystemGlobalInitialization() {
            SteamPlatformConnection.PerformNetworkingSystemGlobalInitialization();
        }

        /// <summary>
        /// Creates a connection for a client and registers its client-side callbacks.
        /// </summary>
        public static PlatformConnection NewClientConnection() {
            PlatformConnection connection = new SteamPlatformConnection();
            connection.InitializeClient();
            return connection;
        }

        /// <summary>
        /// Creates the listening connection of a server and registers its server-side callbacks.
        /// </summary>
        public static PlatformConnection NewServerConnection() {
            PlatformConnection connection = new SteamPlatformConnection();
            connection.InitializeServer();
            return connection;
        }
    }
}
