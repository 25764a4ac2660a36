/*
 * Edits a modular building: opening it for a base building entity reads that building's module
 * tree from the native simulation and rebuilds it as MBMFData_BuildingNode objects, each with a UI
 * entry and a 3D preview model. It then fills a side bar with module counts, state text,
 * construction costs and button states. While the window is open, Update polls the native state
 * every frame. When the state byte changes, the whole tree is rebuilt, and while a construction
 * site is active the progress text is redrawn. The user's edits go through the static attach and
 * delete callbacks, and start, stop and dismantle requests are queued as lockstep events while an
 * interaction blocker is shown. The static members reach the single instance that Awake stores, so
 * Init must have run before any of them is used.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;

public class ModularBuildingManagerFrame : UIFrame
{
    /// <summary>
    /// Set in Awake. The static accessors, callbacks and showFrame/hideFrame all read this field
    /// without a null check, except the blocker setters and the construction callbacks.
    /// </summary>
    private static ModularBuildingManagerFrame singleton;

    /// <summary>
    /// Values are cast from the state byte that modularEntityBase_getGenericData reports for the
    /// entity.
    /// </summary>
    public enum MBState : byte
    {
        ConstructionSiteInactive = 0,
        ConstructionSiteActive
    }
    /// <summary>
    /// Passed as a uint selector to the native module queries. SAVED_DATA is read when the frame
    /// opens and when the state changes, and ACTIVE_DATA is read by the reset button.
    /// </summary>
    private enum eDataType
    {
        SAVED_DATA = 0,  //needs to align with native eDataType
        ACTIVE_DATA
    };

    public GameObject container_modules;
    public GameObject container_dismantle;
    public UIText uiText_header;
    public UIText uiText_moduleText;
    public UIText uiText_stateText;
    public UIText uiText_infoText;
    public UIText uiText_propertiesText;
    public UIText uiText_construction_infoText;

    public UIButton uiButton_resetConfig;
    public UIButton uiButton_startConstruction;
    public UIButton uiButton_stopConstruction;
    public UIButton uiButton_dismantle;

    public GameObject interactionBlocker;
    public UIModelPreview uiModelPreview;
    public UIText uiText_modificationNotPossible_descr;
    /// <summary>
    /// The empty default makes the foreach in setUnderConstructionBlockerState do nothing when no
    /// blockers are assigned.
    /// </summary>
    public GameObject[] underConstructionBlockers = new GameObject[0];

    public GameObject characterSilhouetteTemplate;

    private ModularBuildingPreviewBase currentlySelectedPreviewObject;
    private ModularBuildingPreviewBase currentlyHoveredPreviewObject;
    /// <summary>
    /// Forwards to the singleton's instance field, so it is only usable after Awake has run.
    /// </summary>
    public static ModularBuildingPreviewBase CurrentlySelectedPreviewObject
    {
        set { singleton.currentlySelectedPreviewObject = value; }
        get { return singleton.currentlySelectedPreviewObject; }
    }
    public static ModularBuildingPreviewBase CurrentlyHoveredPreviewObject
    {
        set { singleton.currentlyHoveredPreviewObject = value; }
        get { return singleton.currentlyHoveredPreviewObject; }
    }

    /// <summary>
    /// The start value matches neither MBState value. The first Update after the first open
    /// therefore counts as a state change and rebuilds the tree that showFrame just loaded. This
    /// field is not reset on close.
    /// </summary>
    byte _cache_mbState = 0xFF;

    /// <summary>
    /// The entity being edited. It is 0 while the frame is closed, because cleanupOnFrameClose
    /// resets it.
    /// </summary>
    ulong relatedEntityId = 0UL;
    BuildableObjectTemplate relatedBOT = null;
    MBMFData_BuildingNode rootNode = null;
    /// <summary>
    /// The union of every node's AABB, shifted by the root's globalBaseOffset. It is rebuilt from
    /// zero by recalculateTotalSizeBounds and grown by addToPreviewBuildingTotalSize.
    /// </summary>
    Bounds previewBuildingBounds = new Bounds();

    GameObject characterSilhouette;
    Vector3 relativeCharacterSilhouetteOffset;

    /// <summary>
    /// Shared fixed-size buffers that native calls write into. Entries with the same index belong
    /// together. A zero template id or the end of the array ends the list, so at most 128 item rows
    /// can be reported.
    /// </summary>
    ulong[] itemTemplateArray = new ulong[128];
    uint[] itemCountArray = new uint[128];
    uint[] itemsProcessedArray = new uint[128];
    /// <summary>
    /// Per-item progress values. refreshConstructionProgress sums these against itemCountArray
    /// scaled by 10000 to get the overall percentage.
    /// </summary>
    long[] itemConstructionProgressArray = new long[128];

    public static void Init()
    {
        // Instantiating the prefab runs Awake on it, which registers the singleton and hides the
        // frame straight away.
        Instantiate(ResourceDB.ui_modularBuildingManagerFrame, GameRoot.getMbmfCanvas().transform, false);
    }

    public override void Awake()
    {
        base.Awake();
        singleton = this;
        // Starting inactive lets the activeSelf guard in showFrame pass on the first open.
        singleton.gameObject.SetActive(false);
    }

    public static bool isActive()
    {
        return singleton.gameObject.activeSelf;
    }
    public static void showFrame(ulong entityId, Vector3 relativeCharacterOffset)
    {
        // While the frame is visible, a second open request is ignored, so the building already
        // shown stays.
        if (singleton.gameObject.activeSelf)
            return;

        singleton.uiModelPreview.ClearContent();

        singleton.relativeCharacterSilhouetteOffset = relativeCharacterOffset;
        // Places the silhouette at the given offset, rotated to look back toward the origin. For
        // example, offset (0,0,5) makes it face -z.
        singleton.characterSilhouette = Instantiate(singleton.characterSilhouetteTemplate, relativeCharacterOffset, Quaternion.LookRotation(-relativeCharacterOffset));

        singleton.gameObject.SetActive(true);
        // Paired with removeCursorRequirement in hideFrame. The activeSelf guards in both methods
        // keep the two calls balanced.
        GlobalStateManager.addCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);

        // Both blockers are cleared here because hideFrame does not clear them, and the start,
        // stop and dismantle handlers leave the interaction blocker on.
        setInteractionBlockerState(false);
        setUnderConstructionBlockerState(false);
        singleton.container_dismantle.gameObject.SetActive(false);

        // This may call hideFrame if the entity is missing or is not a modular base, so the frame
        // can close again within the same call.
        singleton.initializeFrameOpenForExistingBuilding(entityId);
    }
    public static void hideFrame()
    {
        // The early return keeps the cursor requirement from being removed twice.
        if (!singleton.gameObject.activeSelf)
            return;

        if (singleton.characterSilhouette)
            Destroy(singleton.characterSilhouette);

        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);

        // Runs after deactivation. It destroys the node UI and preview models and forgets the
        // entity and template.
        singleton.cleanupOnFrameClose();
    }

    /// <summary>
    /// Unity calls Update only while the frame's GameObject is active, so polling happens only
    /// while the frame is open. Each call queries native generic data for relatedEntityId.
    /// </summary>
    void Update()
    {
        byte mbState = 0;
        byte isEnabled = 0;
        byte canBeEnabled = 0;
        byte constructionIsDismantle = 0;
        uint assignedDronePorts = 0;
        modularEntityBase_getGenericData(relatedEntityId, ref mbState, ref isEnabled, ref canBeEnabled, ref constructionIsDismantle, ref assignedDronePorts);

        // Any change in the state byte, such as a site becoming active or finishing, throws away
        // the local tree, including unsaved edits, and reloads it from saved data.
        if (_cache_mbState != mbState)
        {
            cleanUpAllNodeDataAndUiNodes();
            initializeFrameOpenForExistingBuilding(relatedEntityId);

            _cache_mbState = mbState;
        }

        //process construction progress
        if (mbState == (byte)MBState.ConstructionSiteActive)
        {
            // The three validation arguments are read only on the inactive branch, and the port
            // count only on the active branch, so the constant values here do not affect the
            // output.
            refreshConstructionProgress((MBState)mbState, false, false, 0, (int)assignedDronePorts);
        }

        //update character silhouette rotation
        if (characterSilhouette)
        {
            // The silhouette follows the preview's rotation. For example, a 90° turn about y moves
            // offset (0,0,5) to (5,0,0), and the silhouette still faces the origin.
            Quaternion rotation = uiModelPreview.getContentRootTransform().rotation;
            Vector3 rotatedOffset = rotation * relativeCharacterSilhouetteOffset;
            characterSilhouette.transform.SetPositionAndRotation(rotatedOffset, Quaternion.LookRotation(-rotatedOffset));
        }
    }

    /// <summary>
    /// Loads the saved module tree and the side bar for one entity, or closes the frame when the
    /// entity cannot be edited. Bounds are reset first so the new tree's AABBs are not merged into
    /// the previous building's bounds.
    /// </summary>
    private void initializeFrameOpenForExistingBuilding(ulong entityId)
    {
        relatedEntityId = entityId;

        previewBuildingBounds = new Bounds();

        //check entity type
        BuildableEntity.BuildableEntityGeneralData entityData = new BuildableEntity.BuildableEntityGeneralData();

        // A zero return means the native side has no general data for this id, and the frame
        // closes.
        if ((byte)BuildingManager.buildingManager_getBuildableEntityGeneralData(relatedEntityId, ref entityData) == 0)
        {
            hideFrame();
            return;
        }
        
        BuildableObjectTemplate bot = ItemTemplateManager.getBuildableObjectTemplate(entityData.buildableObjectTemplateId);

        // Only templates of type Base are accepted here. Opening the frame on a module entity is
        // rejected with a warning.
        if (!bot.isModularBuilding || bot.modularBuildingType != BuildableObjectTemplate.ModularBuildingType.Base)
        {
            Debug.LogWarning("initializeFrameOpenForExistingBuilding: not base entity!");
            hideFrame();
            return;
        }

        // Kept for the sidebar's info text and enabled-state check. It must be set before
        // refreshSideBarInformation runs.
        relatedBOT = bot;

        populateLocalFrameDataFromNative(bot, eDataType.SAVED_DATA);

        refreshSideBarInformation();

        uint errorcode = 0;
        if ((byte)modularEntityBase_canModularBuildingBeModifiedAtTheMoment(entityId, ref errorcode) == 0)
        {
            // Error code 1 is the "is enabled" case listed beside the native declaration.
            if (errorcode == 1)
            {
                uiText_modificationNotPossible_descr.setText(PoMgr._po("MBMF_MODIFICATION_ERROR_IN_USE", "Building is currently enabled and therefore cannot be modified. Shut down the building at its screen panel first."));
            }
            else
            {
                Debug.LogWarning("MISSING IMPLEMENTATION!");
            }
        }
    }

    /// <summary>
    /// The native side numbers modules 1 to moduleCount. Every module after the first names its
    /// parent by node id and attachment slot. Because a parent is looked up in the tree built so
    /// far, it must have a lower id than its children, or the frame closes with an error.
    /// </summary>
    private void populateLocalFrameDataFromNative(BuildableObjectTemplate bot, eDataType type)
    {
        uint moduleCount = modularEntityBase_getTotalModuleCount(relatedEntityId, (uint)type);

        for (uint i = 1; i <= moduleCount; i++)
        {
            ulong moduleBotId = 0;
            uint parentNodeId = 0;
            uint parentAttachmentPointIdx = 0;

            modularEntityBase_getModuleDataForModuleId(relatedEntityId, i, ref moduleBotId, ref parentNodeId, ref parentAttachmentPointIdx, (uint)type);

            // Module 1 builds the root. The root must exist before buildVisualization runs,
            // because buildVisualization reads rootNode.globalBaseOffset.
            if (i == 1U)
            {
                //first module is always the base and always has id 1
                rootNode = new MBMFData_BuildingNode(bot, i);

                rootNode.generateUIEntry(ResourceDB.ui_modularBuildingManagerFrame_moduleEntry, container_modules.transform);

                buildVisualization(rootNode, null, 0, ModularBuildingPreview.eState.BUILT);
            }
            else
            {
                // Searches only the nodes added so far, so a parent that comes later in the id
                // order is not found.
                MBMFData_BuildingNode node = _findNodeById(rootNode, parentNodeId);
                if (node == null)
                {
                    Debug.LogError("MBMF.initializeFrameOpenForExistingBuilding: parent node not found!");
                    hideFrame();
                    return;
                }

                // An occupied slot means two modules claim the same attachment point, so loading
                // stops and the frame closes.
                if (node.attachmentPoints[parentAttachmentPointIdx] != null)
                {
                    Debug.LogError("MBMF.initializeFrameOpenForExistingBuilding: parent node attachment point is occupied!");
                    hideFrame();
                    return;
                }

                // The node keeps the native id i, so later modules can find it as their parent by
                // that id.
                MBMFData_BuildingNode newNode = new MBMFData_BuildingNode(ItemTemplateManager.getBuildableObjectTemplate(moduleBotId), i);

                node.attachmentPoints[parentAttachmentPointIdx] = newNode;
                buildVisualization(newNode, node, (int)parentAttachmentPointIdx, ModularBuildingPreview.eState.BUILT);
                // Tells the parent's UI entry that this slot's contents changed.
                node.uiEntry.attachmentPointModificationCB((int)parentAttachmentPointIdx);
            }
        }
    }

    /// <summary>
    /// Depth-first search, checking a node before its children. It returns the first node with a
    /// matching id, or null. Nodes added by moduleAttachmentCB have id 0 until the comparison crawl
    /// renumbers them.
    /// </summary>
    private MBMFData_BuildingNode _findNodeById(MBMFData_BuildingNode node, uint id)
    {
        if (node.id == id)
            return node;

        for (uint i = 0; i < node.attachmentPoints.LongLength; i++)
        {
            if (node.attachmentPoints[i] != null)
            {
                MBMFData_BuildingNode result = _findNodeById(node.attachmentPoints[i], id);

                if (result != null)
                    return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Destroys the root's UI entry, clears every preview model, and drops the tree. Because
    /// rootNode is null at this point, recalculateTotalSizeBounds leaves the bounds at zero.
    /// </summary>
    private void cleanUpAllNodeDataAndUiNodes()
    {
        if (rootNode != null && rootNode.uiEntry != null)
            Destroy(rootNode.uiEntry.gameObject);

        uiModelPreview.ClearContent();

        rootNode = null;
        recalculateTotalSizeBounds();
    }

    private void cleanupOnFrameClose()
    {
        cleanUpAllNodeDataAndUiNodes();

        relatedEntityId = 0UL;
        relatedBOT = null;
    }

    /// <summary>
    /// Attaches the module option nodeIdx to slot attachmentPointIdx of parentNode. Options come
    /// from the parent template's connection node list. The module template must be listed in the
    /// base template's modularBuildingLimits, because its count index comes from that list. For
    /// example, with limits [A max 2, B max 1] and counts [2,0], choosing A fails because 2 &gt;=
    /// 2, and a warning popup is shown.
    /// </summary>
    public static void moduleAttachmentCB(MBMFData_BuildingNode parentNode, int attachmentPointIdx, int nodeIdx)
    {
        if (parentNode.attachmentPoints[attachmentPointIdx] != null)
        {
            Debug.LogWarning("moduleAttachmentCB: err01");
            return;
        }
        
        Dictionary<ulong, int> botId_to_moduleCountArrayIdx;
        int[] moduleCounts = generateModuleCountArrayFromDataNode(singleton.rootNode, out botId_to_moduleCountArrayIdx);
        
        ulong botIdToLookAt = parentNode.bot.modularBuildingConnectionNodes[attachmentPointIdx].nodeData[nodeIdx].botId;
        int arrayIdx = botId_to_moduleCountArrayIdx[botIdToLookAt];

        // moduleCounts and modularBuildingLimits share the same index because
        // generateModuleCountArrayFromDataNode builds one in parallel to the other.
        if (moduleCounts[arrayIdx] >= singleton.rootNode.bot.modularBuildingLimits[arrayIdx].maxAmount)
        {
            GlobalStateManager.createPopupErrorMessage(PoMgr._po("MBMF_ERROR_MSG_MAX_MODULES_REACHED", "Maximum amount of this module type reached!"), PopupErrorMessage.PopupErrorMessageType.Warning);
            return;
        }

        // The new node gets id 0. A real id is assigned when compareWorkingDataToSimulationData
        // renumbers the tree.
        MBMFData_BuildingNode newNode = new MBMFData_BuildingNode(ItemTemplateManager.getBuildableObjectTemplate(parentNode.bot.modularBuildingConnectionNodes[attachmentPointIdx].nodeData[nodeIdx].botId), 0);

        parentNode.attachmentPoints[attachmentPointIdx] = newNode;

        parentNode.uiEntry.attachmentPointModificationCB(attachmentPointIdx);

        // New modules are previewed in the BUILDING state, while modules loaded from native data
        // use BUILT.
        singleton.buildVisualization(newNode, parentNode, attachmentPointIdx, ModularBuildingPreview.eState.BUILDING);

        // Refreshing the side bar re-runs the native comparison, so the costs and button states
        // reflect the added module.
        singleton.refreshSideBarInformation();
    }
    /// <summary>
    /// Removes the module in slot attachmentPointIdx of parentNode together with its whole subtree.
    /// The children are removed first through recursion, so each call deletes a node whose slots
    /// are already empty. Each level also refits the bounds and camera and refreshes the side bar.
    /// </summary>
    public static void moduleDeletionCB(MBMFData_BuildingNode parentNode, int attachmentPointIdx)
    {
        for (int i = 0; i < parentNode.attachmentPoints[attachmentPointIdx].attachmentPoints.Length; i++)
        {
            if (parentNode.attachmentPoints[attachmentPointIdx].attachmentPoints[i] != null)
            {
                moduleDeletionCB(parentNode.attachmentPoints[attachmentPointIdx], i);
            }
        }

        MBMFData_BuildingNode nodeToDelete = parentNode.attachmentPoints[attachmentPointIdx];
        // The node is detached before the bounds are recalculated, so recalculation walks the tree
        // without it.
        parentNode.attachmentPoints[attachmentPointIdx] = null;

        parentNode.mb_preview.OnDeleteAttachedModule(attachmentPointIdx);
        Destroy(nodeToDelete.uiEntry.gameObject);
        // Unity's Destroy takes effect later in the frame, so the object is deactivated first to
        // hide it at once.
        nodeToDelete.mb_preview.gameObject.SetActive(false);
        Destroy(nodeToDelete.mb_preview.gameObject);

        parentNode.uiEntry.attachmentPointModificationCB(attachmentPointIdx);

        recalculateTotalSizeBounds();
        singleton.uiModelPreview.AdjustCameraToFitContent(false);

        singleton.refreshSideBarInformation();
    }
    /// <summary>
    /// Rebuilds the tree from saved data. The null check lets this be called when the frame was
    /// never created.
    /// </summary>
    public static void stopConstructionCallback()
    {
        if (singleton != null)
        {
            singleton.cleanUpAllNodeDataAndUiNodes();
            singleton.initializeFrameOpenForExistingBuilding(singleton.relatedEntityId);
        }
    }
    
    /// <summary>
    /// Recomputes the header, module overview, properties, state text, construction text and button
    /// states. It does this by pushing the local tree to native code for comparison and validation.
    /// </summary>
    private void refreshSideBarInformation()
    {
        uiText_header.setText(rootNode.bot.hasNameOverride ? rootNode.bot.nameOverride : rootNode.bot.parentItemTemplate.name);
        

        byte _mbState = 0;
        byte _isEnabled = 0;
        byte _canBeEnabled = 0;
        byte _constructionIsDismantle = 0;
        uint _assignedDronePorts = 0;
        modularEntityBase_getGenericData(relatedEntityId, ref _mbState, ref _isEnabled, ref _canBeEnabled, ref _constructionIsDismantle, ref _assignedDronePorts);
        MBState mbState = (MBState)_mbState;
        bool isEnabled = _isEnabled > 0;
        bool canBeEnabled = _canBeEnabled > 0;
        bool constructionIsDismantle = _constructionIsDismantle > 0;

        //if for some reason user opened message box when entity was still constructing and now it is done, close the box.
        int buttonIndex;
        if (ModularBuildingManagerMessageBox.isCurrentlyVisible(out buttonIndex))
        {
            // Index 0 is the value onClick_stopConstruction passes to showBox, so only the stop
            // prompt is closed.
            if(buttonIndex == 0 && mbState == MBState.ConstructionSiteInactive)
                ModularBuildingManagerMessageBox.hideBox();
        }

        //if somehow construction was started while the dismantle prompt was still visible, close the prompt.
        if (container_dismantle.gameObject.activeSelf && mbState == MBState.ConstructionSiteActive)
            container_dismantle.gameObject.SetActive(false);

        string ret = "";

        // Only the counts are needed here, so the dictionary is discarded.
        int[] moduleCounts = generateModuleCountArrayFromDataNode(rootNode, out _);

        ret += ModularEntityBaseManager.generateModuleOverviewString(rootNode.bot, moduleCounts);
        if (mbState == MBState.ConstructionSiteActive)
            ret += "\n\n" + PoMgr._po("MBMF_MODULE_OVERVIEW_UNDER_CONSTRUCTION", "Under construction, shown configuration is construction target.");

        uiText_moduleText.setText(ret);

        uiText_propertiesText.setText(BuildingManager.getModularBuildingInfoText(relatedBOT, moduleCounts));

        string stateText = "";
        switch (mbState)
        {
            case MBState.ConstructionSiteInactive:

                // Buildings flagged as having no enabled state only report whether they are
                // operational.
                if (!relatedBOT.modularBuilding_hasNoEnabledState)
                {
                    if (isEnabled)
                    {
                        stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_STATE_ENABLED", "Building is enabled. Needs to be shut down before it can be modified.");
                    }
                    else
                    {
                        if (canBeEnabled)
                            stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_STATE_DISABLED", "Building is operational, but disabled. It can be enabled at its screen panel.");
                        else
                            stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_STATE_AO_NOT_OPERATIONAL", "Building is not operational, finish construction first.");
                    }
                }
                else
                {
                    if(canBeEnabled)
                        stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_STATE_AO_OPERATIONAL", "Building is operational.");
                    else
                        stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_STATE_AO_NOT_OPERATIONAL", "Building is not operational, finish construction first.");
                }

                break;

            case MBState.ConstructionSiteActive:

                if (!constructionIsDismantle)
                {
                    stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_STATE_UNDER_CONSTRUCTION", "Building is under construction.");
                }
                else
                {
                    stateText += PoMgr._po("MBMF_MODULE_OVERVIEW_UNDER_DESTRUCTION", "Building is being dismantled.");
                }

                break;
        }

        uiText_stateText.setText(stateText);

        // Also fills itemTemplateArray and itemCountArray, which refreshConstructionProgress reads
        // a few lines later. The comparison must therefore run before that call.
        bool curentNodeDataSameAsSimData = compareWorkingDataToSimulationData(1, relatedEntityId, rootNode, itemTemplateArray, itemCountArray);

        uint validationErrorcode = 0;
        bool validationSuccess = modularEntityBase_validateStartConstruction(relatedEntityId, ref validationErrorcode) == IOBool.iotrue;

        bool dismantleValidationSuccess = modularEntityBase_validateDismantle(relatedEntityId) == IOBool.iotrue;

        refreshConstructionProgress(mbState, curentNodeDataSameAsSimData, validationSuccess, validationErrorcode, 0);

        // For example, when the site is inactive and the local tree matches the simulation, both
        // reset and start are disabled. After an edit that passes validation, both become enabled.
        uiButton_resetConfig.button.interactable = mbState == MBState.ConstructionSiteInactive && curentNodeDataSameAsSimData == false;
        uiButton_startConstruction.button.interactable = mbState == MBState.ConstructionSiteActive ? false : (curentNodeDataSameAsSimData == false && validationSuccess == true);
        uiButton_startConstruction.gameObject.SetActive(mbState != MBState.ConstructionSiteActive);
        uiButton_stopConstruction.gameObject.SetActive(mbState == MBState.ConstructionSiteActive);
        uiButton_resetConfig.gameObject.SetActive(mbState != MBState.ConstructionSiteActive);
        uiButton_dismantle.gameObject.SetActive(mbState != MBState.ConstructionSiteActive);
        uiButton_dismantle.button.interactable = dismantleValidationSuccess;

        setUnderConstructionBlockerState(mbState == MBState.ConstructionSiteActive);
    }

    /// <summary>
    /// Builds the construction text. While inactive, it shows the validation result and the cost
    /// list the comparison left in the shared arrays. While active, it fetches per-item progress
    /// from native code into all four arrays and totals it.
    /// </summary>
    private unsafe void refreshConstructionProgress(MBState mbState, bool isSameAsCurrentSimData, bool validationResult, uint validationErrorCode, int assignedDronePorts)
    {
        string ret = "";

        if (mbState == MBState.ConstructionSiteInactive)
        {
            if (!isSameAsCurrentSimData)
            {
                if (validationResult == false)
                {
                    switch (validationErrorCode)
                    {
                        case 6:
                            // The message placeholders are filled with 1 and 255.
                            ret += "<color=red>" + PoMgr._po("MBMF_CS_BOUNDS", "Building is outside the buildable area of {0} to {1}.", 1, 255) + "</color>";
                            break;
                        case 5:
                            ret += "<color=yellow>" + PoMgr._po("MBMF_CS_ENABLED", "Building cannot be modified while it is enabled.") + "</color>";
                            break;
                        case 2:
                            ret += "<color=yellow>" + PoMgr._po("MBMF_CS_MODULES", "New configuration does not yet fulfill the minimum module requirements.") + "</color>";
                            break;
                        case 4:
                            ret += "<color=yellow>" + PoMgr._po("MBMF_CS_BLOCKED", "The bounds of the final building are blocked by other objects.") + "</color>";
                            break;
                        default:
                            ret += "<color=yellow>" + PoMgr._po("MBMF_CS_UNKNOWN", "Unknown error.") + "</color>";
                            break;
                    }
                }
                else
                {
                    ret += "<color=green>" + PoMgr._po("MBMF_CS_OK", "New configuration is ready for construction.") + "</color>";
                }

                ret += "\n\n<b>" + PoMgr._po("MBMF_CS_H_COSTS", "Required Materials:") + "</b>";

                bool hasWrittenRubbleHeader = false;
                // Reads the entries written by the last comparison. The loop stops at the first
                // zero template id, and entries with an unknown template are skipped.
                for (int i = 0; i < itemTemplateArray.Length; i++)
                {
                    if (itemTemplateArray[i] == 0UL)
                        break;

                    ItemTemplate item = ItemTemplateManager.getItemTemplate(itemTemplateArray[i]);

                    if (item == null)
                    {
                        Debug.LogError("invalid cost data passed from comparison.");
                        continue;
                    }

                    // The rubble header is written once, just before the first rubble-flagged
                    // entry, so every row after that entry appears below it.
                    if(hasWrittenRubbleHeader == false && item.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_RUBBLE))
                    {
                        ret += "\n\n<b>" + PoMgr._po("MBMF_CS_H_RUBBLE", "Rubble to remove:") + "</b>";
                        hasWrittenRubbleHeader = true;
                    }

                    ret += "\n" + PoMgr._po("MBMF_CS_ITEM_ROW", "{0} x {1}", item.name, itemCountArray[i]);
                }

                if (hasWrittenRubbleHeader)
                {
                    ret += "\n\n" + PoMgr._po("MBMF_CS_RUBBLE_INFO", "Info: Rubble items need to be transported away by transport ships before the construction site can be finished. Rubble is produced when existing modules are torn down.");
                }
            }
            else
            {
                ret += PoMgr._po("MBMF_CS_STATE_NO_ACTIVE", "No construction site active, to modify the building adjust the configuration and press \"Start Construction\". To get rid of the building press \"Dismantle Building\".");
            }
        }
        else
        {
            ret += PoMgr._po("MBMF_CS_STATE_ACTIVE", "Construction site now active.");

            // Pinning the arrays keeps the garbage collector from moving them while native code
            // writes through the pointers. The length passed bounds how much it may write.
            fixed (ulong* pItemTemplates = itemTemplateArray)
            fixed (uint* pItemCounts = itemCountArray)
            fixed (uint* pItemsProcessed = itemsProcessedArray)
            fixed (long* pConstructionProgress = itemConstructionProgressArray)
            {
                modularEntityBase_getConstructionProgress(relatedEntityId, pItemTemplates, pItemCounts, pItemsProcessed, pConstructionProgress, (uint)itemTemplateArray.Length);
            }

            bool hasWrittenCostHeader = false;
            bool hasWrittenRubbleHeader = false;
            long totalProg = 0;
            long totalProgRecord = 0;
            for (int i = 0; i < itemTemplateArray.Length; i++)
            {
                if (itemTemplateArray[i] == 0UL)
                    break;

                ItemTemplate item = ItemTemplateManager.getItemTemplate(itemTemplateArray[i]);

                if (item == null)
                {
                    Debug.LogError("invalid cost data passed from comparison.");
                    continue;
                }

                // In this branch, the materials header also appears only once, at the first entry
                // flagged as construction material.
                if (hasWrittenCostHeader == false && item.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_MATERIAL))
                {
                    ret += "\n\n<b>" + PoMgr._po("MBMF_CS_H_COSTS", "Required Materials:") + "</b>";
                    hasWrittenCostHeader = true;
                }

                if (hasWrittenRubbleHeader == false && item.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_RUBBLE))
                {
                    ret += "\n\n<b>" + PoMgr._po("MBMF_CS_H_RUBBLE", "Rubble to remove:") + "</b>";
                    hasWrittenRubbleHeader = true;
                }

                ret += "\n" + PoMgr._po("MBMF_CS_PROGRESS_ROW", "{0}: {1}/{2}", item.name, itemsProcessedArray[i], itemCountArray[i]);

                // Each item adds its count times 10000 to the denominator. For example, counts 4
                // and 6 give 100000; progress values 40000 and 20000 sum to 60000, which shows as
                // 60%.
                totalProgRecord += (long)itemCountArray[i] * 10000L;
                totalProg += itemConstructionProgressArray[i];
            }

            ret += "\n\n<b>" + PoMgr._po("MBMF_CS_PROGRESS", "Construction Progress: {0}%", Mathf.RoundToInt((float)totalProg / (float)totalProgRecord * 100.0f)) + "</b>";

            // The zero-port message includes its own closing bold tag in the localized text.
            if(assignedDronePorts == 0)
                ret += "\n\n<b>" + PoMgr._po("MBMF_CS_DP_NONE", "Assigned construction ship ports:</b> 0 (Free construction ship ports will be assigned as soon as there is any delivered material.)");
            else
                ret += "\n\n<b>" + PoMgr._po("MBMF_CS_DP", "Assigned construction ship ports: {0}", assignedDronePorts) + "</b>";
        }

        uiText_construction_infoText.setText(ret);
    }

    /// <summary>
    /// Resets native construction-mode data, then pushes the local tree node by node. It then runs
    /// the comparison, which writes differing item templates and counts into the given arrays,
    /// bounded by the shorter array. It returns true only when native code reports iotrue.
    /// </summary>
    private static unsafe bool compareWorkingDataToSimulationData(uint comparisonType, ulong relatedEntityId, MBMFData_BuildingNode rootNode, ulong[] itemTemplateArray, uint[] itemCountArray)
    {
        modularEntityBase_initPushConstructionModeData(relatedEntityId, 2);

        uint uniqueNodeIdGen = 1;
        // Numbering restarts at 1 on every comparison, so the root always gets id 1 and all node
        // ids are rewritten.
        _compareWorkingDataToSimulationData_crawlNodes(relatedEntityId, 2, rootNode, ref uniqueNodeIdGen, 0, 0);

        fixed (ulong* pItemTemplates = itemTemplateArray)
        fixed (uint* pItemCounts = itemCountArray)
        {
            return modularEntityBase_runComparison(relatedEntityId, comparisonType, pItemTemplates, pItemCounts, (uint)Mathf.Min(itemTemplateArray.Length, itemCountArray.Length)) == IOBool.iotrue;
        }
    }
    /// <summary>
    /// Depth-first numbering with each node before its children. A parent is always pushed before
    /// its children. For example, the root gets 1, the child in its slot 0 gets 2, that child's own
    /// child gets 3, and the root's slot 1 child gets 4.
    /// </summary>
    private static void _compareWorkingDataToSimulationData_crawlNodes(ulong relatedEntityId, uint comparisonType, MBMFData_BuildingNode node, ref uint idGen, uint parentNodeId, uint parentAttachmentPointIdx)
    {
        node.id = idGen++;

        modularEntityBase_pushConstructionModeData(relatedEntityId, comparisonType, node.id, node.botId, parentNodeId, parentAttachmentPointIdx);

        for (uint i = 0; i < node.attachmentPoints.Length; i++)
        {
            if (node.attachmentPoints[i] != null)
            {
                _compareWorkingDataToSimulationData_crawlNodes(relatedEntityId, comparisonType, node.attachmentPoints[i], ref idGen, node.id, i);
            }
        }
    }

    //counts together the amount of modules on the building in separate slots for each requests BOTs, distributed in an array.
    private static int[] generateModuleCountArrayFromDataNode(MBMFData_BuildingNode rootNode, out Dictionary<ulong, int> dict_botIdToArrayIdx)
    {
        // Each template in the limit list must appear only once, because Dictionary.Add rejects a
        // duplicate key.
        int[] moduleCount = new int[rootNode.bot.modularBuildingLimits.Length];    //moduleCount parallel array to bot.modularBuildingLimits

        dict_botIdToArrayIdx = new Dictionary<ulong, int>();
        int counter = 0;
        foreach (BuildableObjectTemplate.ModularBuildingModuleLimit item in rootNode.bot.modularBuildingLimits)
        {
            dict_botIdToArrayIdx.Add(item.bot.id, counter);
            counter ++;
        }

        _crawlNodes_populateCountArray(rootNode, moduleCount, dict_botIdToArrayIdx);

        return moduleCount;
    }
    /// <summary>
    /// Only nodes of type Module are counted, so the base node itself adds nothing. The counting
    /// walks the whole subtree below each node.
    /// </summary>
    private static void _crawlNodes_populateCountArray(MBMFData_BuildingNode node, int[] moduleCountArray, Dictionary<ulong, int> dict_botIdToArrayIdx)
    {
        if (node.bot.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
        {
            int moduleTypeCountArrayIdx = dict_botIdToArrayIdx[node.bot.id];

            moduleCountArray[moduleTypeCountArrayIdx]++;
        }

        foreach (MBMFData_BuildingNode childNode in node.attachmentPoints)
        {
            if (childNode != null)
            {
                _crawlNodes_populateCountArray(childNode, moduleCountArray, dict_botIdToArrayIdx);
            }
        }
    }

    /// <summary>
    /// Turns the AABB into min and max corners: its center plus the offset, minus and plus half of
    /// each width. It then widens the stored bounds to cover them. Because recalculation starts
    /// from zero bounds, the origin always stays inside. For example, center (0,1,0) with widths
    /// 4,2,4 gives min (-2,0,-2) and max (2,2,2).
    /// </summary>
    public static void addToPreviewBuildingTotalSize(AABB3D newestAABB, Vector3 globalPositionOffset)
    {
        Vector3 minBounds = newestAABB.getCenter() + globalPositionOffset;
        minBounds.x -= newestAABB.wx / 2;
        minBounds.y -= newestAABB.wy / 2;
        minBounds.z -= newestAABB.wz / 2;

        Vector3 maxBounds = newestAABB.getCenter() + globalPositionOffset;
        maxBounds.x += newestAABB.wx / 2;
        maxBounds.y += newestAABB.wy / 2;
        maxBounds.z += newestAABB.wz / 2;

        Vector3 newMin = new Vector3(
            Mathf.Min(singleton.previewBuildingBounds.min.x, minBounds.x),
            Mathf.Min(singleton.previewBuildingBounds.min.y, minBounds.y),
            Mathf.Min(singleton.previewBuildingBounds.min.z, minBounds.z)
            );
        Vector3 newMax = new Vector3(
            Mathf.Max(singleton.previewBuildingBounds.max.x, maxBounds.x),
            Mathf.Max(singleton.previewBuildingBounds.max.y, maxBounds.y),
            Mathf.Max(singleton.previewBuildingBounds.max.z, maxBounds.z)
            );

        singleton.previewBuildingBounds.SetMinMax(newMin, newMax);
    }
    public static void recalculateTotalSizeBounds()
    {
        singleton.previewBuildingBounds.SetMinMax(Vector3.zero, Vector3.zero);

        if (singleton.rootNode != null)
        {
            // Every node is offset by the root's globalBaseOffset, not by an offset of its own.
            _iterateNodesAndRefreshBounds(singleton.rootNode, singleton.rootNode.globalBaseOffset);
        }
    }
    public static void _iterateNodesAndRefreshBounds(MBMFData_BuildingNode node, Vector3 globalBaseOffset)
    {
        if (node.aabb != null)
            addToPreviewBuildingTotalSize(node.aabb, globalBaseOffset);

        for (int i = 0; i < node.attachmentPoints.Length; i++)
        {
            if (node.attachmentPoints[i] != null)
                _iterateNodesAndRefreshBounds(node.attachmentPoints[i], globalBaseOffset);
        }
    }

    private void buildVisualization(MBMFData_BuildingNode new_node, MBMFData_BuildingNode parent_node, int attatchment_index, ModularBuildingPreview.eState building_state)
    {
        // Nodes that already have a preview are skipped, so calling this twice does not duplicate
        // the model.
        if (new_node == null || new_node.mb_preview != null)
            return;

        GameObject go = uiModelPreview.MakePreviewObject(new_node.bot.prefabOnDisk);

        new_node.mb_preview = go.AddComponent<ModularBuildingPreview>();
        // Reads rootNode.globalBaseOffset, so rootNode must already be set, including when the
        // root itself is being built.
        new_node.mb_preview.Setup(new_node, parent_node, attatchment_index, building_state, rootNode.globalBaseOffset);

        // The camera is refit after every added model so the whole building stays in view.
        uiModelPreview.AdjustCameraToFitContent(false);
    }

    public static void setInteractionBlockerState(bool showBlocker)
    {
        // The null checks here and below let these be called before Init or after the frame has
        // been destroyed.
        if (singleton != null)
        {
            singleton.interactionBlocker.gameObject.SetActive(showBlocker);
        }
    }
    public static void setUnderConstructionBlockerState(bool showBlocker)
    {
        if (singleton == null)
            return;

        foreach (GameObject item in singleton.underConstructionBlockers)
        {
            item.SetActive(showBlocker);
        }
    }

    public void onClick_resetConfiguration()
    {
        // The template is read before cleanup because cleanup sets rootNode to null.
        BuildableObjectTemplate bot = rootNode.bot;
        cleanUpAllNodeDataAndUiNodes();
        // Reloads from ACTIVE_DATA rather than SAVED_DATA, replacing all local edits.
        populateLocalFrameDataFromNative(bot, eDataType.ACTIVE_DATA);

        refreshSideBarInformation();
    }
    public void onClick_startConstruction()
    {
        // Queues a lockstep event carrying the local tree and the value 0. The blocker stays on
        // until showFrame clears it.
        SetModularEntityConstructionStateDataEvent bee = new SetModularEntityConstructionStateDataEvent(GameRoot.getClientCharacter().usernameHash, 0, relatedEntityId, rootNode);
        GameRoot.addLockstepEvent(bee);

        setInteractionBlockerState(true);
    }
    public void onClick_stopConstruction()
    {
        // The final argument 0 is the button index that refreshSideBarInformation checks to close
        // this box. The confirmation arrives through stopConstructionMessageBoxConfirmationCB.
        ModularBuildingManagerMessageBox.showBox(
            PoMgr._po("MBMF_MSG_BOX_HEADER_STOP", "Stop construction?"),
            PoMgr._po("MBMF_MSG_BOX_CONTENT_STOP", "Stopping the construction site will instantly reset the building into its previous state and all so far delivered materials will be lost. Alternatively you could wait until construction has finished and then modify the building, this might save you resources."),
            0);
    }
    public static void stopConstructionMessageBoxConfirmationCB()
    {
        if (singleton == null)
            return;

        // Same event type as start, but with the value 1 and no tree.
        SetModularEntityConstructionStateDataEvent bee = new SetModularEntityConstructionStateDataEvent(GameRoot.getClientCharacter().usernameHash, 1, singleton.relatedEntityId, (MBMFData_BuildingNode)null);
        GameRoot.addLockstepEvent(bee);

        setInteractionBlockerState(true);
    }

    /// <summary>
    /// The first step of a two-step dismantle. It only shows the confirmation panel, and
    /// onClick_dismantle_final queues the request.
    /// </summary>
    public void onClick_dismantle()
    {
        container_dismantle.gameObject.SetActive(true);
    }
    public void onClick_dismantle_final()
    {
        // Uses the value 2 and no tree. The panel is hidden after the request is queued.
        SetModularEntityConstructionStateDataEvent bee = new SetModularEntityConstructionStateDataEvent(GameRoot.getClientCharacter().usernameHash, 2, relatedEntityId, (MBMFData_BuildingNode)null);
        GameRoot.addLockstepEvent(bee);

        setInteractionBlockerState(true);
        container_dismantle.gameObject.SetActive(false);
    }
    public void onClick_dismantle_cancel()
    {
        container_dismantle.gameObject.SetActive(false);
    }

    public void onClick_closeFrame()
    {
        hideFrame();
    }

    /// <summary>
    /// Routes the shared frame-close trigger through hideFrame, so the cursor and sound handling
    /// stays the same as the close button.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

    #region native imports

    /// <summary>
    /// Entry points in the native library. Callers compare IOBool results against iotrue, and the
    /// pointer variants need their arrays pinned for the length passed.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern uint modularEntityBase_getTotalModuleCount(ulong entityId, uint type);

    [DllImport("FoundryNative")]
    public static extern void modularEntityBase_getModuleDataForModuleId(ulong entityId, uint id, ref ulong botId, ref uint parentId, ref uint parentAttachmentPointIdx, uint type);

    [DllImport("FoundryNative")]
    public static extern void modularEntityBase_getGenericData(ulong entityId, ref byte out_mbState, ref byte out_isEnabled, ref byte out_canBeEnabled,
        ref byte out_constructionIsDismantle, ref uint out_assignedConstructionDronePorts);

    [DllImport("FoundryNative")]
    public static extern IOBool modularEntityBase_canModularBuildingBeModifiedAtTheMoment(ulong entityId, ref uint errorCode); //error codes: 0 = ok, 1 = is enabled

    [DllImport("FoundryNative")]
    public static extern unsafe IOBool modularEntityBase_runComparison(ulong entityId, uint type, ulong* out_itemTemplates, uint* out_itemCount, uint outArraySizes);

    [DllImport("FoundryNative")]
    public static extern void modularEntityBase_initPushConstructionModeData(ulong entityId, uint type);

    [DllImport("FoundryNative")]
    public static extern void modularEntityBase_pushConstructionModeData(ulong entityId, uint type,
        uint id, ulong botId, uint parentId, uint parentAttachmentPointIdx);

    [DllImport("FoundryNative")]
    public static extern unsafe void modularEntityBase_getConstructionProgress(ulong entityId,
        ulong* out_itemTemplates, uint* out_itemCount, uint* out_itemsProcessed, long* out_itemsConstructionProgress,
        uint outArraySizes);

    [DllImport("FoundryNative")]
    public static extern IOBool modularEntityBase_getNextDroneTarget(ulong entityId, ref v3 out_aabbCenter);

    [DllImport("FoundryNative")]
    public static extern IOBool modularEntityBase_validateStartConstruction(ulong entityId, ref uint out_errorCode);

    [DllImport("FoundryNative")]
    public static extern IOBool modularEntityBase_validateDismantle(ulong entityId);
    #endregion
}
