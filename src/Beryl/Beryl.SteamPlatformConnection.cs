/*
 * Wraps Steamworks networking sockets as a PlatformConnection that can act as a client, as a
 * hosting listener, or as the server's handle on one accepted peer. Hosts either register as a
 * Steam game server (dedicated or LAN), whose callbacks renderUpdate pumps, or open a matchmaking
 * lobby that advertises them and is retried with backoff when creation fails. Clients connect
 * directly by IP, by P2P identity, or by joining a lobby whose game-server record leads back into
 * BeginConnect. Accepted connections arrive in the status-changed callback and are wrapped in new
 * instances flagged isServerClient. Auth tickets are requested on connect, checked on the host,
 * and tracked per Steam ID until rejected or closed. PerformNetworkingSystemGlobalInitialization
 * must run before any connect or listen, and InitializeClient or InitializeServer registers the
 * callbacks that CloseWithReason later disposes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Steamworks;

namespace Beryl
{
    /// <summary>
    /// One instance holds one role at a time: a listener once ServerSocket is valid, an outgoing
    /// client once BeginConnect sets ClientSocket, or a server-side peer built by the two-argument
    /// constructor.
    /// </summary>
    public class SteamPlatformConnection : PlatformConnection
    {
        /// <summary>
        /// True on dedicated servers and LAN hosts. This single test picks Steam game-server
        /// registration over lobby hosting in renderUpdate, RegisterWithMasterServer,
        /// ServerBeginListeningOnPlatformEndpoint and the lobby step at the end of listening.
        /// </summary>
        private bool ShouldRegisterWithMasterServer ()
        {
            return GlobalStateManager.isDedicatedServer || IsLanGame ();
        }

        // Intentionally left at default for now
        private bool IsPublicGame ()
        {
            // Evaluates to the dedicated-server flag, which selects the authenticated secure
            // server mode and a public rather than friends-only lobby.
            return false || GlobalStateManager.isDedicatedServer;
        }

        private bool IsLanGame ()
        {
            return GlobalStateManager.isLANServer;
        }

        /// <summary>
        /// Query port handed to GameServer.Init unless AppCFG.server_query_port supplies one. The
        /// ushort cast wraps larger config values, so 65536 would become 0.
        /// </summary>
        private static ushort STEAMGAMESERVER_QUERY_PORT = (ushort) 27015;
    
        /// <summary>
        /// A non-null value is what Connected reports. It is the remote server for a client, the
        /// local listen endpoint for a host, and the remote peer for a server-side connection.
        /// </summary>
        private SteamPlatformEndPoint ConnectedEndPoint;
        private SteamNetworkingIdentity FakeIdentity;
    
        private HSteamListenSocket ServerSocket;
        /// <summary>
        /// Starts invalid. BeginConnect and the accepting constructor set it, and CloseWithReason
        /// resets it after closing the connection.
        /// </summary>
        private HSteamNetConnection ClientSocket = HSteamNetConnection.Invalid;

        /// <summary>
        /// Scratch structs reused on every Send for the real-time status query; only
        /// m_cbPendingReliable is read from them.
        /// </summary>
        private SteamNetConnectionRealTimeStatus_t socketData;
        private SteamNetConnectionRealTimeLaneStatus_t laneStatus;

        /// <summary>
        /// 512 native message pointers filled by ReceiveMessagesOnConnection. The same 512 is
        /// passed as the batch limit, so the native side never writes past the array.
        /// </summary>
        nint[] cachedReceiveBuffer = InitializeIntPtrArray (512);
        /// <summary>
        /// FIFO of message pointers that were received but not yet copied out. A message too large
        /// for the caller's buffer stays at the front until a later Receive has room for it.
        /// </summary>
        List<nint> queuedReceivedMessage = new List<nint>();
    
        /// <summary>
        /// CreateLobby sets the pending flag and OnLobbyCreated clears it, so renderUpdate never
        /// requests a second lobby while one is in flight. The failure count and timer drive the
        /// retry backoff.
        /// </summary>
        private bool pendingLobbyCreation = false;
        private int lobbyCreationFailed = 0;
        private float lobbyCreationAttempTimer = 0;

        /// <summary>
        /// Buffer, handle and filled length of this process's own auth ticket. CloseWithReason
        /// cancels the handle, and the length is checked when the ticket response arrives.
        /// </summary>
        private byte[] authSessionTicket = null;
        private HAuthTicket authSessionTicketHandle = HAuthTicket.Invalid;
        private uint actualAuthSessionTicketSize = 0;

        /// <summary>
        /// Set on instances created for accepted peers, so closing one of them leaves the host's
        /// rich presence alone.
        /// </summary>
        public bool isServerClient = false;

        /// <summary>
        /// Nil while no lobby is owned or joined; LeaveLobby restores Nil.
        /// </summary>
        private CSteamID gameLobby;
        /// <summary>
        /// Saved by BeginConnect or TryConnectThroughLobby so that OnLobbyEnter can continue the
        /// connection with the same callback and state.
        /// </summary>
        private AsyncCallback connectionCallback;
        private object connectionState;
        /// <summary>
        /// gameServerInitialized records GameServer.Init success and gates logon and Shutdown.
        /// gameServerAuthenticated records that a LogOn call was made and gates LogOff and the
        /// ending of auth sessions.
        /// </summary>
        private bool gameServerInitialized;
        private bool gameServerAuthenticated;

        public override bool Connected {
            get {
                return ConnectedEndPoint != null;
            }
        }

        // Kept here as a marker for a neglected solution path
        // Keeping instantiations working
        public SteamPlatformConnection ()
        {
        }

        /// <summary>
        /// Wraps a connection the listener has already accepted and uses the peer's Steam ID as its
        /// endpoint. No callbacks are registered for this instance.
        /// </summary>
        public SteamPlatformConnection(HSteamNetConnection accepted_socket, SteamNetworkingIdentity identity) {
            this.ClientSocket = accepted_socket;
            this.ConnectedEndPoint = new SteamPlatformEndPoint (identity.GetSteamID());
        }
        
        /// <summary>
        /// Builds the zeroed pointer array for cachedReceiveBuffer. It is static because a field
        /// initializer cannot call instance methods.
        /// </summary>
        private static nint[] InitializeIntPtrArray (int size)
        {
            nint[] result = new nint[size];
            for (int i = 0; i < size; i++) {
                result[i] = System.IntPtr.Zero;
            }
            
            return result;
        }

        /// <summary>
        /// Per-frame pump that does nothing unless a listen socket is open.
        /// </summary>
        public override void renderUpdate(float deltaTime) {
            if (this.ServerSocket != HSteamListenSocket.Invalid) {
                if (ShouldRegisterWithMasterServer()) {
                    // Within this class GameServer callbacks are dispatched only here, so policy,
                    // auth validation and connection events for a registered server depend on this
                    // call.
                    try {
                        GameServer.RunCallbacks ();                    
                    } catch (System.Exception e) {
                        // A dedicated server logs the error and terminates its own process; a LAN
                        // host rethrows to the caller instead.
                        if (GlobalStateManager.isDedicatedServer) {
                            Debug.LogWarning ("Error running steam callbacks. This can sometimes be caused by either the 'server_port' or the 'server_query_port' being in use by a different application. Steam Error: " + e);
                            System.Diagnostics.Process.GetCurrentProcess ( ).Kill();
                        } else {
                            throw; 
                        }
                    }
                } else if (!pendingLobbyCreation && gameLobby == CSteamID.Nil) { // If we are running on LAN
                    // Lobby-hosting path, which retries only when no request is pending and no
                    // lobby exists. It counts down the backoff set by OnLobbyCreated; after a
                    // second failure the timer is 4 s, so CreateLobby runs again once the frame
                    // deltas add up to 4.
                    lobbyCreationAttempTimer = Mathf.Max(0, lobbyCreationAttempTimer - deltaTime);
                    if (lobbyCreationAttempTimer <= 0) {
                        CreateLobby();
                    }
                }
            }
        }

        /// <summary>
        /// Builds launch arguments another process can use to join. A lobby wins and gives
        /// "+connect_lobby" followed by the lobby ID. Otherwise the endpoint's IP address,
        /// formatted with its port, follows "+connect". Returns false when there is neither a lobby
        /// nor an endpoint.
        /// </summary>
        public override bool TryAppendConnectionCommandLineArguments (List<string> commandLineArguments) {
            // First use lobby id
            if (gameLobby != CSteamID.Nil) {
                commandLineArguments.Add ("+connect_lobby");
                commandLineArguments.Add (gameLobby.ToString ());
                return true;
            } else if (ConnectedEndPoint != null) {
                // Other wise use direct connect
                string ip_string;
                this.ConnectedEndPoint.NetworkingIPAddr.ToString (out ip_string, true);
                commandLineArguments.Add ("+connect");
                commandLineArguments.Add (ip_string);
                return true;
            }
            
            return false;
        }

        public override IAsyncResult BeginConnect(PlatformEndPoint remoteEP, AsyncCallback callback, object state) {
            // An explicit cast throws for an endpoint of another type, so the error branch below
            // runs only when the endpoint is null.
            SteamPlatformEndPoint ep = (SteamPlatformEndPoint) remoteEP;
            this.connectionCallback = callback;
            this.connectionState = state;

            if (ep != null) {
		        // Reconnecting: Close disposes every callback, so InitializeClient registers them
		        // again. Without it, status changes for the new connection would go unheard.
		        if (ClientSocket != HSteamNetConnection.Invalid) {
			        Close ();
			        InitializeClient ();
		        }

                if (ep.ShouldDirectConnect ()) {
                    Debug.Log ("Performing direct connection to IP address");
                    ClientSocket = SteamNetworkingSockets.ConnectByIPAddress (ref ep.NetworkingIPAddr, globalServerSocketConnectionOptions.Length, globalServerSocketConnectionOptions);
                } else {
                    Debug.Log ("Performing relayed p2p connection to a networking identity");
                    // Virtual port 0 matches the P2P listen socket created in
                    // ServerBeginListeningOnPlatformEndpoint.
                    ClientSocket = SteamNetworkingSockets.ConnectP2P (ref ep.NetworkingIdentity, 0, globalServerSocketConnectionOptions.Length, globalServerSocketConnectionOptions);
                }
                this.ConnectedEndPoint = ep;

	            // The callback runs right away with only the state attached, before the new
	            // connection reaches Connected. That state change arrives later in
	            // OnClientConnectionChanged, and the method itself returns null.
	            SteamAsyncResult result = new SteamAsyncResult ();       
	            result.AsyncState = state;
	            connectionCallback (result);
            } else {
                Debug.LogError ("[SteamPlatformConnection] Invalid endpoint data type passed to BeginConnect");
            }

            return null;
        }

        /// <summary>
        /// Only starts the join. The outcome arrives in OnLobbyEnter, which reads the lobby's game
        /// server and calls BeginConnect with the callback and state saved here. The lobby ID is
        /// the Steam ID inside the endpoint's networking identity.
        /// </summary>
        public override bool TryConnectThroughLobby (PlatformEndPoint lobby_ep, AsyncCallback callback, object state) {
            SteamPlatformEndPoint ep = (SteamPlatformEndPoint) lobby_ep;
            if (ep != null) {
                this.connectionCallback = callback;
                this.connectionState = state;
                SteamMatchmaking.JoinLobby (ep.NetworkingIdentity.GetSteamID ());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes any previous listener, then registers with the master server where required.
        /// Listening goes ahead whether or not registration succeeded, and the listening step
        /// returns true whenever it is reached.
        /// </summary>
        public override bool StartListening(PlatformEndPoint localEP) {
            SteamPlatformEndPoint ep = (SteamPlatformEndPoint) localEP;
            if (ep != null) {
                if (ServerSocket != HSteamListenSocket.Invalid) {
                    Close ();
                }

                RegisterWithMasterServer(ep);
                return ServerBeginListeningOnPlatformEndpoint (ep);
            } else {
                Debug.LogError ("[SteamPlatformConnection] Invalid endpoint data type passed to BeginConnect");
            }
            return false;
        }

        /// <summary>
        /// Initializes the Steam game server only for dedicated or LAN hosts. Other hosts get false
        /// here and advertise through a lobby instead.
        /// </summary>
        private bool RegisterWithMasterServer (SteamPlatformEndPoint steam_ep) {
            if (ShouldRegisterWithMasterServer()) {
                string version = "1.0.0.0";
                uint fake_ip = 0;

                // A fake IP is only logged; GameServer.Init receives 0 as its IP argument in both
                // cases.
                if (steam_ep.IsFakeIP ()) {
                    fake_ip = steam_ep.numericalIP;
                    Debug.Log ("Fake IP: " + fake_ip.ToString ());
                }

                // IsPublicGame is true only on dedicated servers, so only they request
                // authentication and secure mode.
                EServerMode eMode = IsPublicGame () ? EServerMode.eServerModeAuthenticationAndSecure : EServerMode.eServerModeNoAuthentication;
                ushort steam_query_port = STEAMGAMESERVER_QUERY_PORT;
                if (AppCFG.server_query_port.HasValue) {
                    steam_query_port = (ushort)(AppCFG.server_query_port.Value);
                }
                // Stored for later steps: it gates the logon block in
                // ServerBeginListeningOnPlatformEndpoint and the GameServer.Shutdown call in
                // CloseWithReason.
                gameServerInitialized = GameServer.Init (0, steam_ep.port, steam_query_port, eMode, version);

                if (!gameServerInitialized) {
                    Debug.Log ("Failed to initialize game server for ip " + fake_ip.ToString () + " port " + steam_ep.port.ToString ());
                }

                return gameServerInitialized;
            }
            return false;
        }

        private bool ServerBeginListeningOnPlatformEndpoint (SteamPlatformEndPoint steam_ep) {
            // Recorded first so that Connected turns true and OnLobbyCreated can later read this
            // endpoint's port and identity.
            this.ConnectedEndPoint = steam_ep;

            // Logon and server advertising happen only after a successful GameServer.Init.
            // Otherwise the method goes straight to socket creation.
            if (gameServerInitialized) {
                string FOUNDRY_SERVER_AUTH_TOKEN = AppCFG.steam_server_auth_token;

                // Unregister from previous player authentication service if already logged on
                if (ShouldRegisterWithMasterServer() && SteamGameServer.BLoggedOn()) {
                    SteamGameServer.LogOff ();
                }

                SteamGameServer.SetProduct ("Foundry");
                SteamGameServer.SetModDir ("Foundry");

                if (ShouldRegisterWithMasterServer()) {
                    // If no token file present, log on anonymously, leaves you in a forever closed session
                    if (string.IsNullOrEmpty (FOUNDRY_SERVER_AUTH_TOKEN)) {
                        SteamGameServer.LogOnAnonymous ();
                        // The flag is set right after the call, not on a logon result, so
                        // CloseWithReason will later call LogOff and end auth sessions for this
                        // server.
                        gameServerAuthenticated = true;
                        Debug.Log ("Started server with LogOnAnonymous");
                    } else { // If a token file is set, then initialize with the token
                        SteamGameServer.LogOn (FOUNDRY_SERVER_AUTH_TOKEN);
                        gameServerAuthenticated = true;
                        Debug.Log ("Started server with LogOn");
                    }

                    // A blank or whitespace config name falls back to "<user name>'s Server". The
                    // version is then appended, giving "<name> (v<long version>)".
                    string server_name = string.IsNullOrWhiteSpace(AppCFG.server_name) ? DistributionPlatform.Instance.GetUserName() + "'s Server" : AppCFG.server_name;

                    SteamGameServer.SetGameDescription ("Foundry");
                    SteamGameServer.SetDedicatedServer (GlobalStateManager.isDedicatedServer);
                    SteamGameServer.SetServerName (server_name + " (v" + AppVersion.GetLongVersionString () + ")");
                    // The player cap defaults to 32 when unset. The password flag reflects only
                    // whether a password string is configured.
                    SteamGameServer.SetMaxPlayerCount (AppCFG.server_max_players.HasValue ? AppCFG.server_max_players.Value : 32);
                    SteamGameServer.SetMapName ("Procedural");
                    SteamGameServer.SetPasswordProtected (!string.IsNullOrEmpty (AppCFG.server_password));
                    SteamGameServer.SetAdvertiseServerActive (AppCFG.server_is_public);
                    SteamGameServer.SetKeyValue ("Version", AppVersion.GetLongVersionString ());

                    // A LAN host that also plays requests its own auth ticket. The response comes
                    // through OnGetAuthSessionTicketResponse once callbacks run, when the listen
                    // socket below already exists, and there the host starts an auth session for
                    // its own ID. Rich presence publishes a "+connect ip:port" string for friends.
                    if (IsLanGame() && !GlobalStateManager.isDedicatedServer) {
                        authSessionTicket = new byte[1024];
                        SteamNetworkingIdentity dummy = default(SteamNetworkingIdentity);
                        // At most 1024 bytes are written, and the real ticket length goes to
                        // actualAuthSessionTicketSize.
                        authSessionTicketHandle = SteamUser.GetAuthSessionTicket(authSessionTicket, 1024, out actualAuthSessionTicketSize, ref dummy);
                        SteamFriends.SetRichPresence ("connect", "+connect " + this.ConnectedEndPoint.GetIPString (true) + ":" + ConnectedEndPoint.port);
                        SteamFriends.SetRichPresence ("status", "Hosting LAN Game");
                    }
                }
            }

            // Socket choice: a fake IP gets a P2P fake-IP listener on port index 0. Direct-connect
            // or registered servers get an IP listener on the user or game-server interface, as
            // useSteamUserAPI selects. All others get a P2P listener on virtual port 0.
            if (steam_ep.IsFakeIP ()) {
                // Handled by platform provider for now
                this.ServerSocket = SteamNetworkingSockets.CreateListenSocketP2PFakeIP (0, globalServerSocketConnectionOptions.Length, globalServerSocketConnectionOptions);
                Debug.Log ("Listening on fake ip");
            } else {
                if (steam_ep.ShouldDirectConnect() || ShouldRegisterWithMasterServer()) {
                    if (GlobalStateManager.useSteamUserAPI()) {
                        this.ServerSocket = SteamNetworkingSockets.CreateListenSocketIP(ref steam_ep.NetworkingIPAddr, globalServerSocketConnectionOptions.Length, globalServerSocketConnectionOptions);
                    } else {
                        this.ServerSocket = SteamGameServerNetworkingSockets.CreateListenSocketIP(ref steam_ep.NetworkingIPAddr, globalServerSocketConnectionOptions.Length, globalServerSocketConnectionOptions);
                    }
                } else {
                    this.ServerSocket = SteamNetworkingSockets.CreateListenSocketP2P(0, globalServerSocketConnectionOptions.Length, globalServerSocketConnectionOptions);
                }
            }

            // For the time being, if you're not a master-server server, you need to create a lobby
            if (!ShouldRegisterWithMasterServer()) {
                CreateLobby ();
            }

            return true;
        }
        
        /// <summary>
        /// Marks the request in flight before calling Steam. The result arrives in OnLobbyCreated,
        /// which InitializeServer registers only when useSteamUserAPI holds. The lobby holds up to
        /// 64 members and is public only on dedicated servers.
        /// </summary>
        private void CreateLobby() {
            pendingLobbyCreation = true;
            SteamMatchmaking.CreateLobby (IsPublicGame() ? ELobbyType.k_ELobbyTypePublic : ELobbyType.k_ELobbyTypeFriendsOnly, 64);
        }

        public override void EndConnect(IAsyncResult asyncResult) {
        }
        
        /// <summary>
        /// Copies one native message into buffer at offset and releases it, returning its length.
        /// It returns -1 without releasing when the message is larger than size. Example: with size
        /// 100, a 120-byte message gives -1 and stays queued, while a 100-byte message fits exactly
        /// and gives 100.
        /// </summary>
        private int ReceiveFromCacheBuffer(byte[] buffer, int offset, int size, nint message) {
            int bytes_copied = -1;
            
            SteamNetworkingMessage_t body = Marshal.PtrToStructure<SteamNetworkingMessage_t> (message);
            // The test compares the message length against the remaining space size, so a message
            // that would exactly fill the remaining space is accepted.
            if (body.m_cbSize <= size) {
                Marshal.Copy (body.m_pData, buffer, offset, body.m_cbSize);
                bytes_copied = body.m_cbSize;
                // This is REALLY IMPORTANT you must release this struct OR SUFFER
                SteamNetworkingMessage_t.Release (message);
            }
    
            return bytes_copied;
        }
        
        /// <summary>
        /// Pulls up to 512 new messages into the queue, then copies whole queued messages back to
        /// back into buffer until one does not fit, and returns the bytes written. Message
        /// boundaries are not kept for the caller. Example: size 1000 with queued messages of 400,
        /// 500 and 300 bytes copies 900 and leaves the 300-byte one at the front.
        /// </summary>
        public override int Receive(byte[] buffer, int offset, int size) {
            int currentOffset = 0;

            // First fill the receive buffer
            int nMessages;
            // Every socket call in this class picks the user or game-server interface by
            // useSteamUserAPI, so calls on one handle go through the same interface that created
            // it.
            if (GlobalStateManager.useSteamUserAPI()) {
                nMessages = SteamNetworkingSockets.ReceiveMessagesOnConnection(ClientSocket, cachedReceiveBuffer, 512);
            } else {
                nMessages = SteamGameServerNetworkingSockets.ReceiveMessagesOnConnection(ClientSocket, cachedReceiveBuffer, 512);
            }
            // A count of -1 from Steam is turned into a SocketException for the caller.
            if (nMessages == -1) {
                throw new System.Net.Sockets.SocketException (6);
            }
    
            for (int i = 0; i < nMessages; i++) {
                queuedReceivedMessage.Add (cachedReceiveBuffer[i]);
            }
    
            // Now attempt to read buffers from the received buffer
            {
                // Bounded by the queue length at this point and by 512, so one call drains at most
                // 512 messages even if more are queued.
                int attempts = Mathf.Min (queuedReceivedMessage.Count, 512);
                for (int i = 0; i < attempts; i++) {
                    // Always reads the head so messages come out in arrival order; only a
                    // successful copy removes it.
                    nint message = queuedReceivedMessage[0];
                    if (message == System.IntPtr.Zero) {
                        Debug.LogError ("Invalid null message detected!");
                    }
    
                    int bytes_received = ReceiveFromCacheBuffer(buffer, offset + currentOffset, size - currentOffset, message);
                    if (bytes_received >= 0) {
                        currentOffset += bytes_received;
                        queuedReceivedMessage.RemoveAt(0);
                    } else {
	                    Debug.LogError("Didn't hit in buffer");
                        break; // not enough space to retrieve message, stop
                    }
                }
            }
    
            return currentOffset;
        }

        /// <summary>
        /// Sends at most one reliable, no-Nagle message taken from buffer at offset, and returns
        /// how many bytes it covered. That can be fewer than size, which leaves the remainder to
        /// the caller. Returns 0 without sending when the status query fails or there is no room.
        /// </summary>
        public override unsafe int Send(byte[] buffer, int offset, int size) {
            EResult result;
            if (GlobalStateManager.useSteamUserAPI()) {
                result = SteamNetworkingSockets.GetConnectionRealTimeStatus (ClientSocket, ref socketData, 0, ref laneStatus);
            } else {
                result = SteamGameServerNetworkingSockets.GetConnectionRealTimeStatus (ClientSocket, ref socketData, 0, ref laneStatus);
            }

            if (result != EResult.k_EResultOK) {
                return 0;
            }

            // Cap size to 512kb for now.
            int cap = Mathf.Min (size, 1024 * 512); // 512 kb

            // Clamp to the relevant buffers
            // Clamp using the raw pending bytes, the max send buffer size and a reserve
            int available = Mathf.Min (cap, 8388608 - socketData.m_cbPendingReliable - 16384);
            
            // Worked example: size 600000 is capped to 524288. With 8000000 bytes pending
            // reliable, 8388608 − 8000000 − 16384 = 372224, so 372224 bytes are sent and returned.
            // 8388608 matches the send buffer size set in
            // PerformNetworkingSystemGlobalInitialization.
            if (available <= 0) {
                return 0;
            }

            IntPtr ptr;
            // Allocate the data as pinned no matter what
            fixed (byte* bytePtr = buffer) {
                // The pointer is valid only inside the fixed block, so the send calls stay inside
                // it. The pointer passed is offset bytes into the pinned array.
                ptr = new IntPtr(bytePtr);
                ptr = System.IntPtr.Add (ptr, offset);

            long index;
            EResult send_result;
            if (GlobalStateManager.useSteamUserAPI()) {
                send_result = SteamNetworkingSockets.SendMessageToConnection (ClientSocket, ptr, (uint)available, 
                    Constants.k_nSteamNetworkingSend_Reliable | Constants.k_nSteamNetworkingSend_NoNagle, out index);
            } else {
                send_result = SteamGameServerNetworkingSockets.SendMessageToConnection (ClientSocket, ptr, (uint)available, 
                    Constants.k_nSteamNetworkingSend_Reliable | Constants.k_nSteamNetworkingSend_NoNagle, out index);
            }

            if (send_result != EResult.k_EResultOK) {
                // Any non-OK send result becomes an exception, and no byte count is returned.
                throw new System.Exception ("Failed to send packet with error: " + send_result);
            }
            }

            return available;
        }

        public override int Available
        {
            get
            {
                return 1;
            }
        }
        
        public override void Close ()
        {
            CloseWithReason ("Close", 0, true);
        }

        /// <summary>
        /// Tears down in this order: rich presence (skipped for server-side peers), listen socket,
        /// endpoint identity, auth sessions, game-server logon and Init, client connection, own
        /// auth ticket, callbacks, lobby, and the first receive slot. Most steps test and reset
        /// their own state, so a second call skips them.
        /// </summary>
        void CloseWithReason(string reason, int nReason, bool linger) {
            Debug.Log ("SteamPlatformConnection::CloseWithReason: " + reason + ", isServerClient: " + isServerClient);
            if (!isServerClient) {
                if (IsLanGame () || ClientSocket != HSteamNetConnection.Invalid) {
                    SteamFriends.ClearRichPresence ();
                }
            }

            if (this.ServerSocket != HSteamListenSocket.Invalid) {
                if (GlobalStateManager.useSteamUserAPI()) {
                    SteamNetworkingSockets.CloseListenSocket (this.ServerSocket);
                } else {
                    SteamGameServerNetworkingSockets.CloseListenSocket (this.ServerSocket);
                }
                this.ServerSocket = HSteamListenSocket.Invalid;
            }

            // Probably a better way to do this, but there is no way to get whether there is a valid SteamNetworkingIdentity
            // directly from the type otherwise
            if (ConnectedEndPoint != null && !ConnectedEndPoint.NetworkingIdentity.IsInvalid ()) {
                if (GlobalStateManager.useSteamUserAPI()) {
                    SteamNetworkingSockets.ResetIdentity (ref ConnectedEndPoint.NetworkingIdentity);
                } else {
                    SteamGameServerNetworkingSockets.ResetIdentity (ref ConnectedEndPoint.NetworkingIdentity);
                }
                ConnectedEndPoint = null;
            }

            // Ends every tracked session only if a logon was made, then empties the list.
            if (authSessions != null && gameServerAuthenticated) {
                foreach (CSteamID id in authSessions) {
                    SteamGameServer.EndAuthSession (id);
                }
                authSessions.Clear ();
            }

            // The peer map is emptied on its own check, even when no logon took place.
            if (authConnections != null) {
                authConnections.Clear ();
            }

            // LogOff runs before GameServer.Shutdown, the reverse of the Init-then-LogOn order
            // used when listening.
            if (gameServerAuthenticated) {
                SteamGameServer.LogOff ();
                gameServerAuthenticated = false;
            }

            if (gameServerInitialized) {
                GameServer.Shutdown ();
                gameServerInitialized = false;
            }
    
            // close client socket
            if (ClientSocket != HSteamNetConnection.Invalid) {
                if (GlobalStateManager.useSteamUserAPI()) {
                    // The final argument enables linger, so pending reliable data may still be
                    // flushed after the handle is released.
                    SteamNetworkingSockets.CloseConnection (ClientSocket, nReason, reason, true);
                } else {
                    SteamGameServerNetworkingSockets.CloseConnection (ClientSocket, nReason, reason, true);
                }
                ClientSocket = HSteamNetConnection.Invalid;
            }

            if (authSessionTicketHandle != HAuthTicket.Invalid) {
                SteamUser.CancelAuthTicket (authSessionTicketHandle);
                authSessionTicketHandle = HAuthTicket.Invalid;
            }

            // Disposes every registered callback, so this instance needs InitializeClient or
            // InitializeServer again before reuse. BeginConnect does this itself when it
            // reconnects.
            CleanupCallbacks ();
            LeaveLobby ();

            // Only slot 0 is cleared here. The other receive slots keep whatever pointers the last
            // batch left in them. Receive releases each message it copies out, so slot 0 is touched
            // only while its message is still queued.
            if (cachedReceiveBuffer[0] != System.IntPtr.Zero && queuedReceivedMessage.Contains (cachedReceiveBuffer[0])) {
                // This should only be called on zero, since it is what we keep around for steam messages
                Marshal.DestroyStructure <SteamNetworkingMessage_t> (cachedReceiveBuffer[0]);
            }
            cachedReceiveBuffer[0] = System.IntPtr.Zero;
        }

        /// <summary>
        /// Resetting to Nil makes TryAppendConnectionCommandLineArguments fall back to the
        /// direct-connect form.
        /// </summary>
        void LeaveLobby() {
            if (gameLobby.IsValid ()) {
                SteamMatchmaking.LeaveLobby (this.gameLobby);
            }
            this.gameLobby = CSteamID.Nil;
        }
        
        void CleanupCallbacks() {
            // Disposes each registered callback and nulls its field. When anything was disposed
            // and the user API is active, it pumps SteamAPI.RunCallbacks once.
            bool requires_update = false;
            if (callback_ConnectionChanged != null) {
                callback_ConnectionChanged.Dispose ();
                callback_ConnectionChanged = null;
                requires_update = true;
            }
            
            if (callback_LobbyCreated != null) {
                callback_LobbyCreated.Dispose ();
                callback_LobbyCreated = null;
                requires_update = true;
            }
            
            if (callback_LobbyEnter != null) {
                callback_LobbyEnter.Dispose ();
                callback_LobbyEnter = null;
                requires_update = true;
            }
            
            if (callback_LobbyKicked != null) {
                callback_LobbyKicked.Dispose ();
                callback_LobbyKicked = null;
                requires_update = true;
            }
            
            if (callback_PolicyResponse != null) {
                callback_PolicyResponse.Dispose ();
                callback_PolicyResponse = null;
                requires_update = true;
            }
            
            if (callback_authSessionTicketResponse != null) {
                callback_authSessionTicketResponse.Dispose ();
                callback_authSessionTicketResponse = null;
                requires_update = true;
            }
            
            if (callback_fakeIPResult != null) {
                callback_fakeIPResult.Dispose ();
                callback_fakeIPResult = null;
                requires_update = true;
            }
            
            if (callback_AuthTicketResponse != null) {
                callback_AuthTicketResponse.Dispose ();
                callback_AuthTicketResponse = null;
                requires_update = true;
            }
            
            if (requires_update && GlobalStateManager.useSteamUserAPI()) {
                SteamAPI.RunCallbacks ();
            }
        }
        
        /// <summary>
        /// At most one of each callback is held. InitializeClient and InitializeServer fill
        /// different subsets, and CleanupCallbacks disposes whatever is set.
        /// </summary>
        protected Callback<LobbyCreated_t> callback_LobbyCreated;
        protected Callback<LobbyEnter_t> callback_LobbyEnter;
        protected Callback<LobbyKicked_t> callback_LobbyKicked;
        protected Callback<SteamNetConnectionStatusChangedCallback_t> callback_ConnectionChanged;
        protected Callback<GetAuthSessionTicketResponse_t> callback_authSessionTicketResponse;
        protected Callback<GSPolicyResponse_t> callback_PolicyResponse;
        protected Callback<SteamNetworkingFakeIPResult_t> callback_fakeIPResult;
        protected Callback<ValidateAuthTicketResponse_t> callback_AuthTicketResponse;
        
        /// <summary>
        /// The client role listens for its own connection state, lobby entry, kicks and ticket
        /// responses. Because a client has no listen socket, OnGetAuthSessionTicketResponse
        /// forwards the ticket instead of checking it.
        /// </summary>
        protected override void InitializeClient () {
            CleanupCallbacks ();
            
            callback_ConnectionChanged = Callback<SteamNetConnectionStatusChangedCallback_t>.Create (OnClientConnectionChanged);
            callback_LobbyEnter = Callback<LobbyEnter_t>.Create (OnLobbyEnter);
            callback_LobbyKicked = Callback<LobbyKicked_t>.Create (OnLobbyKicked);
            callback_authSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create (OnGetAuthSessionTicketResponse);
        }

        /// <summary>
        /// User-API hosts register lobby creation, fake IP and ticket callbacks through the client
        /// interface. Game-server hosts register through CreateGameServer and receive policy and
        /// auth-validation results, which GameServer.RunCallbacks in renderUpdate dispatches.
        /// </summary>
        protected override void InitializeServer () {
            CleanupCallbacks ();
            
            if (GlobalStateManager.useSteamUserAPI()) {
                callback_ConnectionChanged = Callback<SteamNetConnectionStatusChangedCallback_t>.Create (OnServerConnectionChanged);
                callback_LobbyCreated = Callback<LobbyCreated_t>.Create (OnLobbyCreated);
                callback_LobbyKicked = Callback<LobbyKicked_t>.Create (OnLobbyKicked);
                callback_fakeIPResult = Callback<SteamNetworkingFakeIPResult_t>.Create (FakeIPResult);
                callback_authSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create (OnGetAuthSessionTicketResponse);
            } else {
                callback_ConnectionChanged = Callback<SteamNetConnectionStatusChangedCallback_t>.CreateGameServer (OnServerConnectionChanged);
                callback_PolicyResponse = Callback<GSPolicyResponse_t>.CreateGameServer (PolicyResponse);
                callback_AuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.CreateGameServer (AuthTicketResponse);
            }
        }

        /// <summary>
        /// Shared by all instances and passed to every connect and listen call, so it must be built
        /// before any of them run.
        /// </summary>
        static SteamNetworkingConfigValue_t[] globalServerSocketConnectionOptions;

        public static void PerformNetworkingSystemGlobalInitialization() {
            // Only the first call builds the options; later calls do nothing.
            if (globalServerSocketConnectionOptions == null) {
                globalServerSocketConnectionOptions = new SteamNetworkingConfigValue_t[3];
                // Send rate settings
                // 1 MB for normal servers, 8 MB for dedicated
                // overridden by the limit specified under the app config for >= 0
                int recv_buffer_amount = 1024 * 1024;
                int send_buffer_amount = 1024 * 1024;
                // max_transfer_rate is multiplied by 1024 for both rates, so 2048 gives 2097152,
                // and 0 sets both to 0. A missing or negative value keeps 1048576, or 8388608 on
                // dedicated servers.
                if (AppCFG.max_transfer_rate.HasValue && AppCFG.max_transfer_rate.Value >= 0) {
                    recv_buffer_amount = AppCFG.max_transfer_rate.Value * 1024;
                    send_buffer_amount = AppCFG.max_transfer_rate.Value * 1024;
                } else if (GlobalStateManager.isDedicatedServer) {
                    recv_buffer_amount = 8388608;
                    send_buffer_amount = 8388608;
                }

                // The minimum rate takes send_buffer_amount and the maximum takes
                // recv_buffer_amount. Every branch above sets the two equal, so minimum and
                // maximum are the same value.
                globalServerSocketConnectionOptions[0].m_eValue = ESteamNetworkingConfigValue.k_ESteamNetworkingConfig_SendRateMin;
                globalServerSocketConnectionOptions[0].m_val.m_int32 = send_buffer_amount;
                globalServerSocketConnectionOptions[0].m_eDataType = ESteamNetworkingConfigDataType.k_ESteamNetworkingConfig_Int32;

                globalServerSocketConnectionOptions[1].m_eValue = ESteamNetworkingConfigValue.k_ESteamNetworkingConfig_SendRateMax;
                globalServerSocketConnectionOptions[1].m_val.m_int32 = recv_buffer_amount;
                globalServerSocketConnectionOptions[1].m_eDataType = ESteamNetworkingConfigDataType.k_ESteamNetworkingConfig_Int32;


                // The send buffer is fixed at 8388608 bytes whatever the rate; Send clamps against
                // this same figure.
                globalServerSocketConnectionOptions[2].m_eValue = ESteamNetworkingConfigValue.k_ESteamNetworkingConfig_SendBufferSize;
                globalServerSocketConnectionOptions[2].m_val.m_int32 = 8388608;
                globalServerSocketConnectionOptions[2].m_eDataType = ESteamNetworkingConfigDataType.k_ESteamNetworkingConfig_Int32;

                
                // Relay network access is started only for the user API, and only once Steam
                // reports it is initialized.
                if (GlobalStateManager.useSteamUserAPI() && SteamManager.Initialized) {
                    SteamNetworkingUtils.InitRelayNetworkAccess ();
                }
            }
        }

        /// <summary>
        /// Game-server callback that only logs whether Steam reports the server as secure.
        /// </summary>
        public void PolicyResponse (GSPolicyResponse_t data) {
            if (SteamGameServer.BSecure ()) {
                Debug.Log ("Foundry server is VAC Secure.");
            } else {
                Debug.Log ("Foundry server is not VAC Secure.");
            }
        }
        
        /// <summary>
        /// Validation results for sessions started in OnReceiveAuthenticationBlob. An OK result
        /// needs nothing. Any other result ends the session, drops the ID from the list, and closes
        /// the peer connection recorded for it with linger off.
        /// </summary>
        public void AuthTicketResponse (ValidateAuthTicketResponse_t data) {
            if (data.m_eAuthSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseOK) {
                return;
            }

            CSteamID id = data.m_SteamID;
            Debug.LogWarning ("Auth session for " + id + " rejected: " + data.m_eAuthSessionResponse);

            SteamGameServer.EndAuthSession (id);
            if (authSessions != null) {
                authSessions.Remove (id);
            }

            SteamPlatformConnection connection;
            if (authConnections != null && authConnections.TryGetValue (id, out connection)) {
                authConnections.Remove (id);
                connection.CloseWithReason ("Authentication rejected", 0, false);
            }
        }

        void OnLobbyKicked (LobbyKicked_t data) {
            if (this.ServerSocket != HSteamListenSocket.Invalid) {
                ulong lobbyId = data.m_ulSteamIDLobby;
                ulong own_lobby = gameLobby.m_SteamID;
            }
        }

        /// <summary>
        /// Steam IDs with open auth sessions, created on first use. authConnections maps each ID to
        /// the peer connection that sent its blob, so a rejection can close that peer.
        /// </summary>
        List<CSteamID> authSessions;
        Dictionary<CSteamID, SteamPlatformConnection> authConnections;
        /// <summary>
        /// Server side: asks Steam to validate a client's ticket against the Steam ID of that
        /// client's connection. It is ignored unless this is a LAN or dedicated host. A duplicate
        /// request counts as success, and any other failure closes the peer at once.
        /// </summary>
        public override void OnReceiveAuthenticationBlob(ServerClient from, byte[] blob, uint blob_size) {
            if (!IsLanGame() && !GlobalStateManager.isDedicatedServer) {
                Debug.LogWarning("OnReceiveAuthenticationBlob received, but we are not running in direct connect mode. Ignoring.");
                return;
            }

            if (from.socket != null) {
                SteamPlatformConnection steam_socket = (SteamPlatformConnection) from.socket;
                if (steam_socket.ConnectedEndPoint != null) {
                    CSteamID id = steam_socket.ConnectedEndPoint.NetworkingIdentity.GetSteamID ();
                    EBeginAuthSessionResult begin_result = SteamGameServer.BeginAuthSession (blob, (int)blob_size, id);

                    if (begin_result != EBeginAuthSessionResult.k_EBeginAuthSessionResultOK &&
                        begin_result != EBeginAuthSessionResult.k_EBeginAuthSessionResultDuplicateRequest) {
                        Debug.LogWarning ("BeginAuthSession failed for " + id + ": " + begin_result);
                        steam_socket.CloseWithReason ("Authentication failed", 0, false);
                        return;
                    }

                    if (authSessions == null) {
                        authSessions = new List<CSteamID> ();
                    }
                    authSessions.Add(id);

                    if (authConnections == null) {
                        authConnections = new Dictionary<CSteamID, SteamPlatformConnection> ();
                    }
                    // Assigning through the indexer replaces any earlier connection stored for the
                    // same ID.
                    authConnections[id] = steam_socket;
                }
            }
        }


        void OnGetAuthSessionTicketResponse (GetAuthSessionTicketResponse_t data) {
            if (data.m_eResult == EResult.k_EResultOK) {
                // The length is a uint, so this check only catches 0.
                if (actualAuthSessionTicketSize <= 0) {
                    Debug.LogWarning ("OnGetAuthSessionTicketResponse: Invalid auth session ticket size: " + actualAuthSessionTicketSize);
                    return;
                }
		        // With a listen socket this is the host's own ticket, and a session starts for the
		        // host's ID. Without one it is a client ticket, handed to the client object with
		        // its real length.
		        if (this.ServerSocket != HSteamListenSocket.Invalid)
		        {
                    CSteamID id = ConnectedEndPoint.NetworkingIdentity.GetSteamID ();

                    SteamGameServer.BeginAuthSession(authSessionTicket, (int)actualAuthSessionTicketSize, id);

                    if (authSessions == null) {
                        authSessions = new List<CSteamID> ();
                    }
                    authSessions.Add(id);
		        } else {
			        // Send this ticket to the ServerSocket
			        GlobalStateManager.singleton.berylClient.sendAuthenticationBlob (authSessionTicket, (int)actualAuthSessionTicketSize);
		        }
            } else {
                Debug.LogWarning ("GetAuthSessionTicketResponse Failed: " + data.m_eResult);
            }
        }

        // After you create a lobby, you should send the lobby id to invite people
        // Ignore any information for who created this: you should use the steam callbacks to authenticate against the people
        // we get
        void OnLobbyCreated(LobbyCreated_t data) {
            // On success the lobby is stored and the host attached. Direct-connect hosts publish
            // IPv4, port and Steam ID; others publish 0 and 0 with the Steam ID, which
            // OnLobbyEnter prefers whenever it is valid.
            if (data.m_eResult == EResult.k_EResultOK) {
                Debug.Log ("Steam lobby created");
                // A success resets the failure count, so a later failure starts again at a 1 s
                // wait.
                lobbyCreationFailed = 0;
                this.gameLobby = new CSteamID (data.m_ulSteamIDLobby);

                if (this.ConnectedEndPoint.ShouldDirectConnect ()) {
                    SteamMatchmaking.SetLobbyGameServer (this.gameLobby, this.ConnectedEndPoint.NetworkingIdentity.GetIPv4 (), this.ConnectedEndPoint.port, this.ConnectedEndPoint.NetworkingIdentity.GetSteamID ());
                } else {
                    SteamMatchmaking.SetLobbyGameServer (this.gameLobby, 0, 0, this.ConnectedEndPoint.NetworkingIdentity.GetSteamID ());
                }
            } else {                
                // Quadratic backoff, capped at 5 minutes
                this.lobbyCreationFailed = Mathf.Max(1, this.lobbyCreationFailed + 1);
                // Waits n² seconds capped at 300: failures 1, 2 and 3 wait 1, 4 and 9 s, and the
                // 18th would be 324 and is capped to 300. Max(1, …) keeps the count at least 1.
                this.lobbyCreationAttempTimer = Mathf.Min(this.lobbyCreationFailed * this.lobbyCreationFailed * 1f, 60 * 5);

                Debug.Log ("Failed to create lobby: " + data.m_eResult + " attempt # " + this.lobbyCreationFailed + " attempt cooldown (in seconds): " + this.lobbyCreationAttempTimer);
            }
            // Cleared on both outcomes so renderUpdate may retry once the timer runs out.
            this.pendingLobbyCreation = false;
        }
        
        /// <summary>
        /// Client side after JoinLobby. The lobby's game-server record sets the endpoint: a valid
        /// server Steam ID gives a P2P identity endpoint, otherwise IP and port are used. With no
        /// record the connection is closed.
        /// </summary>
        void OnLobbyEnter (LobbyEnter_t data) {
            Debug.Log ("Entered Steam Lobby");

            // Make sure we've established our own gamelobby
            this.gameLobby = new CSteamID (data.m_ulSteamIDLobby);

            uint out_ip;
            ushort out_port;
            CSteamID out_server_id;

            bool hasServer = SteamMatchmaking.GetLobbyGameServer (this.gameLobby, out out_ip, out out_port, out out_server_id);

            if (hasServer) {
                SteamPlatformEndPoint endpoint = out_server_id.IsValid () ? new SteamPlatformEndPoint (out_server_id) : new SteamPlatformEndPoint (out_ip, out_port);
                // Passes the callback and state saved by TryConnectThroughLobby, so the original
                // caller is notified as with a direct BeginConnect.
                this.BeginConnect (endpoint, connectionCallback, connectionState);
            } else {
                Debug.Log ("Lobby has no valid game server associated");
                Close ();
            }
        }
        
        /// <summary>
        /// Listener callback that receives events for every connection on the interface, not only
        /// this instance's own socket.
        /// </summary>
        void OnServerConnectionChanged (SteamNetConnectionStatusChangedCallback_t data) {
            Debug.Log ("Server Connection state changed: " + data.m_info.m_eState);
            switch (data.m_info.m_eState) {
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_None:
                // NOTE: We will get callbacks here when we destroy connections.  You can ignore these.
                // During the callback we probably won't get a callback to our
                // own ISteamNetworkingSocketsCallbacks object, since we won't be registered
                // as the callback object yet.

                // Ignore internal callbacks
                break;
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connecting:
                // Some connection is entering the connecting state.
                // If we are running a server, accept.
                // ISocketStateChange will handle the callback when the connection is accepted to establish client state for the
                // connection
                if (GlobalStateManager.useSteamUserAPI()) {
                    SteamNetworkingSockets.AcceptConnection (data.m_hConn);
                } else {
                    SteamGameServerNetworkingSockets.AcceptConnection (data.m_hConn);
                }
                break;
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connected:
                // Client has received a network connection to the server
                // This will return a valid connection for the PlatformConnection to use within the system created in InitializeServer
                {
                    // Client
                    SteamPlatformConnection pc = new SteamPlatformConnection (data.m_hConn, data.m_info.m_identityRemote);
                    // This flag keeps the peer's close from clearing the host's rich presence. The
                    // new instance registers no callbacks of its own and is handed to the game
                    // server.
                    pc.isServerClient = true;
                    GameRoot.getSingleton().GameServer.postProcessAcceptAsync (pc);
                }
                break;

            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ClosedByPeer:
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ProblemDetectedLocally:
                {
                    // Drops Steam auth and local bookkeeping for the departing peer, ending the
                    // auth session only if Init succeeded. The handle is then closed with linger
                    // off.
                    CSteamID id = data.m_info.m_identityRemote.GetSteamID ();
                    if (gameServerInitialized) {
                        SteamGameServer.EndAuthSession (id);
                    }
                    if (authSessions != null) {
                        authSessions.Remove (id);
                    }
                    if (authConnections != null) {
                        authConnections.Remove (id);
                    }
                    // "Release our resources"
                    if (GlobalStateManager.useSteamUserAPI()) {
                        SteamNetworkingSockets.CloseConnection (data.m_hConn, 0, "Detected Closed", false);
                    } else {
                        SteamGameServerNetworkingSockets.CloseConnection (data.m_hConn, 0, "Detected Closed", false);
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Only events for this instance's own ClientSocket close it; events for other handles pass
        /// through.
        /// </summary>
        void OnClientConnectionChanged (SteamNetConnectionStatusChangedCallback_t data) {
            Debug.Log ("Client Connection state changed: " + data.m_info.m_eState);

            switch (data.m_info.m_eState) {
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ClosedByPeer:
                if (data.m_hConn == ClientSocket) {
                    CloseWithReason("k_ESteamNetworkingConnectionState_ClosedByPeer", 0, false);
                    LeaveLobby ();
                }
                break;
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ProblemDetectedLocally:
                if (data.m_hConn == ClientSocket) {
                    CloseWithReason("k_ESteamNetworkingConnectionState_ProblemDetectedLocally", 0, false);
                    LeaveLobby ();
                }
                break;
            // On Connected, a direct-connect client requests its own auth ticket.
            // OnGetAuthSessionTicketResponse later forwards it, since this instance has no listen
            // socket. Relayed connections skip this step.
            case ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connected:
		        // We received a connection
		        if (ConnectedEndPoint.ShouldDirectConnect()) {
			        // Generate an auth ticket blob
			        authSessionTicket = new byte[1024];
			        SteamNetworkingIdentity dummy = default(SteamNetworkingIdentity);
			        authSessionTicketHandle = SteamUser.GetAuthSessionTicket(authSessionTicket, 1024, out actualAuthSessionTicketSize, ref dummy);
                    SteamFriends.SetRichPresence ("connect", "+connect " + this.ConnectedEndPoint.GetIPString (false) + ":" + ConnectedEndPoint.port);
                    SteamFriends.SetRichPresence ("status", "Playing Direct Connect");
		        }
                break;
            }
        }

        /// <summary>
        /// Fake IP allocation result. On success the fake address and its first port form the
        /// endpoint that is registered and listened on; on failure the instance is closed.
        /// </summary>
        public void FakeIPResult(SteamNetworkingFakeIPResult_t data) {
            Debug.Log ("FakeIPResult: " + data.m_eResult);

            // We've allocated our fake ip, so we can register to the master server
            if (data.m_eResult == EResult.k_EResultOK) {
                // The allocated identity is kept on the instance beside the endpoint built below.
                FakeIdentity = data.m_identity;
                SteamPlatformEndPoint fake_endpoint = new SteamPlatformEndPoint(data.m_unIP, data.m_unPorts[0]);
                RegisterWithMasterServer (fake_endpoint);

                ServerBeginListeningOnPlatformEndpoint (fake_endpoint);
            } else {
                Close();
            }
        }
    }
}
