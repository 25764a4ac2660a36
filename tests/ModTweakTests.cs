/*
 * Checks that TweakManager applies a mod's Tweaks YAML to registered assets. It writes a temporary
 * mod folder with modInfo.json and a categories file and loads it through Mod.tryPreLoadFrom. An
 * existing category must then be edited in place, and an entry with __template must be registered
 * as a separate copy with its own override. An unknown identifier must not become an asset, and an
 * unknown type section must not stop loading.
 */
using System;
using System.IO;
using RENMETIX;
using RENMETIX.ModKit;
using UnityEngine;
using Xunit;

public class ModTweakTests
{
	[Fact]
	public void ModTweaksEditTemplatesAndCloneNewOnes()
	{
		var category = ScriptableObject.CreateInstance<CraftingRecipeCategory>();
		category.identifier = "tweak_test_category";
		category.name = "Original";
		var rows = ScriptableObject.CreateInstance<CraftingRecipeRowGroup>();
		rows.identifier = "tweak_test_rows";
		// Registered first so the tweaks can find them by identifier.
		AssetManager.registerAsset(category, false);
		AssetManager.registerAsset(rows, false);

		// The GUID keeps the folder unique per run; it is deleted in finally.
		string folder = Path.Combine(Path.GetTempPath(), "tweak-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "Tweaks"));
		try
		{
			File.WriteAllText(Path.Combine(folder, "modInfo.json"), "{ \"identifier\": \"tweaktest\", \"name\": \"Tweak test\", \"modType\": \"Both\" }");
			// defaultRowGroup names the rows asset by identifier and must resolve to that same
			// instance.
			File.WriteAllText(Path.Combine(folder, "Tweaks", "categories.yaml"),
				"CraftingRecipeCategory:\n" +
				"  tweak_test_category:\n" +
				"    name: \"Tweaked\"\n" +
				"    defaultRowGroup: tweak_test_rows\n" +
				"  tweak_test_clone:\n" +
				"    __template: tweak_test_category\n" +
				"    identifier_defaultRowGroup: cloned rows\n" +
				"  tweak_test_unknown:\n" +
				"    name: Nobody\n" +
				"NoSuchTemplateType:\n" +
				"  x:\n" +
				"    y: 1\n");
			Assert.True(Mod.tryPreLoadFrom(folder, 0, out Mod mod));

			TweakManager.loadTweaks(new[] { mod });

			Assert.Equal("Tweaked", category.name);
			Assert.Same(rows, category.defaultRowGroup);
			Assert.True(AssetManager.tryGetAsset("tweak_test_clone", out CraftingRecipeCategory clone));
			Assert.NotSame(category, clone);
			// The clone has no name of its own but carries the template's tweaked name, so it is
			// copied after the edit above.
			Assert.Equal(("tweak_test_clone", "Tweaked", "cloned rows"), (clone.identifier, clone.name, clone.identifier_defaultRowGroup));
			// The clone's override must not reach the template.
			Assert.Equal("", category.identifier_defaultRowGroup);
			// An entry without __template whose identifier names no asset creates nothing.
			Assert.False(AssetManager.tryGetAsset("tweak_test_unknown", out CraftingRecipeCategory _));
		}
		finally
		{
			Directory.Delete(folder, true);
		}
	}
}
