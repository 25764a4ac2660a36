// Stand-in for the Steamworks user, friends, store, workshop, stats and matchmaking services: one local user a process, nothing owned, auth tickets checked against those this process issued, lobbies within the process, other lists empty.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUser
	{
		// The local user that this process signs in as: STEAMWORKS_USER_ID and STEAMWORKS_USER_NAME set it, else
		// each process is a user of its own, so two players on this machine are two users.
		internal static readonly CSteamID s_localUser = new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAMWORKS_USER_ID"), out ulong id) ? id : 76561197960265728UL + (uint)Environment.ProcessId);
		internal static readonly string s_localName = Environment.GetEnvironmentVariable("STEAMWORKS_USER_NAME") is string name && name.Length > 0 ? name : Environment.UserName + "-" + Environment.ProcessId;

		// the tickets that this process issued and has not cancelled, by handle: the user and the ticket's bytes
		internal static readonly Dictionary<uint, KeyValuePair<CSteamID, byte[]>> s_issuedTickets = new Dictionary<uint, KeyValuePair<CSteamID, byte[]>>();
		static uint s_lastTicket;

		public static CSteamID GetSteamID()
		{
			return s_localUser;
		}

		/// <summary>
		/// The ticket holds the user's id and random bytes; the response callback follows on the next RunCallbacks.
		/// </summary>
		public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket, ref SteamNetworkingIdentity pSteamNetworkingIdentity)
		{
			// The identity argument is ignored, whereas the real call binds the ticket to that
			// remote identity; the ticket is 16 bytes, far shorter than a real one, and a smaller
			// cbMaxTicket only cuts the stored copy.
			byte[] ticket = new byte[16];
			BitConverter.GetBytes(s_localUser.m_SteamID).CopyTo(ticket, 0);
			Random.Shared.NextBytes(new Span<byte>(ticket, 8, 8));
			pcbTicket = (uint)Math.Min(ticket.Length, cbMaxTicket);
			Array.Copy(ticket, pTicket, pcbTicket);
			HAuthTicket handle;
			lock (s_issuedTickets)
			{
				handle = new HAuthTicket(++s_lastTicket);
				s_issuedTickets[handle.m_HAuthTicket] = new KeyValuePair<CSteamID, byte[]>(s_localUser, ticket[..(int)pcbTicket]);
			}
			CallbackDispatcher.Post(new GetAuthSessionTicketResponse_t { m_hAuthTicket = handle, m_eResult = EResult.k_EResultOK }, false);
			return handle;
		}

		public static void CancelAuthTicket(HAuthTicket hAuthTicket)
		{
			lock (s_issuedTickets)
				s_issuedTickets.Remove(hAuthTicket.m_HAuthTicket);
		}

		// Whether this process issued the ticket to the user and has not cancelled it.
		internal static bool Issued(byte[] ticket, int size, CSteamID user)
		{
			lock (s_issuedTickets)
			{
				foreach (KeyValuePair<CSteamID, byte[]> issued in s_issuedTickets.Values)
				{
					if (issued.Key == user && size == issued.Value.Length && new ReadOnlySpan<byte>(ticket, 0, size).SequenceEqual(issued.Value))
						return true;
				}
			}
			return false;
		}
	}

	public static class SteamGameServer
	{
		static readonly CSteamID s_serverId = new CSteamID(90071992547409921UL);
		static bool s_loggedOn;

		public static CSteamID GetSteamID() { return s_serverId; }
		public static bool BLoggedOn() { return s_loggedOn; }
		public static bool BSecure() { return false; }

		public static void LogOnAnonymous()
		{
			LogOn(null);
		}

		public static void LogOn(string pszToken)
		{
			// The token is ignored and logon succeeds at once, whereas the real server connects
			// later and may report SteamServerConnectFailure_t instead.
			s_loggedOn = true;
			CallbackDispatcher.Post(new SteamServersConnected_t(), true);
		}

		public static void LogOff()
		{
			s_loggedOn = false;
		}

		/// <summary>
		/// These setters store nothing, so no server details reach any list; the real ones publish
		/// them to the master server for server browsers.
		/// </summary>
		public static void SetProduct(string pszProduct) { }
		public static void SetModDir(string pszModDir) { }
		public static void SetGameDescription(string pszGameDescription) { }
		public static void SetDedicatedServer(bool bDedicated) { }
		public static void SetServerName(string pszServerName) { }
		public static void SetMaxPlayerCount(int cPlayersMax) { }
		public static void SetMapName(string pszMapName) { }
		public static void SetPasswordProtected(bool bPasswordProtected) { }
		public static void SetAdvertiseServerActive(bool bActive) { }
		public static void SetKeyValue(string pKey, string pValue) { }

		/// <summary>
		/// The store's answer follows through GameServer.RunCallbacks: a ticket that this process did not issue to
		/// the user is invalid, and a user holds no licence to the game unless a test made it owned.
		/// </summary>
		public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
		{
			if (pAuthTicket == null || cbAuthTicket <= 0 || cbAuthTicket > pAuthTicket.Length)
				return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
			// Only this process's tickets are known, so a server in another process rejects every
			// client's ticket; a second BeginAuthSession for the same user is also never refused
			// as a duplicate, as the real server does.
			EAuthSessionResponse response = !SteamUser.Issued(pAuthTicket, cbAuthTicket, steamID) ? EAuthSessionResponse.k_EAuthSessionResponseAuthTicketInvalid
				: SteamApps.BIsSubscribedApp(SteamApps.s_runningApp) ? EAuthSessionResponse.k_EAuthSessionResponseOK : EAuthSessionResponse.k_EAuthSessionResponseNoLicenseOrExpired;
			CallbackDispatcher.Post(new ValidateAuthTicketResponse_t { m_SteamID = steamID, m_eAuthSessionResponse = response }, true);
			return EBeginAuthSessionResult.k_EBeginAuthSessionResultOK;
		}

		public static void EndAuthSession(CSteamID steamID)
		{
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return SteamUser.s_localName;
		}

		public static bool SetRichPresence(string pchKey, string pchValue) { return true; }
		public static void ClearRichPresence() { }
		public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID) { }
		public static void ActivateGameOverlayToWebPage(string pchURL) { }

		public static int GetFriendCount(EFriendFlags iFriendFlags) { return 0; }
		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) { return CSteamID.Nil; }
		public static string GetFriendPersonaName(CSteamID steamIDFriend) { return ""; }
		public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend) { return EPersonaState.k_EPersonaStateOffline; }

		public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
		{
			pFriendGameInfo = default(FriendGameInfo_t);
			return false;
		}

		public static int GetSmallFriendAvatar(CSteamID steamIDFriend) { return 0; }
		public static int GetMediumFriendAvatar(CSteamID steamIDFriend) { return 0; }
		public static int GetLargeFriendAvatar(CSteamID steamIDFriend) { return 0; }
	}

	public static class SteamUtils
	{
		public static bool IsSteamRunningOnSteamDeck() { return false; }

		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			pnWidth = 0;
			pnHeight = 0;
			return false;
		}

		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }

		public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
		{
			return false;
		}

		public static uint GetEnteredGamepadTextLength() { return 0; }

		public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
		{
			pchText = "";
			return false;
		}
	}

	public static class SteamUserStats
	{
		// The stats never arrive, so no achievement reads as unlocked.
		public static bool RequestCurrentStats() { return true; }
		public static uint GetNumAchievements() { return 0; }
		public static string GetAchievementName(uint iAchievement) { return ""; }

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			return false;
		}
	}

	public static class SteamApps
	{
		static readonly HashSet<uint> s_ownedForTest = new HashSet<uint>();

		// The app that this process runs as: the game's own id, which the game leaves at 0.
		internal static readonly AppId_t s_runningApp = new AppId_t(0);

		/// <summary>
		/// Nothing is owned; only a test's own call to SetSubscribedAppForTest makes an app owned.
		/// </summary>
		public static bool BIsSubscribedApp(AppId_t appID)
		{
			return s_ownedForTest.Contains(appID.m_AppId);
		}

		public static void SetSubscribedAppForTest(AppId_t appID, bool owned)
		{
			if (owned)
				s_ownedForTest.Add(appID.m_AppId);
			else
				s_ownedForTest.Remove(appID.m_AppId);
		}
	}

	public static class SteamUGC
	{
		public static PublishedFileId_t[] GetSubscribedItems()
		{
			return new PublishedFileId_t[0];
		}

		public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
		{
			return new UGCQueryHandle_t(1);
		}

		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
		{
			// The query ignores the requested ids and completes OK with zero results, unlike the
			// real query, which returns one result per item found.
			return CallbackDispatcher.PostCallResult(new SteamUGCQueryCompleted_t { m_handle = handle, m_eResult = EResult.k_EResultOK });
		}

		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			pDetails = default(SteamUGCDetails_t);
			return false;
		}

		public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority) { return false; }
		public static uint GetItemState(PublishedFileId_t nPublishedFileID) { return (uint)EItemState.k_EItemStateNone; }
		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
		{
			punSizeOnDisk = 0;
			pchFolder = null;
			punTimeStamp = 0;
			return false;
		}
		/// <summary>
		/// Returns an invalid call handle, so no call result ever arrives, unlike the real call,
		/// which subscribes the user and reports it by call result.
		/// </summary>
		public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID) { return SteamAPICall_t.Invalid; }
	}

	/// <summary>
	/// Lobbies live in this process only: a lobby that is created here can be joined here, tells
	/// its game server, and is listed until its last member leaves.
	/// </summary>
	public static class SteamMatchmaking
	{
		class Lobby
		{
			public CSteamID owner;
			public readonly List<CSteamID> members = new List<CSteamID>();
			public int memberLimit;
			public uint serverIP;
			public ushort serverPort;
			public CSteamID serverId;
			public bool hasServer;
		}

		static readonly Dictionary<ulong, Lobby> s_lobbies = new Dictionary<ulong, Lobby>();
		static ulong s_lastLobby = 109775240917057536UL;
		static readonly List<ulong> s_lobbyList = new List<ulong>();

		public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
		{
			ulong id = ++s_lastLobby;
			// The lobby type is ignored, so every lobby here is listed and joinable, whereas Steam
			// keeps private and invisible lobbies out of searches.
			Lobby lobby = new Lobby { owner = SteamUser.GetSteamID(), memberLimit = cMaxMembers };
			lobby.members.Add(lobby.owner);
			lock (s_lobbies)
				s_lobbies[id] = lobby;
			return CallbackDispatcher.PostCallResult(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id });
		}

		public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
		{
			// The member limit is not checked, and an unknown lobby still gives LobbyEnter_t,
			// whereas Steam refuses a full or missing lobby with a failure response.
			Lobby lobby = Find(steamIDLobby);
			if (lobby != null)
			{
				lock (s_lobbies)
					lobby.members.Add(SteamUser.GetSteamID());
			}
			return CallbackDispatcher.PostCallResult(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
		}

		public static void LeaveLobby(CSteamID steamIDLobby)
		{
			Lobby lobby = Find(steamIDLobby);
			if (lobby == null)
				return;
			lock (s_lobbies)
			{
				// The owner stays the same after the owner leaves, whereas Steam hands ownership
				// to another member.
				lobby.members.Remove(SteamUser.GetSteamID());
				if (lobby.members.Count == 0)
					s_lobbies.Remove(steamIDLobby.m_SteamID);
			}
		}

		public static void SetLobbyGameServer(CSteamID steamIDLobby, uint unGameServerIP, ushort unGameServerPort, CSteamID steamIDGameServer)
		{
			// Any caller may set the server and no LobbyGameCreated_t is posted, unlike Steam,
			// which lets only the owner set it and notifies the members.
			Lobby lobby = Find(steamIDLobby);
			if (lobby == null)
				return;
			lobby.serverIP = unGameServerIP;
			lobby.serverPort = unGameServerPort;
			lobby.serverId = steamIDGameServer;
			lobby.hasServer = true;
		}

		public static bool GetLobbyGameServer(CSteamID steamIDLobby, out uint punGameServerIP, out ushort punGameServerPort, out CSteamID psteamIDGameServer)
		{
			Lobby lobby = Find(steamIDLobby);
			bool found = lobby != null && lobby.hasServer;
			punGameServerIP = found ? lobby.serverIP : 0;
			punGameServerPort = found ? lobby.serverPort : (ushort)0;
			psteamIDGameServer = found ? lobby.serverId : CSteamID.Nil;
			return found;
		}

		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) { return ""; }

		public static int GetNumLobbyMembers(CSteamID steamIDLobby)
		{
			Lobby lobby = Find(steamIDLobby);
			lock (s_lobbies)
				return lobby != null ? lobby.members.Count : 0;
		}

		public static int GetLobbyMemberLimit(CSteamID steamIDLobby)
		{
			Lobby lobby = Find(steamIDLobby);
			return lobby != null ? lobby.memberLimit : 0;
		}

		public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
		{
			Lobby lobby = Find(steamIDLobby);
			return lobby != null ? lobby.owner : CSteamID.Nil;
		}

		/// <summary>
		/// The list is taken when the request is made; GetLobbyByIndex reads it.
		/// </summary>
		public static SteamAPICall_t RequestLobbyList()
		{
			lock (s_lobbies)
			{
				s_lobbyList.Clear();
				s_lobbyList.AddRange(s_lobbies.Keys);
				return CallbackDispatcher.PostCallResult(new LobbyMatchList_t { m_nLobbiesMatching = (uint)s_lobbyList.Count });
			}
		}

		public static CSteamID GetLobbyByIndex(int iLobby)
		{
			lock (s_lobbies)
				return iLobby >= 0 && iLobby < s_lobbyList.Count ? new CSteamID(s_lobbyList[iLobby]) : CSteamID.Nil;
		}

		static Lobby Find(CSteamID steamIDLobby)
		{
			lock (s_lobbies)
				return s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out Lobby lobby) ? lobby : null;
		}
	}

	public class ISteamMatchmakingServerListResponse
	{
		public delegate void ServerResponded(HServerListRequest hRequest, int iServer);
		public delegate void ServerFailedToRespond(HServerListRequest hRequest, int iServer);
		public delegate void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response);

		internal readonly RefreshComplete m_RefreshComplete;

		public ISteamMatchmakingServerListResponse(ServerResponded onServerResponded, ServerFailedToRespond onServerFailedToRespond, RefreshComplete onRefreshComplete)
		{
			// Only the refresh callback is kept, whereas the real wrapper calls all three.
			m_RefreshComplete = onRefreshComplete;
		}
	}

	/// <summary>
	/// No server is listed: each request completes with no servers on the next RunCallbacks, unless it
	/// is cancelled or released first.
	/// </summary>
	public static class SteamMatchmakingServers
	{
		static readonly HashSet<int> s_pending = new HashSet<int>();
		static int s_lastRequest;

		public static HServerListRequest RequestLANServerList(AppId_t iApp, ISteamMatchmakingServerListResponse pRequestServersResponse)
		{
			HServerListRequest request = new HServerListRequest(++s_lastRequest);
			s_pending.Add(request.m_HServerListRequest);
			CallbackDispatcher.Post(() => {
				if (s_pending.Remove(request.m_HServerListRequest))
					pRequestServersResponse.m_RefreshComplete(request, EMatchMakingServerResponse.eNoServersListedOnMasterServer);
			}, false);
			return request;
		}

		public static HServerListRequest RequestInternetServerList(AppId_t iApp, MatchMakingKeyValuePair_t[] ppchFilters, uint nFilters, ISteamMatchmakingServerListResponse pRequestServersResponse)
		{
			return RequestLANServerList(iApp, pRequestServersResponse);
		}

		public static gameserveritem_t GetServerDetails(HServerListRequest hRequest, int iServer)
		{
			return null;
		}

		public static void CancelQuery(HServerListRequest hRequest)
		{
			s_pending.Remove(hRequest.m_HServerListRequest);
		}

		public static void ReleaseRequest(HServerListRequest hServerListRequest)
		{
			s_pending.Remove(hServerListRequest.m_HServerListRequest);
		}
	}
}
