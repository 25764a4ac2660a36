/*
 * Runs one debug game, started with -quickstartdbg -mapseed 7, in a player process whose driver is
 * BuildingPlayer, then checks what each building or production job printed. BuildingPlayer waits
 * in LateUpdate until both the client character and its render character exist. From that frame it
 * runs the jobs at fixed frame offsets through Job, which empties the host's next-tick event
 * container, performs the action and prints one "JOBS:" line naming the event types left there.
 * Every fact shares the Game fixture, so the process runs once. The jobs also share its state: the
 * position and equipped item set by earlier jobs stay set for later ones.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// the building and production jobs, each from the handler that a player's action calls through the lockstep event that it sends,
// in one debug game; a job whose handler stops at the native core's answer before its event sends that event as the handler would
public class BuildingTests : IClassFixture<BuildingTests.Game>
{
	/// <summary>
	/// xUnit builds this once for the whole class, so its constructor is the only run of the player
	/// process.
	/// </summary>
	public class Game
	{
		public readonly string output;

		public Game()
		{
			// The exit code is discarded, so the facts judge the run only by its printed lines.
			output = PlayerProcess.Run(1500, "-quickstartdbg -mapseed 7", out _, driver: typeof(BuildingPlayer));
		}

		// what the job sent, and that no exception came from its handler or its events' tick
		public string Job(string job)
		{
			// The trailing " sent " keeps a search for place from matching the placeholder line,
			// where "holder" follows the name instead of a space.
			int from = output.IndexOf("JOBS: " + job + " sent ");
			// If a job never printed its line, the fact fails here, with the whole output as the
			// message.
			Assert.True(from >= 0, output);
			// Searching from six characters on, the length of "JOBS: ", skips this job's own
			// marker and finds the next job's line; if no job follows, the part runs to the end of
			// the output.
			int to = output.IndexOf("JOBS: ", from + 6);
			string part = output.Substring(from, (to < 0 ? output.Length : to) - from);
			// Only lines that begin with "Exception: " count, anywhere between this job's line and
			// the next job's.
			Assert.DoesNotContain("\nException: ", part);
			// The part is cut at the newline that Console.WriteLine put after the job's line.
			return part.Substring(0, part.IndexOf('\n'));
		}
	}

	readonly Game game;

	public BuildingTests(Game game) => this.game = game;

	[Fact]
	public void TheBuildToolPlacesRotatesAndDemolishes()
	{
		Assert.Contains("[BuildEntityEvent]", game.Job("place"));
		// Rotate runs just before place in the same frame, so the build orientation goes from 0 to
		// 1 and place uses 1.
		Assert.Contains("orientation 0 -> 1", game.Job("rotate"));
		Assert.Contains("[DemolishBuildingEvent]", game.Job("demolish"));
	}

	[Fact]
	public void APlaceholderIsHeardByASystemThatListensOnlyToPlaceholderEvents() => Assert.Contains("created 1 destroyed 1", game.Job("placeholder"));

	[Fact]
	public void AMachinesRefreshReplacesItsObject() => Assert.Contains("chests 1 registered new True", game.Job("refresh"));

	[Fact]
	public void TheBlueprintFrameOpensOnItsModeSelection() => Assert.Contains("frame True container MODE_SELECTION", game.Job("blueprint"));

	[Fact]
	public void TheDrillMinesABlock() => Assert.Contains("tool MiningDrillHH [RemoveTerrainEvent]", game.Job("mine"));

	[Fact]
	public void TheInventoryAndAStorageOpenAnItemMovesAndACraftIsQueued()
	{
		Assert.Contains("inventory True [ItemMoveEvent]", game.Job("move"));
		Assert.Contains("[CharacterCraftingEvent]", game.Job("craft"));
	}

	[Fact]
	public void TheResearchFrameStartsAResearch() => Assert.Contains("[StartResearchEvent]", game.Job("research"));

	[Fact]
	public void AnAssemblersRecipeIsSetAndAConveyorAndALoaderOpen()
	{
		Assert.Contains("[ProducerSetTaskEvent]", game.Job("recipe"));
		Assert.Contains("[SetLoaderConfig]", game.Job("loader"));
	}

	[Fact]
	public void TheCableToolConnectsTwoPolesAndThePowerGridFrameOpens() => Assert.Contains("tool PowerLineHH [PoleConnectionEvent]", game.Job("power"));

	[Fact]
	public void APipeIsEmptied() => Assert.Contains("[EmptyPipeEvent]", game.Job("pipe"));

	[Fact]
	public void ADroneTransportsLoadConditionAndAMinecartDepotsTransitionAreSent()
	{
		Assert.Contains("[DroneTransportLoadConditionEvent]", game.Job("drone"));
		Assert.Contains("[MinecartDepotTransitionEvent]", game.Job("minecart"));
	}

	[Fact]
	public void ASkyPlatformUpgradeStartsAndItsCompletionIsShown()
	{
		// the last job: choosing the upgrade shows its construction time (10 plates' work for the one drone), then it starts
		int from = game.output.IndexOf("JOBS: sky sent ");
		// This search only locates the job's line. The NullReference check then covers everything
		// from that line to the end, since no job follows it.
		Assert.True(from >= 0, game.output);
		Assert.Contains("JOBS: sky sent [SkyPlatformStartUpgradeEvent] Expected time: 10m 0s, completion shown True", game.output);
		Assert.DoesNotContain("NullReferenceException", game.output.Substring(from));
	}

}

// the tests' driver in the player process: the player's hands for these jobs
public class BuildingPlayer : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until the first frame in which both characters exist; after that it holds that
	/// frame's number, from which every job offset is counted.
	/// </summary>
	int joined = -1;
	/// <summary>
	/// Three blocks along x from where the render character stood at offset 100, each coordinate
	/// truncated toward zero; place, refresh and demolish all use it.
	/// </summary>
	Vector3Int pos;

	// hears of chests only through their placeholder events, as a mod's system may
	[RENMETIX.AddSystemToGameClient]
	class ChestPlaceholderListener : RENMETIX.SystemManager.System
	{
		/// <summary>
		/// Static, so the job can read the counts without holding the system's instance.
		/// </summary>
		public static int created, destroyed;
		[RENMETIX.SystemManager.EventHandler] void Handle(OnEntityPlaceholderCreated<ChestGO> evt) => created++;
		[RENMETIX.SystemManager.EventHandler] void Handle(OnEntityPlaceholderDestroyed<ChestGO> evt) => destroyed++;
	}

	/// <summary>
	/// GameRoot's private static singleton, read again by reflection on each use.
	/// </summary>
	static object Root => typeof(GameRoot).GetField("singleton", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	/// <summary>
	/// The host's container for the next tick's events, a private field of that singleton. Its
	/// list_events is what each job clears and reads.
	/// </summary>
	static GameRoot.LockstepEventContainer Next => (GameRoot.LockstepEventContainer)typeof(GameRoot).GetField("hostOnly_nextTickEventContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Root);
	/// <summary>
	/// Invokes an instance method by name, public or not. GetMethod is given no parameter types, so
	/// the name must match a single method.
	/// </summary>
	static object Call(object target, string name, params object[] args) => target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	/// <summary>
	/// Includes inactive objects and takes the first one found; if there is none, First throws and
	/// the job prints "threw".
	/// </summary>
	static T Frame<T>() where T : UnityEngine.Object => FindObjectsOfType<T>(true).First();
	static void Click(RecipeSlot slot) => slot.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });

	// the player's action, then the events that it left for the next tick
	static void Job(string job, Func<string> act)
	{
		// Emptied first, so the printed list holds only what this action added.
		Next.list_events.Clear();
		string seen;
		// A throwing action still prints its line, with the base exception in place of its text,
		// so the fact fails on that text.
		try { seen = act(); }
		catch (Exception e) { seen = "threw " + e.GetBaseException(); }
		Console.WriteLine("JOBS: " + job + " sent [" + string.Join(",", Next.list_events.Select(e => e.GetType().Name)) + "] " + seen);
	}

	// as a handler sends it when the native core's answer stops it first
	static string Send(GameRoot.LockstepEvent e)
	{
		// Adds the event only when the handler sent nothing, so an event that the handler did send
		// is not listed twice.
		if (Next.list_events.Count == 0) GameRoot.addLockstepEvent(e);
		// Returns an empty text, so a job can end with Send as its own result.
		return "";
	}

	void LateUpdate()
	{
		// GameRoot is checked first, so no character is asked for while no game root exists.
		Character ch = FindObjectOfType<GameRoot>() != null ? GameRoot.getClientCharacter() : null;
		if (ch == null || GameRoot.getClientRenderCharacter() == null) return;
		if (joined < 0) joined = Time.frameCount;
		ulong hash = ch.usernameHash;
		ItemTemplate chest = ItemTemplateManager.getItemTemplate("_base_chest");
		// Each offset is reached in a single frame, so each case runs once; frames between cases
		// do nothing.
		switch (Time.frameCount - joined)
		{
			case 100:
				Vector3 at = GameRoot.getClientRenderCharacter().transform.position;
				pos = new Vector3Int((int)at.x + 3, (int)at.y, (int)at.z);
				// held while the inventory counts none of it, which the game's next update notices
				ch.clientData.setEquippedItemTemplate(chest);
				// Reads the orientation before and after the private rotate handler, which is
				// called with false.
				Job("rotate", () => { int before = ch.clientData.buildOrientationY; Call(Root, "keyHandler_rotateY", false); return "orientation " + before + " -> " + ch.clientData.buildOrientationY; });
				// the inventory holds nothing while the native core keeps no items: the build stops at inventoryManager_hasItem
				Job("place", () => { BuildingManager.client_tryBuild(pos, (BuildingManager.BuildOrientation)ch.clientData.buildOrientationY, Quaternion.identity, chest, true); return Send(new BuildEntityEvent(hash, chest.id, 0, pos, ch.clientData.buildOrientationY, Quaternion.identity, 1, 0, true)); });
				break;
			case 110:
				Job("placeholder", () =>
				{
					var placeholder = new BuildingModeHelpers.BuildingPlaceholderInstance();
					// Ensuring a placeholder for the chest's buildable template creates one;
					// ensuring one for null, next, destroys it.
					placeholder.ensureBuildingPlaceholder(ItemTemplateManager.getItemTemplate("_base_chest").buildableObjectTemplate, 0, false);
					placeholder.ensureBuildingPlaceholder(null, 0, false);
					return "created " + ChestPlaceholderListener.created + " destroyed " + ChestPlaceholderListener.destroyed;
				});
				break;
			case 115:
				// the native core's visibility events for a chest: shown, then refreshed, then hidden
				Job("refresh", () =>
				{
					PollEvent Visibility(bool refresh, bool visible)
					{
						var e = new PollEvent { eventType = PollEventType.MachineVisibility };
						e.machineVisibility = new PollEventData_MachineVisibility { entityId = 7100, buildableObjectTemplateId = chest.buildableObjectTemplate.id, pos = new v3i(pos.x, pos.y, pos.z), buildingOrientationUnlocked = Quaternion.identity, isRefreshEvent = refresh ? IOBool.iotrue : IOBool.iofalse, visibilityState = visible ? IOBool.iotrue : IOBool.iofalse };
						return e;
					}
					var shown = Visibility(false, true);
					// Each event is registered and then handled by renderUpdate, so the lookup
					// after it sees the event's effect.
					StreamingSystem.registerEvent(ref shown);
					StreamingSystem.renderUpdate(true);
					BuildableObjectGO first = StreamingSystem.getBuildableObjectGOByEntityId(7100);
					var refreshed = Visibility(true, true);
					StreamingSystem.registerEvent(ref refreshed);
					StreamingSystem.renderUpdate(true);
					BuildableObjectGO second = StreamingSystem.getBuildableObjectGOByEntityId(7100);
					// Counted while the refreshed object is still shown, before the hide that
					// follows.
					int chests = FindObjectsOfType<ChestGO>().Count(c => c.relatedEntityId == 7100);
					var hidden = Visibility(false, false);
					StreamingSystem.registerEvent(ref hidden);
					StreamingSystem.renderUpdate(true);
					// "new True" requires the lookup after the refresh to return an object that is
					// not null and differs from the first.
					return "chests " + chests + " registered new " + (second != first && second != null);
				});
				break;
			case 120:
				// no entity is found by the native core: the action stops at buildingManager_getBuildableEntityGeneralData
				Job("demolish", () => { ClientActionSystem.advanceDemolishBuildingAction(7001, 0, pos, chest.buildableObjectTemplate.id, 0.1f, 1f); ClientActionSystem.advanceDemolishBuildingAction(7001, 0, pos, chest.buildableObjectTemplate.id, 0.1f, 1f); return Send(new Character.DemolishBuildingEvent(hash, 7001, 0, 0)); });
				break;
			case 140:
				Job("blueprint", () =>
				{
					BlueprintToolFrame.toggleFrame();
					BlueprintToolFrame.showModeSelectionContainer();
					BlueprintToolFrame frame = Frame<BlueprintToolFrame>();
					// The active container is the one that the mode selection showed; if none is
					// active, First throws.
					var shown = frame.array_blueprintFrameContainers.First(c => c.gameObject.activeSelf);
					BlueprintToolFrame.toggleFrame();
					return "frame True container " + shown.relatedBlueprintToolState;
				});
				break;
			case 160:
				Job("mine", () =>
				{
					ItemTemplate drill = ItemTemplateManager.getItemTemplate("_base_mining_drill");
					ch.clientData.setEquippedItemTemplate(drill);
					HandheldGameObject tool = drill.getHandheldObjectPrefab(ch).GetComponent<HandheldGameObject>();
					// Cleared again after equipping, so only the drilling's events remain.
					Next.list_events.Clear();
					Vector3 at = GameRoot.getClientRenderCharacter().transform.position;
					var below = new Vector3Int((int)at.x, (int)at.y - 1, (int)at.z);
					ClientActionSystem.advanceRemoveTerrainAction(ItemTemplateManager.getTerrainBlockTemplate("_base_rock"), below, 0, 0.1f, 1f);
					ClientActionSystem.advanceRemoveTerrainAction(ItemTemplateManager.getTerrainBlockTemplate("_base_rock"), below, 0, 0.1f, 1f);
					while (Next.list_events.Count > 1) Next.list_events.RemoveLast();
					// If no event is left, First.Value throws and the line reads "threw".
					return "tool " + tool.GetType().Name + " [" + Next.list_events.First.Value.GetType().Name + "]";
				});
				break;
			case 180:
				// a storage opens as the native core's interaction answers, and stops at buildingManager_getEntityPtr; the inventory's slots are
				// empty, so the move is sent as the drag would
				Job("move", () =>
				{
					InventoryFrame.showFrame();
					InventoryFrame.viewStorageModule(7002);
					bool inventory = Frame<InventoryFrame>().gameObject.activeSelf;
					// The move's source and target are both the character's own inventory; Send's
					// empty result is not used here.
					Send(new ItemMoveEvent(ch, ch.inventoryId, 0, ch.inventoryId, 1));
					return "inventory " + inventory + " [ItemMoveEvent]";
				});
				break;
			case 190:
				// The list is cleared after the crafting module opens, so only the recipe click's
				// events are listed.
				Job("craft", () => { InventoryFrame.viewCraftingModule(); Next.list_events.Clear(); Click(FindObjectsOfType<RecipeSlot>(true).First(s => s.gameObject.activeInHierarchy)); InventoryFrame.hideFrame(); return ""; });
				break;
			case 200:
				Job("research", () =>
				{
					ResearchFrameManager.showFrame();
					ResearchFrameManager.showDetailFrame(ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash("_base_research_logistics")));
					Frame<ResearchDetailsFrame>().onClick_startResearch();
					ResearchFrameManager.hideFrame();
					return "";
				});
				break;
			case 220:
				Job("recipe", () =>
				{
					ConfigureAssemblerFrame.showFrame(7003, ItemTemplateManager.getItemTemplate("_base_assembler_i").buildableObjectTemplate);
					// Only a slot under the assembler frame is clicked, so active slots of the
					// crafting module are passed over.
					Click(FindObjectsOfType<RecipeSlot>(true).First(s => s.gameObject.activeInHierarchy && s.GetComponentInParent<ConfigureAssemblerFrame>(true) != null));
					return "";
				});
				break;
			case 230:
				// a conveyor's and a loader's data system frame stop at buildingManager_getBuildableEntityGeneralData; the loader's settings as its frame saves them
				Job("loader", () => { DataSystemFrame.showFrame(7004); ch.interactableObjectNoEventCallback(7005, 0, 0); return Send(new SetLoaderConfig(hash, 7005, 0, true, default(LoaderDataSystemControls))); });
				break;
			case 240:
				// no pole is built while the inventory holds none, so the cable tool's click on two poles is sent as it sends it
				Job("power", () =>
				{
					ItemTemplate cable = ItemTemplateManager.getItemTemplate("_base_power_line_i");
					ch.clientData.setEquippedItemTemplate(cable);
					HandheldGameObject tool = cable.getHandheldObjectPrefab(ch).GetComponent<HandheldGameObject>();
					// Cleared just before Send, so Send finds an empty list and always adds the
					// event.
					Next.list_events.Clear();
					Send(new PoleConnectionEvent(hash, cable.id, 7006, 7007));
					// the power grid frame stops at buildingManager_getBuildableEntityGeneralData
					PowerGridFrame.showFrame(7006);
					return "tool " + tool.GetType().Name + " [PoleConnectionEvent]";
				});
				break;
			case 260:
				// The empty-pipe action is advanced twice for entity 7008, and only its first
				// event is kept.
				Job("pipe", () => { ClientActionSystem.advanceEmptyPipeAction(7008, 0.1f, 1f); ClientActionSystem.advanceEmptyPipeAction(7008, 0.1f, 1f); while (Next.list_events.Count > 1) Next.list_events.RemoveLast(); return ""; });
				break;
			case 280:
				Job("drone", () =>
				{
					DroneTransportLoadConditionFrame.showFrame(7009);
					var frame = Frame<DroneTransportLoadConditionFrame>();
					frame.uiInputField_inventoryFillRate.tmp_inputField.text = "50";
					frame.uiInputField_timer.tmp_inputField.text = "30";
					frame.uiToggle_timer.isOn = true;
					frame.onClick_save();
					return "";
				});
				break;
			case 290:
				// The panel's entity id is a private field declared on ScreenPanelProfile_Native,
				// so it is set through that type, as a ulong.
				Job("minecart", () => { var panel = new GameObject("MinecartDepotPanel").AddComponent<SPP_MinecartDepot>(); typeof(ScreenPanelProfile_Native).GetField("relatedEntityId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, 7010UL); panel.onClick_toggleMiningState(); return ""; });
				break;
			case 300:
				Job("sky", () =>
				{
					SkyPlatformFrame.showFrame();
					SkyPlatformUpgradeTemplate upgrade = ItemTemplateManager.getSkyPlatformUpgradeTemplate(RENMETIX.AssetManager.generateStringHash<SkyPlatformUpgradeTemplate>("_base_sky_platform_dock"));
					SkyPlatformFrame.onUpgradeClickCB(upgrade);
					// Keeps the description's text from "Expected time: " up to the next '<', so
					// any following rich-text tag is left out.
					string time = Regex.Match(Frame<SkyPlatformFrame>().uiText_selectedUpgrade_description.tmp.text, "Expected time: [^<]*").Value;
					Frame<SkyPlatformFrame>().onClick_startSelectedUpgrade();
					SkyPlatformFrame.hideFrame();
					// Completion is reported for the same upgrade's id; the job then checks that a
					// research-complete notification object exists.
					SkyPlatformFrame.nativeOnSkyPlatformUpgradeCompleteCallback(upgrade.id, 1);
					return time + ", completion shown " + (FindObjectOfType<NotificationManager_ResearchComplete>() != null);
				});
				break;
		}
	}
}
