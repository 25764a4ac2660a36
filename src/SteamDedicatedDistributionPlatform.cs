using UnityEngine;
using Steamworks;

/// <summary>
/// For Foundry on Steam Dedictated Server
/// </summary>
public class SteamDedicatedDistributionPlatform : DistributionPlatform.Implementation
{
	static internal readonly SteamDistributionPlatform.SteamUserId s_NilUserId = new SteamDistributionPlatform.SteamUserId(CSteamID.Nil);
	SteamDistributionPlatform.SteamUserId m_LocalUser;
	protected Callback<SteamServersConnected_t> callback_ServersConnected; // result for successful connection to steam
	protected Callback<SteamServerConnectFailure_t> callback_ServerConnectFailure; // result for failure to connect
	protected Callback<SteamServersDisconnected_t> callback_ServersDisconnected; // result for disconnection from steam
	protected Callback<SteamShutdown_t> callback_onSteamShutdown; // notifies this dedicated server to shutdown 
	
	internal SteamDedicatedDistributionPlatform()
	{
		// Game server callbacks are only dispatched by GameServer.RunCallbacks, which RenderUpdate
		// calls each frame.
		callback_ServersConnected = Callback<SteamServersConnected_t>.CreateGameServer( ServersConnected );
		callback_ServerConnectFailure = Callback<SteamServerConnectFailure_t>.CreateGameServer( ServerConnectFailure );
		callback_ServersDisconnected = Callback<SteamServersDisconnected_t>.CreateGameServer( ServersDisconnected );
		callback_onSteamShutdown = Callback<SteamShutdown_t>.CreateGameServer( OnSteamShutdown );
	}

	public static void ServersConnected( SteamServersConnected_t data )
	{
		Debug.Log( "Steam Backend Server: connected." );
	}

	public static void ServerConnectFailure( SteamServerConnectFailure_t data )
	{
		// Logs the failure result and whether Steam keeps retrying.
		Debug.Log( "Steam Backend Server connection failure : " + data.m_eResult.ToString() + " " + data.m_bStillRetrying.ToString() );
	}

	public static void ServersDisconnected( SteamServersDisconnected_t data )
	{
		Debug.Log( "ServersDisconnected: " + data.m_eResult.ToString() );
	}

	//region DistributionPlatform.Implementation
	public string Platform { get { return "Steam"; } }

	/// <summary>
	/// UserId of the current logged in Steam User
	/// </summary>
	public DistributionPlatform.UserId LocalUser
	{
		get
		{
			// Stays null until SteamManager is initialized, then is created once and cached.
			if ((m_LocalUser == null) && SteamManager.Initialized)
			{
				m_LocalUser = new SteamDistributionPlatform.SteamUserId(SteamUser.GetSteamID());
			}

			return m_LocalUser;
		}
	}

	/// <summary>
	/// Update steam server user each render frame
	/// </summary>
	public void RenderUpdate()
	{
		// Skips dispatch until the callback dispatcher is initialized.
		if ( CallbackDispatcher.IsInitialized == true )
		{
			GameServer.RunCallbacks();
		}
	}

	/// <summary>
	/// Shutdown Steam API (unhooks various callbacks)
	/// </summary>
	public void Shutdown()
	{
		Debug.Log( "Steam Dedicated Server Shutdown" );
		// Each callback is disposed then nulled, so a repeated Shutdown skips already released
		// callbacks.
		if ( callback_ServersConnected != null )
		{
			callback_ServersConnected.Dispose();
			callback_ServersConnected = null;
		}

		if ( callback_ServerConnectFailure != null )
		{
			callback_ServerConnectFailure.Dispose();
			callback_ServerConnectFailure = null;
		}

		if ( callback_ServersDisconnected != null )
		{
			callback_ServersDisconnected.Dispose();
			callback_ServersDisconnected = null;
		}

		// Runs after the callbacks are unhooked.
		GameServer.Shutdown();
	}

	public string GetUserName ()
	{
		// A fixed name; the server has no Steam user.
		return "Dedicated Server";
	}
	//endregion DistributionPlatform.Implementation

	//region Steamworks callbacks
	// this function allows steam server to shutdown foundry dedicated server safely.
	private void OnSteamShutdown( SteamShutdown_t data )
	{
		// Steam's shutdown notice runs the same teardown as an explicit Shutdown.
		this.Shutdown();
	}

	public bool HasEntitlement(Entitlement entitlement)
	{
		// Every platform entitlement reads as not owned on a dedicated server.
		return false;
	}
	//endregion Steamworks callbacks

};
