/*
 * Passes pointer down and up events on this UI object to optional callbacks, which the biome grid
 * editor uses to track dragging, and holds its two images.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class BiomeGridWidget : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RawImage image;
    public RawImage gridImage;
    public Action<PointerEventData> onPointerDown;
    public Action<PointerEventData> onPointerUp;

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        onPointerDown?.Invoke(pointerEventData);
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        onPointerUp?.Invoke(pointerEventData);
    }
}
