// Stand-in for the Steamworks ids, handles, enums and callback structs that the game's files use.
using System;

namespace Steamworks
{
	[Serializable]
	public struct CSteamID : IEquatable<CSteamID>, IComparable<CSteamID>
	{
		public static readonly CSteamID Nil = new CSteamID();

		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID)
		{
			m_SteamID = ulSteamID;
		}

		/// <summary>
		/// Any nonzero id counts as valid here, whereas the real check also rejects ids whose
		/// account type or universe is out of range.
		/// </summary>
		public bool IsValid()
		{
			return m_SteamID != 0;
		}

		public override string ToString() { return m_SteamID.ToString(); }
		public override bool Equals(object other) { return other is CSteamID && this == (CSteamID)other; }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
		public int CompareTo(CSteamID other) { return m_SteamID.CompareTo(other.m_SteamID); }
		public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
		public static bool operator !=(CSteamID x, CSteamID y) { return !(x == y); }
	}

	public struct AppId_t : IEquatable<AppId_t>
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}

		public override bool Equals(object other) { return other is AppId_t && this == (AppId_t)other; }
		public override int GetHashCode() { return m_AppId.GetHashCode(); }
		public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
		public static bool operator ==(AppId_t x, AppId_t y) { return x.m_AppId == y.m_AppId; }
		public static bool operator !=(AppId_t x, AppId_t y) { return !(x == y); }
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public AppId_t AppID()
		{
			return new AppId_t((uint)(m_GameID & 0xFFFFFF));
		}
	}

	public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
	{
		public static readonly PublishedFileId_t Invalid = new PublishedFileId_t(0xFFFFFFFFFFFFFFFF);

		public ulong m_PublishedFileId;

		public PublishedFileId_t(ulong value)
		{
			m_PublishedFileId = value;
		}

		public override bool Equals(object other) { return other is PublishedFileId_t && this == (PublishedFileId_t)other; }
		public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
		public bool Equals(PublishedFileId_t other) { return m_PublishedFileId == other.m_PublishedFileId; }
		public static bool operator ==(PublishedFileId_t x, PublishedFileId_t y) { return x.m_PublishedFileId == y.m_PublishedFileId; }
		public static bool operator !=(PublishedFileId_t x, PublishedFileId_t y) { return !(x == y); }
	}

	public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
	{
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0x0);

		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}

		public override bool Equals(object other) { return other is SteamAPICall_t && this == (SteamAPICall_t)other; }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
		public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
		public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall == y.m_SteamAPICall; }
		public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) { return !(x == y); }
	}

	public struct UGCQueryHandle_t
	{
		public ulong m_UGCQueryHandle;

		public UGCQueryHandle_t(ulong value)
		{
			m_UGCQueryHandle = value;
		}
	}

	public struct HAuthTicket : IEquatable<HAuthTicket>
	{
		public static readonly HAuthTicket Invalid = new HAuthTicket(0);

		public uint m_HAuthTicket;

		public HAuthTicket(uint value)
		{
			m_HAuthTicket = value;
		}

		public override bool Equals(object other) { return other is HAuthTicket && this == (HAuthTicket)other; }
		public override int GetHashCode() { return m_HAuthTicket.GetHashCode(); }
		public bool Equals(HAuthTicket other) { return m_HAuthTicket == other.m_HAuthTicket; }
		public static bool operator ==(HAuthTicket x, HAuthTicket y) { return x.m_HAuthTicket == y.m_HAuthTicket; }
		public static bool operator !=(HAuthTicket x, HAuthTicket y) { return !(x == y); }
	}

	public struct HServerListRequest
	{
		public int m_HServerListRequest;

		public HServerListRequest(int value)
		{
			m_HServerListRequest = value;
		}
	}

	/// <summary>
	/// Only a few result codes are declared, and their numbers match Steam's, so the other codes
	/// that the real API can return never appear here.
	/// </summary>
	public enum EResult
	{
		k_EResultNone = 0,
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultNoConnection = 3,
		k_EResultInvalidParam = 8,
		k_EResultInvalidState = 11,
	}

	public enum EServerMode
	{
		eServerModeInvalid = 0,
		eServerModeNoAuthentication = 1,
		eServerModeAuthentication = 2,
		eServerModeAuthenticationAndSecure = 3,
	}

	public enum ELobbyType
	{
		k_ELobbyTypePrivate = 0,
		k_ELobbyTypeFriendsOnly = 1,
		k_ELobbyTypePublic = 2,
		k_ELobbyTypeInvisible = 3,
	}

	[Flags]
	public enum EFriendFlags
	{
		k_EFriendFlagNone = 0x00,
		k_EFriendFlagImmediate = 0x04,
	}

	public enum EPersonaState
	{
		k_EPersonaStateOffline = 0,
		k_EPersonaStateOnline = 1,
		k_EPersonaStateBusy = 2,
		k_EPersonaStateAway = 3,
		k_EPersonaStateSnooze = 4,
		k_EPersonaStateLookingToTrade = 5,
		k_EPersonaStateLookingToPlay = 6,
	}

	[Flags]
	public enum EItemState
	{
		k_EItemStateNone = 0,
		k_EItemStateSubscribed = 1,
		k_EItemStateLegacyItem = 2,
		k_EItemStateInstalled = 4,
		k_EItemStateNeedsUpdate = 8,
		k_EItemStateDownloading = 16,
		k_EItemStateDownloadPending = 32,
	}

	public enum EGamepadTextInputMode
	{
		k_EGamepadTextInputModeNormal = 0,
		k_EGamepadTextInputModePassword = 1,
	}

	public enum EGamepadTextInputLineMode
	{
		k_EGamepadTextInputLineModeSingleLine = 0,
		k_EGamepadTextInputLineModeMultipleLines = 1,
	}

	public enum EBeginAuthSessionResult
	{
		k_EBeginAuthSessionResultOK = 0,
		k_EBeginAuthSessionResultInvalidTicket = 1,
		k_EBeginAuthSessionResultDuplicateRequest = 2,
	}

	public enum EAuthSessionResponse
	{
		k_EAuthSessionResponseOK = 0,
		k_EAuthSessionResponseNoLicenseOrExpired = 6,
		k_EAuthSessionResponseAuthTicketInvalid = 8,
	}

	public enum EMatchMakingServerResponse
	{
		eServerResponded = 0,
		eServerFailedToRespond = 1,
		eNoServersListedOnMasterServer = 2,
	}

	// Callback data

	public struct SteamShutdown_t
	{
	}

	public struct SteamServersConnected_t
	{
	}

	public struct SteamServerConnectFailure_t
	{
		public EResult m_eResult;
		public bool m_bStillRetrying;
	}

	public struct SteamServersDisconnected_t
	{
		public EResult m_eResult;
	}

	public struct GSPolicyResponse_t
	{
	}

	public struct GetAuthSessionTicketResponse_t
	{
		public HAuthTicket m_hAuthTicket;
		public EResult m_eResult;
	}

	public struct ValidateAuthTicketResponse_t
	{
		public CSteamID m_SteamID;
		public EAuthSessionResponse m_eAuthSessionResponse;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct GamepadTextInputDismissed_t
	{
		public bool m_bSubmitted;
	}

	public struct LobbyCreated_t
	{
		public EResult m_eResult;
		public ulong m_ulSteamIDLobby;
	}

	public struct LobbyEnter_t
	{
		public ulong m_ulSteamIDLobby;
	}

	public struct LobbyKicked_t
	{
		public ulong m_ulSteamIDLobby;
	}

	public struct LobbyMatchList_t
	{
		public uint m_nLobbiesMatching;
	}

	public struct GameLobbyJoinRequested_t
	{
		public CSteamID m_steamIDLobby;
	}

	public struct GameServerChangeRequested_t
	{
		public string m_rgchServer;
		public string m_rgchPassword;
	}

	public struct GameRichPresenceJoinRequested_t
	{
		public string m_rgchConnect;
	}

	public struct FriendGameInfo_t
	{
		public CGameID m_gameID;
		public CSteamID m_steamIDLobby;
	}

	public struct MatchMakingKeyValuePair_t
	{
	}

	public struct SteamUGCQueryCompleted_t
	{
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
	}

	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public uint m_rtimeUpdated;
	}

	public struct DownloadItemResult_t
	{
		public AppId_t m_unAppID;
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
	}

	/// <summary>
	/// A server as the server browser lists it.
	/// </summary>
	public class gameserveritem_t
	{
		public servernetadr_t m_NetAdr;
		public int m_nPing;
		public int m_nPlayers;
		public int m_nMaxPlayers;
		public bool m_bPassword;
		/// <summary>
		/// There is no setter, so every server name reads empty, where the real item holds the name
		/// that the server reported.
		/// </summary>
		string m_szServerName = "";

		public string GetServerName()
		{
			return m_szServerName;
		}
	}

	public struct servernetadr_t
	{
		ushort m_usConnectionPort;
		uint m_unIP;

		public ushort GetConnectionPort()
		{
			return m_usConnectionPort;
		}

		public string GetConnectionAddressString()
		{
			return (m_unIP >> 24) + "." + ((m_unIP >> 16) & 0xFF) + "." + ((m_unIP >> 8) & 0xFF) + "." + (m_unIP & 0xFF);
		}
	}
}
