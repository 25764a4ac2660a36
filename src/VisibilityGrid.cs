/*
 * Stores the items of one visibility grid cell, each paired with its position, radius and
 * visibility state, in a packed array addressed by the handle add returns. show and hide step
 * every item's state, so a change takes two calls to settle. Hidden items become NewlyVisible and
 * then Visible, while visible items become NewlyHidden and then Hidden. Items and ItemsVisData
 * expose the two halves as spans that callers index with the same position.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;
using UnityEngine;

public sealed class VisibilityGrid_Cell<ItemType> {
    public struct VisData {
        public Vector3Int pos;
        public int radius;
        public VisGrid.VisState visState;
    }

    private PackedHandleArray2<VisData, ItemType> items = new PackedHandleArray2<VisData, ItemType>(4);
    public int lastVisibleFrameNum = 0;
    /// <summary>
    /// Largest radius ever added; it only grows, even after that item is removed.
    /// </summary>
    public int maxRadius = 0;

    public int add(Vector3Int pos, int radius, ItemType item) {
        maxRadius = Math.Max(maxRadius, radius);
        // The returned handle is what get and remove take.
        return items.Allocate(new VisData() { pos = pos, radius = radius }, item);
    }

    public ref ItemType get(int handle) {
        return ref items.GetData1Ref(handle);
    }

    public void remove(int handle) {
        items.Free(handle);
    }

    public void show() {
        // Iterates by reference, so each state change is written back into the array.
        foreach (ref VisData visData in items.Items0) {
            switch (visData.visState) {
                case VisGrid.VisState.Visible:
                    break;
                case VisGrid.VisState.Hidden:
                case VisGrid.VisState.NewlyHidden:
                    visData.visState = VisGrid.VisState.NewlyVisible;
                    break;
                case VisGrid.VisState.NewlyVisible:
                    visData.visState = VisGrid.VisState.Visible;
                    break;
                default:
                    throw new Exception($"Unhandled vis state: {visData.visState}");
            }
        }
    }

    public void hide() {
        foreach (ref VisData visData in items.Items0) {
            switch (visData.visState) {
                case VisGrid.VisState.Hidden:
                    break;
                case VisGrid.VisState.NewlyHidden:
                    visData.visState = VisGrid.VisState.Hidden;
                    break;
                case VisGrid.VisState.Visible:
                case VisGrid.VisState.NewlyVisible:
                    visData.visState = VisGrid.VisState.NewlyHidden;
                    break;
                default:
                    throw new Exception($"Unhandled vis state: {visData.visState}");
            }
        }
    }

    public Span<ItemType> Items {
        get { return items.Items1; }
    }

    public Span<VisData> ItemsVisData {
        get { return items.Items0; }
    }
}

