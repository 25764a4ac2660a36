/*
 * Drives the map's waypoint panel through a single instance; most static methods dereference the
 * singleton without a check, so Awake must run before them. Init builds one row of color swatches
 * per container, one swatch per configured hex code, and tracks the selected swatch per container,
 * using the container index as the frame mode. Only the EDIT container's swatches can be looked up
 * by hex code. Opening the edit frame closes the removal confirmation and vice versa, so at most
 * one modification window shows. Removal is queued as a lockstep event, not applied here.
 */
using PDX.SDK;
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaypointFrameManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake. getColorHexCodes and getWaypointFrame return null while it is unset; the other
    /// static methods need it set.
    /// </summary>
    static WaypointFrameManager singleton;

    public WaypointFrame mainFrame;
    public WaypointEditFrame inputFrame;
    public GameObject removeWaypointConfirmationFrame;
	/// <summary>
	/// Each container's index doubles as the frame mode that its selection is stored under.
	/// </summary>
	public GameObject[] colorSelectionContainer;
    /// <summary>
    /// Every hex code becomes a swatch in every container, and the first one is each container's
    /// default selection.
    /// </summary>
    public string[]     colorSelectionEntriesColorHexCode;

    List<WaypointColorSelectionEntry> list_colorSelectionEntriesForEdit = new List<WaypointColorSelectionEntry>();
    
#region DATA_ACCESS
    /// <summary>
    /// Cleared on cancel and after a removal has been queued successfully.
    /// </summary>
    WaypointEntry                       waypointEntryToRemove;                              // Selected Waypoint for removal
    /// <summary>
    /// Its length equals the container count; slot i holds the highlighted swatch for mode i, or
    /// null when no hex codes are configured.
    /// </summary>
    WaypointColorSelectionEntry[]       currentlySelectedColorEntry;                        // Selected Waypoint Color (three modes)
#endregion

    //---------------------------------------------------------------------

    public void Awake()
    {
        singleton = this;
        Init();
    }

    /// <summary>
    /// Initializes the frame with all its sub-components.
    /// </summary>
    public static void Init()
    {
		// Running Init a second time would add a second set of swatches to every container and to
		// the edit list.
		singleton.currentlySelectedColorEntry =  new WaypointColorSelectionEntry[singleton.colorSelectionContainer.Length];

        // Create all color entries per container and initialize them:
        for (int containerId = 0; containerId < singleton.colorSelectionContainer.Length; containerId++)
        {
            // Position of the hex code in the configured list; only position 0 starts highlighted.
            // Example: 3 containers and 8 hex codes yield 24 swatches, with 8 of them in the edit
            // list and 3 defaults.
            int index = 0;
            foreach (var hexCode in singleton.colorSelectionEntriesColorHexCode)
            {
                var colorSelectionEntryGameObject = GameObject.Instantiate( ResourceDB.ui_waypointColorSelectionEntry, singleton.colorSelectionContainer[ containerId ].transform );
                var colorSelectionEntry =  colorSelectionEntryGameObject.GetComponent<WaypointColorSelectionEntry>();
                colorSelectionEntry.init( containerId, hexCode );
                // Only swatches from the EDIT container are registered for hex-code lookup, so
                // other modes cannot be set by color string.
                if ( containerId == (int)WaypointEditFrame.eFrameMode.EDIT )
                {
                    singleton.list_colorSelectionEntriesForEdit.Add( colorSelectionEntry );
                }
                
                // Highlight first one (Default!):
                if ( index == 0 )
                {
                    colorSelectionEntry.toggleHighlighter( true );
                    singleton.currentlySelectedColorEntry[ containerId ] = colorSelectionEntry;
                }
                else
                {
                    colorSelectionEntry.toggleHighlighter( false );
                }
                index++;
            }
        }

        singleton.gameObject.SetActive( false );
        singleton.inputFrame.gameObject.SetActive( false );
        hideRemoveWaypointConfirmation();
    }

    public static string[] getColorHexCodes()
    {
        if ( singleton != null )
        {
            return singleton.colorSelectionEntriesColorHexCode;
        }
        return null;
    }

    //---------------------------------------------------------------------

    /// <summary>
    /// Show or hide subframe
    /// </summary>
    public static void toggleSubFrame()
    {
        // Ignored while the map is closed, so the panel only opens or closes while the map is
        // showing.
        if ( !MapFrame.isActive() )
        {
            return;
        }

        if ( !singleton.gameObject.activeSelf )
        {
            singleton.gameObject.SetActive( true );
            AudioManager.playUISoundEffect( ResourceDB.resourceLinker.audioClip_UIOpen );
        }
        else
        {
            // Closing the panel also closes the edit frame and the confirmation, so neither is
            // still open the next time the panel opens.
            singleton.gameObject.SetActive( false );
            singleton.inputFrame.gameObject.SetActive( false );
            hideRemoveWaypointConfirmation();
            AudioManager.playUISoundEffect( ResourceDB.resourceLinker.audioClip_UIClose );
        }

        MapFrame.RefreshIcons();
    }

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

    public static void showFrameExternalCoords( Vector3Int waypoint_coordinates )
    {
        // The confirmation is closed so that only one modification window is open once the edit
        // frame appears.
        hideRemoveWaypointConfirmation();
        singleton.inputFrame.showFrameExternalCoords( waypoint_coordinates );
    }

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	public static bool isActive()
	{
		return singleton.gameObject.activeSelf;
	}

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	public static bool isModificationWindowOpen()
    {
        // Uses activeInHierarchy, so both windows count as closed while the panel itself is
        // hidden, even if their own active flags are set.
        return singleton.inputFrame.gameObject.activeInHierarchy || singleton.removeWaypointConfirmationFrame.gameObject.activeInHierarchy;
    }

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

    public static void setNewColorSelection( WaypointColorSelectionEntry colorEntry )
    {
        // Unhighlights the mode's previous swatch, then highlights the new one; picking the
        // already selected swatch leaves it highlighted. The swatch's mode must be a valid
        // container index.
        singleton.currentlySelectedColorEntry[ colorEntry.mode ].toggleHighlighter( false );
        colorEntry.toggleHighlighter( true );
        singleton.currentlySelectedColorEntry[ colorEntry.mode ] = colorEntry;
    }

    public static void setColorSelectionForEditMode( string hexCode )
    {
        foreach ( WaypointColorSelectionEntry entry in singleton.list_colorSelectionEntriesForEdit )
        {
            // The first swatch with an exactly equal hex string wins; on no match the selection is
            // kept and an error is logged.
            if ( entry.colorHexCode == hexCode )
            {
                setNewColorSelection( entry );
                return;
            }
        }

        Debug.LogError( "WaypointFrameManager: Color does not exist: " + hexCode );
    }

    public static string getSelectedColorHexCode( int mode )
    {
        // Throws if mode is outside the container range; returns the first, default color until
        // another swatch is picked.
        return singleton.currentlySelectedColorEntry[ mode ].colorHexCode;
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------

	public static void setDisplayWaypointsCheckbox( bool newValue )
    {
        singleton.mainFrame.uiToggle_displayWorldWaypoints.isOn = newValue;
    }
    public static void setDisplayPlayerWaypointsCheckbox( bool newValue )
    {
        singleton.mainFrame.uiToggle_displayPlayerWaypoints.isOn = newValue;
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------

    public static void showRemoveWaypointConfirmation( WaypointEntry waypointEntry )
    {
        // The edit frame is hidden first so the confirmation is the only modification window open.
        singleton.inputFrame.gameObject.SetActive( false );
        singleton.removeWaypointConfirmationFrame.SetActive( true );
        singleton.waypointEntryToRemove = waypointEntry;
    }
    
    public static void showRemoveWaypointConfirmation( UInt64 waypointId )
    {
        showRemoveWaypointConfirmation( getWaypointEntryById( waypointId ) );
    }

    public static void hideRemoveWaypointConfirmation()
    {
        singleton.removeWaypointConfirmationFrame.SetActive( false );
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------
    // Interface for external components

    public static WaypointFrame getWaypointFrame()
    {
        if ( singleton == null )
        {
            return null;
        }
        return singleton.mainFrame;
    }

    public static void refreshWaypointAfterUpdate( Waypoint wp )
    {
        getWaypointEntryById( wp.id ).setData( wp );
    }

    public static void waypointDeletedCallback( Waypoint wp )
    {
        singleton.mainFrame.removeWaypointEntry( wp.id );
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------

    public void onClick_addNewWaypointPosition()
    {
        // Hide confirm window, cause it belongs to another waypoint now:
        hideRemoveWaypointConfirmation();
        // The new-waypoint modes pass 0 as the waypoint id; only editWaypoint passes a real id.
        inputFrame.showFrame( WaypointEditFrame.eFrameMode.NEW_FROM_PLAYER_POSITION, 0 );
    }
    
    public void onClick_addNewWaypointCoordinates()
    {
        // Hide confirm window, cause it belongs to another waypoint now:
        hideRemoveWaypointConfirmation();
        inputFrame.showFrame( WaypointEditFrame.eFrameMode.NEW_FROM_COORDINATES, 0 );
    }

    public static bool removeWaypoint( UInt64 waypointId )
    {
        // Nothing is removed here: the request is queued as a lockstep event keyed by the player's
        // username hash. The result is false only when no client character exists.
        Character player = GameRoot.getClientCharacter();
        if ( player == null )
        {
            return false;
        }

        GameRoot.addLockstepEvent( new Character.RemoveWaypointEvent( player.usernameHash, waypointId ) );

        return true;
    }

    public void onClick_confirmRemoveWaypoint()
    {
        // Unity's object truth test is false for null or a destroyed entry. If queueing fails, the
        // confirmation stays open with its entry.
        if ( waypointEntryToRemove )
        {
            if ( removeWaypoint( waypointEntryToRemove.waypointId ) )
            {
                removeWaypointConfirmationFrame.SetActive( false );
                waypointEntryToRemove = null;
            }
        }
    }
    public void onClick_cancelRemoveWaypoint()
    {
        hideRemoveWaypointConfirmation();
        waypointEntryToRemove = null;
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------

    public static void generateNewWaypointEntry( Waypoint waypoint )
    {
        singleton.mainFrame.generateNewWaypointEntry( waypoint );
    }

    public static void editWaypoint( UInt64 waypointId )
    {
        hideRemoveWaypointConfirmation();
        singleton.inputFrame.showFrame( WaypointEditFrame.eFrameMode.EDIT, waypointId );
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------

    public static WaypointEntry getWaypointEntryById( UInt64 id )
    {
        return singleton.mainFrame.getWaypointEntryById( id );
    }

    //---------------------------------------------------------------------
    //---------------------------------------------------------------------
    
    public static void parentMapFrameCloseCB()
    {
        // Called when the map closes: it closes the edit frame and confirmation but leaves the
        // panel's own active state as it was.
        singleton.inputFrame.gameObject.SetActive( false );
        hideRemoveWaypointConfirmation();
    }
}
