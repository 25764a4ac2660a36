/*
 * Describes an assembly-line object as a template asset: its name, icon, collider box, the parts
 * that make it up with their meshes and paint color variants, and its assembly stages, which live
 * in a separate AssemblyLineStages asset. onLoad resolves the icons, hashes part and color variant
 * identifiers, registers each part mesh with each variant material and resolves paint elements.
 * onLoadPostprocess then walks every stage action, nested sub-actions included, hashes its
 * identifier and links it both ways with its AssemblyLineProducerActionTemplate, recording which
 * part that action attaches. A research template linked through crosslinkWithResearchTemplate
 * decides what isResearched returns.
 */
using RENMETIX;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAssemblyLineObjectTemplate", menuName = "FOUNDRY/AssemblyLineObjectTemplate")]
public class AssemblyLineObjectTemplate : FoundryTemplate
{
    /// <summary>
    /// Prepended by generateStringHash, so the same identifier string yields different hashes for
    /// different template kinds, which each use their own prefix.
    /// </summary>
    public const string idHash_prefix = "alot_";
    [Localize("Assembly Line Object Template, Name")]
    public string name;
    [Localize("Assembly Line Object Template, Description"), Multiline()]
    public string description = "";
    [DoNotLocalize]
    public string icon_identifier;
    /// <summary>
    /// Holds the stage list; the stages property reads through it, so it must be assigned before
    /// stages or onLoadPostprocess is used.
    /// </summary>
    public AssemblyLineStages assemblyLineStages;
    public Vector3 boxColliderSize;
    public Vector3 boxColliderOffset;
    /// <summary>
    /// Order matters: the position of a part in this array is what onLoadPostprocess stores as
    /// partIdxToAttach on producer actions.
    /// </summary>
    public AssemblyLineObjectPart[] objectParts = new AssemblyLineObjectPart[0];
    // --
    public AssemblyStage[] stages
    {
        get
        {
            return assemblyLineStages.stages;
        }
    }
    [NonSerialized]  public Sprite icon;
    [NonSerialized]  public Sprite icon_128;

    [NonSerialized]  public ItemTemplate parentItemTemplate;

    // --
    [NonSerialized]  public ResearchTemplate relatedResearchTemplate;

    [Serializable]
    public class AssemblyStage
    {
        [DoNotLocalize]
        public string identifier;
        [Localize("Assembly Line Object Template, Assembly Stage, Name")]
        public string title;
        [Localize("Assembly Line Object Template, Assembly Stage, Description"), Multiline()]
        public string description;
        /// <summary>
        /// Unity's serializer skips this field because of NonSerialized, while Odin's serializer
        /// stores it because of OdinSerialize.
        /// </summary>
        [OdinSerialize, NonSerialized] public AssemblyStageAction[] stageSubActions;





        [Serializable]
        public class AssemblyStageAction
        {
            /// <summary>
            /// Values start at 1, so a default value of 0 matches neither member and
            /// onLoadPostprocess skips producer linking for such an action.
            /// </summary>
            public enum AssemblyStageActionType
            {
                AttachComponent = 1, // component to attach
                MachineInteraction = 2 // e.g. painter
            }
            public AssemblyStageActionType assemblyStageActionType;

            [DoNotLocalize]
            public string identifier;
            [Localize("Assembly Line Object Template, Assembly Stage Action, Description"), Multiline]
            public string description;

            /// <summary>
            /// Identifier of the AssemblyLineProducerActionTemplate that onLoadPostprocess looks up
            /// and stores in relatedProducerActionTemplate.
            /// </summary>
            [DoNotLocalize]
            public string identifier_machineAction;
            [NonSerialized, HideInInspector]
            public AssemblyLineProducerActionTemplate relatedProducerActionTemplate;

            // --
            [NonSerialized] public ulong id;

            /// <summary>
            /// Nested actions, at any depth; onLoadPostprocess handles them after every action that
            /// was queued before them.
            /// </summary>
            [NonSerialized, OdinSerialize]
            public AssemblyStageAction[] subActions = new AssemblyStageAction[0];
        }
    }

    [Serializable]
    public class AssemblyLineObjectPart
    {
        [DoNotLocalize]
        public string identifier;
        [Localize("Assembly Line Object Template, Object Part Name")]
        public string title;

        /// <summary>
        /// An initial part is not expected to be attached by an action; onLoadPostprocess logs an
        /// error when an action targets one.
        /// </summary>
        public bool isInitialPart;
        public Mesh mesh;
        public Mesh mesh_preview;

        public ComponentColorVariant[] colorVariants;

        // --
        [NonSerialized] public ulong id;
        [NonSerialized] public long requiredPowerForPainting_kj_fpm;
        [DoNotLocalize]
        public string requiredPowerForPainting_kj_str = "";

        /// <summary>
        /// Linear search over colorVariants by id that returns the first match, or null when none
        /// matches. Variant ids are assigned in onLoad.
        /// </summary>
        public ComponentColorVariant getColorVariant(ulong cvId)
        {
            foreach (ComponentColorVariant cv in colorVariants)
            {
                if(cv.id == cvId)
                    return cv;
            }
            return null;
        }
    }

    [Serializable]
    public class ComponentColorVariant
    {
        [DoNotLocalize]
        public string identifier;
        [Localize("Assembly Line Object Template, Object Part, Color Variant")]
        public string title;

        public Material material;
        public Color colorPreview_color;
        public Sprite colorPreview_sprite;
        // --
        [NonSerialized] public ulong id;
        [NonSerialized] public ElementTemplate paintElementTemplate;
        [NonSerialized] public long amountLiquidRequired_l_fpm;
        /// <summary>
        /// -1 until onLoad registers the mesh and material pair; a negative result from
        /// registration is logged as an error and kept.
        /// </summary>
        [NonSerialized] public int runningIdx_meshMaterialCombination_all = -1;
        [DoNotLocalize]
        public string paintElementTemplate_identifier = "";
        [DoNotLocalize]
        public string amountLiquidRequired_l_str = "";
    }


    public void onLoad()
    {
        // Only a non-empty identifier that fails validation gets a warning; the icons are fetched
        // in either case.
        if (icon_identifier != "" && !ResourceDB.validateIconIdentifier(icon_identifier))
        {
            Debug.LogWarning("Invalid icon identifier at assemblyLineObjectTemplate \"" + name + "\", icon: " + icon_identifier);
        }
        icon = ResourceDB.getIcon(icon_identifier);
        icon_128 = ResourceDB.getIcon(icon_identifier, 128);

        foreach (AssemblyLineObjectPart part in objectParts)
        {
            // Part and color variant ids hash the bare identifier without idHash_prefix, and
            // getColorVariant compares against these values.
            part.id = GameRoot.generateStringHash64(part.identifier);
            part.requiredPowerForPainting_kj_fpm = part.requiredPowerForPainting_kj_str.toFPM();

            foreach (ComponentColorVariant colV in part.colorVariants)
            {
                colV.id = GameRoot.generateStringHash64(colV.identifier);
                // Registers this part's mesh together with each variant's material and keeps the
                // returned index on the variant.
                colV.runningIdx_meshMaterialCombination_all = ItemTemplateManager.registerAssemblyLineMeshMaterialCombination(part.mesh, colV.material);
                if (colV.runningIdx_meshMaterialCombination_all < 0)
                {
                    Debug.LogError("AssemblyLineObjectTemplate (" + this.identifier + ") could not register mesh material combination!");
                }

                // An empty identifier means no paint element, and paintElementTemplate is then
                // left unchanged.
                if (colV.paintElementTemplate_identifier != "")
                {
                    colV.paintElementTemplate = ItemTemplateManager.getElementTemplate(colV.paintElementTemplate_identifier);
                    if (colV.paintElementTemplate == null)
                    {
                        Debug.LogError("AssemblyLineObjectTemplate (" + this.identifier + ") could not find paintElementTemplate_identifier: " + colV.paintElementTemplate_identifier);
                    }
                }
                colV.amountLiquidRequired_l_fpm = colV.amountLiquidRequired_l_str.toFPM();
            }
        }

        PoMgr._loadLocalization(this);
    }

    public void onLoadPostprocess()
    {
        // Collects all top-level stage actions as a work list; nested sub-actions are appended
        // while it drains, which gives a breadth-first walk.
        List<AssemblyStage.AssemblyStageAction> sActions = new List<AssemblyStage.AssemblyStageAction>();
        foreach (AssemblyStage stage in stages)
        {
            foreach (AssemblyStage.AssemblyStageAction sAction in stage.stageSubActions)
            {
                sActions.Add(sAction);
            }
        }

        while (sActions.Count > 0)
        {
            AssemblyStage.AssemblyStageAction assa = sActions[0];
            // Taking from the front keeps first-in, first-out order: for stage actions A and B,
            // where A has sub-action A1, the order is A, B, A1.
            sActions.RemoveAt(0);
            assa.id = GameRoot.generateStringHash64(assa.identifier);

            // crosslink producer actions
            if (assa.assemblyStageActionType == AssemblyStage.AssemblyStageAction.AssemblyStageActionType.AttachComponent ||
                assa.assemblyStageActionType == AssemblyStage.AssemblyStageAction.AssemblyStageActionType.MachineInteraction
                )
            {
                assa.relatedProducerActionTemplate = ItemTemplateManager.getAssemblyLineProducerActionTemplate(assa.identifier_machineAction);
                if (assa.relatedProducerActionTemplate == null)
                {
                    Debug.LogError("AssemblyLineObjectTemplate.onLoadPostProcess: invalid producer action: " + assa.identifier_machineAction);
                    // Even when the producer action is missing, the sub-actions are still queued
                    // so they get ids and links; continue skips only the rest of this action.
                    sActions.AddRange(assa.subActions);
                    continue;
                }
                // A producer action is expected to belong to one sub-action; reuse is logged, and
                // the later user, possibly from another template, overwrites parentAlot.
                if (assa.relatedProducerActionTemplate.parentAlot != null)
                {
                    Debug.LogError("AssemblyLineObjectTemplate.onLoadPostProcess: producer-action " + assa.identifier_machineAction + " is used for multiple sub-actions!");
                }
                assa.relatedProducerActionTemplate.parentAlot = this;

                // An empty partIdentifierToAttach means the action attaches no part, so
                // partIdxToAttach keeps its value.
                if(assa.relatedProducerActionTemplate.partIdentifierToAttach != "")
                {
                    bool foundIt = false;
                    int idx = 0;
                    // The loop does not stop at a match, so with duplicate identifiers the index
                    // of the last matching part wins; idx counts every part, so a match at the
                    // third part stores 2.
                    foreach (AssemblyLineObjectTemplate.AssemblyLineObjectPart alopart in objectParts)
                    {
                        if(alopart.identifier == assa.relatedProducerActionTemplate.partIdentifierToAttach)
                        {
                            if(alopart.isInitialPart)
                                Debug.LogError("action wants to attach part, but part is marked as initial.");
                            assa.relatedProducerActionTemplate.partIdxToAttach = idx;
                            foundIt = true;
                        }
                        idx++;
                    }
                    if (!foundIt)
                        Debug.LogError("could not crosslink action with part to attach!");
                }
            }

            if (assa.subActions.Length != 0)
            {
                foreach (AssemblyStage.AssemblyStageAction suba in assa.subActions)
                {
                    sActions.Add(suba);
                }
            }
        }
    }

    public void crosslinkWithResearchTemplate(ResearchTemplate rt)
    {
        // A second link is logged as an error but still replaces the first.
        if(relatedResearchTemplate != null)
        {
            Debug.LogError("AssemblyLineObjectTemplate.crosslinkWithResearchTemplate: already set to " + relatedResearchTemplate.identifier);
        }
        relatedResearchTemplate = rt;
    }

    public bool isResearched()
    {
        // Debug mode treats everything as researched, and so does an object with no linked
        // research.
        if (GameRoot.IsDebugMode)
            return true;

        if (relatedResearchTemplate == null)
            return true;

        return relatedResearchTemplate.isResearched();
    }

    /// <summary>
    /// Hashes the identifier with idHash_prefix in front, so "x" is hashed as "alot_x".
    /// </summary>
    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }
}
