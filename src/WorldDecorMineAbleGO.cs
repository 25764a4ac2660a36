/*
 * Positions, scales and grows a world decoration model whose Y rotation and final scale arrive
 * packed in one 64-bit value. postInit unpacks them, records the model's original local transform
 * and, when a grown-tick count is given, starts the scale from the template's start value and, in
 * render mode 10, registers the object with StreamingSystem. frameUpdateGrowingWorldDecor derives
 * elapsed ticks since the last sync, recomputes a linear scale and calls refresh, which rewrites
 * the model transform and hands a matrix plus a position-based visual variation to the visual
 * state machine instance. cleanUp deregisters by entity id before the base cleanup.
 */
using UnityEngine;

public class WorldDecorMineAbleGO : BuildableObjectGO
{
    public GameObject model; 
    /// <summary>
    /// Final scale from the packed data; the current scale either equals it or starts at the
    /// template's grow start scale and rises linearly with ticks.
    /// </summary>
    private float worldDecor_customUpscale_final = 1f;
    private float worldDecor_customUpscale_current = 1f;
    private float worldDecor_customOrientationY;

    /// <summary>
    /// Captured in postInit before any rescaling, so refresh multiplies the authored scale instead
    /// of compounding onto an already scaled one.
    /// </summary>
    private Vector3 originalModelLocalScale = Vector3.one;
    /// <summary>
    /// Inverse of the model's authored local TRS; refresh multiplies the current world matrix by
    /// it, so the matrix given to the SMI maps the authored model pose to its present pose.
    /// </summary>
    private Matrix4x4 originalInvertedModelMatrix = Matrix4x4.identity;

    /// <summary>
    /// Growth is counted in lockstep ticks: the count at the last sync plus the ticks processed
    /// since tickIdAtLastSync give the total.
    /// </summary>
    private ulong totalTicksGrown;
    private ulong ticksGrownAtLastSync;
    private ulong tickIdAtLastSync = ulong.MaxValue;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    /// <summary>
    /// Acts only in render modes 10 and 2. The low 32 bits of additionalData02 are reinterpreted as
    /// the float Y orientation and the high 32 bits as the float final scale; additionalData01
    /// equal to uint.MaxValue means no growth, any other value is the number of ticks already
    /// grown.
    /// </summary>
    public void postInit(uint additionalData01, ulong additionalData02) {

        if (renderMode == 10 || renderMode == 2) {
            // the following "model" concept and operations below (orientationY, scaling) are not desirable
            // we should potentially consider refactoring this object into two separate classes:
            // Model and Preview. One of them might be movin while the other should be static
            // It gets funky to use one for both things.
            // This was definitely marking as tech debt. We shouldn't be manipulating the gameobject here at all (looking at the three lines after)
            Transform modelTransform = this.model.transform;

            // story the original scale
            originalModelLocalScale = modelTransform.localScale;

            // store the original matrix
            originalInvertedModelMatrix = Matrix4x4.TRS(modelTransform.localPosition, modelTransform.localRotation, modelTransform.localScale).inverse;

            uint temp = (uint)(additionalData02 & 0xffffffff);
            uint temp2 = (uint)((additionalData02 >> 32) & 0xffffffff);

            worldDecor_customOrientationY = System.BitConverter.ToSingle(System.BitConverter.GetBytes(temp), 0);
            worldDecor_customUpscale_final = System.BitConverter.ToSingle(System.BitConverter.GetBytes(temp2), 0);
            worldDecor_customUpscale_current = worldDecor_customUpscale_final;

            if (additionalData01 != uint.MaxValue) {
                // start growing
                worldDecor_customUpscale_current = template.worldDecor_growStartScale;

               
                this.tickIdAtLastSync = GameRoot.LastProcessedLockstepTickId;
                this.ticksGrownAtLastSync = additionalData01;
                this.totalTicksGrown = additionalData01;
                this.recalculateCurrentScale();
                // Only mode 10 registers for per-frame growth, so a mode 2 object keeps the
                // partial scale computed just above.
                if (renderMode == 10) {
                    StreamingSystem.registerGrowingWorldDecorGO(this);
                }
            }

            refresh();
        }
    }

    /// <summary>
    /// Deregistration by entity id runs for every object, whether or not postInit registered it.
    /// </summary>
    public override void cleanUp() {
        StreamingSystem.deRegisterGrowingWorldDecorGO(this.relatedEntityId);
        base.cleanUp();
    }

    public void refresh() {

        Transform modelTransform = model.transform;

        // first apply rotations
        modelTransform.localRotation = Quaternion.Euler(0, worldDecor_customOrientationY, 0);

        modelTransform.localScale = this.originalModelLocalScale * this.worldDecor_customUpscale_current;
        VisualSMI? smi;
        if (this.tryGetVisualSMI(out smi)) {
            // now recalculate a matrix,  currentMatrix * originalInvertedMatrix
            Matrix4x4 currentMatrix = modelTransform.localToWorldMatrix;
            Matrix4x4 finalMatrix = currentMatrix * originalInvertedModelMatrix;

            smi.SetMatrix(finalMatrix);

            // visual variations pick
            int newVariationIndex = VisualVariations.getVisualVariationForPos(this.transform.position, smi.GetPropertyValueCount(0));
            smi.SetState(newVariationIndex);
        } 
        
    }

    /// <summary>
    /// Returns true once the total exceeds the grow time in ticks (seconds times 60, truncated).
    /// Example: start scale 0.5, final 1.5 and 10 s give 600 ticks; at 300 ticks the scale is 0.5 +
    /// (1.0 / 600) * 300 = 1.0, and true is first returned at tick 601.
    /// </summary>
    public bool frameUpdateGrowingWorldDecor() {
        totalTicksGrown = ticksGrownAtLastSync + (GameRoot.LastProcessedLockstepTickId - this.tickIdAtLastSync);
        // recalculate scale
        this.recalculateCurrentScale();
        this.refresh();
        if((ulong)(this.template.worldDecor_growTimeSec * 60) < this.totalTicksGrown) {
            // our growth time has finished:
            return true;
        }
        return false;
    }

    void recalculateCurrentScale() {
        this.worldDecor_customUpscale_current =
            this.template.worldDecor_growStartScale +
            ((this.worldDecor_customUpscale_final - this.template.worldDecor_growStartScale) / (this.template.worldDecor_growTimeSec * 60f)) * (float)this.totalTicksGrown;
    }

    /// <summary>
    /// Requires the model to be a direct child named 'Model'; a null model returns early so the
    /// name check never dereferences it.
    /// </summary>
    public override void validateOnGameStartup(BuildableObjectTemplate bot) {
        if(model == null) {
            Debug.LogError(this.name + " is missing a model reference.", this.gameObject);
            return;
        }

        if(model.transform.parent != this.transform || model.name != "Model") {
            Debug.LogError(this.name + " has invalid Model reference. It should be pointing to a child gameObject called 'Model' but instead it is pointing at " + this.model.name, this.gameObject);
        }
    }

    // DEBUG METHODS
    [ContextMenu("updateTransform")]
    private void updateTransform() {
        VisualSMI? smi;
        if (this.tryGetVisualSMI(out smi)) {
            smi.SetMatrix(this.transform.localToWorldMatrix);
        }
    }

    [ContextMenu("updateModelTransform")]
    private void updateModelTransform() {
        Debug.Log(model.transform.name);
        VisualSMI? smi;
        if (this.tryGetVisualSMI(out smi)) {
            smi.SetMatrix(model.transform.localToWorldMatrix);
        }
    }

    /// <summary>
    /// One state per visual variation of the prefab; each index is applied through the iterator and
    /// snapshotted under the same index that refresh later selects.
    /// </summary>
    public override VisualSM setupVisualSM(GameObject prefab) {
        VisualVariationsIterator variationsIter = new VisualVariationsIterator(prefab);
        int numVariations = variationsIter.getNumVariations();

        VisualSM visSM = new VisualSM(false)
            .AddProperty("visualVariation", numVariations)
            .ForEveryState((VisualSM sm, int variationIdx) => {
                variationsIter.applyVariation(variationIdx);
                sm.CreateGameObjectSnapshot(variationIdx, this.gameObject);
            });
        return visSM;
    }
}
