/*
 * Holds one map waypoint: its grid position, description, visibility and marker color, and
 * converts it to and from the savegame's WaypointData. Both the new-waypoint constructor and
 * initFromSavegame parse the hex code and fall back to grey on failure. UI is created by
 * generateUIElements and torn down by removeUIElements, which returns early when no marker exists.
 */
using static CubeSavegame;
using UnityEngine;

public class Waypoint
{
	public ulong id;
	public WaypointMarker uiMarker;

	public Vector3Int waypointPosition = Vector3Int.zero;

	public Color waypointMarkerColor;

	public string description = "";

	public bool isVisible = true;

	public string colorHexCode = "";

	public Waypoint(Vector3Int position, string description, string colorHexCode)
	{
		// Only new waypoints get a freshly generated entity id; loaded ones keep their saved id
		// through initFromSavegame.
		id = EntityManager.generateNewEntityId(38);
		this.waypointPosition = position;

		this.description = description;

		this.colorHexCode = colorHexCode;
		if (!string.IsNullOrEmpty(colorHexCode) && ColorUtility.TryParseHtmlString(colorHexCode, out waypointMarkerColor))
		{
			// The supplied hex code is in a valid format
		}
		else
		{
			// A null, empty or unparsable code gives grey at 187/255 per channel. The stored hex
			// is rewritten to match, so the fallback color is what gets saved.
			waypointMarkerColor = new Color(187.0f / 255f, 187.0f / 255f, 187.0f / 255f);
			this.colorHexCode = "#BBBBBB";
		}
	}

	public Waypoint (CharacterData.WaypointData data)
	{
		initFromSavegame(data);
	}

	public void generateUIElements()
	{
		WaypointFrameManager.generateNewWaypointEntry(this);
		uiMarker = GameObject.Instantiate(ResourceDB.ui_waypointMarker, GameRoot.getWorldWaypointCointainer().transform).GetComponent<WaypointMarker>();
		uiMarker.init(this);
	}

	public void removeUIElements()
	{
		if (uiMarker == null)
		{
			return;
		}

		GameObject.Destroy(uiMarker.gameObject);
		// Clearing the reference makes a repeated call return early instead of destroying twice.
		uiMarker = null;
	}

	public void initFromSavegame(CharacterData.WaypointData data)
	{
		this.id						  = (ulong)data.id;
		this.isVisible				  = data.isVisible;
		this.description		      = data.waypointDescription;
		this.waypointPosition.x		  = data.waypointPosition[0];
		this.waypointPosition.y		  = data.waypointPosition[1];
		this.waypointPosition.z		  = data.waypointPosition[2];

		colorHexCode = data.colorHexCode;
		if (!string.IsNullOrEmpty(colorHexCode) && ColorUtility.TryParseHtmlString(colorHexCode, out waypointMarkerColor))
		{
			// The supplied hex code is in a valid format
		}
		else
		{
			waypointMarkerColor = new Color(187.0f / 255f, 187.0f / 255f, 187.0f / 255f);
			colorHexCode = "#BBBBBB";
		}
	}

	/// <summary>
	/// The id round-trips through a long cast. Writing indices 0 to 2 assumes the new WaypointData
	/// already holds a three-entry position array.
	/// </summary>
	public CharacterData.WaypointData toSavegame()
	{
		CharacterData.WaypointData data = new CharacterData.WaypointData();
		data.id						    = (long)this.id;
		data.isVisible				    = this.isVisible;
		data.waypointDescription	    = this.description;
		data.waypointPosition[0]	    = this.waypointPosition.x;
		data.waypointPosition[1]	    = this.waypointPosition.y;
		data.waypointPosition[2]	    = this.waypointPosition.z;
		data.colorHexCode			    = this.colorHexCode;
		return data;
	}
}
