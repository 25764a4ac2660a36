/*
 * Computes where a new assembly-line object should be placed so that it connects to this existing
 * one. First it picks which connector of this object to snap to, input or output, and the
 * orientation the new object should take. Then it finds the matching connector on the new object's
 * template and offsets this object's anchor so the two meet. The result is returned through ref
 * parameters together with a success flag.
 */
using UnityEngine;

public class AL_ObjectGO : BuildableObjectGO
{
	/// <summary>
	/// Returns false only when there is no template, or when placing a Start against a Start.
	/// Otherwise out_targetCube and out_buildOrientationY receive the snapped anchor and Y
	/// orientation. For unlisted template types, ownOffset stays zero, snapToOutput stays true and
	/// the caller's orientation is kept.
	/// </summary>
	public bool populateCSM(Vector3 hitPoint, Vector3 hitColliderNormal, ref Vector3Int out_targetCube, ref BuildingManager.BuildOrientation out_buildOrientationY, BuildableObjectTemplate alObjectToAlignBoT)
	{
		if (template == null)
		{
			return false;
		}
		bool snapToOutput = true;
		Vector3Int ownOffset = Vector3Int.zero;
		if (template.type == BuildableObjectTemplate.BuildableObjectType.AL_Start)
		{
			// A Start only has an output, so it always snaps there. out_buildOrientationY is set
			// before the Start-on-Start check, so the caller sees it changed even when false is
			// returned.
			ownOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, aabb.wx, aabb.wy, aabb.wz, (int)buildOrientation, template.al_start_localOffset_outputTarget);
			snapToOutput = true;
			out_buildOrientationY = buildOrientation;
			if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Start)
			{
				return false;
			}
		}
		else if (template.type == BuildableObjectTemplate.BuildableObjectType.AL_Producer)
		{
			Vector3Int inputOriginPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_producer_localOffset_inputOrigin, buildOrientation, base.transform.rotation);
			Vector3Int outputTargetPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_producer_localOffset_outputTarget, buildOrientation, base.transform.rotation);
			// Picks the connector closest to the hit point, measured from each connector cell's
			// centre.
			float distanceToInput = Vector3.Distance((Vector3)inputOriginPos + new Vector3(0.5f, 0.5f, 0.5f), hitPoint);
			float distanceToOutput = Vector3.Distance((Vector3)outputTargetPos + new Vector3(0.5f, 0.5f, 0.5f), hitPoint);
			if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Start)
			{
				// Placing a Start forces the input to win. For example, an input distance of 1.5
				// makes the output distance 150. Only a hit exactly at the input centre (0 < 0 is
				// false) still selects the output.
				distanceToOutput = distanceToInput * 100f;
			}
			if (distanceToInput < distanceToOutput)
			{
				ownOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, aabb.wx, aabb.wy, aabb.wz, (int)buildOrientation, template.al_producer_localOffset_inputOrigin);
				snapToOutput = false;
			}
			else
			{
				ownOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, aabb.wx, aabb.wy, aabb.wz, (int)buildOrientation, template.al_producer_localOffset_outputTarget);
				snapToOutput = true;
			}
			out_buildOrientationY = buildOrientation;
		}
		else if (template.type == BuildableObjectTemplate.BuildableObjectType.AL_EndConsumer)
		{
			// An end consumer only has an input, so it always snaps there.
			ownOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, aabb.wx, aabb.wy, aabb.wz, (int)buildOrientation, template.al_endConsumer_localOffset_inputOrigin);
			snapToOutput = false;
			out_buildOrientationY = buildOrientation;
		}
		else if (template.type == BuildableObjectTemplate.BuildableObjectType.AL_Rail)
		{
			Vector3Int inputOriginPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_rail_localOffset_inputOrigin, buildOrientation, base.transform.rotation);
			Vector3Int outputTargetPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_rail_localOffset_outputTarget, buildOrientation, base.transform.rotation);
			float distanceToInput = Vector3.Distance((Vector3)inputOriginPos + new Vector3(0.5f, 0.5f, 0.5f), hitPoint);
			float distanceToOutput = Vector3.Distance((Vector3)outputTargetPos + new Vector3(0.5f, 0.5f, 0.5f), hitPoint);
			if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Start)
			{
				distanceToOutput = distanceToInput * 100f;
			}
			if (distanceToInput < distanceToOutput)
			{
				ownOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, aabb.wx, aabb.wy, aabb.wz, (int)buildOrientation, template.al_rail_localOffset_inputOrigin);
				snapToOutput = false;
			}
			else
			{
				ownOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, aabb.wx, aabb.wy, aabb.wz, (int)buildOrientation, template.al_rail_localOffset_outputTarget);
				snapToOutput = true;
			}
			// Snapping to a rail's output adds the template's orientation modifier, wrapped into
			// 0..3. For example, orientation 3 plus modifier 2 gives 5, and 5 % 4 = 1; a result of
			// -1 becomes 3.
			out_buildOrientationY = (BuildingManager.BuildOrientation)((int)buildOrientation + (snapToOutput ? template.al_rail_csm_outputOrientationModifier : 0));
			if ((int)out_buildOrientationY > 3)
			{
				out_buildOrientationY = (BuildingManager.BuildOrientation)((int)out_buildOrientationY % 4);
			}
			if ((int)out_buildOrientationY < 0)
			{
				out_buildOrientationY = (BuildingManager.BuildOrientation)((int)out_buildOrientationY + 4);
			}
		}
		// alignOffset is the new object's matching connector relative to its own anchor. It stays
		// zero for combinations not handled below, for example snapping to an output with an end
		// consumer.
		Vector3Int alignOffset = Vector3Int.zero;
		if (snapToOutput)
		{
			// When snapping to this object's output, the new object must present its input target
			// cell there.
			if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Rail)
			{
				BuildingManager.getWidthFromOrientation(alObjectToAlignBoT.size, out_buildOrientationY, out var width, out var height, out var depth);
				alignOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, width, height, depth, (int)out_buildOrientationY, alObjectToAlignBoT.al_rail_localOffset_inputTarget);
			}
			else if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Producer)
			{
				BuildingManager.getWidthFromOrientation(alObjectToAlignBoT.size, out_buildOrientationY, out var width2, out var height2, out var depth2);
				alignOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, width2, height2, depth2, (int)out_buildOrientationY, alObjectToAlignBoT.al_producer_localOffset_inputTarget);
			}
		}
		else if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Rail)
		{
			// When snapping to this object's input, the new rail's orientation is reduced by its
			// modifier, undoing the turn its output applies. The wrap order here is the reverse of
			// the one above.
			out_buildOrientationY = (BuildingManager.BuildOrientation)((int)out_buildOrientationY - alObjectToAlignBoT.al_rail_csm_outputOrientationModifier);
			if ((int)out_buildOrientationY < 0)
			{
				out_buildOrientationY = (BuildingManager.BuildOrientation)((int)out_buildOrientationY + 4);
			}
			if ((int)out_buildOrientationY > 3)
			{
				out_buildOrientationY = (BuildingManager.BuildOrientation)((int)out_buildOrientationY % 4);
			}
			// The template size is resolved for the chosen orientation so the connector offset is
			// rotated with the right dimensions.
			BuildingManager.getWidthFromOrientation(alObjectToAlignBoT.size, out_buildOrientationY, out var width3, out var height3, out var depth3);
			alignOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, width3, height3, depth3, (int)out_buildOrientationY, alObjectToAlignBoT.al_rail_localOffset_outputOrigin);
		}
		else if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Producer)
		{
			BuildingManager.getWidthFromOrientation(alObjectToAlignBoT.size, out_buildOrientationY, out var width4, out var height4, out var depth4);
			alignOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, width4, height4, depth4, (int)out_buildOrientationY, alObjectToAlignBoT.al_producer_localOffset_outputOrigin);
		}
		else if (alObjectToAlignBoT.type == BuildableObjectTemplate.BuildableObjectType.AL_Start)
		{
			BuildingManager.getWidthFromOrientation(alObjectToAlignBoT.size, out_buildOrientationY, out var width5, out var height5, out var depth5);
			alignOffset = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, width5, height5, depth5, (int)out_buildOrientationY, alObjectToAlignBoT.al_start_localOffset_outputOrigin);
		}
		// The new anchor places the new connector onto this connector. For example, anchor
		// (10,5,10), ownOffset (2,0,0) and alignOffset (0,0,1) give (12,5,9).
		Vector3Int delta = ownOffset - alignOffset;
		out_targetCube = aabb.anchorToV3I() + delta;
		// The hint is shown on every successful snap.
		GameRoot.setInfoText(PoMgr._po("CSM_AL_INFO_TEXT", "Assembly line auto-snap enabled, hold [Left Alt] to disable."));
		return true;
	}
}
