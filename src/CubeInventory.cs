/// <summary>
/// Holds the item buffer slot flag bits and decides whether an item template may enter a slot
/// restricted by a category lock. validateForCategoryLock checks one lock against the template's
/// flags, or for AutoProducerCategory against its auto-producer recipes, and answers false whenever
/// no branch accepts the item.
/// </summary>
public static class CubeInventory
{
	/// <summary>
	/// The flag bits of an item buffer slot, as the native library reports them.
	/// </summary>
	[System.Flags]
	public enum ItemBufferFlags : byte
	{
		/// <summary>
		/// Bits combine: a soft-locked, invisible slot reads 1 | 4 = 5.
		/// </summary>
		IsSoftLocked = 1 << 0,
		IsHardLocked = 1 << 1,
		IsInvisible = 1 << 2,
	}

	public enum CategoryLock
	{
		None,
		Burnable,
		ResearchGrantYield,
		RailMiner,
		AutoProducerCategory,
		PlantSeed
	}

	public static bool validateForCategoryLock(CategoryLock categoryLock, ItemTemplate itemTemplate, byte genericData01)
	{
		if (categoryLock == CategoryLock.None)
		{
			return true;
		}
		if (categoryLock == CategoryLock.Burnable)
		{
			// Jet pack fuel is rejected before the BURNABLE test, so a template carrying both
			// flags fails this lock.
			if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.JET_PACK_FUEL))
			{
				return false;
			}
			if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BURNABLE))
			{
				return true;
			}
		}
		else if (categoryLock == CategoryLock.ResearchGrantYield)
		{
			if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SCIENCE_ITEM))
			{
				return true;
			}
		}
		else if (categoryLock == CategoryLock.RailMiner)
		{
			if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.RAIL_MINER))
			{
				return true;
			}
		}
		else if (categoryLock == CategoryLock.AutoProducerCategory)
		{
			// Accepts when any recipe's crafting tag index equals genericData01; an empty recipe
			// array falls through to false.
			ItemTemplate.AutoProducerAction[] autoProducerRecipes = itemTemplate.autoProducerRecipes;
			for (int i = 0; i < autoProducerRecipes.Length; i++)
			{
				if (autoProducerRecipes[i].craftingTag._runningTypeIdx_all == genericData01)
				{
					return true;
				}
			}
		}
		else if (categoryLock == CategoryLock.PlantSeed)
		{
			if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.PLANT_SEED))
			{
				return true;
			}
		}
		else
		{
			UnityEngine.Debug.LogError("validateForCategoryLock missing category lock implementation!");
		}
		return false;
	}
}
