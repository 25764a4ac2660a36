/*
 * Shows a modal list of friends, lobbies or servers, builds rows by cloning templates, and passes
 * the chosen target to LobbyManager. refreshLobbyEntries stops any running refresh and starts
 * _refreshLobbyEntriesCoroutine. That coroutine clears all rows, then either walks the friend list
 * itself over several frames or starts an asynchronous lobby or server query. Query results come
 * back through the callbacks bound in Awake and become rows through AddServerEntry, which re-sorts
 * the list on each add. Selecting a row sets the connect button's state, and onClick_connect
 * checks selectedLobby before selectedServer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Beryl;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinSteamLobbyFrame : UIFrame 
{
	/// <summary>
	/// Set by showFrame and cleared by hideFrame; while it is non-null, showFrame creates nothing,
	/// so these methods open at most one frame.
	/// </summary>
	public static JoinSteamLobbyFrame singleton;

	/// <summary>
	/// Templates that AddLobbyEntry and AddServerEntry clone; each clone is parented under its
	/// template's own parent.
	/// </summary>
	public UISteamLobbyEntry uiSteamLobbyEntryTemplate;
	public UISteamServerEntry uiSteamServerEntryTemplate;
	public TMP_InputField passwordInput;
	public GameObject passwordContainer;

	/// <summary>
	/// SelectLobbyEntry enables this only for the IN_FOUNDRY_MULTIPLAYER entry type;
	/// SelectServerEntry enables it for any non-null server row.
	/// </summary>
	public Button connectButton;

	public UIDropdown uiDropdown_searchMode;
	/// <summary>
	/// Its parent object is what gets shown or hidden, and the friends scan also moves that
	/// parent's sibling index.
	/// </summary>
	public UIText resultsMessage;
	public GameObject resultsMessageSeperator;
	public GameObject serverListHeaders;
	/// <summary>
	/// Section headers in the friends list; AddLobbyEntry turns them on and uses their sibling
	/// indices as anchors when inserting rows.
	/// </summary>
	public GameObject friendsSearchJoinableFoundryGames;
	public GameObject friendsSearchSteamFriends;

	/// <summary>
	/// Current selections; each Select method calls UnSelect on the previous entry before replacing
	/// it.
	/// </summary>
	private UISteamLobbyEntry selectedLobby;
	private UISteamServerEntry selectedServer;
	/// <summary>
	/// Kept so refreshLobbyEntries can stop the running refresh before starting another; the
	/// coroutine sets it back to null when it finishes.
	/// </summary>
	private Coroutine refreshLobbiesCoroutine;
	/// <summary>
	/// Defaults to FRIENDS, the first enum value, and is assigned only in
	/// onValueChanged_SearchMode.
	/// </summary>
	private eLobbyList currentLobbyList;
	/// <summary>
	/// Defaults to UNSORTED, so SortServerEntries leaves rows in arrival order until a header is
	/// clicked.
	/// </summary>
	private eSortOrder sortOrder;

	private enum eSortOrder
	{
		UNSORTED,
		NAME,
		PLAYERS,
		PING,
		LOCKED
	}

	public enum eLobbyList
	{
		FRIENDS,
		PUBLIC,
		DEDICATED,
		LAN
	};

	/// <summary>
	/// Every row made by the current refresh; the coroutine destroys and clears both lists when it
	/// starts.
	/// </summary>
	private List<UISteamLobbyEntry> lobbyEntries = new List<UISteamLobbyEntry>();
	private List<UISteamServerEntry> serverEntries = new List<UISteamServerEntry>();
	/// <summary>
	/// One direction shared by all sort columns; it is not reset when a different column is chosen.
	/// </summary>
	private bool ascending = true;

	//pender server list
	private HServerListRequest penderServerListRequest;
	/// <summary>
	/// Built in Awake; it routes server query events to ServerResponded, ServerFailedToRespond and
	/// RefreshComplete.
	/// </summary>
	private ISteamMatchmakingServerListResponse serverListResponse;

	/// <summary>
	/// Runs once for each server that answers the pending query; it looks up the details by request
	/// handle and index, then adds a row.
	/// </summary>
	public void ServerResponded(HServerListRequest hRequest, int iServer )
    {
		// Unity's overloaded equality makes this true for a destroyed frame, so a late callback
		// returns before it can touch destroyed objects.
		if (this == null || gameObject == null)
			return;
        gameserveritem_t server_details = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);
		AddServerEntry(server_details);
    }
	/// <summary>
	/// Servers that fail to answer get no row.
	/// </summary>
	public void ServerFailedToRespond(HServerListRequest hRequest, int iServer )
    {
    }
	/// <summary>
	/// Runs when the whole query ends and only logs and sets the text; whether the text shows
	/// depends on AddServerEntry, which hides the message's parent for every server added.
	/// </summary>
	public void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response)
    {
		Debug.Log("RefreshComplete " + response.ToString());
		resultsMessage.setText(PoMgr._po("JOIN_STEAM_LOBBY_NO_FRIENDS_ONLINE", "No Servers Found"));
    }

    /// <summary>
    /// Created in Awake, bound to each new request handle in the PUBLIC case, and disposed in
    /// OnDestroy.
    /// </summary>
    private CallResult<LobbyMatchList_t> lobbyMatchList;

    public static void showFrame()
	{
		if (singleton != null)
			return;

		// Instantiates the prefab under the default UI canvas and records its component as the
		// singleton.
		var go = Instantiate(ResourceDB.ui_joinSteamLobbyFrame, GlobalStateManager.getDefaultUICanvasTransform(false));
		singleton = go.GetComponent<JoinSteamLobbyFrame>();
	}

	public void Awake()
	{
		// Unity runs Awake before OnEnable, so both callback holders exist before the refresh that
		// OnEnable starts.
		serverListResponse = new ISteamMatchmakingServerListResponse(ServerResponded, ServerFailedToRespond, RefreshComplete);
        lobbyMatchList = CallResult<LobbyMatchList_t>.Create(OnLobbyMatchList);

        passwordContainer.SetActive(false);
		friendsSearchSteamFriends.SetActive(false);
		friendsSearchJoinableFoundryGames.SetActive(false);
		uiSteamLobbyEntryTemplate.gameObject.SetActive(false);

        base.Awake();

		//build search dropdown
        List<string> options = new List<string>();
        // The option order fixes the index mapping used by onValueChanged_SearchMode and the
        // static set*SearchMode helpers: 0 friends, 1 dedicated, 2 LAN.
        options.Add(PoMgr._po("JOIN_STEAM_LOBBY_SEARCH_MODE_FRIENDS", "Friends Games"));
        options.Add(PoMgr._po("JOIN_STEAM_LOBBY_SEARCH_MODE_DEDICATED", "Dedicated Servers"));
        options.Add(PoMgr._po("JOIN_STEAM_LOBBY_SEARCH_MODE_LAN", "LAN Network"));
		uiDropdown_searchMode.tmp_dropdown.AddOptions(options);
		// Index 0 matches FRIENDS, the default value of currentLobbyList.
		uiDropdown_searchMode.tmp_dropdown.value = 0;
    }

	public static void hideFrame()
	{
		if (singleton == null)
			return;

		// Destroying the object leads to OnDestroy, which cancels the pending query; clearing
		// singleton lets showFrame open a new frame.
		Destroy(singleton.gameObject);
		singleton = null;
	}

	public void OnDestroy()
    {
        // Stops and frees the pending server query, then disposes the lobby call result, so
        // neither keeps reporting into this frame.
        SteamMatchmakingServers.CancelQuery(penderServerListRequest);
        SteamMatchmakingServers.ReleaseRequest(penderServerListRequest);
        if (lobbyMatchList != null)
        {
            lobbyMatchList.Dispose();
            lobbyMatchList = null;
        }
    }

    public override void OnEnable()
	{
		base.OnEnable();
		// Each enable reloads the list chosen last, which is FRIENDS on first open.
		refreshLobbyEntries(currentLobbyList);
	}

	/// <summary>
	/// Receives the row as an untyped argument; null is ignored, and any other value must be a
	/// UISteamLobbyEntry or the cast throws.
	/// </summary>
	public void MessageFriend(System.Object data)
	{
		if (data != null)
		{
			UISteamLobbyEntry lobby_entry = (UISteamLobbyEntry)data;
			SteamFriends.ActivateGameOverlayToUser("chat", lobby_entry.steamID);
		}
	}

	public void ProfileFriend(System.Object data)
	{
		if (data != null)
		{
			UISteamLobbyEntry lobby_entry = (UISteamLobbyEntry)data;
			SteamFriends.ActivateGameOverlayToUser("steamid", lobby_entry.steamID);
		}
	}

	/*		Selections		*/

	public void SelectLobbyEntry(UISteamLobbyEntry entry)
	{
		// Selecting a lobby row does not clear selectedServer; onClick_connect handles that by
		// checking the lobby first.
		if (selectedLobby != null)
		{
			selectedLobby.UnSelect();
		}

		selectedLobby = entry;

		if (selectedLobby != null)
		{
			// Only friends whose game reports a valid lobby can be joined; other friend rows can
			// still be selected but leave connect disabled.
			if (entry.lobbyEntryType == UISteamLobbyEntry.eLobbyEntryType.IN_FOUNDRY_MULTIPLAYER)
			{
				connectButton.interactable = true;
			}
			else
			{
				connectButton.interactable = false;
			}
		}
		else
		{
			connectButton.interactable = false;
		}
	}

	public void SelectServerEntry(UISteamServerEntry entry)
	{
		if (selectedServer != null)
		{
			selectedServer.UnSelect();
		}

		selectedServer = entry;

		// A null entry leaves the button unchanged; refreshLobbyEntries relies on the
		// SelectLobbyEntry(null) call after it to disable the button.
		if (selectedServer != null)
		{
			bool connect_button_interactable = true;
			connectButton.interactable = connect_button_interactable;
		}
	}

	public void RightClickEntry(UISteamLobbyEntry entry)
	{
	}

	//
	//
	//		Refresh
	//
	//
	protected virtual IEnumerator _refreshLobbyEntriesCoroutine(eLobbyList list_type)
	{
		// Any server query still running is stopped so its results cannot land in the new list.
		SteamMatchmakingServers.CancelQuery(penderServerListRequest);
		// Rows are destroyed before the lists are cleared; the checks skip rows that were already
		// destroyed.
		foreach (UISteamLobbyEntry lb in lobbyEntries)
		{
			if (lb && lb.gameObject)
			{
				Destroy(lb.gameObject);
			}
		}

		foreach (UISteamServerEntry se in serverEntries)
		{
			if (se && se.gameObject)
			{
				Destroy(se.gameObject);
			}
		}

		serverEntries.Clear();
		lobbyEntries.Clear();

		// While the list is empty the message container shows the searching text; column headers
		// apply only to server lists.
		resultsMessage.transform.parent.gameObject.SetActive(true);
		resultsMessageSeperator.SetActive(false);
		serverListHeaders.gameObject.SetActive(list_type != eLobbyList.FRIENDS);
		resultsMessage.setText(PoMgr._po("JOIN_STEAM_LOBBY_SEARCHING", "Searching..."));
		// Because the coroutine yields here, a refresh restarted within this quarter second stops
		// this one before it queries anything.
		yield return new WaitForSeconds(0.25f);
		// Compared with each friend's game and passed to the server queries.
		AppId_t app_id = new AppId_t(AppVersion.GetAppId());

		switch (list_type)
		{
			case eLobbyList.FRIENDS:
				// The count and GetFriendByIndex use the same flag, so indices 0 to cFriends-1
				// refer to the same set of friends.
				int cFriends = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
				// Hidden during the scan; the branches after the loop decide whether it ends up
				// shown.
				resultsMessage.transform.parent.gameObject.SetActive(false);
				resultsMessageSeperator.SetActive(false);
				int friends_in_server_count = 0;
				// The counter is checked after it is incremented, so eleven friends are handled
				// before each yield (11 > 10), and then it resets.
				int max_friends_per_frame = 10;
				int friend_count_this_frame = 0;
				for (int i = 0; i < cFriends; i++)
				{
					FriendGameInfo_t friendGameInfo;
					CSteamID steamIDFriend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
					// A friend is classed as in this app with a valid lobby (joinable), in this
					// app without one, or in another game; if no game is reported, the persona
					// state decides.
					if (SteamFriends.GetFriendGamePlayed(steamIDFriend, out friendGameInfo))
					{
						if (friendGameInfo.m_gameID.AppID() == app_id)
						{
							if (friendGameInfo.m_steamIDLobby.IsValid())
							{
								AddLobbyEntry(steamIDFriend, friendGameInfo, UISteamLobbyEntry.eLobbyEntryType.IN_FOUNDRY_MULTIPLAYER);
								friends_in_server_count++;
							}
							else
							{
								AddLobbyEntry(steamIDFriend, friendGameInfo, UISteamLobbyEntry.eLobbyEntryType.IN_FOUNDRY);
							}
						}
						else
						{
							AddLobbyEntry(steamIDFriend, friendGameInfo, UISteamLobbyEntry.eLobbyEntryType.IN_OTHER_GAME);
						}
					}
					else
					{
						EPersonaState persona_state = SteamFriends.GetFriendPersonaState(steamIDFriend);
						// Persona states not listed here add no row for that friend.
						switch (persona_state)
						{
							case EPersonaState.k_EPersonaStateLookingToTrade:
							case EPersonaState.k_EPersonaStateOnline:
							case EPersonaState.k_EPersonaStateLookingToPlay:
								AddLobbyEntry(steamIDFriend, friendGameInfo, UISteamLobbyEntry.eLobbyEntryType.ONLINE);
								break;
							case EPersonaState.k_EPersonaStateBusy:
							case EPersonaState.k_EPersonaStateAway:
							case EPersonaState.k_EPersonaStateSnooze:
								AddLobbyEntry(steamIDFriend, friendGameInfo, UISteamLobbyEntry.eLobbyEntryType.AWAY);
								break;
							case EPersonaState.k_EPersonaStateOffline:
								AddLobbyEntry(steamIDFriend, friendGameInfo, UISteamLobbyEntry.eLobbyEntryType.OFFLINE);
								break;
						}
					}

					// A mismatch means at least one row is not joinable; the message parent is
					// then placed after the joinable rows, for example at sibling index 4 when
					// there are two joinable friends.
					if (friends_in_server_count != lobbyEntries.Count)
					{
						if (!resultsMessage.transform.parent.gameObject.activeSelf)
						{
							resultsMessage.setText(PoMgr._po("JOIN_STEAM_LOBBY_ASK_A_FRIEND", "Ask A Friend To Play"));
							resultsMessageSeperator.SetActive(true);
						}
						resultsMessage.transform.parent.transform.SetSiblingIndex(friends_in_server_count + 2);
					}

					friend_count_this_frame++;
					if (friend_count_this_frame > max_friends_per_frame)
					{
						yield return new WaitForEndOfFrame();
						friend_count_this_frame = 0;
					}
				}

				// With no rows the no-friends text is shown; when every row is joinable the
				// container is hidden.
				int lobby_entries_cnt = lobbyEntries.Count;
				if (lobby_entries_cnt <= 0)
				{
					resultsMessage.transform.parent.gameObject.SetActive(true);
					resultsMessage.setText(PoMgr._po("JOIN_STEAM_LOBBY_NO_FRIENDS_ONLINE", "No Friends Online"));
				}
				else if (friends_in_server_count == lobby_entries_cnt)
				{
					resultsMessage.transform.parent.gameObject.SetActive(false);
				}
				break;

			case eLobbyList.PUBLIC:
				// Asynchronous; OnLobbyMatchList receives the result and adds one server row for
				// each lobby.
				SteamAPICall_t handle = SteamMatchmaking.RequestLobbyList();
				lobbyMatchList.Set(handle, OnLobbyMatchList);
				break;

			case eLobbyList.LAN:
				{
					// The old request is released before its handle is overwritten by the new one.
					SteamMatchmakingServers.ReleaseRequest(penderServerListRequest);
					penderServerListRequest = SteamMatchmakingServers.RequestLANServerList(app_id, serverListResponse);
				}
				break;

			case eLobbyList.DEDICATED:
				{
					SteamMatchmakingServers.ReleaseRequest(penderServerListRequest);
					// No filters are passed; the count argument matches the empty array.
					MatchMakingKeyValuePair_t[] filters = new MatchMakingKeyValuePair_t[0];
					penderServerListRequest = SteamMatchmakingServers.RequestInternetServerList(app_id, filters, (uint)filters.Length, serverListResponse);
				}
				break;
		}

		// Reached only when the coroutine runs to the end; query results for the server and lobby
		// cases arrive after this, through callbacks.
		refreshLobbiesCoroutine = null;
	}

    /// <summary>
    /// Runs when the lobby list request completes; lobbies are read back by index, up to the
    /// reported match count.
    /// </summary>
    private void OnLobbyMatchList(LobbyMatchList_t list, bool bIOFailure)
    {
        uint lobby_cnt = list.m_nLobbiesMatching;

		// With zero matches it only logs, which leaves the searching text in place.
		if (lobby_cnt <= 0)
        {
			UnityEngine.Debug.Log("No lobby");
			return;
		}

		for (int i = 0; i < lobby_cnt; i++)
        {
			CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex(i);

			string lobby_name = SteamMatchmaking.GetLobbyData(lobbyID, "name");
			int memberCount = SteamMatchmaking.GetNumLobbyMembers(lobbyID);
			int memberLimt = SteamMatchmaking.GetLobbyMemberLimit(lobbyID);
			CSteamID lobbyOwner = SteamMatchmaking.GetLobbyOwner(lobbyID);

			UnityEngine.Debug.Log(
				"Lobby " + i + " "
				+ lobby_name + " " + memberCount + "/" + memberLimt + " "
				+ lobbyOwner.m_SteamID + " "
				+ lobbyID.m_SteamID + " "
			);

			AddServerEntry(lobbyID);
		}
    }

    /// <summary>
    /// Resets the section headers and both selections, and shows the password box for every list
    /// except FRIENDS. It then restarts the coroutine, so any older refresh stops before the new
    /// one begins.
    /// </summary>
    public void refreshLobbyEntries(eLobbyList list_type)
	{
		friendsSearchSteamFriends.SetActive(false);
		friendsSearchJoinableFoundryGames.SetActive(false);
		SelectServerEntry(null);
		SelectLobbyEntry(null);
		passwordContainer.SetActive(list_type != eLobbyList.FRIENDS);

		if (refreshLobbiesCoroutine != null)
		{
			StopCoroutine(refreshLobbiesCoroutine);
			refreshLobbiesCoroutine = null;
		}

		refreshLobbiesCoroutine = StartCoroutine(_refreshLobbyEntriesCoroutine(list_type));
	}

	/// <summary>
	/// Builds a row for a server that answered a query; hiding the message container means any
	/// result replaces the searching text.
	/// </summary>
	private UISteamServerEntry AddServerEntry(gameserveritem_t game_server)
	{
		UISteamServerEntry entry = GameObject.Instantiate(uiSteamServerEntryTemplate);
		entry.name = "SteamServerEntry";

		entry.SetGameServer(game_server);
		entry.transform.SetParent(uiSteamServerEntryTemplate.transform.parent, false);
		entry.gameObject.SetActive(true);
		resultsMessage.transform.parent.gameObject.SetActive(false);

		serverEntries.Add(entry);
		// Re-sorting on every add keeps the chosen order while results arrive, and each call sorts
		// all the rows.
		SortServerEntries();

		return entry;
	}

	/// <summary>
	/// Variant for OnLobbyMatchList; a row with a lobby id and no server makes onClick_connect join
	/// by lobby instead of by address.
	/// </summary>
	private UISteamServerEntry AddServerEntry(CSteamID lobby_steam_id)
	{
		UISteamServerEntry entry = GameObject.Instantiate(uiSteamServerEntryTemplate);
		entry.name = "SteamServerEntry";

		entry.SetLobbyID(lobby_steam_id);
		entry.transform.SetParent(uiSteamServerEntryTemplate.transform.parent, false);
		entry.gameObject.SetActive(true);
		resultsMessage.transform.parent.gameObject.SetActive(false);

		serverEntries.Add(entry);
		SortServerEntries();

		return entry;
	}

	/// <summary>
	/// Creates a friend row, colours it by type, and inserts it among its siblings so that rows
	/// group by type under the two section headers.
	/// </summary>
	private UISteamLobbyEntry AddLobbyEntry(CSteamID steamID, FriendGameInfo_t friendGameInfo, UISteamLobbyEntry.eLobbyEntryType entry_type)
	{
		Texture2D avatar_image = OnlineUtilsSteam.GetPlayerAvatar(steamID, OnlineUtilsSteam.eAvatarSize.MEDIUM);

		string name = SteamFriends.GetFriendPersonaName(steamID);
		ulong lobbyID = friendGameInfo.m_steamIDLobby.m_SteamID;

		UISteamLobbyEntry entry = GameObject.Instantiate(uiSteamLobbyEntryTemplate);
		entry.name = "SteamLobbyEntry";
		entry.transform.SetParent(uiSteamLobbyEntryTemplate.transform.parent, false);
		entry.avatarIcon.texture = avatar_image;
		entry.lobbyName.setText(name);
		entry.lobbyName.gameObject.SetActive(true);
		entry.gameObject.SetActive(true);

		entry.LobbyID = lobbyID;
		entry.lobbyEntryType = entry_type;
		entry.steamID = steamID;

		switch (entry_type)
		{
			case UISteamLobbyEntry.eLobbyEntryType.IN_FOUNDRY_MULTIPLAYER:
				entry.gameName.setText(PoMgr._po("JOIN_STEAM_LOBBY_PLAYING_FOUNDRY_MULTIPLAYER", "Playing: FOUNDRY Multiplayer"));
				// Position is in world space, so the offset is multiplied by the frame's world
				// scale to move the row by 22 local units.
				entry.gameName.transform.position += Vector3.right * 22 * transform.lossyScale.x;
				entry.lobbyName.setTextColor(new Color(255 / 255f, 128 / 255f, 000 / 255f));
				entry.gameName.setTextColor(new Color(0.6132076f, 0.3090965f, 0f));
				entry.frame.gameObject.SetActive(true);
				entry.joinableLabel.gameObject.SetActive(true);
				entry.gameIcon.gameObject.SetActive(true);
				friendsSearchJoinableFoundryGames.SetActive(true);
				// Joinable rows go directly after their header, so the newest one lands at the top
				// of that group.
				entry.transform.SetSiblingIndex(friendsSearchJoinableFoundryGames.transform.GetSiblingIndex() + 1);
				break;
			case UISteamLobbyEntry.eLobbyEntryType.IN_FOUNDRY:
				entry.gameName.setText(PoMgr._po("JOIN_STEAM_LOBBY_PLAYING_FOUNDRY", "Playing: FOUNDRY"));
				entry.gameName.transform.position += Vector3.right * 22 * transform.lossyScale.x;
				entry.lobbyName.setTextColor(new Color(255 / 255f, 128 / 255f, 000 / 255f));
				entry.gameName.setTextColor(new Color(0.6132076f, 0.3090965f, 0f));
				entry.frame.gameObject.SetActive(false);
				entry.gameIcon.gameObject.SetActive(true);
				entry.joinableLabel.gameObject.SetActive(false);
				friendsSearchSteamFriends.SetActive(true);
				// Inserting at the first child of the given type places this row before that
				// group; if none exists after the friends header, the row goes right after the
				// header.
				entry.transform.SetSiblingIndex(getChildIndexOfType(UISteamLobbyEntry.eLobbyEntryType.IN_FOUNDRY_MULTIPLAYER, false));
				break;
			case UISteamLobbyEntry.eLobbyEntryType.IN_OTHER_GAME:
				entry.gameName.setText(PoMgr._po("JOIN_STEAM_LOBBY_PLAYING_OTHER_GAME", "Playing: Other game"));
				entry.lobbyName.setTextColor(new Color(227 / 255f, 255 / 255f, 194 / 255f));
				entry.gameName.setTextColor(new Color(138 / 255f, 185 / 255f, 084 / 255f));
				entry.frame.gameObject.SetActive(false);
				entry.gameIcon.gameObject.SetActive(false);
				entry.joinableLabel.gameObject.SetActive(false);
				friendsSearchSteamFriends.SetActive(true);
				// Each non-joinable type is inserted before the first row of the next type in the
				// order ONLINE, AWAY, OFFLINE, so the groups keep that order while the next group
				// exists.
				entry.transform.SetSiblingIndex(getChildIndexOfType(UISteamLobbyEntry.eLobbyEntryType.ONLINE, false));
				break;
			case UISteamLobbyEntry.eLobbyEntryType.ONLINE:
				entry.gameName.setText(PoMgr._po("JOIN_STEAM_LOBBY_ONLINE", "Online"));
				entry.lobbyName.setTextColor(new Color(109 / 255f, 207 / 255f, 246 / 255f));
				entry.gameName.setTextColor(new Color(072 / 255f, 135 / 255f, 159 / 255f));
				entry.frame.gameObject.SetActive(false);
				entry.gameIcon.gameObject.SetActive(false);
				entry.joinableLabel.gameObject.SetActive(false);
				friendsSearchSteamFriends.SetActive(true);
				entry.transform.SetSiblingIndex(getChildIndexOfType(UISteamLobbyEntry.eLobbyEntryType.AWAY, false));
				break;
			case UISteamLobbyEntry.eLobbyEntryType.AWAY:
				entry.gameName.setText(PoMgr._po("JOIN_STEAM_LOBBY_ONLINE", "Away"));
				entry.lobbyName.setTextColor(new Color(69 / 255f, 119 / 255f, 140 / 255f));
				entry.gameName.setTextColor(new Color(053 / 255f, 088 / 255f, 105 / 255f));
				entry.frame.gameObject.SetActive(false);
				entry.gameIcon.gameObject.SetActive(false);
				entry.joinableLabel.gameObject.SetActive(false);
				friendsSearchSteamFriends.SetActive(true);
				entry.transform.SetSiblingIndex(getChildIndexOfType(UISteamLobbyEntry.eLobbyEntryType.OFFLINE, false));
				break;
			case UISteamLobbyEntry.eLobbyEntryType.OFFLINE:
				entry.gameName.setText(PoMgr._po("JOIN_STEAM_LOBBY_ONLINE", "Offline"));
				entry.lobbyName.setTextColor(new Color(155 / 255f, 155 / 255f, 155 / 255f));
				entry.gameName.setTextColor(new Color(101 / 255f, 101 / 255f, 101 / 255f));
				entry.frame.gameObject.SetActive(false);
				entry.gameIcon.gameObject.SetActive(false);
				entry.joinableLabel.gameObject.SetActive(false);
				friendsSearchSteamFriends.SetActive(true);
				// An index equal to childCount moves the row to the last position.
				entry.transform.SetSiblingIndex(entry.transform.parent.childCount);
				break;
		}

		// Tracked so the next refresh destroys it.
		lobbyEntries.Add(entry);
		return null;
	}

	/// <summary>
	/// Scans children after the friends header. With return_on_last false it returns the first
	/// child of the given type. With true it returns the index just past a run of that type; for
	/// example, matches at 6 and 7 and another child at 8 give 8. If the scan finishes without
	/// returning, it gives the slot after the header.
	/// </summary>
	private int getChildIndexOfType(UISteamLobbyEntry.eLobbyEntryType entry_type, bool return_on_last)
    {
		bool gotChild = false;

		int return_val = (friendsSearchSteamFriends.transform.GetSiblingIndex() + 1);
		Transform aprent = uiSteamLobbyEntryTemplate.transform.parent;
		for (int i = return_val; i < aprent.childCount; i++)
		{
			UISteamLobbyEntry child = aprent.GetChild(i).GetComponent<UISteamLobbyEntry>();
			// Children without a row component, such as headers, count as a different type and end
			// a run.
			if (child && child.lobbyEntryType == entry_type)
			{
				if (!return_on_last)
				{
					return i;
				}
				else
                {
					gotChild = true;
				}
			}
			else if (gotChild)
			{
				return i;
			}
		}
		return return_val;
	}

	/*		Buttons		*/

	public void onClick_cancel()
	{
		hideFrame();
	}

	public void onClick_connect()
	{
		// An empty or null password is stored as an empty string, which replaces any earlier
		// value.
		if (!string.IsNullOrEmpty(passwordInput.text))
		{
			GlobalStateManager.targetServerPassword = passwordInput.text;
		}
		else
		{
			GlobalStateManager.targetServerPassword = "";
		}

		// When both are set, the lobby selection wins over the server selection.
		if (selectedLobby != null)
		{
			LobbyManager.SetExternalLobbyFromOutsideGame(selectedLobby.LobbyID);
		}
		else if (selectedServer != null)
		{
			// Rows from a server query connect by address and port; rows from the lobby list
			// connect by lobby id.
			if (selectedServer.HasServer())
			{
				LobbyManager.SetExternalServerFromOutsideGame(new SteamPlatformEndPoint(selectedServer.gameServer.m_NetAdr.GetConnectionAddressString(), selectedServer.gameServer.m_NetAdr.GetConnectionPort()));
			}
			else
			{
				LobbyManager.SetExternalLobbyFromOutsideGame(selectedServer.lobbyID.m_SteamID);
			}
		}

		hideFrame();
	}

	public void onClick_refresh()
	{
		refreshLobbyEntries(currentLobbyList);
	}

	public static void setLanSearchMode()
	{
		// Only sets the dropdown index, and singleton is dereferenced here, so a frame must
		// already be open.
		singleton.uiDropdown_searchMode.tmp_dropdown.value = 2;
	}

	public static void setDedicatedSearchMode()
	{
		singleton.uiDropdown_searchMode.tmp_dropdown.value = 1;
	}

	public void onValueChanged_SearchMode()
	{
		// Maps index 0, 1 and 2 to FRIENDS, DEDICATED and LAN; any other index keeps the current
		// list.
		int new_val = uiDropdown_searchMode.tmp_dropdown.value;
		eLobbyList old_list = currentLobbyList;
		switch (new_val)
		{
			case 0:
				currentLobbyList = eLobbyList.FRIENDS;
				break;
			case 1:
				currentLobbyList = eLobbyList.DEDICATED;
				passwordContainer.SetActive(true);
				break;
			case 2:
				currentLobbyList = eLobbyList.LAN;
				break;
		}

		// Refreshes only on a real change, so choosing the same option again does not restart the
		// search.
		if (old_list != currentLobbyList)
		{
			refreshLobbyEntries(currentLobbyList);
		}

	}

	public override void iec_triggerFrameClose()
	{
		hideFrame();
	}

	public override bool IsModal()
	{
		return true;
	}

	public void onClick_directConnect()
	{
		// Closes this frame before opening the direct-connect frame.
		hideFrame();
		ConnectToServerFrame.showFrame();
	}

	//Server sorting
	public void onClick_ServerListingHeader_ServerName()
    {
		// The first click on a column keeps the current direction; later clicks on the same column
		// flip it.
		if (sortOrder != eSortOrder.NAME)
		{
			sortOrder = eSortOrder.NAME;
		}
		else
        {
			ascending = !ascending;
		}
		SortServerEntries();
	}
	public void onClick_ServerListingHeader_PlayerCount()
	{
		if (sortOrder != eSortOrder.PLAYERS)
		{
			sortOrder = eSortOrder.PLAYERS;
		}
		else
		{
			ascending = !ascending;
		}
		SortServerEntries();
	}
	public void onClick_ServerListingHeader_Ping()
	{
		if (sortOrder != eSortOrder.PING)
		{
			sortOrder = eSortOrder.PING;
		}
		else
		{
			ascending = !ascending;
		}
		SortServerEntries();
	}
	public void onClick_ServerListingHeader_PasswordProtected()
	{
		if (sortOrder != eSortOrder.LOCKED)
		{
			sortOrder = eSortOrder.LOCKED;
		}
		else
		{
			ascending = !ascending;
		}
		SortServerEntries();
	}


	#region server row sorting
	/// <summary>
	/// Reorders serverEntries by the chosen key, then moves each row's transform to match the new
	/// order.
	/// </summary>
	private void SortServerEntries()
    {
        switch (sortOrder)
        {
			case eSortOrder.UNSORTED:
				return;
			case eSortOrder.NAME:
				serverEntries = SortBy(serverEntries, comp => comp.txt_serverName.tmp.text);
				break;
			case eSortOrder.PLAYERS:
				serverEntries = SortBy(serverEntries, comp =>
				{
					int val;
					// Reads the number before the slash, so 3/8 gives 3; text that cannot be
					// parsed sorts as 0.
					return (int.TryParse(comp.txt_playerCount.tmp.text.Split('/')[0], out val)) ? val : 0;
				});
				break;
			case eSortOrder.PING:
				serverEntries = SortBy(serverEntries, comp =>
				{
					int val;
					// A ping that cannot be parsed sorts as 999, which puts it after ordinary
					// pings in ascending order.
					return int.TryParse(comp.txt_Ping.tmp.text, out val) ? val : 999;
				});
				break;
			case eSortOrder.LOCKED:
				// Locked rows key as 1, so ascending order puts unlocked rows first.
				serverEntries = SortBy(serverEntries, comp => comp.img_LockIcon.gameObject.activeSelf ? 1 : 0);
				break;
			default:
				return;
		}


		//skip the first row and set the other children to where they should be.
		for (int i = 0; i < serverEntries.Count; i++)
        {
			// Row i goes to sibling i+1, and only rows that are out of place are moved.
			int siblingIndex = i + 1;
			if (serverEntries[i].transform.GetSiblingIndex() != siblingIndex)
			{
				serverEntries[i].transform.SetSiblingIndex(siblingIndex);
			}
		}
	}

	/// <summary>
	/// LINQ OrderBy is stable, so rows with equal keys keep their earlier order; the result is a
	/// new list that the caller assigns back.
	/// </summary>
	List<T> SortBy<T, TKey>(List<T> list, Func<T, TKey> keySelector)
	{
		if (ascending)
		{
			return list.OrderBy(keySelector).ToList();
		}
		else
		{
			return list.OrderByDescending(keySelector).ToList();
		}
	}
	#endregion
}
