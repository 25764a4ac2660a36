/*
 * Turns Steam join requests into joins from the main menu. Three Steamworks callbacks, plus two
 * static setters for requests that arrive from outside the game, only record a pending lobby id or
 * server endpoint in static fields. LateUpdate later consumes one of them once the active scene is
 * the main menu, clearing it and starting the connect flow. The object survives scene loads, so a
 * request received during play is acted on after returning to the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using System.Security.Policy;
using Beryl;
using System;

public class LobbyManager : MonoBehaviour
{
    static private ulong m_PendingExternalLobby = 0; // this gets set when we receive a lobby invite while the game is running
    static private PlatformEndPoint m_PendingExternalServer = null; // this gets set when we receive a direct join invite while the game is running

    /// <summary>
    /// Held in fields so the Steam callback registrations stay alive for the object's lifetime.
    /// </summary>
    protected Callback<GameLobbyJoinRequested_t> LobbyJoinRequested;
    protected Callback<GameServerChangeRequested_t> GameServerJoinRequested;
    protected Callback<GameRichPresenceJoinRequested_t> RichPresenceJoinRequested;

    static public void SetExternalLobbyFromOutsideGame(ulong lobby)
    {
        m_PendingExternalLobby = lobby;
    }
    static public void SetExternalServerFromOutsideGame(PlatformEndPoint server)
    {
        m_PendingExternalServer = server;
    }

    /// <summary>
    /// Joins start only from the main menu scene; elsewhere requests wait in the static fields.
    /// </summary>
    bool IsValidTimeToTransition()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        return sceneName == "MainMenuScene";
    }

    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void Start()
    {
        LobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequested);
        GameServerJoinRequested = Callback<GameServerChangeRequested_t>.Create(OnGameServerJoinRequested);
        RichPresenceJoinRequested = Callback<GameRichPresenceJoinRequested_t>.Create(OnRichPresenceJoinRequested);
    }

    protected void OnLobbyJoinRequested(GameLobbyJoinRequested_t data)
    {
        Debug.Log("Lobby join requested: " + data.m_steamIDLobby.m_SteamID);
        m_PendingExternalLobby = data.m_steamIDLobby.m_SteamID;
    }

    protected void OnGameServerJoinRequested(GameServerChangeRequested_t data)
    {
        string endpoint = data.m_rgchServer;
        string password = data.m_rgchPassword;

        string[] endpointPieces = endpoint.Split(':');
        if (endpointPieces.Length == 2 && ushort.TryParse(endpointPieces[1], out ushort port) && port > 0)
        {
            string address = endpointPieces[0];
            // The password is stored globally for the later connection attempt; a newer request
            // replaces any pending server.
            GlobalStateManager.targetServerPassword = password;
            m_PendingExternalServer = new SteamPlatformEndPoint(address, port);
            Debug.Log("Game Server Join requested: " + address);
        }
        else
        {
            Debug.Log("FAILED to parse Game Server Join request: " + endpoint);
        }
    }

    protected void OnRichPresenceJoinRequested(GameRichPresenceJoinRequested_t data)
    {
        string networkAddress = data.m_rgchConnect;

        Debug.Log("OnRichPresenceJoinRequested: " + networkAddress);
        networkAddress = networkAddress.Replace("+connect", "");
        networkAddress = networkAddress.Trim();

        string[] endpointPieces = networkAddress.Split(':');
        if (endpointPieces.Length == 2 && ushort.TryParse(endpointPieces[1], out ushort port) && port > 0)
        {
            string address = endpointPieces[0];

            m_PendingExternalServer = new SteamPlatformEndPoint(address, port);
        }
        else
        {
            Debug.Log("FAILED to parse Game Server Join request: " + networkAddress);
        }
    }

    public void LateUpdate()
    {
        if (IsValidTimeToTransition())
        {
            // A pending lobby wins over a pending server, which stays queued for a later frame.
            if (m_PendingExternalLobby != 0)
            {
                CSteamID id = new CSteamID(m_PendingExternalLobby);
                // Cleared before the join call, so each request is attempted only once.
                m_PendingExternalLobby = 0;
                ConnectToServerFrame.ShowConnectingContainer();
                GlobalStateManager.tryJoinLobby(new SteamPlatformEndPoint(id));
            }
            else if (m_PendingExternalServer != null)
            {
                PlatformEndPoint server = m_PendingExternalServer;
                m_PendingExternalServer = null;
                ConnectToServerFrame.ShowConnectingContainer();
                GlobalStateManager.tryJoinEndPoint(server);
            }
        }
    }
}
