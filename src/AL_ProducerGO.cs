/*
 * Unity view of a producer machine that mirrors native simulation state. init places placeholder
 * arrows in render mode 1 and sets the default state-machine state. Each nativePollingUpdate fills
 * queryData and two preallocated buffers from native code. Only when that query succeeds does it
 * call machineUpdates, which compares the configured id against a cached one and rewrites the
 * action sprites only when the id has changed. OnDrawGizmosSelected marks the template's input and
 * output points in the scene while playing.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AL_ProducerGO : AL_ObjectGO, IHasNativePollingUpdate, IHasFluidBoxManager, IHasScreenPanelManager,
    IHasConveyorConnectionManager
{
    public ConveyorConnectionManager _conveyorConnectionManager;
    public FluidBoxManager _fluidBoxManager;
    public ScreenPanelManager _screenPanelManager;
    protected AL_ProducerPollingUpdateData queryData;
    /// <summary>
    /// Both buffers are allocated once with 8 slots and passed with their lengths, so the native
    /// query fills them in place on every poll.
    /// </summary>
    protected CubeInterOp.IOFluidBoxPollingData[] iofbData = new CubeInterOp.IOFluidBoxPollingData[8];
    protected CubeInterOp.ItemBufferPollingUpdateData[] itemBufferData = new CubeInterOp.ItemBufferPollingUpdateData[8];

    /// <summary>
    /// Starts at ulong.MaxValue so the first poll always counts as a change. For example, if the id
    /// is 0, the not-configured sprite is applied and the cache becomes 0. This one field caches
    /// the action template id or the painter id, depending on machine type.
    /// </summary>
    private ulong _cache_actionTemplateId = ulong.MaxValue;
    public AL_ProducerArmGO[] producerArms;
    /// <summary>
    /// Empty by default, so the sprite loops do nothing unless renderers are assigned.
    /// </summary>
    public SpriteRenderer[] spriteRenderers_actions = new SpriteRenderer[0];

    public ScreenPanelManager ScreenPanelManager
    {
        get { return _screenPanelManager; }
    }

    public FluidBoxManager FluidBoxManager
    {
        get { return _fluidBoxManager; }
    }

    public ConveyorConnectionManager ConveyorConnectionManager
    {
        get { return _conveyorConnectionManager; }
    }


    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_getActionTemplateId")]
    public static extern IOBool alProducerEntity_getActionTemplateId(ulong entityId, out ulong actionTemplateId);

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_tryGetNextEntityWithDirtyActionTemplate")]
    public static extern IOBool alProducerEntity_tryGetNextEntityWithDirtyActionTemplate(out ulong entityId);

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_queryAnimationData")]
    public static extern IOBool alProducerEntity_queryAnimationData(ulong entityId, out float animationProgress,
        out byte showAnimationObject);

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_queryPollingData")]
    public static extern IOBool alProducerEntity_queryPollingData(ulong entityId, ref AL_ProducerPollingUpdateData data,
        CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingData,
        uint itemBufferPollingDataArraySize,
        CubeInterOp.IOFluidBoxPollingData[] iofbData,
        uint iofbDataArraySize);

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_queryColorVariantByObjectPartId")]
    public static extern IOBool alProducerEntity_queryColorVariantByObjectPartId(ulong entityId, ulong objectPartId,
        ref ulong out_colorVariantId);


    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId,
        int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
        // In render mode 1 only, three arrow sprites are added: a triple-size one at the centre
        // and two at z -6.5 and 6.5, with the z scale sign mirroring them.
        if (renderMode == 1)
        {
            var t = transform.localScale;
            // The object's scale is held at one while the arrows are parented and positioned. The
            // original scale is restored afterwards, so it applies to the arrows through their
            // parent.
            transform.localScale = Vector3.one;
            var output1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            output1.transform.localPosition = new Vector3(0, 1, 0);
            output1.transform.localScale = new Vector3(3, 3, -3);
            var input1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            input1.transform.localPosition = new Vector3(0, 1, -6.5f);
            input1.transform.localRotation = Quaternion.Euler(0, 0, 0);
            input1.transform.localScale = new Vector3(1, 1, -1);
            var input2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            input2.transform.localPosition = new Vector3(0, 1, 6.5f);
            input2.transform.localRotation = Quaternion.Euler(0, 0, 0);
            input2.transform.localScale = new Vector3(1, 1, 1);
            transform.localScale = t;
        }

        // Runs for every render mode, after base init.
        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public void nativePollingUpdate()
    {
        var a = alProducerEntity_queryPollingData(relatedEntityId, ref queryData,
            itemBufferData, (uint) itemBufferData.Length,
            iofbData, (uint) iofbData.Length);
        // When the query fails, machineUpdates is skipped and the sprites keep whatever they last
        // showed.
        if (a == IOBool.iofalse)
        {
            return;
        }

        machineUpdates();
    }

    protected virtual void machineUpdates()
    {
        // Producer machines key the sprite on the action template id. Every other machine type
        // keys it on painterAlotId and only switches between the not-configured and
        // painter-configured sprites.
        if (template.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Producer)
        {
            if (_cache_actionTemplateId != queryData.actionTemplateId)
            {
                var sprite = ResourceDB.resourceLinker.sprite_al_notConfigured;
                // An id of 0, or an id whose template lookup returns null, leaves the
                // not-configured sprite in place.
                if (queryData.actionTemplateId != 0)
                {
                    var alProducerActionTemplate =
                        ItemTemplateManager.getAssemblyLineProducerActionTemplate(queryData.actionTemplateId);
                    if (alProducerActionTemplate != null)
                    {
                        sprite = alProducerActionTemplate.icon;
                    }
                }

                foreach (var sr in spriteRenderers_actions)
                {
                    sr.sprite = sprite;
                }
                // Caching the id means later polls with the same id skip both the template lookup
                // and the sprite writes.
                _cache_actionTemplateId = queryData.actionTemplateId;
            }
        }
        else
        {
            if (_cache_actionTemplateId != queryData.painterAlotId)
            {
                var sprite = ResourceDB.resourceLinker.sprite_al_notConfigured;
                if (queryData.painterAlotId != 0)
                {
                    sprite = ResourceDB.resourceLinker.sprite_al_painterConfigured;
                }

                foreach (var sr in spriteRenderers_actions)
                {
                    sr.sprite = sprite;
                }
                _cache_actionTemplateId = queryData.painterAlotId;
            }
        }
    }

    public override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        // Drawing needs a live entity and its template, because every position is derived from
        // them.
        if (Application.isPlaying == false || relatedEntityId == 0 || template == null)
        {
            return;
        }

        Gizmos.color = Color.green;
        // Each cube maps a template local offset to world space using the aabb, the build
        // orientation and the rotation, then shifts it by half a unit to centre the cube on its
        // cell. Green marks the input origin, yellow the input target, blue the output origin and
        // red the output target.
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_producer_localOffset_inputOrigin,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_producer_localOffset_inputTarget,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_producer_localOffset_outputOrigin,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_producer_localOffset_outputTarget,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
    }
}
