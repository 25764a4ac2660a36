/*
 * Marks conveyor belts near the player that are wired wrongly, by placing a warning object over
 * each one. Every render update it finds the buildings within 8 units of the character and checks
 * each conveyor in two ways. The first check looks at how a belt without a loader lines up with a
 * belt that has one. The second check looks for a missing loader where a belt meets a building
 * that uses loaders. Indicators are kept in a dictionary keyed by entity id. Each frame every
 * existing indicator is first marked for removal, and a conveyor that still has a fault takes its
 * id back off that list. Whatever stays on the list is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

// Visualizes conveyor errors for the player
public class WorldHighlighterSystem
{
	
	/// <summary>
	/// Runs as a per-frame mark-and-sweep. It fills the query list, seeds the removal lists with
	/// every current key, lets the two process methods confirm which conveyors still have faults,
	/// and then destroys the indicators nobody confirmed.
	/// </summary>
	public void renderUpdate()
	{
		// Query buildings in player area
		AABB3D characterArea = ObjectPoolManager.aabb3ds.getObject();
		// The pooled AABB is only needed for the query below, so it goes back to the pool right
		// after.
		GameRoot.setClientCharacterAreaAABB(radius: 8, aabb: characterArea);
		// removeDuplicates keeps a building that sits in several quadtree cells from being
		// checked, and confirmed, more than once.
		StreamingSystem.getBuildableObjectGOQuadtreeArray().queryAABB3D(aabb: characterArea, list_queryResult: list_queryResult_characterWorldHighlighter, removeDuplicates: true);
		ObjectPoolManager.aabb3ds.returnObject(characterArea);
		
		// Reset to-remove lists
		list_worldHighlightersToRemove.Clear();
		// Every live indicator starts as a removal candidate; ensureIndicatorExists removes the id
		// again for any conveyor that still shows the fault this frame.
		foreach (KeyValuePair<ulong, GameObject> kvp in dict_worldHighlighters)
		{
			list_worldHighlightersToRemove.Add(kvp.Key);
		}
		list_worldHighlightersToRemove_requiresLoader.Clear();
		foreach (KeyValuePair<ulong, GameObject> kvp in dict_worldHighlighters_requiresLoader)
		{
			list_worldHighlightersToRemove_requiresLoader.Add(kvp.Key);
		}
		
		// Check for invalid connections
		foreach (BuildableObjectGO buildableObjectGO in list_queryResult_characterWorldHighlighter)
		{
			processInvalidBeltConnections(buildableObjectGO);
			processRequriesLoader(buildableObjectGO);
		}
		// The list is shared across frames and filled by the query, so it is emptied here before
		// the next call.
		list_queryResult_characterWorldHighlighter.Clear();
		
		// Ids still listed belong to conveyors that left the query area or no longer fail either
		// check, so their indicators are destroyed.
		foreach (ulong ceID in list_worldHighlightersToRemove)
		{
			if (dict_worldHighlighters.TryGetValue(ceID, out GameObject indicator))
			{
				UnityEngine.Object.Destroy(indicator);
				dict_worldHighlighters.Remove(ceID);
			}
		}
		list_worldHighlightersToRemove.Clear();
		
		foreach (ulong ceID in list_worldHighlightersToRemove_requiresLoader)
		{
			if (dict_worldHighlighters_requiresLoader.TryGetValue(ceID, out GameObject indicator))
			{
				UnityEngine.Object.Destroy(indicator);
				dict_worldHighlighters_requiresLoader.Remove(ceID);
			}
		}
		list_worldHighlightersToRemove_requiresLoader.Clear();
	}
	
	// Query blank conveyors near the player
	// Check if the output target is either a conveyor or null
	//		Check if the target conveyor has an entity loader
	//			Check if the starting positions of the source and target line up
	//				assert the source conveyor has an entity loader
	//					If not, visualize the error
	private void processInvalidBeltConnections(BuildableObjectGO buildableObjectGO)
	{
		if (buildableObjectGO is ConveyorGO conveyorGO)
		{
			ConveyorEntityNativeData srcData = new ConveyorEntityNativeData();
			// A result of 0 means no native data was found for the entity, and the conveyor is
			// skipped.
			if (ConveyorEntityNativeData.conveyorEntity_queryNativeData(conveyorGO.relatedEntityId, ref srcData) == 0)
			{
				return;
			}
			
			// Looks up whatever building occupies the cell this belt outputs into; an empty cell
			// gives no error.
			BuildableObjectGO targetGO = StreamingSystem.getBuildableObjectGOQuadtreeArray().queryPointXYZ(srcData.outputTargetPos);
			if (targetGO == null)
			{
				return;
			}
			
			if (targetGO is ConveyorGO targetConveyorGO)
			{
				ConveyorEntityNativeData dstData = new ConveyorEntityNativeData();
				if (ConveyorEntityNativeData.conveyorEntity_queryNativeData(targetConveyorGO.relatedEntityId, ref dstData) == 0)
				{
					return;
				}
				// Only a target belt that has a loader can produce this error.
				if (dstData.hasEntityLoader == 0)
				{
					return;
				}
				// Ignore if it's two curves that are connected in a foreach loop
				if (srcData.outputTargetPos == dstData.outputOriginPos && dstData.outputTargetPos == srcData.outputOriginPos)
				{
					return;
				}
				if (srcData.hasEntityLoader != 0)
				{
					return;
				}
				// Both belts exist, only the target has a loader, and the source's output origin
				// is not the target's rotated input origin, so a type 0 indicator is shown.
				if (srcData.outputOriginPos != dstData.inputOriginAfterRotation)
				{
					ensureIndicatorExists(srcData, conveyorGO, type: 0);
				}
			}
		}
	}
	
	/// <summary>
	/// Flags a conveyor that has no loader but feeds into, or is fed by, a building that allows
	/// loaders. The flag is raised when the building has no port of the right direction at the
	/// shared cell.
	/// </summary>
	private void processRequriesLoader(BuildableObjectGO buildableObjectGO)
	{
		if (buildableObjectGO is ConveyorGO conveyorGO)
		{
			ConveyorEntityNativeData srcData = new ConveyorEntityNativeData();
			if (ConveyorEntityNativeData.conveyorEntity_queryNativeData(conveyorGO.relatedEntityId, ref srcData) == 0)
			{
				return;
			}
			if (srcData.hasEntityLoader != 0)
			{
				return;
			}
			
			BuildableObjectGO targetGO = StreamingSystem.getBuildableObjectGOQuadtreeArray().queryPointXYZ(srcData.outputTargetPos);
			// Targets with no template, or whose template sets disableLoaders, are not checked
			// here.
			if (targetGO != null && targetGO.template != null && !targetGO.template.disableLoaders)
			{
				bool targetIsInput = false;
				if (targetGO.template.hasConveyorConnectionManager)
				{
					// Each input port's local point is turned into a world cell using the target's
					// AABB and orientation, then compared with the cell the belt outputs into.
					foreach (BuildableObjectTemplate.ModularBuildingConveyorConnectionData conData in targetGO.template.ccm_connectionData)
					{
						if (!conData.isInput)
						{
							continue;
						}
						Vector3Int pos = BuildableEntity.getWorldPositionByLocalOffset(targetGO.template, targetGO.aabb, conData.localConnectionPoint, targetGO.buildOrientation, targetGO.transform.rotation);
						if (pos == (Vector3Int)srcData.outputTargetPos)
						{
							targetIsInput = true;
							break;
						}
					}
				}
				
				// No input port matched, which also happens when the template has no connection
				// manager. The type 1 indicator is placed and the method returns early, so the
				// origin check cannot add a second request.
				if (targetIsInput == false)
				{
					ensureIndicatorExists(srcData, conveyorGO, type: 1);
					return;
				}
			}
			BuildableObjectGO originGO = StreamingSystem.getBuildableObjectGOQuadtreeArray().queryPointXYZ(srcData.inputOriginAfterRotation);
			if (originGO != null && originGO.template != null && !originGO.template.disableLoaders)
			{
				// Curved belts skip the origin-side check.
				if (srcData.isCurve == 1)
				{
					return;
				}
				bool originIsOutput = false;
				if (originGO.template.hasConveyorConnectionManager)
				{
					foreach (BuildableObjectTemplate.ModularBuildingConveyorConnectionData conData in originGO.template.ccm_connectionData)
					{
						// On the origin side only output ports count, mirroring the input-port
						// scan above.
						if (conData.isInput == true)
						{
							continue;
						}
						Vector3Int pos = BuildableEntity.getWorldPositionByLocalOffset(originGO.template, originGO.aabb, conData.localConnectionPoint, originGO.buildOrientation, originGO.transform.rotation);
						if (pos == (Vector3Int)srcData.inputOriginAfterRotation)
						{
							originIsOutput = true;
							break;
						}
					}
				}
				
				if (originIsOutput == false)
				{
					ensureIndicatorExists(srcData, conveyorGO, type: 1);
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps at most one indicator per conveyor entity, whatever its type. When one already exists
	/// it is only kept alive, and its type is not changed even if a different check confirmed it.
	/// </summary>
	private void ensureIndicatorExists(ConveyorEntityNativeData ceData, ConveyorGO ce, int type)
	{
		if (dict_worldHighlighters.ContainsKey(ce.relatedEntityId) == false)
		{
			// Create error indicator
			GameObject indicator = UnityEngine.Object.Instantiate(type == 0 ? ResourceDB.beltErrorIndicator : ResourceDB.beltErrorIndicator_loaderRequired);
			
			if (type == 1)
			{
				// The localized text has the hotkey string for opening the info database put in
				// place of {0}.
				indicator.GetComponent<WorldSpaceCanvasRotator>().uiText.setText(PoMgr._po("POT_TXT_BELT_ERROR_INDICATOR_LOADER", "!\nLOADER\nREQUIRED\n<size=50>See InfoDB, Automation for help.\nPress {0} to open InfoDB.</size>", GameRoot.getHotkeyStringFromAction("Toggle Info Database")));
			}
			
			// Move indicator to position
			if (ce.template.conveyor_isSlope)
			{
				indicator.GetComponent<WorldSpaceCanvasRotator>().setSlopeType(ce.buildOrientation);
				// posY is the tilt around the X axis in degrees, 116 by default. When
				// lastSetConveyorType is 4 it becomes 64 and the indicator is raised by 0.5.
				float posY = 116f;
				if (ce.lastSetConveyorType == 4)
				{
					indicator.transform.position = (Vector3)ceData.outputOriginPos + new Vector3(0.5f, 0.5f + 0.05f, 0.5f);
					posY = 64;
				}
				else
				{
					indicator.transform.position = (Vector3)ceData.outputOriginPos + new Vector3(0.5f, 0.05f, 0.5f);
				}
				// The yaw follows the build orientation: zNeg 0, zPos 180, xPos 270, xNeg 90
				// degrees.
				if (ce.buildOrientation == BuildingManager.BuildOrientation.zNeg)
				{
					indicator.transform.rotation = Quaternion.Euler(posY, 0, 0);
				}
				else if (ce.buildOrientation == BuildingManager.BuildOrientation.zPos)
				{
					indicator.transform.rotation = Quaternion.Euler(posY, 180, 0);
				}
				else if (ce.buildOrientation == BuildingManager.BuildOrientation.xPos)
				{
					indicator.transform.rotation = Quaternion.Euler(posY, 270, 0);
				}
				else if (ce.buildOrientation == BuildingManager.BuildOrientation.xNeg)
				{
					indicator.transform.rotation = Quaternion.Euler(posY, 90, 0);
				}
			}
			else
			{
				// Flat belts get the indicator at the centre of the output origin cell, 0.255
				// above its base.
				indicator.transform.position = (Vector3)ceData.outputOriginPos + new Vector3(0.5f, 0.255f, 0.5f);
			}
			
			dict_worldHighlighters.Add(ce.relatedEntityId, indicator);
		}
		else
		{
			// Taking the id off the removal list keeps this indicator alive through the sweep at
			// the end of renderUpdate.
			list_worldHighlightersToRemove.Remove(ce.relatedEntityId);
		}
	}
	
	/// <summary>
	/// Reused buffer for the quadtree query results, emptied after every frame.
	/// </summary>
	private List<BuildableObjectGO> list_queryResult_characterWorldHighlighter = new List<BuildableObjectGO>();
	
	/// <summary>
	/// Active indicators keyed by conveyor entity id; both indicator types are stored here.
	/// </summary>
	private Dictionary<ulong, GameObject> dict_worldHighlighters = new Dictionary<ulong, GameObject>();
	private Dictionary<ulong, GameObject> dict_worldHighlighters_requiresLoader = new Dictionary<ulong, GameObject>();
	/// <summary>
	/// Ids seeded from the dictionary each frame; ids still listed after processing are destroyed.
	/// </summary>
	private List<ulong> list_worldHighlightersToRemove = new List<ulong>();
	private List<ulong> list_worldHighlightersToRemove_requiresLoader = new List<ulong>();
}
