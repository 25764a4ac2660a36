/*
 * Implements the distribution platform for a Steam client. The constructor calls Application.Quit
 * if Steam isn't initialized; otherwise it registers stats and shutdown callbacks and requests the
 * user's stats, and when they arrive for this app the unlocked achievement names are cached.
 * Entitlements are checked as Steam app subscriptions, and SteamUserId wraps a CSteamID for the
 * shared UserId equality and ordering.
 */
using System;
using UnityEngine;
using Steamworks;
using System.Collections.Generic;
using Rewired;

public class SteamDistributionPlatform : DistributionPlatform.Implementation
{
	static internal readonly SteamUserId s_NilUserId = new SteamUserId(CSteamID.Nil);
	SteamUserId m_LocalUser;

	internal SteamDistributionPlatform()
	{
		if (!SteamManager.Initialized)
		{
			Debug.LogWarning("Steam not initialized in time. This is either a bug or the application is currently restarting because it was launched without Steam running.");
			Application.Quit();
			// Returning leaves both callbacks unregistered and no stats requested.
			return;
		}
		else
		{
			// Stored in fields so this object keeps references to the registered callbacks.
			requestCurrentStatsCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
			onSteamShutdown = Callback<SteamShutdown_t>.Create( OnSteamShutdown );
			SteamUserStats.RequestCurrentStats();
		}
	}

	public void Shutdown()
	{
		Debug.Log("Steam Shutdown");

		SteamAPI.Shutdown();
	}

	public string Platform { get { return "Steam"; } }

	public DistributionPlatform.UserId LocalUser
	{
		get
		{
			// Created lazily once Steam is initialized and reused after; null before that.
			if ((m_LocalUser == null) && SteamManager.Initialized)
			{
				m_LocalUser = new SteamUserId(SteamUser.GetSteamID());
			}

			return m_LocalUser;
		}
	}

	public void RenderUpdate()
	{
	}

	public string GetUserName()
	{
		return SteamFriends.GetPersonaName();
	}

	//region Steamworks callbacks
	private void OnSteamShutdown( SteamShutdown_t data )
	{
		Shutdown();
	}

	private void OnUserStatsReceived(UserStatsReceived_t callbackData)
	{
		// Stats results for other game ids are ignored.
		if (callbackData.m_nGameID != AppVersion.GetAppId())
			return;

		if (callbackData.m_eResult == EResult.k_EResultOK)
		{
			m_LocalUserStatsReady = true;
			RefreshAchievements();
		}
		else
		{
			Debug.Log("[Steam] requesting local user stats error: " + callbackData.m_eResult.ToString());
			m_LocalUserStatsReady = false;
		}
	}
	//endregion Steamworks callbacks

	public void RefreshAchievements(Action onFinished = null)
	{
		// Before stats arrive the cached set is left unchanged, but onFinished is still called.
		if (m_LocalUserStatsReady)
		{
			m_UnlockedAchievementList.Clear();

			uint count = SteamUserStats.GetNumAchievements();
			for (uint i = 0; i < count; i++)
			{
				string achievementName = SteamUserStats.GetAchievementName(i);
				bool achievementUnlocked;
				bool valid = SteamUserStats.GetAchievement(achievementName, out achievementUnlocked);

				if (valid && achievementUnlocked)
					if (!m_UnlockedAchievementList.Contains(achievementName))
					{
						m_UnlockedAchievementList.Add(achievementName);
					}
			}
		}

		if (onFinished != null)
		{
			onFinished();
		}
	}

	public bool HasEntitlement(Entitlement entitlement)
	{
		// platformEntitlementId is read as a Steam app id, so an entitlement is unlocked when
		// Steam reports the user subscribed to that app.
		AppId_t appId = new AppId_t(entitlement.platformEntitlementId);
		return SteamApps.BIsSubscribedApp(appId);
	}

	/// <summary>
	/// Steam implementation of the platform user id.
	/// </summary>
	[Serializable]
	public class SteamUserId : DistributionPlatform.UserId
	{
		[SerializeField]
		public CSteamID m_SteamID;

		public SteamUserId(CSteamID id)
		{
			m_SteamID = id;
		}

		public override bool IsValid()
		{
			return m_SteamID.IsValid();
		}

		public override UInt64 ToInt64()
		{
			return m_SteamID.m_SteamID;
		}

		public override int GetHashCode()
		{
			return m_SteamID.GetHashCode();
		}

		public override bool Equals(object other)
		{
			// Equal only to another SteamUserId holding the same CSteamID.
			return (other is SteamUserId) && (m_SteamID == ((SteamUserId)other).m_SteamID);
		}

		public override int CompareTo(DistributionPlatform.UserId rhs)
		{
			// This id always compares greater than an invalid rhs.
			if (!rhs.IsValid())
				return 1;

			// rhs must be a SteamUserId here; the as cast yields null for other types.
			CSteamID rhsId = (rhs as SteamUserId).m_SteamID;
			return m_SteamID.CompareTo(rhsId);
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	Callback<UserStatsReceived_t> requestCurrentStatsCallback;
	Callback<SteamShutdown_t> onSteamShutdown;

	bool m_LocalUserStatsReady = false;
	HashSet<string> m_UnlockedAchievementList = new HashSet<string>();

	Dictionary<string, Texture2D> m_GamepadButtons = new Dictionary<string, Texture2D>(10);
};
