/*
 * Starts a Steam dedicated game server from an editor panel for testing. The Start Server button
 * builds a server object, which registers game-server callbacks and enters WaitingForServerStart.
 * Each late update then pumps server callbacks; in that state it initialises the game server with
 * the chosen ports, sets its listing details, logs on anonymously and moves to Running. The
 * connection and policy callbacks only log, while a fake-IP result puts the server back into
 * WaitingForServerStart so the next update runs the start-up again.
 */
using UnityEngine;
using Steamworks;
using System.Threading;
using System;
using RENMETIX;

class SteamDedicatedClientTest
{
    public void Update()
    {
    }
}

class SteamDedicatedServerTest
{
    public enum State
    {
        Disabled,

        WaitingForFakeIps,
        WaitingForServerStart,

        Running,
    }

    /// <summary>
    /// Held in fields so that each callback registration stays referenced for as long as the server
    /// object exists.
    /// </summary>
    private Steamworks.Callback<SteamServersConnected_t> callback_ServersConnected;
    private Steamworks.Callback<SteamServerConnectFailure_t> callback_ServerConnectFailure;
    private Steamworks.Callback<SteamServersDisconnected_t> callback_ServersDisconnected;
    private Steamworks.Callback<GSPolicyResponse_t> callback_PolicyResponse;

    private Steamworks.Callback<SteamNetworkingFakeIPResult_t> callback_fakeIPResult;

    private State state;

    private int gamePort = 3724;
    private int masterServerPort = 27015;
    
    public SteamDedicatedServerTest(int gamePort, int masterServerPort)
    {
        this.gamePort = gamePort;
        this.masterServerPort = masterServerPort;

        callback_ServersConnected = Steamworks.Callback<SteamServersConnected_t>.CreateGameServer(ServersConnected);
        callback_ServerConnectFailure = Steamworks.Callback<SteamServerConnectFailure_t>.CreateGameServer(ServerConnectFailure);
        callback_ServersDisconnected = Steamworks.Callback<SteamServersDisconnected_t>.CreateGameServer(ServersDisconnected);

        callback_PolicyResponse = Steamworks.Callback<GSPolicyResponse_t>.CreateGameServer(PolicyResponse);

        // Created with Create rather than CreateGameServer, so it is dispatched by the client
        // callback pump, not by GameServer.RunCallbacks in Update.
        callback_fakeIPResult = Steamworks.Callback<SteamNetworkingFakeIPResult_t>.Create(FakeIPResult);

        SetState(State.WaitingForServerStart);
    }

    void SetState(State state)
    {
        this.state = state;

        Debug.Log(string.Format("Server State: {0}", state));
    }

    public void Update()
    {
        switch(state)
        {
            case State.Disabled:
                return;
        }

        // Pumped before the start-up check, so queued connect, failure and policy results are
        // delivered in every state except Disabled.
        Steamworks.GameServer.RunCallbacks();


        if (state == State.WaitingForServerStart)
        {
            EServerMode mode = EServerMode.eServerModeAuthenticationAndSecure;
            // Ports are cast to ushort, so values above 65535 wrap, e.g. 70000 becomes 4464.
            Steamworks.GameServer.Init(0, (ushort)gamePort, (ushort)masterServerPort, mode, "1.0.0.0");

            SteamGameServer.SetProduct("Foundry");
            SteamGameServer.SetModDir("Foundry");
            SteamGameServer.LogOnAnonymous();

            SteamGameServer.SetGameDescription("Foundry");
            SteamGameServer.SetDedicatedServer(true);

            SteamGameServer.SetServerName(DistributionPlatform.Instance.GetUserName() + "'s Server");
            SteamGameServer.SetMaxPlayerCount(32);
            SteamGameServer.SetMapName("Procedural");
            SteamGameServer.SetPasswordProtected(false);

            SteamGameServer.SetAdvertiseServerActive(true);

            SetState(State.Running);
        }


        // Blocks the calling thread for at least one millisecond on every Update that is not
        // Disabled.
        Thread.Sleep(1);

    }

    public static void ServersConnected(SteamServersConnected_t data)
    {
        Debug.Log("Servers connected.");
    }

    public static void ServerConnectFailure(SteamServerConnectFailure_t data)
    {
        Debug.Log("ServerConnectFailure: " + data.m_eResult.ToString() + " " + data.m_bStillRetrying.ToString());
    }

    public static void ServersDisconnected(SteamServersDisconnected_t data)
    {
        Debug.Log("ServersDisconnected: " + data.m_eResult.ToString());
    }

    public static void PolicyResponse(GSPolicyResponse_t data)
    {
        if (SteamGameServer.BSecure())
        {
            Debug.Log("Foundry server is VAC Secure.");
        }
        else
        {
            Debug.Log("Foundry server is not VAC Secure.");
        }

        Debug.Log("Game server SteamID:" + SteamGameServer.GetSteamID().ToString());
    }

    public void FakeIPResult(SteamNetworkingFakeIPResult_t data)
    {
        Debug.Log("FakeIPResult: " + data.m_eResult.ToString());

        Debug.Log("FakeIdentity: " + data.m_identity.GetSteamID().ToString() + " " + data.m_unIP.ToString() + " " + data.m_unPorts[0].ToString() + " " + data.m_identity.GetFakeIPType().ToString());

        SetState(State.WaitingForServerStart);
    }

    public State GetState()
    {
        return state;
    }
}


public class SteamDedicatedServerTestSystem : SystemManager.System
{
    int gamePort = 3724;
    int masterServerPort = 27015;

    SteamDedicatedClientTest client;
    SteamDedicatedServerTest server;

    [EventHandler]
    void Handle(OnLateUpdate a)
    {
        if (server != null)
            server.Update();

        if (client != null)
            client.Update();
    }

    public override void DrawEditor(EditorGUI gui)
    {
        if (server!=null)
            gui.Text(string.Format("State: {0}", server.GetState()));

        // Ports entered here are read only when Start Server is pressed, so later edits do not
        // reach a running server.
        gui.Int("Game Port:", ref gamePort);
        gui.Int("Master Server Port:", ref masterServerPort);


        // Each press builds a new server object and replaces the reference, so only the latest one
        // gets updated.
        if (gui.Button("Start Server")) 
            server = new SteamDedicatedServerTest(gamePort, masterServerPort);

        if (gui.Button("Start Client")) 
            client = new SteamDedicatedClientTest();
    }
}
