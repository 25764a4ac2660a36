/*
 * Builds the visuals for one under-construction module. At init it reads its parent entity and
 * module index from aux data and asks the native library for the module's box, type and template
 * id. It then sizes the collider to the box and stores one strut matrix per unit cell on the box's
 * outer shell. renderUpdate draws those struts instanced each frame. Type 1 also spawns the
 * template's prefab as a child. Drones use getParentEntityId to recognise their target module on
 * contact.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;

public class NativelyManagedConstructionModuleGO : NativelyManagedGO
{
    private RENMETIX.DrawMeshRenderingContainer renderingContainer = new RENMETIX.DrawMeshRenderingContainer(1, true);

    public BoxCollider boxCollider;

    private ulong parentEntityId;

    private ulong genericData01;

    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)]
    public static extern IOBool modularEntityBase_getUnderConstructionModuleData(ulong entityId, uint managedGoIdx, ref Chunk.InternalAABB3D out_aabb, ref byte out_buildOrientationY, ref IOBool out_isRootAABB, ref byte out_type, ref ulong out_botId);

    public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId)
    {
        base.init(data, parentInstanceIdx, idx, runningId);
        if (!getAuxData(ref parentEntityId, ref genericData01))
        {
            Debug.LogError("NativelyManagedConstructionModuleGO.init: getAuxData failed!");
        }
        Chunk.InternalAABB3D out_aabb = default(Chunk.InternalAABB3D);
        byte out_buildOrientationY = 0;
        IOBool out_isRootAABB = IOBool.iofalse;
        byte out_type = 0;
        ulong out_botId = 0uL;
        // genericData01 carries the module index, narrowed to uint for the native call.
        if (modularEntityBase_getUnderConstructionModuleData(parentEntityId, (uint)genericData01, ref out_aabb, ref out_buildOrientationY, ref out_isRootAABB, ref out_type, ref out_botId) == IOBool.iofalse)
        {
            Debug.LogError("NativelyManagedConstructionModuleGO.init: modularEntityBase_getUnderConstructionModuleData failed!");
        }
        boxCollider.center = Vector3.zero;
        boxCollider.size = new Vector3(out_aabb.wx, out_aabb.wy, out_aabb.wz);
        List<Vector3Int> list = new List<Vector3Int>();
        for (int i = out_aabb.x0; i < out_aabb.x1; i++)
        {
            for (int j = out_aabb.y0; j < out_aabb.y1; j++)
            {
                for (int k = out_aabb.z0; k < out_aabb.z1; k++)
                {
                    // Ranges are half-open (x0 to x1-1), and a cell is kept if it lies on any
                    // face. A 3×3×3 box keeps 26 of its 27 cells, leaving out only the centre.
                    if (i == out_aabb.x0 || i == out_aabb.x1 - 1 || j == out_aabb.y0 || j == out_aabb.y1 - 1 || k == out_aabb.z0 || k == out_aabb.z1 - 1)
                    {
                        list.Add(new Vector3Int(i, j, k));
                    }
                }
            }
        }
        foreach (Vector3Int item in list)
        {
            // The 0.5 offset puts each strut at the centre of its cell rather than at its corner.
            renderingContainer.addMatrix(Matrix4x4.TRS(item + new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity, Vector3.one));
        }
        if (out_type == 1)
        {
            BuildableObjectTemplate buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(out_botId);
            if ((bool)buildableObjectTemplate && (bool)buildableObjectTemplate.prefab)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(buildableObjectTemplate.prefab);
                gameObject.transform.SetParent(base.transform);
                gameObject.transform.localPosition = Vector3.zero;
            }
        }
    }

    public override void renderUpdate(BuildingManager.ManagedGameObjectData data)
    {
        // The bound is inclusive, so the highest used sub-array is drawn too; each draw uses that
        // array's own item count.
        for (int i = 0; i <= renderingContainer.getHighestUsedContainerIdx(); i++)
        {
            Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.mesh_constructionSiteStrut, 0, ResourceDB.resourceLinker.material_constructionSiteStrut, renderingContainer.getRenderingContainer(i), renderingContainer.getItemCountPerArray(i));
        }
        base.renderUpdate(data);
    }

    public override void cleanUp()
    {
        // Clears the strut matrices added at init.
        renderingContainer.reset();
        base.cleanUp();
    }

    public ulong getParentEntityId()
    {
        return parentEntityId;
    }
}
