/*
 * One row in a server list, filled either from a Steam game server item or from a Steam lobby ID.
 * SetGameServer shows the server's name, player count and ping, plus a lock icon for
 * password-protected servers. SetLobbyID reads the lobby's "name" metadata and member counts from
 * SteamMatchmaking, hides the lock and shows "-" as the ping. Clicking the row hands it to the
 * owning JoinSteamLobbyFrame.
 */
using Steamworks;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISteamServerEntry : MonoBehaviour
{
    public JoinSteamLobbyFrame lobbyFrame;
    public UIText txt_serverName;
    public UIText txt_playerCount;
    public UIText txt_Ping;
    public Image img_LockIcon;

    [System.NonSerialized]
    public gameserveritem_t gameServer;
    [System.NonSerialized]
    public CSteamID lobbyID;

    public void onClick_this()
    {
        lobbyFrame.SelectServerEntry(this);
    }

    public void UnSelect()
    {
        
    }

    public void SetGameServer(gameserveritem_t game_server)
    {
        gameServer = game_server;
        string serverName = game_server.GetServerName();
        // Formatted as current/max, e.g. 3 of 8 players reads "3/8".
        string playerCount = game_server.m_nPlayers.ToString()+"/" + game_server.m_nMaxPlayers.ToString();
        string ping = game_server.m_nPing.ToString();

        txt_serverName.setText(serverName);
        txt_playerCount.setText(playerCount);
        txt_Ping.setText(ping);
        img_LockIcon.gameObject.SetActive(game_server.m_bPassword);
    }

    public void SetLobbyID(CSteamID server_lobby_id)
    {
        lobbyID = server_lobby_id;
        string serverName = SteamMatchmaking.GetLobbyData(server_lobby_id, "name");
        // Member count and member limit give the same current/max form as a game server row.
        string playerCount = SteamMatchmaking.GetNumLobbyMembers(server_lobby_id).ToString() + "/" + SteamMatchmaking.GetLobbyMemberLimit(server_lobby_id);

        txt_serverName.setText(serverName);
        txt_playerCount.setText(playerCount);
        img_LockIcon.gameObject.SetActive(false);
        txt_Ping.setText("-");
    }

    public bool HasServer()
    {
        // True once a server item has been stored, as SetGameServer does; SetLobbyID leaves
        // gameServer untouched.
        return gameServer != null;
    }
}
