/*
 * Exposes a canvas and its background graphic, reading pixel width and height from the graphic's
 * RectTransform size.
 */
using UnityEngine;
using UnityEngine.UI;

public class BakedCanvas : MonoBehaviour
{
    public Canvas canvas;
    public MaskableGraphic backgroundImage;

    public int Width => (int)backgroundImage.GetComponent<RectTransform>().sizeDelta.x;
    public int Height => (int)backgroundImage.GetComponent<RectTransform>().sizeDelta.y;
}
