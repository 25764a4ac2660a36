/*
 * Holds the single active distribution platform behind the Implementation interface. Initialize
 * creates it once, choosing the Steam user or dedicated server variant by
 * GlobalStateManager.useSteamUserAPI(); Shutdown stops it and clears Instance so a later
 * Initialize can create a new one. UserId gives platform user ids shared equality and ordering.
 */
using UnityEngine;
using System;

/// <summary>
/// Abstracts the platform interface to avoid hard references to Steamworks.NET
/// </summary>
public class DistributionPlatform
{
	private static Implementation s_Instance;
	public static Implementation Instance
	{
		// Null until Initialize runs and again after Shutdown.
		get { return s_Instance; }
	}

	/// <summary>
	/// User ID is a unique identifier for each user in Foundry
	/// </summary>
	[Serializable]
	public abstract class UserId : IEquatable<UserId>, IComparable<UserId>
	{
		public abstract bool IsValid();
		public abstract UInt64 ToInt64();
		public override abstract int GetHashCode();
		public override abstract bool Equals(object obj);
		/// <summary>
		/// Routes typed comparison through the subclass's object override.
		/// </summary>
		public bool Equals(UserId other)
		{
			return Equals((object)other);
		}

		public abstract int CompareTo(UserId other);

		/// <summary>
		/// Two nulls are equal, one null is not, and ids of different concrete types are never
		/// equal; only then does the subclass Equals decide.
		/// </summary>
		public static bool operator ==(UserId x, UserId y)
		{
			if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
			{
				return true;
			}

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
			{
				return false;
			}

			if (x.GetType() != y.GetType())
			{
				return false;
			}

			return x.Equals(y);
		}

		public static bool operator !=(UserId x, UserId y)
		{
			return !(x == y);
		}
	}

	/// <summary>
	/// Interface implemented for the various platforms Foundry supports.
	/// </summary>
	public interface Implementation
	{
		string Platform { get; }

		UserId LocalUser { get; }

		void RenderUpdate();

		void Shutdown();

		string GetUserName();

		bool HasEntitlement(Entitlement entitlement);
	}

	internal static void Initialize()
	{
		if (s_Instance == null)
		{
			if (GlobalStateManager.useSteamUserAPI())
			{
				s_Instance = new SteamDistributionPlatform();
			}
			else
			{
				s_Instance = new SteamDedicatedDistributionPlatform();
			}

			if (s_Instance != null)
			{
				Debug.Log(s_Instance.Platform + " platform initialized");
			}
			else
			{
				Debug.Log("Platform failed to initialized");
			}
		}
	}

	internal static void Shutdown()
	{
		if (s_Instance != null)
		{
			s_Instance.Shutdown();
			s_Instance = null;
		}
	}
}
