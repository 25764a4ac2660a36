/*
 * Checks entitlements: a recipe tied to a store-sourced entitlement stays locked until the Steam
 * API reports the matching app id as subscribed, and an account-sourced entitlement starts out
 * locked.
 */
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

public class EntitlementTests
{
	[Fact]
	public void PaidContentIsLockedUntilTheStoreSaysItIsOwned()
	{
		// the player's store, as GlobalStateManager starts it
		typeof(DistributionPlatform).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		var storeAddOn = ScriptableObject.CreateInstance<Entitlement>();
		storeAddOn.source = Entitlement.eEntitlementSource.PLATFORM;
		storeAddOn.platformEntitlementId = 4242;
		var accountAddOn = ScriptableObject.CreateInstance<Entitlement>();
		accountAddOn.source = Entitlement.eEntitlementSource.PARADOX_ACCOUNT;
		accountAddOn.paradoxKey = "addon";
		var recipe = ScriptableObject.CreateInstance<CraftingRecipe>();
		recipe.relatedEntitlement = storeAddOn;

		// State is reread only by this refresh, so each entitlement is refreshed after setup and
		// again after the subscription changes.
		storeAddOn._refreshEntitlementState();
		accountAddOn._refreshEntitlementState();
		Assert.True(recipe.isLockedByMissingEntitlement());
		Assert.False(accountAddOn.IsUnlocked());

		// The same id as platformEntitlementId above.
		SteamApps.SetSubscribedAppForTest(new AppId_t(4242), true);
		try
		{
			storeAddOn._refreshEntitlementState();
			Assert.False(recipe.isLockedByMissingEntitlement());
		}
		finally
		{
			// Reset in finally so later tests in the process see the app unsubscribed.
			SteamApps.SetSubscribedAppForTest(new AppId_t(4242), false);
		}
	}
}
