/*
 * Describes a piece of per-user gated content as an asset. onLoad must run first to derive the ids
 * from identifier and load localized text; _refreshEntitlementState then asks the platform or the
 * Paradox account list and caches the answer that IsUnlocked returns, false until refreshed.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Representation of an "Entitlement", which is how we gate content per user, i.e. "Dino Worlds".
/// </summary>
[CreateAssetMenu(fileName = "NewEntitlement", menuName = "FOUNDRY/Entitlement")]
public class Entitlement : ScriptableObject
{
	public enum eEntitlementSource
	{
		PLATFORM,
		PARADOX_ACCOUNT
	}


    [Localize("Entitlement")]
    [FormerlySerializedAs("prettyName")]
    public string title;
	public eEntitlementSource source;

	// Filled out if there's a direct platform entitlement.
	public UInt32 platformEntitlementId;

	[NonSerialized]
	public UInt64 id;

	[NonSerialized]
	public UInt32 id32;


	public void onLoad()
	{
		this.id = generateStringHash(this.identifier);
		// The cast keeps the low 32 bits of the same 64-bit hash.
		this.id32 = (UInt32)generateStringHash(this.identifier);

		PoMgr._loadLocalization(this);
	}

	public static UInt64 generateStringHash(string identifier)
	{
		// The hash covers the prefixed string, so identifier "dlc" hashes "et_dlc".
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	public bool IsUnlocked()
	{
		return this.isUnlocked;
	}

	public void _refreshEntitlementState()
	{
		this.isUnlocked = VerifyEntitlement();
	}

	private bool VerifyEntitlement()
	{
		if (this.source == eEntitlementSource.PLATFORM)
		{
			// Needs DistributionPlatform.Initialize to have run, since Instance is null before it.
			return DistributionPlatform.Instance.HasEntitlement(this);
		}
		if (this.source == eEntitlementSource.PARADOX_ACCOUNT)
		{
			// A null key is checked as an empty string.
			return FoundryParadoxWrapper.getEntitlements().Contains(this.paradoxKey ?? "");
		}
		return false;
	}

	public bool _isPlatformEntitlement()
	{
		return this.source == eEntitlementSource.PLATFORM;
	}

	public bool _isParadoxEntitlement()
	{
		return this.source == eEntitlementSource.PARADOX_ACCOUNT;
	}


	[NonSerialized]
	public UInt64 modId;

	[NonSerialized]
	private bool isUnlocked;
	public const string idHash_prefix = "et_";

	[DoNotLocalize]
	public string modIdentifier = "";
	[DoNotLocalize]
	public string identifier = "";
	[DoNotLocalize]
	public string paradoxKey = "";

};
