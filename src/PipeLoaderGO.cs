/*
 * Shows a pipe loader's configuration on a sign. visualUpdate receives the polled state, filter
 * element id and input flag, and redraws the icon and text only when one of them changed. The
 * cached values also answer isInputLoader and getLastSetFilterTemplate. The placement preview
 * draws a half-size green cube offset by the chosen Y orientation.
 */
using UnityEngine;
using MessagePack;
using UnityEngine.UI;
using System.Security.Cryptography;
using TMPro;

public class PipeLoaderGO : BuildableObjectGO, IHasInteractableObjectManager
{
    public SpriteRenderer spriteRenderer_filterIcon;
    public TextMeshProUGUI tmp_textpad;

    public InteractableObjectManager _interactableObjectManager;
    public InteractableObjectManager InteractableObjectManager { get { return _interactableObjectManager; } }

    /// <summary>
    /// The panel colours are red for error states, orange for output loaders and blue for input
    /// loaders.
    /// </summary>
    Color c_red = new Color(1.0f, 0.1647059f, 0.1372549f);
    Color c_orange = new Color(1.0f, 0.5333334f, 0.0f);
    Color c_blue = new Color(0.0f, 0.7647059f, 1.0f);

    /// <summary>
    /// This is true only after a visual update that carried isInput 1; the starting value 255 gives
    /// false.
    /// </summary>
    public bool isInputLoader()
    {
        return _cache_isInput == 1;
    }

    public ElementTemplate getLastSetFilterTemplate()
    {
        // A value of 0 means no filter, and MaxValue means no visual update has arrived yet. Both
        // return null.
        if (_cache_lastSetFilterTemplateId == 0ul || _cache_lastSetFilterTemplateId == ulong.MaxValue)
        {
            return null;
        }
        return ItemTemplateManager.getElementTemplate(_cache_lastSetFilterTemplateId);
    }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public override void processElementFilterRefreshUpdate(uint filterIdx, ulong elementTemplateId, bool isFixed)
    {

    }

    /// <summary>
    /// These starting values make the first visualUpdate redraw unless the poll carries exactly the
    /// same values.
    /// </summary>
    ulong _cache_lastSetFilterTemplateId = ulong.MaxValue;
    byte _cache_isInput = 255;
    sbyte _cache_textpadState = 127;
    public void visualUpdate(PollEventData_PipeLoaderVisualUpdate pollEvent)
    {
        if (_cache_textpadState != pollEvent.state || _cache_lastSetFilterTemplateId != pollEvent.filterElementTemplateId || _cache_isInput != pollEvent.isInput)
        {
            // Filter id 0 becomes null, which shows the red "no filter" icon. Only an isInput byte
            // of 1 counts as input.
            updatePanel(pollEvent.state, pollEvent.filterElementTemplateId == 0ul ? null : ItemTemplateManager.getElementTemplate(pollEvent.filterElementTemplateId), pollEvent.isInput == 1);
            _cache_lastSetFilterTemplateId = pollEvent.filterElementTemplateId;
            _cache_textpadState = pollEvent.state;
            _cache_isInput = pollEvent.isInput;
        }
    }

    /// <summary>
    /// The icon comes from the filter, or the no-filter sprite tinted red. State 0 shows the
    /// direction with the filter name, and states 1 to 4 show red error texts. Any other state logs
    /// a warning and leaves the text as it was.
    /// </summary>
    public void updatePanel(int state, ElementTemplate filterItem, bool isInput)
    {
        if (filterItem == null)
        {
            spriteRenderer_filterIcon.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
            spriteRenderer_filterIcon.color = ResourceDB.resourceLinker.color_red;
        }
        else
        {
            spriteRenderer_filterIcon.sprite = filterItem.icon_256;
            spriteRenderer_filterIcon.color = Color.white;
        }
        

        if (state == 0)
        {
            string strFilter = (filterItem == null) ? PoMgr._po("PIPE_LOADER_NO_FILTER_SET", "NO FILTER SET") : filterItem.name;
            if (isInput)
            {
                tmp_textpad.text = PoMgr._po("PIPE_LOADER_INPUT", "Input:\n{0}", strFilter);
                tmp_textpad.color = c_blue;
            }
            else
            {
                tmp_textpad.text = PoMgr._po("PIPE_LOADER_OUTPUT", "Output:\n{0}", strFilter);
                tmp_textpad.color = c_orange;
            }
        }
        else if (state == 1)
        {
            tmp_textpad.text = PoMgr._po("PIPE_LOADER_NO_FOUNDATION", "NO FOUNDATION");
            tmp_textpad.color = c_red;
        }
        else if (state == 2)
        {
            tmp_textpad.text = PoMgr._po("PIPE_LOADER_NO_BUILDING_CONNECTED", "NO BUILDING CONNECTED");
            tmp_textpad.color = c_red;
        }
        else if (state == 3)
        {
            tmp_textpad.text = PoMgr._po("PIPE_LOADER_NO_PIPE_CONNECTED", "NO PIPE CONNECTED");
            tmp_textpad.color = c_red;
        }
        else if (state == 4)
        {
            tmp_textpad.text = PoMgr._po("PIPE_LOADER_NO_POWER", "NO POWER");
            tmp_textpad.color = c_red;
        }
        else
        {
            Debug.LogWarning("Missing implementation: " + state);
        }
    }

    public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode)
    {
        Vector3Int wp, acp, lsbo, ls;
        // Only wp is used here. It is the orientation-dependent offset of block (0,0,0), added to
        // the object's position for a half-scale cube.
        BuildingManager.getOrientationDataForBlock(buildOrientationY, new Vector3Int(0, 0, 0), out wp, out acp, out lsbo, out ls);
        Graphics.DrawMesh(ResourceDB.mesh_cubeBottomPivot, Matrix4x4.TRS(transform.position + wp, Quaternion.identity, Vector3.one * 0.5f), ResourceDB.material_placeholder_green, 0);
    }
}
