/*
 * Keeps pooled collider objects in line with the assembly line items the native building manager
 * reports near the local character. Each update outside any game sub-state rounds the character's
 * position and asks the native side for colliders around it. It then reads them in batches into a
 * fixed buffer, creating or updating one collider object per item, grouped by template. Colliders
 * that were not refreshed in the current frame are then returned to the pool, so the set shown
 * follows the latest query.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class AssemblyLineObjectColliderSystem : RENMETIX.SystemManager.System {
    public class AssemblyLineObjectColliderContainer {
        public Dictionary<ulong, AssemblyLineColliderGO> dict_collidersByItemId = new Dictionary<ulong, AssemblyLineColliderGO>();
    }

    /// <summary>
    /// The explicit 40-byte layout with fixed offsets is what the native side writes into the
    /// buffer, so fields must not be moved or resized on one side only.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 40)]
    [Serializable]
    public struct AssembyLineObjectCollider {
        [FieldOffset(0)]
        public ulong itemId;
        [FieldOffset(8)]
        public v3 position;
        [FieldOffset(20)]
        public Quaternion orientation;
        [FieldOffset(36)]
        public byte errorCode;
    };

    [EventHandler]
    unsafe void handle(OnUpdate a) {
        if(GameRoot.SubState != GameRoot.GameSubState.None) {
            return;
        }

        RenderCharacter character = GameRoot.getClientRenderCharacter();
        if(character == null) {
            return;
        }

        // The returned value is a batch index for populate calls, with -1 meaning there is nothing
        // to read.
        int rv = buildingManager_queryAssemblyLineObjectColliders(new v3i(Mathf.RoundToInt(character.transform.position.x), Mathf.RoundToInt(character.transform.position.y), Mathf.RoundToInt(character.transform.position.z)));

        while(rv != -1) {
            // Pinning the buffer lets the native call write straight into it without the array
            // moving during the call.
            fixed(AssembyLineObjectCollider* arrayPtr = colliderData) {
                ulong alotGoTemplateId = 0;
                uint amountCopied = 0;
                // Each call fills at most colliderData.Length entries belonging to a single
                // template. It reports that template and the count through the ref arguments, and
                // returns the next batch index, or -1 when it is done.
                rv = buildingManager_populateAssemblyLineColliderData((uint)rv, arrayPtr, (uint)colliderData.Length, ref alotGoTemplateId, ref amountCopied);

                AssemblyLineObjectTemplate template = ItemTemplateManager.getAssemblyLineObjectTemplate(alotGoTemplateId);

                if(!dict_containersByAlotId.TryGetValue(template.id, out AssemblyLineObjectColliderContainer assemblyLineObjectColliderContainer)) {
                    assemblyLineObjectColliderContainer = new AssemblyLineObjectColliderContainer();
                    dict_containersByAlotId.Add(template.id, assemblyLineObjectColliderContainer);
                }

                // Item ids already tracked for this template reuse their collider; new ones take
                // an object from the pool and are initialized once with their template and item
                // id.
                for(int i = 0; i < amountCopied; i++) {
                    if(!assemblyLineObjectColliderContainer.dict_collidersByItemId.TryGetValue(arrayPtr[i].itemId, out AssemblyLineColliderGO colliderGo)) {
                        colliderGo = GameRoot.getAssemblyLineColliderGoObjectPool().getObject().GetComponent<AssemblyLineColliderGO>();
                        colliderGo.transform.SetParent(null);
                        colliderGo.init(template, arrayPtr[i].itemId);

                        assemblyLineObjectColliderContainer.dict_collidersByItemId.Add(arrayPtr[i].itemId, colliderGo);
                    }

                    colliderGo.processQueriedData(arrayPtr[i].position.toUnityV3(), arrayPtr[i].orientation, arrayPtr[i].errorCode);
                }
            }

        }

        // Deleting colliders
        foreach(AssemblyLineObjectColliderContainer container in dict_containersByAlotId.Values) {
            foreach(KeyValuePair<ulong, AssemblyLineColliderGO> pair in container.dict_collidersByItemId) {
                // Any collider whose lastModifiedFrame is not the current frame was not refreshed
                // by this update's query, so it is returned to the pool.
                if(pair.Value.lastModifiedFrame != Time.frameCount) {
                    _list_entriesToRemove.Add(pair.Key);

                    GameRoot.getAssemblyLineColliderGoObjectPool().returnObject(pair.Value.gameObject);
                }
            }

            // Removal is deferred until the scan ends, because a Dictionary cannot be modified
            // while it is being enumerated.
            foreach(ulong itemId in _list_entriesToRemove) {
                container.dict_collidersByItemId.Remove(itemId);
            }

            _list_entriesToRemove.Clear();
        }
    }

    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "buildingManager_queryAssemblyLineObjectColliders")]
    public static extern int buildingManager_queryAssemblyLineObjectColliders(v3i characterPos);

    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "buildingManager_populateAssemblyLineColliderData")]
    public static unsafe extern int buildingManager_populateAssemblyLineColliderData(uint idx, AssembyLineObjectCollider* dataOut, uint dataOutSize, [In] [Out] ref ulong alotIdOut, [In] [Out] ref uint amountCopiedOut);

    /// <summary>
    /// Fixed size of 1024; larger result sets arrive across several populate calls.
    /// </summary>
    AssembyLineObjectCollider[] colliderData = new AssembyLineObjectCollider[1024];

    Dictionary<ulong, AssemblyLineObjectColliderContainer> dict_containersByAlotId = new Dictionary<ulong, AssemblyLineObjectColliderContainer>();

    /// <summary>
    /// Shared scratch list, emptied after each container, so removals from one template never touch
    /// another.
    /// </summary>
    List<ulong> _list_entriesToRemove = new List<ulong>(256);
}
