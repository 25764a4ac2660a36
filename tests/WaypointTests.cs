using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WaypointTests
{
	// plays the player's part once the character has joined a new world: opens the map and its waypoint frame, then adds a waypoint
	// at typed coordinates, renames and recolours it, hides it and removes it through the frames' own handlers, and adds another from
	// the map's right-click menu; what each lockstep
	// event leaves behind is read back before and after the ticks that process it
	public class Hand : MonoBehaviour
	{
		bool done;
		int joined = -1;
		ulong waypointId;

		static WaypointEditFrame editFrame => FindObjectOfType<WaypointEditFrame>(true);
		static WaypointFrameManager manager => FindObjectOfType<WaypointFrameManager>(true);

		void LateUpdate()
		{
			if (Time.frameCount == 450) GlobalStateManager.startNewGame(false, 1234UL, "WaypointWorld", 77, false);
			Character player = GameRoot.getClientCharacter();
			if (player == null || done) return;
			if (joined < 0) joined = Time.frameCount;
			int step = Time.frameCount - joined;
			Waypoint waypoint = player.getWaypointById(waypointId);
			switch (step)
			{
				case 30:
					MapFrame.toggleFrame();
					MapFrame.getInstance().ToggleWaypointTab();
					Say("map " + MapFrame.isActive() + ", waypoints " + WaypointFrameManager.isActive());
					break;
				case 40:
					int before = player.dict_waypoints.Count;
					manager.onClick_addNewWaypointCoordinates();
					Type(editFrame.uiInput_x, "10");
					Type(editFrame.uiInput_y, "20");
					Type(editFrame.uiInput_z, "-30");
					Type(editFrame.uiInput_description, "Ore field");
					editFrame.onClick_confirm();
					Say("sent, waypoints " + (player.dict_waypoints.Count - before));
					break;
				case 60:
					waypoint = player.dict_waypoints.Values.Single(w => w.description == "Ore field");
					waypointId = waypoint.id;
					Say("added " + waypoint.waypointPosition + " " + waypoint.colorHexCode + ", entry " + (WaypointFrameManager.getWaypointEntryById(waypointId) != null) + ", marker " + Label(waypoint));
					WaypointFrameManager.editWaypoint(waypointId);
					Type(editFrame.uiInput_description, "Copper");
					WaypointFrameManager.setNewColorSelection(FindObjectsOfType<WaypointColorSelectionEntry>(true).First(e => e.mode == (int)WaypointEditFrame.eFrameMode.EDIT && e.colorHexCode == "#1E88E5"));
					editFrame.onClick_confirm();
					Say("sent, named " + waypoint.description);
					break;
				case 80:
					Say("edited " + waypoint.description + " " + waypoint.colorHexCode + ", marker " + Label(waypoint) + " " + ColorUtility.ToHtmlStringRGB(waypoint.uiMarker.uiImage_icon.color));
					WaypointFrameManager.getWaypointEntryById(waypointId).onToggle_visible(false);
					break;
				case 100:
					Say("visible " + waypoint.isVisible + ", marker shown " + waypoint.uiMarker.gameObject.activeSelf);
					WaypointFrameManager.getWaypointEntryById(waypointId).onClick_remove();
					manager.onClick_confirmRemoveWaypoint();
					Say("sent, still there " + (player.getWaypointById(waypointId) != null));
					break;
				case 120:
					Say("removed " + (waypoint == null) + ", entry " + (WaypointFrameManager.getWaypointEntryById(waypointId) != null));
					// the map's right-click menu: its add item opens the edit frame at the clicked block
					MapFrame.getInstance().AddWaypointCallback(new Vector3Int(-7, 50, 12));
					Type(editFrame.uiInput_description, "Lake");
					Say("clicked at " + editFrame.uiInput_x.tmp_inputField.text + " " + editFrame.uiInput_y.tmp_inputField.text + " " + editFrame.uiInput_z.tmp_inputField.text);
					editFrame.onClick_confirm();
					break;
				case 140:
					Say("added " + string.Join(", ", player.dict_waypoints.Values.Where(w => w.description == "Lake").Select(w => w.waypointPosition)));
					done = true;
					Application.Quit();
					break;
			}
		}

		static void Say(string line) => Console.WriteLine("WAYPOINT: " + line);

		static void Type(UIInputField input, string text) => input.tmp_inputField.text = text;

		// the marker's label, less the distance that it shows once it follows the waypoint
		static string Label(Waypoint waypoint) => waypoint.uiMarker.uiText_description.tmp.text.Split(" (")[0];
	}

	[Fact]
	public void WaypointFramesSendTheirLockstepEventsAndTheTicksApplyThem()
	{
		string output = PlayerProcess.Run(1200, "", out _, driver: typeof(Hand));
		var seen = output.Split('\n').Where(line => line.StartsWith("WAYPOINT: ")).Select(line => line.Substring("WAYPOINT: ".Length));

		Assert.Equal(new[]
		{
			"map True, waypoints True",
			// each frame only sends its event: the waypoint changes when the tick processes it
			"sent, waypoints 0",
			"added (10, 20, -30) #BBBBBB, entry True, marker Ore field",
			"sent, named Ore field",
			"edited Copper #1E88E5, marker Copper 1E88E5",
			"visible False, marker shown False",
			"sent, still there True",
			"removed True, entry False",
			"clicked at -7 50 12",
			"added (-7, 50, 12)",
		}, seen);
	}
}
