/*
 * Lets the local player aim at a modular building or a construction-site module, highlight the
 * whole building and open the planner frame with the Action button. Each update applies the held
 * bob, then stops while demolition is active, a screen panel is being looked at or an interactible
 * object is targeted. A raycast resolves the hit to an entity id and a template, and a module's id
 * is resolved to its base entity. The native call then fills the reused aabbArray with boxes,
 * which are pushed to the highlighter for this frame.
 */
using UnityEngine;
using RENMETIX;
using System;
using System.Runtime.InteropServices;

public class ModularBuildingPlannerHH : HandheldGameObject
{
    float bobMultiplier = 2f;
    float bobTimer = 0;
    RaycastHit[] raycastHits = new RaycastHit[32];

    /// <summary>
    /// Native routine that writes up to aabbArrayLength boxes for the entity and reports how many
    /// it wrote through out_writtenMatrices.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "modularEntityBase_populateHighlighterAABBArray")]
    public static extern unsafe void modularEntityBase_populateHighlighterAABBArray(ulong entityId, Chunk.InternalAABB3D* aabbArray, uint aabbArrayLength, ref uint out_writtenMatrices);

    /// <summary>
    /// Allocated with 512 entries on first use and reused every update, so at most that many boxes
    /// can be highlighted.
    /// </summary>
    Chunk.InternalAABB3D[] aabbArray = null;

    public unsafe override void _updateBehavoir()
    {
        if (!relatedCharacter.sessionOnly_isClientCharacter) return;
        if (!isClientCharacterEquip) return;

        if (isClientCharacterEquip)
        {
            // walk animation
            Vector3 finalPosition = transform.localPosition;

            // There is only one target here, so the bob speed settles at 0.03 / 0.03 = 1.
            bobMultiplier = bobMultiplier * 0.97f + (3f * 0.01f);

            bobTimer += Time.deltaTime * bobMultiplier;
            finalPosition.y = defaultPosition.y + (Mathf.PerlinNoise(0, bobTimer) * 2 - 1) * 0.0075f;

            transform.localPosition = finalPosition;
        }

        // pending a decision on what we should do in response to the modular building demolition mode being active, don't highlight modules while it's active
        if (relatedCharacter.clientData.isAnyDemolitionModeActive()) return;

        if (ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel()) return; // do not proc modular building interaction while looking at screenpanel

        GameObject detectedObject;
        if (relatedCharacter.renderCharacter.isLookingAtInteractibleObject(out detectedObject)) return; // do not proc modular building interaction when close to interactible object

        // raycast for modular building
        ulong potentialModularBuildingEntityId = 0;
        BuildableObjectTemplate potentialModularBuildingTemplate = null;

        RaycastHit hit;
        // The ray is 32 units long. The returned layer decides whether the hit is looked up as a
        // buildable object or as a construction-site module.
        int didHitLayerName = relatedCharacter.renderCharacter.getDefaultRaycastTarget(32f, out hit);
        if (didHitLayerName == GlobalStaticCache.s_Layer_BuildableObjectFullSize || didHitLayerName == GlobalStaticCache.s_Layer_BuildableObjectPartialSize || didHitLayerName == GlobalStaticCache.s_Layer_TerrainTileCollider)
        {
            BuildableObjectGO bgo = hit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();
            // A walkway piece inside a larger walkway is replaced by its parent, so the parent's
            // template decides whether it counts as a modular building.
            if (bgo != null && bgo is WalkwayGO && ((WalkwayGO)bgo).intraWalkwayParent != null)
            {
                bgo = ((WalkwayGO)bgo).intraWalkwayParent;
            }

            if (bgo != null && bgo.template != null && bgo.template.isModularBuilding)
            {
                potentialModularBuildingEntityId = bgo.relatedEntityId;
                potentialModularBuildingTemplate = bgo.template;
            }
        } else if (didHitLayerName == GlobalStaticCache.s_Layer_Default && hit.collider.gameObject.CompareTag("CONSTRUCTION_SITE_NMGO"))
        {
            // For a construction-site module, the parent entity id comes from the component and
            // the template from the entity's general data. If that read fails, the template stays
            // null and nothing is highlighted.
            NativelyManagedConstructionModuleGO nmcgo = hit.collider.gameObject.GetComponent<NativelyManagedConstructionModuleGO>();
            if (nmcgo != null)
            {
                potentialModularBuildingEntityId = nmcgo.getParentEntityId();

                BuildableEntity.BuildableEntityGeneralData data = default(BuildableEntity.BuildableEntityGeneralData);
                if (BuildingManager.buildingManager_getBuildableEntityGeneralData(potentialModularBuildingEntityId, ref data) == IOBool.iotrue)
                {
                    potentialModularBuildingTemplate = ItemTemplateManager.getBuildableObjectTemplate(data.buildableObjectTemplateId);
                }
            }
        }

        if (potentialModularBuildingEntityId != 0 && potentialModularBuildingTemplate != null)
        {
            ulong determinedModularBuildingEntityId = potentialModularBuildingEntityId;
            
            // A module's id is replaced by its base entity id, so both the highlight and the frame
            // address the whole building.
            if (potentialModularBuildingTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
            {
                determinedModularBuildingEntityId = ModularEntityModuleManager.modularEntityModule_getBaseEntityId(potentialModularBuildingEntityId);

                ulong baseBotId = ModularEntityModuleManager.modularEntityModule_getBaseBotId(potentialModularBuildingEntityId);
            }

            GameRoot.setHighVisibilityInfoText(PoMgr._po("MB_PLANNER_OPEN_TOOL", "Open Modular Building Planner"));

            if (aabbArray == null)
            {
                aabbArray = new Chunk.InternalAABB3D[512];
            }

            uint count = 0;
            // fixed pins the array, so the garbage collector cannot move it while the native code
            // writes through the pointer.
            fixed (Chunk.InternalAABB3D* ptr = aabbArray)
            {
                modularEntityBase_populateHighlighterAABBArray(determinedModularBuildingEntityId, ptr, (uint)aabbArray.Length, ref count);
            }

            // Only the first count entries are drawn; the rest may hold boxes from earlier
            // updates.
            for (int i = 0; i < (int)count; i++)
            {
                GameRoot.pushPerFrameHighlighterBox(aabbArray[i].getCenter().toUnityV3(), new Vector3((float)(aabbArray[i].wx), (float)(aabbArray[i].wy), (float)(aabbArray[i].wz)), 1, HighlighterBoxSystem.EdgeWeight.Default);
            }


            if (GlobalStateManager.getRewiredPlayer0().GetButton("Action"))
            {
                if (!GlobalStateManager.checkIfCursorIsRequired(false) && !relatedCharacter.clientData.isAnyDemolitionModeActive())
                {
                    Vector3 behindDirection = Vector3.zero;
                    BuildableEntity.BuildableEntityGeneralData gData = default(BuildableEntity.BuildableEntityGeneralData);
                    if (BuildingManager.buildingManager_getBuildableEntityGeneralData(determinedModularBuildingEntityId, ref gData) == IOBool.iotrue)
                    {
                        behindDirection = gData.center.toUnityV3() - relatedCharacter.renderCharacter.transform.position;
                        behindDirection.y = 0;
                        // center minus the player's position points from the player to the
                        // building. Flattening y and turning 180 degrees gives the horizontal
                        // direction from the building back toward the player.
                        behindDirection = Quaternion.Euler(0, 180, 0) * behindDirection;

                        // The vector is then rotated by -90 degrees per unit of orientationY, so 2
                        // gives -180 degrees. If the data read fails, the frame receives
                        // Vector3.zero.
                        behindDirection = Quaternion.Euler(0, gData.orientationY * -90, 0) * behindDirection;
                    }

                    ModularBuildingManagerFrame.showFrame(determinedModularBuildingEntityId, behindDirection);
                }
            }
        }
    }
}
