/*
 * Checks three things. Two facts run a player process with NewWorldPlayer as driver: one starts a
 * new world from the main menu, the other plays a debug game with keys and clicks. The third fact
 * builds a third-person tablet in this process. NewWorldPlayer picks its path each frame from
 * PlayerProcess.Job. "play" drives the joined character through a fixed timeline of frame offsets.
 * Any other job fills in the new-game frame, then prints the world's state every 200 frames. The
 * facts read back only the "NEWWORLD:" lines and the exit code.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class NewWorldTests
{
	[Fact]
	public void NewGameFrameStartsAWorldThatTicksWithTheCharacterJoined()
	{
		// There is no debug quick start here; the driver waits for the main menu and starts the
		// game from it.
		string output = PlayerProcess.Run(1500, "", out int exitCode, driver: typeof(NewWorldPlayer), job: "new game");

		Assert.Contains("NEWWORLD: frame shown True", output);
		// the frame replaces the empty world name, and the world ticks on with the player's render character in it; skip tutorial, ticked
		// in the frame, has done the tasks and opened research
		MatchCollection ticks = Regex.Matches(output, @"NEWWORLD: world (Factory\d+) seed 1234 tick (\d+) character True render character True tasks done True research frame True");
		// Samples come every 200 frames, so two of them need the world to run at least that long
		// with the character present.
		Assert.True(ticks.Count >= 2, output);
		// The last tick must be more than 60 past the first, which shows the world kept ticking
		// between samples.
		Assert.True(ulong.Parse(ticks[ticks.Count - 1].Groups[2].Value) > ulong.Parse(ticks[0].Groups[2].Value) + 60);
		Assert.Contains("Map Seed for next game startup: 1234", output);
		// Exceptions count only from the first world line on, so nothing printed in the menu is
		// checked.
		Assert.DoesNotContain("\nException: ", output.Substring(ticks[0].Index));
		Assert.Equal(0, exitCode);
	}

	[Fact]
	public void DebugGamesCharacterMovesForwardTogglesTheTabletTwiceAndWearsTheChosenSkinColour()
	{
		string output = PlayerProcess.Run(1200, "-quickstartdbg -mapseed 7", out int exitCode, driver: typeof(NewWorldPlayer), job: "play");

		Match forward = Regex.Match(output, @"NEWWORLD: moved forward ([\d.]+)");
		Assert.True(forward.Success, output);
		// Parsed in the invariant culture, the same one the driver wrote it in; the horizontal
		// distance must exceed one unit.
		Assert.True(float.Parse(forward.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 1f);
		// The four toggles alternate between modes 1 and 0, and the tablet object is active only
		// in mode 1.
		Assert.Contains("NEWWORLD: tablet mode 1 shown True, mode 0 shown False, mode 1 shown True, mode 0 shown False", output);
		Assert.Contains("NEWWORLD: skin _base_skin_character_default colour RGBA(1.000, 0.500, 0.000, 1.000)", output);
		Assert.Contains("NEWWORLD: locked skin opened _base_skin_character_default colour 1, group click _base_skin_character_default colour 1", output);
		Assert.DoesNotContain("\nException: ", output.Substring(output.IndexOf("NEWWORLD: joined")));
		Assert.Equal(0, exitCode);
	}

	[Fact]
	public void TheTabletSeenByOthersWearsTheMaterialOfEachModeUpToTheLast()
	{
		var tablet = new GameObject("Tablet3rdPerson").AddComponent<HandheldTablet3rdPerson>();
		tablet.meshRenderer = tablet.gameObject.AddComponent<SkinnedMeshRenderer>();
		tablet.meshRenderer.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
		tablet.materialsByMode = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
		try
		{
			// Mode 2 puts the second mode material into the renderer's second slot, so mode n maps
			// to materialsByMode[n - 1]; only slot 1 changes.
			tablet.setMode(2);
			Assert.Same(tablet.materialsByMode[1], tablet.meshRenderer.sharedMaterials[1]);
			// bulk demolish, the last mode
			tablet.setMode(3);
			Assert.Same(tablet.materialsByMode[2], tablet.meshRenderer.sharedMaterials[1]);
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(tablet.gameObject);
		}
	}
}

// the tests' driver in the player process: a player's clicks and keys in a new world
public class NewWorldPlayer : MonoBehaviour
{
	/// <summary>
	/// Read once, when the component is created.
	/// </summary>
	string play = PlayerProcess.Job;
	int menuFrames;
	bool started;
	int joined = -1;
	Vector3 before;
	string tablet = "";

	void LateUpdate()
	{
		// Any job other than "play", such as "new game", takes the new-game path.
		if (play == "play") Play();
		else NewGame();
	}

	// in the main menu's new-game frame, the world's name left empty, a seed given and skip tutorial ticked, the game starts; the world's
	// state every 200 frames, the research frame opened
	void NewGame()
	{
		var menu = FindObjectOfType<MainMenuManager>();
		// Clicks new game on the 30th frame that the menu is present; started keeps it from
		// happening again.
		if (!started && menu != null && ++menuFrames == 30)
		{
			menu.onClick_newGame();
			var frame = FindObjectOfType<Game.StartNewGameFrame>();
			Console.WriteLine("NEWWORLD: frame shown " + (frame != null));
			frame.gameStartSettings.uiInput_worldName.tmp_inputField.text = "";
			frame.gameStartSettings.uiInput_mapSeed.tmp_inputField.text = "1234";
			// Finds the skip-tutorial setting by its template identifier; if no entry matches, the
			// next line throws.
			SessionSettingsEntry skip = Array.Find(frame.gameStartSettings.sessionSettingsContainer.GetComponentsInChildren<SessionSettingsEntry>(), entry => entry.relatedTemplate.identifier == "_base_skip_intro_tasks");
			skip.uiCheckmark.toggle.isOn = true;
			// The entry's change handler is called directly after the toggle is set.
			skip.onValueChange_checkmark();
			frame.onClick_startGame();
			started = true;
		}
		// Samples only once the menu is gone and the client character exists, on frames divisible
		// by 200.
		if (started && menu == null && Time.frameCount % 200 == 0 && GameRoot.getClientCharacter() != null)
		{
			// The research frame is opened before each sample, so the printed state shows whether
			// it is open.
			ResearchFrameManager.showFrame();
			// "character True" is written literally, since the condition already required the
			// character. Tasks count as done when no current tasks are returned.
			Console.WriteLine("NEWWORLD: world " + GameRoot.getWorldName() + " seed " + GameRoot.getMapSeed() + " tick " + GameRoot.LastProcessedLockstepTickId
				+ " character True render character " + (GameRoot.getClientRenderCharacter() != null) + " tasks done " + (TaskSystem.getCurrentTasks() == null)
				+ " research frame " + ResearchFrameManager.isActive());
		}
	}

	// once the character has joined: forward for a second, the tablet key four times, a colour chosen and applied in the skin selection frame
	void Play()
	{
		GameRoot root = FindObjectOfType<GameRoot>();
		RenderCharacter character = root != null ? GameRoot.getClientRenderCharacter() : null;
		if (character == null) return;
		if (joined < 0) { joined = Time.frameCount; Console.WriteLine("NEWWORLD: joined"); }
		int frame = Time.frameCount - joined;
		if (frame == 100) before = character.transform.position;
		// The forward key is pressed on each of the 60 frames from offset 100 to 159, then
		// released at 160.
		if (frame >= 100 && frame < 160) character.inputProxy.queryKeyDown((int)InputProxy.eKey.FORWARD);
		if (frame == 160)
		{
			character.inputProxy.queryKeyUp((int)InputProxy.eKey.FORWARD);
			Vector3 moved = character.transform.position - before;
			// Measures only the horizontal part of the movement, in x and z.
			Console.WriteLine("NEWWORLD: moved forward " + new Vector2(moved.x, moved.z).magnitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		// Toggles at offsets 200, 260, 320 and 380 through GameRoot's private key handler.
		if (frame >= 200 && frame <= 380 && frame % 60 == 20)
			typeof(GameRoot).GetMethod("keyHandler_toggleTablet", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(root, null);
		// Reads at 230, 290, 350 and 410, each 30 frames after a toggle, and prints the joined
		// readings after the fourth.
		if (frame >= 230 && frame <= 410 && frame % 60 == 50)
		{
			var tabletObject = (Component)typeof(GameRoot).GetField("handheldTabletBaseGO", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(root);
			tablet += (tablet == "" ? "" : ", ") + "mode " + GameRoot.getClientCharacter().clientData.getEquipmentMode() + " shown " + tabletObject.gameObject.activeInHierarchy;
			if (frame == 410) Console.WriteLine("NEWWORLD: tablet " + tablet);
		}
		if (frame == 420)
		{
			SkinSelectionFrame.showFrame();
			// Chooses colour variant 1 and applies it through the frame's private singleton.
			SkinSelectionFrame.onColorVariantClickCB(1);
			((SkinSelectionFrame)typeof(SkinSelectionFrame).GetField("singleton", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).onClick_applySkin();
		}
		if (frame == 480)
		{
			Character owner = GameRoot.getClientCharacter();
			// At offset 480, reads back the skin worn in the character skin group and its colour
			// tint.
			SkinTemplate skin = owner.getSkinTemplateForSkinGroup(ItemTemplateManager.getSkinGroupTemplate("_base_skin_group_character"));
			Console.WriteLine("NEWWORLD: skin " + skin.identifier + " colour " + owner.getColorTintForSkinTemplate(skin));
		}
		if (frame == 500)
		{
			// worn: a skin whose entitlement is locked, in its third colour, which the default skin lacks; the frame opens, and the group is
			// clicked, on the default skin in the colour chosen for it
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			SkinGroupTemplate group = ItemTemplateManager.getSkinGroupTemplate("_base_skin_group_character");
			SkinTemplate locked = ScriptableObject.CreateInstance<SkinTemplate>();
			// An extra skin, id 99, with its own new entitlement and three colour variations, is
			// put into the skin table. It is selected for the group in colour index 2.
			locked.id = 99; locked.relatedSkinGroupTemplate = group; locked.relatedEntitlement = ScriptableObject.CreateInstance<Entitlement>(); locked.array_skinColorVariations = new SkinColorVariation[3];
			((System.Collections.Generic.Dictionary<ulong, SkinTemplate>)typeof(ItemTemplateManager).GetField("dict_skins", flags).GetValue(null))[99] = locked;
			((System.Collections.Generic.Dictionary<ulong, ulong>)typeof(Character).GetField("dict_selectedSkinPerSkinGroup", flags).GetValue(GameRoot.getClientCharacter()))[group.id] = 99;
			((System.Collections.Generic.Dictionary<ulong, uint>)typeof(Character).GetField("dict_selectedSkinColorPerSkin", flags).GetValue(GameRoot.getClientCharacter()))[99] = 2;
			var skinFrame = (SkinSelectionFrame)typeof(SkinSelectionFrame).GetField("singleton", flags).GetValue(null);
			string shown = "";
			// The frame is opened twice: first by showing it, then by clicking the group.
			foreach (bool groupClick in new[] { false, true })
			{
				// Each opening starts from a hidden frame with no selected skin entry; the group
				// click also starts with no selected group button.
				SkinSelectionFrame.hideFrame();
				typeof(SkinSelectionFrame).GetField("currentlySelectedSkinEntry", flags).SetValue(skinFrame, null);
				if (groupClick) typeof(SkinSelectionFrame).GetField("currentlySelectedGroupButton", flags).SetValue(skinFrame, null);
				if (groupClick) SkinSelectionFrame.onGroupButtonClickCB(group); else SkinSelectionFrame.showFrame();
				// The selected colour entry is the one the frame chose on opening; the fact
				// expects the default skin in colour 1 both times.
				var colour = (SkinColorVariationEntry)typeof(SkinSelectionFrame).GetField("currentlySelectedSkinColorEntry", flags).GetValue(skinFrame);
				shown += (groupClick ? ", group click " : "opened ") + colour.relatedSkinTemplate.identifier + " colour " + colour.relatedColorVariationArrayIdx;
			}
			Console.WriteLine("NEWWORLD: locked skin " + shown);
		}
	}
}
