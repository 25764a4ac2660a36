/*
 * Unity view of a splitter. In render mode 1, init places four arrow sprites around the centre.
 * Each nativePollingUpdate copies the native polling data into queryData by reference.
 * OnDrawGizmosSelected draws three output origin and target pairs plus the input pair while
 * playing.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AL_SplitterGO : BuildableObjectGO, IHasNativePollingUpdate, IHasScreenPanelManager
{
    /// <summary>
    /// Filled in place on each poll and kept between polls. It is protected so that subclasses can
    /// read it.
    /// </summary>
    protected AL_SplitterUpdateData queryData;
    public ScreenPanelManager _screenPanelManager;

    public ScreenPanelManager ScreenPanelManager
    {
        get { return _screenPanelManager; }
    }


    [DllImport("FoundryNative", EntryPoint = "alSplitterEntity_queryPollingData")]
    public static extern IOBool alSplitterEntity_queryPollingData(ulong entityId, ref AL_SplitterUpdateData data);

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId,
        int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
        if (renderMode == 1)
        {
            var t = transform.localScale;
            // The scale is held at one while the arrows are parented and positioned, then
            // restored, so it applies to the arrows through their parent.
            transform.localScale = Vector3.one;
            // Two arrows sit at x -2.6 and x 2.6, each tilted 90 degrees about x with a flipped z
            // scale. The other two sit at z 2.6 and z -2.6, tilted 90 degrees about x and turned
            // 270 and 90 degrees about y.
            var o1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            o1.transform.localPosition = new Vector3(-2.6f, 1, 0);
            o1.transform.localRotation = Quaternion.Euler(90, 0, 0);
            o1.transform.localScale = new Vector3(1, 1, -1);
            var i1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            i1.transform.localPosition = new Vector3(0, 1, 2.6f);
            i1.transform.localRotation = Quaternion.Euler(90, 270, 0);
            i1.transform.localScale = new Vector3(1, 1, -1);
            var i2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            i2.transform.localPosition = new Vector3(0, 1, -2.6f);
            i2.transform.localRotation = Quaternion.Euler(90, 90, 0);
            i2.transform.localScale = new Vector3(1, 1, -1);
            var o2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            o2.transform.localPosition = new Vector3(2.6f, 1, 0);
            o2.transform.localRotation = Quaternion.Euler(90, 0, 0);
            o2.transform.localScale = new Vector3(1, 1, -1);
            transform.localScale = t;
        }
    }

    public void nativePollingUpdate()
    {
        // The query writes straight into queryData, so the latest native values replace the
        // previous poll's.
        alSplitterEntity_queryPollingData(relatedEntityId, ref queryData);
    }


    public override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        // Drawing needs a live entity and its template, because each position is derived from
        // them.
        if (Application.isPlaying == false || relatedEntityId == 0 || template == null)
        {
            return;
        }

        Gizmos.color = Color.blue;
        // Each cube maps a template local offset to world space and adds half a unit to centre it
        // on its cell. The colours are: output pair 01 blue and red, pair 02 yellow and green,
        // pair 03 white and black, and the input origin and target magenta and cyan.
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_outputOrigin01,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_outputTarget01,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_outputOrigin02,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.green;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_outputTarget02,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.white;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_outputOrigin03,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.black;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_outputTarget03,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.magenta;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_inputOrigin,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_splitter_localOffset_inputTarget,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
    }
}
