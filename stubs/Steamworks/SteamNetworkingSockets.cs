// Stand-in for the Steamworks networking sockets: reliable message connections between programs on this machine over loopback TCP.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace Steamworks
{
	public struct HSteamListenSocket : IEquatable<HSteamListenSocket>
	{
		public static readonly HSteamListenSocket Invalid = new HSteamListenSocket(0);

		public uint m_HSteamListenSocket;

		public HSteamListenSocket(uint value)
		{
			m_HSteamListenSocket = value;
		}

		public override bool Equals(object other) { return other is HSteamListenSocket && this == (HSteamListenSocket)other; }
		public override int GetHashCode() { return m_HSteamListenSocket.GetHashCode(); }
		public bool Equals(HSteamListenSocket other) { return m_HSteamListenSocket == other.m_HSteamListenSocket; }
		public static bool operator ==(HSteamListenSocket x, HSteamListenSocket y) { return x.m_HSteamListenSocket == y.m_HSteamListenSocket; }
		public static bool operator !=(HSteamListenSocket x, HSteamListenSocket y) { return !(x == y); }
	}

	public struct HSteamNetConnection : IEquatable<HSteamNetConnection>
	{
		public static readonly HSteamNetConnection Invalid = new HSteamNetConnection(0);

		public uint m_HSteamNetConnection;

		public HSteamNetConnection(uint value)
		{
			m_HSteamNetConnection = value;
		}

		public override bool Equals(object other) { return other is HSteamNetConnection && this == (HSteamNetConnection)other; }
		public override int GetHashCode() { return m_HSteamNetConnection.GetHashCode(); }
		public bool Equals(HSteamNetConnection other) { return m_HSteamNetConnection == other.m_HSteamNetConnection; }
		public static bool operator ==(HSteamNetConnection x, HSteamNetConnection y) { return x.m_HSteamNetConnection == y.m_HSteamNetConnection; }
		public static bool operator !=(HSteamNetConnection x, HSteamNetConnection y) { return !(x == y); }
	}

	public enum ESteamNetworkingConnectionState
	{
		k_ESteamNetworkingConnectionState_None = 0,
		k_ESteamNetworkingConnectionState_Connecting = 1,
		k_ESteamNetworkingConnectionState_FindingRoute = 2,
		k_ESteamNetworkingConnectionState_Connected = 3,
		k_ESteamNetworkingConnectionState_ClosedByPeer = 4,
		k_ESteamNetworkingConnectionState_ProblemDetectedLocally = 5,
	}

	public enum ESteamNetworkingConfigValue
	{
		k_ESteamNetworkingConfig_Invalid = 0,
		k_ESteamNetworkingConfig_SendBufferSize = 9,
		k_ESteamNetworkingConfig_SendRateMin = 10,
		k_ESteamNetworkingConfig_SendRateMax = 11,
	}

	public enum ESteamNetworkingConfigDataType
	{
		k_ESteamNetworkingConfig_Int32 = 1,
		k_ESteamNetworkingConfig_Int64 = 2,
		k_ESteamNetworkingConfig_Float = 3,
		k_ESteamNetworkingConfig_String = 4,
		k_ESteamNetworkingConfig_Ptr = 5,
	}

	public enum ESteamNetworkingFakeIPType
	{
		k_ESteamNetworkingFakeIPType_Invalid,
		k_ESteamNetworkingFakeIPType_NotFake,
		k_ESteamNetworkingFakeIPType_GlobalIPv4,
		k_ESteamNetworkingFakeIPType_LocalIPv4,
	}

	public static class Constants
	{
		public const int k_nSteamNetworkingSend_NoNagle = 1;
		public const int k_nSteamNetworkingSend_Reliable = 8;
	}

	public struct SteamNetworkingConfigValue_t
	{
		public ESteamNetworkingConfigValue m_eValue;
		public ESteamNetworkingConfigDataType m_eDataType;
		public OptionValue m_val;

		/// <summary>
		/// Only the 32-bit integer member exists here; in Steamworks the option value is a union
		/// that can also hold a 64-bit integer, float, string or pointer.
		/// </summary>
		public struct OptionValue
		{
			public int m_int32;
		}
	}

	/// <summary>
	/// An IPv4 address and port; the address 0 stands for "any" (this machine when listening).
	/// </summary>
	public struct SteamNetworkingIPAddr
	{
		uint m_ipv4;
		public ushort m_port;

		public void Clear()
		{
			m_ipv4 = 0;
			m_port = 0;
		}

		public bool ParseString(string pszStr)
		{
			Clear();
			string host = pszStr;
			int colon = pszStr.LastIndexOf(':');
			if (colon >= 0)
			{
				if (!ushort.TryParse(pszStr.Substring(colon + 1), out m_port))
					return false;
				host = pszStr.Substring(0, colon);
			}
			if (!IPAddress.TryParse(host, out IPAddress address) || address.AddressFamily != AddressFamily.InterNetwork)
				return false;
			byte[] b = address.GetAddressBytes();
			m_ipv4 = ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
			return true;
		}

		public uint GetIPv4()
		{
			return m_ipv4;
		}

		public void SetIPv4(uint nIP, ushort nPort)
		{
			m_ipv4 = nIP;
			m_port = nPort;
		}

		public void ToString(out string buf, bool bWithPort)
		{
			buf = ToIPAddress().ToString() + (bWithPort ? ":" + m_port : "");
		}

		internal IPAddress ToIPAddress()
		{
			return new IPAddress(new byte[] { (byte)(m_ipv4 >> 24), (byte)(m_ipv4 >> 16), (byte)(m_ipv4 >> 8), (byte)m_ipv4 });
		}
	}

	/// <summary>
	/// Who is at the other end: a Steam user or an IP address, whichever was set last.
	/// </summary>
	public struct SteamNetworkingIdentity
	{
		enum Kind { Invalid, SteamID, IPAddress }

		Kind m_eType;
		ulong m_steamID64;
		SteamNetworkingIPAddr m_ip;

		public void SetSteamID(CSteamID steamID)
		{
			m_eType = Kind.SteamID;
			m_steamID64 = steamID.m_SteamID;
		}

		public CSteamID GetSteamID()
		{
			return m_eType == Kind.SteamID ? new CSteamID(m_steamID64) : CSteamID.Nil;
		}

		public void SetIPAddr(SteamNetworkingIPAddr addr)
		{
			m_eType = Kind.IPAddress;
			m_ip = addr;
		}

		public uint GetIPv4()
		{
			return m_eType == Kind.IPAddress ? m_ip.GetIPv4() : 0;
		}

		public bool IsInvalid()
		{
			return m_eType == Kind.Invalid;
		}

		/// <summary>
		/// Any IP identity counts as not fake here; Steam instead reports a global or local fake
		/// IPv4 type for addresses in its fake IP ranges.
		/// </summary>
		public ESteamNetworkingFakeIPType GetFakeIPType()
		{
			return m_eType == Kind.IPAddress ? ESteamNetworkingFakeIPType.k_ESteamNetworkingFakeIPType_NotFake : ESteamNetworkingFakeIPType.k_ESteamNetworkingFakeIPType_Invalid;
		}
	}

	/// <summary>
	/// A received message in unmanaged memory; Release frees it and its data.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SteamNetworkingMessage_t
	{
		/// <summary>
		/// Only data and size are laid out; the Steamworks message begins with the same two fields
		/// but goes on with the connection, peer identity, message number and more, which this
		/// struct lacks.
		/// </summary>
		public IntPtr m_pData;
		public int m_cbSize;

		public static void Release(IntPtr pointer)
		{
			SteamNetworkingMessage_t message = Marshal.PtrToStructure<SteamNetworkingMessage_t>(pointer);
			Marshal.FreeHGlobal(message.m_pData);
			Marshal.FreeHGlobal(pointer);
		}
	}

	public struct SteamNetConnectionInfo_t
	{
		public SteamNetworkingIdentity m_identityRemote;
		public HSteamListenSocket m_hListenSocket;
		public ESteamNetworkingConnectionState m_eState;
	}

	public struct SteamNetConnectionStatusChangedCallback_t
	{
		public HSteamNetConnection m_hConn;
		public SteamNetConnectionInfo_t m_info;
		public ESteamNetworkingConnectionState m_eOldState;
	}

	public struct SteamNetConnectionRealTimeStatus_t
	{
		public ESteamNetworkingConnectionState m_eState;
		public int m_cbPendingReliable;
	}

	public struct SteamNetConnectionRealTimeLaneStatus_t
	{
	}

	public struct SteamNetworkingFakeIPResult_t
	{
		public EResult m_eResult;
		public SteamNetworkingIdentity m_identity;
		public uint m_unIP;
		public ushort[] m_unPorts;
	}

	public static class SteamNetworkingUtils
	{
		/// <summary>
		/// Does nothing in this stub; Steam starts preparing access to its relay network here,
		/// which its P2P connections use.
		/// </summary>
		public static void InitRelayNetworkAccess()
		{
		}
	}

	/// <summary>
	/// The sockets of the user: status changes are raised by SteamAPI.RunCallbacks.
	/// </summary>
	public static class SteamNetworkingSockets
	{
		public static HSteamListenSocket CreateListenSocketIP(ref SteamNetworkingIPAddr localAddress, int nOptions, SteamNetworkingConfigValue_t[] pOptions) { return NetSockets.Listen(localAddress, -1, false); }
		public static HSteamListenSocket CreateListenSocketP2P(int nLocalVirtualPort, int nOptions, SteamNetworkingConfigValue_t[] pOptions) { return NetSockets.ListenP2P(nLocalVirtualPort, false); }
		/// <summary>
		/// Always fails in this stub; Steam opens a listen socket on one of the fake ports handed
		/// out with the fake IP.
		/// </summary>
		public static HSteamListenSocket CreateListenSocketP2PFakeIP(int idxFakePort, int nOptions, SteamNetworkingConfigValue_t[] pOptions) { return HSteamListenSocket.Invalid; }
		/// <summary>
		/// Speaks only this stub's TCP frames, so it reaches a listen socket made by this stub and
		/// never a Steam peer, which uses UDP.
		/// </summary>
		public static HSteamNetConnection ConnectByIPAddress(ref SteamNetworkingIPAddr address, int nOptions, SteamNetworkingConfigValue_t[] pOptions) { return NetSockets.Connect(address, false); }
		/// <summary>
		/// The remote identity does not pick the peer: the connection goes to a listen socket in
		/// this process with that virtual port (the last one met, if several), and with none it
		/// reports ProblemDetectedLocally instead of reaching another machine.
		/// </summary>
		public static HSteamNetConnection ConnectP2P(ref SteamNetworkingIdentity identityRemote, int nRemoteVirtualPort, int nOptions, SteamNetworkingConfigValue_t[] pOptions) { return NetSockets.ConnectP2P(identityRemote, nRemoteVirtualPort, false); }
		public static EResult AcceptConnection(HSteamNetConnection hConn) { return NetSockets.Accept(hConn); }
		/// <summary>
		/// Reason, debug text and linger are ignored here; the peer sees only ClosedByPeer and
		/// frames still waiting for the stream are dropped, while Steam passes the reason on and
		/// can linger to deliver queued reliable data.
		/// </summary>
		public static bool CloseConnection(HSteamNetConnection hPeer, int nReason, string pszDebug, bool bEnableLinger) { return NetSockets.Close(hPeer); }
		public static bool CloseListenSocket(HSteamListenSocket hSocket) { return NetSockets.CloseListen(hSocket); }
		/// <summary>
		/// The send flags are ignored: every message goes reliably and in order over TCP, where
		/// Steam can also send unreliable messages.
		/// </summary>
		public static EResult SendMessageToConnection(HSteamNetConnection hConn, IntPtr pData, uint cbData, int nSendFlags, out long pOutMessageNumber) { return NetSockets.Send(hConn, pData, cbData, out pOutMessageNumber); }
		public static int ReceiveMessagesOnConnection(HSteamNetConnection hConn, IntPtr[] ppOutMessages, int nMaxMessages) { return NetSockets.Receive(hConn, ppOutMessages, nMaxMessages); }
		/// <summary>
		/// Only the state and the pending reliable byte count are filled, and lanes are ignored;
		/// Steam also reports ping, connection quality and send rates.
		/// </summary>
		public static EResult GetConnectionRealTimeStatus(HSteamNetConnection hConn, ref SteamNetConnectionRealTimeStatus_t pStatus, int nLanes, ref SteamNetConnectionRealTimeLaneStatus_t pLanes) { return NetSockets.GetStatus(hConn, ref pStatus); }
		public static bool ResetIdentity(ref SteamNetworkingIdentity pIdentity) { return true; }
	}

	/// <summary>
	/// The sockets of the game server: status changes are raised by GameServer.RunCallbacks.
	/// </summary>
	public static class SteamGameServerNetworkingSockets
	{
		public static HSteamListenSocket CreateListenSocketIP(ref SteamNetworkingIPAddr localAddress, int nOptions, SteamNetworkingConfigValue_t[] pOptions) { return NetSockets.Listen(localAddress, -1, true); }
		public static EResult AcceptConnection(HSteamNetConnection hConn) { return NetSockets.Accept(hConn); }
		public static bool CloseConnection(HSteamNetConnection hPeer, int nReason, string pszDebug, bool bEnableLinger) { return NetSockets.Close(hPeer); }
		public static bool CloseListenSocket(HSteamListenSocket hSocket) { return NetSockets.CloseListen(hSocket); }
		public static EResult SendMessageToConnection(HSteamNetConnection hConn, IntPtr pData, uint cbData, int nSendFlags, out long pOutMessageNumber) { return NetSockets.Send(hConn, pData, cbData, out pOutMessageNumber); }
		public static int ReceiveMessagesOnConnection(HSteamNetConnection hConn, IntPtr[] ppOutMessages, int nMaxMessages) { return NetSockets.Receive(hConn, ppOutMessages, nMaxMessages); }
		public static EResult GetConnectionRealTimeStatus(HSteamNetConnection hConn, ref SteamNetConnectionRealTimeStatus_t pStatus, int nLanes, ref SteamNetConnectionRealTimeLaneStatus_t pLanes) { return NetSockets.GetStatus(hConn, ref pStatus); }
		public static bool ResetIdentity(ref SteamNetworkingIdentity pIdentity) { return true; }
	}

	/// <summary>
	/// Each connection is one TCP stream on this machine carrying frames of [kind][length][bytes]: the
	/// connecting side says hello with its id, the listening side answers accept once the program
	/// accepts, then data frames follow until one side sends close or the stream ends.
	/// A connection reports its status changes to the status callback that was newest when it (or its
	/// listen socket) was opened, as a per-connection status callback does, so that a server and a
	/// client in one process each hear only their own connections.
	/// </summary>
	static class NetSockets
	{
		const byte kHello = 0, kAccept = 1, kData = 2, kClose = 3;

		class Listener
		{
			public TcpListener tcp;
			public bool gameServer;
			public int virtualPort = -1;
			public Callback<SteamNetConnectionStatusChangedCallback_t> statusCallback;
		}

		class Connection
		{
			public uint handle;
			public bool gameServer;
			public bool incoming;
			public HSteamListenSocket listenSocket;
			public Callback<SteamNetConnectionStatusChangedCallback_t> statusCallback;
			public SteamNetworkingIdentity remote;
			public volatile ESteamNetworkingConnectionState state;
			public volatile bool closedLocally;
			public Stream stream;
			public readonly List<byte[]> unsent = new List<byte[]>();
			public readonly ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();
			public long lastMessageNumber;
		}

		static readonly ConcurrentDictionary<uint, Listener> s_listeners = new ConcurrentDictionary<uint, Listener>();
		static readonly ConcurrentDictionary<uint, Connection> s_connections = new ConcurrentDictionary<uint, Connection>();
		static int s_lastHandle;

		static uint NextHandle()
		{
			return (uint)Interlocked.Increment(ref s_lastHandle);
		}

		public static HSteamListenSocket Listen(SteamNetworkingIPAddr localAddress, int virtualPort, bool gameServer)
		{
			// An address of 0 listens on loopback only, so other machines cannot connect; in Steam
			// it listens on all local interfaces.
			IPAddress address = localAddress.GetIPv4() == 0 ? IPAddress.Loopback : localAddress.ToIPAddress();
			Listener listener = new Listener { tcp = new TcpListener(address, localAddress.m_port), gameServer = gameServer, virtualPort = virtualPort, statusCallback = Callback<SteamNetConnectionStatusChangedCallback_t>.Newest(gameServer) };
			try
			{
				listener.tcp.Start();
			}
			catch (SocketException)
			{
				return HSteamListenSocket.Invalid;
			}
			HSteamListenSocket handle = new HSteamListenSocket(NextHandle());
			s_listeners[handle.m_HSteamListenSocket] = listener;
			new Thread(() => AcceptLoop(handle, listener)) { IsBackground = true, Name = "SteamListenSocket" }.Start();
			return handle;
		}

		// A P2P listen socket takes any free port; ConnectP2P finds it by its virtual port.
		public static HSteamListenSocket ListenP2P(int virtualPort, bool gameServer)
		{
			SteamNetworkingIPAddr any = default(SteamNetworkingIPAddr);
			return Listen(any, virtualPort, gameServer);
		}

		public static HSteamNetConnection Connect(SteamNetworkingIPAddr address, bool gameServer)
		{
			SteamNetworkingIdentity remote = default(SteamNetworkingIdentity);
			remote.SetIPAddr(address);
			IPAddress ip = address.GetIPv4() == 0 ? IPAddress.Loopback : address.ToIPAddress();
			return StartConnect(new IPEndPoint(ip, address.m_port), remote, gameServer);
		}

		public static HSteamNetConnection ConnectP2P(SteamNetworkingIdentity identityRemote, int virtualPort, bool gameServer)
		{
			IPEndPoint endPoint = null;
			foreach (Listener listener in s_listeners.Values)
			{
				if (listener.virtualPort == virtualPort)
					endPoint = (IPEndPoint)listener.tcp.LocalEndpoint;
			}
			return StartConnect(endPoint, identityRemote, gameServer);
		}

		static HSteamNetConnection StartConnect(IPEndPoint endPoint, SteamNetworkingIdentity remote, bool gameServer)
		{
			Connection conn = new Connection { handle = NextHandle(), gameServer = gameServer, statusCallback = Callback<SteamNetConnectionStatusChangedCallback_t>.Newest(gameServer), remote = remote, state = ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connecting };
			s_connections[conn.handle] = conn;
			CSteamID self = gameServer ? SteamGameServer.GetSteamID() : SteamUser.GetSteamID();
			new Thread(() => {
				TcpClient tcp = new TcpClient();
				try
				{
					if (endPoint == null)
						throw new SocketException((int)SocketError.HostNotFound);
					tcp.NoDelay = true;
					tcp.Connect(endPoint);
					lock (conn.unsent)
					{
						if (conn.closedLocally)
							throw new SocketException((int)SocketError.Shutdown);
						conn.stream = tcp.GetStream();
						WriteFrame(conn.stream, kHello, BitConverter.GetBytes(self.m_SteamID));
						foreach (byte[] frame in conn.unsent)
							conn.stream.Write(frame, 0, frame.Length);
						conn.unsent.Clear();
					}
				}
				catch (Exception)
				{
					tcp.Dispose();
					Problem(conn);
					return;
				}
				ReadLoop(conn, tcp);
			}) { IsBackground = true, Name = "SteamConnection" }.Start();
			return new HSteamNetConnection(conn.handle);
		}

		static void AcceptLoop(HSteamListenSocket handle, Listener listener)
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.tcp.AcceptTcpClient();
				}
				catch (Exception)
				{
					return; // closed
				}
				new Thread(() => {
					try
					{
						tcp.NoDelay = true;
						Stream stream = tcp.GetStream();
						byte[] hello = ReadFrame(stream, out byte kind);
						if (kind != kHello || hello.Length != 8)
							throw new IOException("no hello");
						Connection conn = new Connection { handle = NextHandle(), gameServer = listener.gameServer, statusCallback = listener.statusCallback, incoming = true, listenSocket = handle, stream = stream, state = ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connecting };
						conn.remote.SetSteamID(new CSteamID(BitConverter.ToUInt64(hello, 0)));
						s_connections[conn.handle] = conn;
						PostStatus(conn, ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_None);
						ReadLoop(conn, tcp);
					}
					catch (Exception)
					{
						tcp.Dispose();
					}
				}) { IsBackground = true, Name = "SteamConnection" }.Start();
			}
		}

		static void ReadLoop(Connection conn, TcpClient tcp)
		{
			Stream stream = conn.stream;
			try
			{
				while (true)
				{
					byte[] payload = ReadFrame(stream, out byte kind);
					if (kind == kData)
					{
						conn.received.Enqueue(payload);
					}
					else if (kind == kAccept)
					{
						SetState(conn, ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connected);
					}
					else if (kind == kClose)
					{
						SetState(conn, ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ClosedByPeer);
						break;
					}
				}
			}
			catch (Exception)
			{
				Problem(conn);
			}
			tcp.Dispose();
		}

		static void Problem(Connection conn)
		{
			SetState(conn, ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ProblemDetectedLocally);
		}

		// A connection that the program closed itself reports nothing more.
		static void SetState(Connection conn, ESteamNetworkingConnectionState state)
		{
			if (conn.closedLocally || conn.state == state)
				return;
			ESteamNetworkingConnectionState old = conn.state;
			conn.state = state;
			PostStatus(conn, old);
		}

		static void PostStatus(Connection conn, ESteamNetworkingConnectionState oldState)
		{
			SteamNetConnectionStatusChangedCallback_t data = new SteamNetConnectionStatusChangedCallback_t();
			data.m_hConn = new HSteamNetConnection(conn.handle);
			data.m_eOldState = oldState;
			data.m_info.m_eState = conn.state;
			data.m_info.m_identityRemote = conn.remote;
			data.m_info.m_hListenSocket = conn.listenSocket;
			CallbackDispatcher.Post(data, conn.gameServer, conn.statusCallback);
		}

		public static EResult Accept(HSteamNetConnection hConn)
		{
			if (!s_connections.TryGetValue(hConn.m_HSteamNetConnection, out Connection conn))
				return EResult.k_EResultInvalidParam;
			if (!conn.incoming || conn.state != ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connecting)
				return EResult.k_EResultInvalidState;
			if (Write(conn, kAccept, new byte[0]) != EResult.k_EResultOK)
				return EResult.k_EResultNoConnection;
			SetState(conn, ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connected);
			return EResult.k_EResultOK;
		}

		public static bool Close(HSteamNetConnection hConn)
		{
			if (!s_connections.TryRemove(hConn.m_HSteamNetConnection, out Connection conn))
				return false;
			conn.closedLocally = true;
			Write(conn, kClose, new byte[0]);
			lock (conn.unsent)
			{
				conn.stream?.Dispose();
				conn.stream = Stream.Null;
			}
			while (conn.received.TryDequeue(out _)) { }
			return true;
		}

		// The connections accepted on a listen socket close with it.
		public static bool CloseListen(HSteamListenSocket hSocket)
		{
			if (!s_listeners.TryRemove(hSocket.m_HSteamListenSocket, out Listener listener))
				return false;
			listener.tcp.Stop();
			foreach (Connection conn in s_connections.Values)
			{
				if (conn.listenSocket == hSocket)
					Close(new HSteamNetConnection(conn.handle));
			}
			return true;
		}

		public static EResult Send(HSteamNetConnection hConn, IntPtr pData, uint cbData, out long pOutMessageNumber)
		{
			pOutMessageNumber = 0;
			if (!s_connections.TryGetValue(hConn.m_HSteamNetConnection, out Connection conn))
				return EResult.k_EResultInvalidParam;
			if (conn.state != ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connecting && conn.state != ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connected)
				return EResult.k_EResultNoConnection;
			byte[] payload = new byte[cbData];
			Marshal.Copy(pData, payload, 0, (int)cbData);
			pOutMessageNumber = Interlocked.Increment(ref conn.lastMessageNumber);
			return Write(conn, kData, payload);
		}

		public static int Receive(HSteamNetConnection hConn, IntPtr[] ppOutMessages, int nMaxMessages)
		{
			if (!s_connections.TryGetValue(hConn.m_HSteamNetConnection, out Connection conn))
				return -1;
			int count = 0;
			while (count < nMaxMessages && conn.received.TryDequeue(out byte[] payload))
			{
				SteamNetworkingMessage_t message = new SteamNetworkingMessage_t { m_pData = Marshal.AllocHGlobal(Math.Max(1, payload.Length)), m_cbSize = payload.Length };
				Marshal.Copy(payload, 0, message.m_pData, payload.Length);
				IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf<SteamNetworkingMessage_t>());
				Marshal.StructureToPtr(message, pointer, false);
				ppOutMessages[count++] = pointer;
			}
			return count;
		}

		public static EResult GetStatus(HSteamNetConnection hConn, ref SteamNetConnectionRealTimeStatus_t pStatus)
		{
			if (!s_connections.TryGetValue(hConn.m_HSteamNetConnection, out Connection conn))
				return EResult.k_EResultNoConnection;
			pStatus.m_eState = conn.state;
			lock (conn.unsent)
			{
				// Counts whole frames, 5-byte header included, and only while the connecting side
				// has no stream yet; once it has one each write goes out at once and this reads 0,
				// while Steam counts reliable data queued and not yet sent.
				pStatus.m_cbPendingReliable = 0;
				foreach (byte[] frame in conn.unsent)
					pStatus.m_cbPendingReliable += frame.Length;
			}
			return EResult.k_EResultOK;
		}

		// Frames wait in unsent until the connecting side has its stream.
		static EResult Write(Connection conn, byte kind, byte[] payload)
		{
			byte[] frame = new byte[5 + payload.Length];
			frame[0] = kind;
			BitConverter.GetBytes(payload.Length).CopyTo(frame, 1);
			payload.CopyTo(frame, 5);
			lock (conn.unsent)
			{
				if (conn.stream == null)
				{
					conn.unsent.Add(frame);
					return EResult.k_EResultOK;
				}
				try
				{
					conn.stream.Write(frame, 0, frame.Length);
				}
				catch (Exception)
				{
					return EResult.k_EResultNoConnection;
				}
			}
			return EResult.k_EResultOK;
		}

		static void WriteFrame(Stream stream, byte kind, byte[] payload)
		{
			stream.WriteByte(kind);
			stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
			stream.Write(payload, 0, payload.Length);
		}

		static byte[] ReadFrame(Stream stream, out byte kind)
		{
			byte[] head = new byte[5];
			stream.ReadExactly(head, 0, 5);
			kind = head[0];
			byte[] payload = new byte[BitConverter.ToInt32(head, 1)];
			stream.ReadExactly(payload, 0, payload.Length);
			return payload;
		}
	}
}
