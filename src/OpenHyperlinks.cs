/*
 * Makes links in a TextMeshPro text clickable and recolours a link while the pointer is over the
 * text. A click finds the link under the pointer and opens its link id as a URL. Entering the text
 * paints the first link cyan and saves the previous vertex colours, and exiting repaints it with
 * one saved colour.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;

[UnityEngine.RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    public TMP_Text pTextMeshPro;
    public bool forceUseNullCamera = false;

    /// <summary>
    /// Filled by OnPointerEnter with one copy of the mesh colour array per character of link 0.
    /// </summary>
    private List<UnityEngine.Color32[]> list_originalColors = new List<UnityEngine.Color32[]>();

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // When forceUseNullCamera is set, a null camera is passed, as TextMeshPro expects for
        // screen-space overlay canvases.
        var camera = forceUseNullCamera ? null : GameRoot.getMainCamera();

        // FindIntersectingLink returns -1 when no link lies under the position.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, eventData.position, camera);

        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
          
            UnityEngine.Application.OpenURL(linkInfo.GetLinkID());
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only link 0 is highlighted, wherever the pointer enters, so the text needs at least one
        // link.
        list_originalColors = setLinkToColor(0, new UnityEngine.Color32(94, 255, 255, 255));
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Every link character gets vertex 0 of the first saved colour array, the colour that mesh
        // had before highlighting.
        setLinkToColor(0, list_originalColors[0][0]);
    }

    /// <summary>
    /// For each link character, copies its mesh's whole colour array before changing anything, then
    /// sets the four quad vertices of visible characters to color; invisible characters such as
    /// spaces have no quad. UpdateVertexData pushes the new colours to the mesh, and the copies are
    /// returned in character order.
    /// </summary>
    private List<UnityEngine.Color32[]> setLinkToColor(int linkIndex, UnityEngine.Color32 color)
    {
        TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

        var oldVertColors = new List<UnityEngine.Color32[]>();

        for (int i = 0; i < linkInfo.linkTextLength; i++)
        { // for each character in the link string
            int characterIndex = linkInfo.linkTextfirstCharacterIndex + i; // the character index into the entire text
            var charInfo = pTextMeshPro.textInfo.characterInfo[characterIndex];
            int meshIndex = charInfo.materialReferenceIndex; // Get the index of the material / sub text object used by this character.
            int vertexIndex = charInfo.vertexIndex; // Get the index of the first vertex of this character.

            UnityEngine.Color32[] vertexColors = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32; // the colors for this character
            oldVertColors.Add(vertexColors.ToArray());
            if (charInfo.isVisible)
            {
                vertexColors[vertexIndex + 0] = color;
                vertexColors[vertexIndex + 1] = color;
                vertexColors[vertexIndex + 2] = color;
                vertexColors[vertexIndex + 3] = color;
            }
        }

        // Update Geometry
        pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        return oldVertColors;
    }

}
