/*
 * Shows a data processor's selected operator and hints where data cables attach.
 * refreshOperatorMaterial swaps one submesh material by operator index. The placement placeholder,
 * and the placed object while a data cable is being handled, both pass a box and an orientation to
 * visualizeConnectionArrows, which draws an arrow just outside each of the template's data
 * connections.
 */
using UnityEngine;

public class DataProcessorGO : BuildableObjectGO
{
	public Material[] operatorMaterials = new Material[0];

	public MeshRenderer meshRenderer_operator;

	public int meshRenderer_operator_submeshIdx;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	public void refreshOperatorMaterial(byte operatorIdx)
	{
		// Indices past the end of operatorMaterials are ignored. Reading sharedMaterials returns a
		// copy, so the changed array has to be assigned back for the renderer to use it.
		if (operatorIdx < operatorMaterials.Length)
		{
			Material[] sharedMaterials = meshRenderer_operator.sharedMaterials;
			sharedMaterials[meshRenderer_operator_submeshIdx] = operatorMaterials[operatorIdx];
			meshRenderer_operator.sharedMaterials = sharedMaterials;
		}
	}

	public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode)
	{
		base.drawPlaceholderHelperGeometry(bot, worldBuildPos, placeholderSizeAfterRotation, buildOrientationY, orientationUnlocked, itemMode);
		// No entity exists yet, so the box is built from the build position and the size after
		// rotation instead of the object's own aabb.
		AABB3D bb = new AABB3D(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, placeholderSizeAfterRotation.x, placeholderSizeAfterRotation.y, placeholderSizeAfterRotation.z);
		visualizeConnectionArrows(bb, buildOrientationY, orientationUnlocked);
	}

	public override void _renderHelperGeometry(BuildableObjectTemplate triggeringItem)
	{
		if (triggeringItem != null && triggeringItem.type == BuildableObjectTemplate.BuildableObjectType.DataCable)
		{
			visualizeConnectionArrows(aabb, buildOrientation, base.transform.rotation);
		}
	}

	private void visualizeConnectionArrows(AABB3D aabbToUse, BuildingManager.BuildOrientation buildOrientationToUse, Quaternion unlockedOrientationToUse)
	{
		int num = 0;
		foreach (BuildableObjectTemplate.DataSystemConnection dsm_connection in template.dsm_connections)
		{
			// Steps one cell outward along the connector's face; for example, offset (0,0,0) with
			// xPos becomes (1,0,0). The arrow sits in that outside cell and faces away from the
			// connector cell.
			Vector3Int localOffset = dsm_connection.localOffset;
			switch (dsm_connection.connectorFlag)
			{
			case BuildableObjectTemplate.PipeConnectorFlags.xPos:
				localOffset.x++;
				break;
			case BuildableObjectTemplate.PipeConnectorFlags.xNeg:
				localOffset.x--;
				break;
			case BuildableObjectTemplate.PipeConnectorFlags.yPos:
				localOffset.y++;
				break;
			case BuildableObjectTemplate.PipeConnectorFlags.yNeg:
				localOffset.y--;
				break;
			case BuildableObjectTemplate.PipeConnectorFlags.zPos:
				localOffset.z++;
				break;
			case BuildableObjectTemplate.PipeConnectorFlags.zNeg:
				localOffset.z--;
				break;
			}
			Vector3Int worldPositionByLocalOffset = BuildableEntity.getWorldPositionByLocalOffset(template, aabbToUse, dsm_connection.localOffset, buildOrientationToUse, unlockedOrientationToUse);
			Vector3Int worldPositionByLocalOffset2 = BuildableEntity.getWorldPositionByLocalOffset(template, aabbToUse, localOffset, buildOrientationToUse, unlockedOrientationToUse);
			Quaternion quaternion = Quaternion.identity;
			quaternion = Quaternion.LookRotation(worldPositionByLocalOffset2 - worldPositionByLocalOffset, Vector3.up);
			// The first arrow gets an extra -90 degree yaw and every later one gets +90, so the
			// first turns the opposite way from the rest.
			if (num == 0)
			{
				quaternion *= Quaternion.Euler(0f, -90f, 0f);
			}
			else
			{
				quaternion *= Quaternion.Euler(0f, 90f, 0f);
			}
			// Centres the arrow in the cell in x and z, a quarter cell up, at half scale. DrawMesh
			// draws for one frame only, so this must run every frame the arrows should show.
			Matrix4x4 matrix = Matrix4x4.TRS((Vector3)worldPositionByLocalOffset2 + new Vector3(0.5f, 0.25f, 0.5f), quaternion, new Vector3(0.5f, 0.5f, 0.5f));
			Graphics.DrawMesh(ResourceDB.mesh_arrow, matrix, ResourceDB.material_glow_blue, 0);
			num++;
		}
	}
}
